/*
 * Recognises two keys for the VCAPlayer group, FrameRate and ClientSettingsProvider.ServiceUri. It
 * returns them as ConfigInfo records with a placeholder description and IsNull-based rules, and
 * drops every other key in the JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace 设备查找工具
{
     public class VCAPlayerEntries
     {
       public const string FrameRate = "FrameRate" ;
       public const string ClientSettingsProviderServiceUri = "ClientSettingsProvider.ServiceUri" ;
       public const string FrameRateDescription = "暂无说明";
       public const string ClientSettingsProviderServiceUriDescription = "暂无说明";
       public static List<ConfigInfo> GetVCAPlayerAllConfigInfo(string ConfigStr)
        {
             var result = new  List<ConfigInfo>();
             Dictionary<string, string> params_in = JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigStr) ;
             foreach(string key in params_in.Keys)
             {
                ConfigInfo info =  new ConfigInfo();
                info.Name = key ;
                info.Value = params_in[key]  ;
                info.Description = GetVCAPlayerDescription(key);
                info.VerificationTypeList = GetVerificationType(key);
                if(!string.IsNullOrEmpty(info.Description))
                {
                 result.Add(info)   ;   
                }
             }
            return  result ;
        }
       /// <summary>
       /// FrameRate here gets IsNull then VerifyInt. ExChangeEntries gives the same key name
       /// IsNotNull instead, so the two groups treat an absent value differently.
       /// </summary>
       public static List<VerificationType> GetVerificationType(string name)
        {
            var result = new List<VerificationType>();
            switch(name)
            {
                case FrameRate:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case ClientSettingsProviderServiceUri:
                    result.Add(VerificationType.IsNull) ;
                    break; 
           }
            return result ;
        }

       /// <summary>
       /// Both cases return a literal equal to the description constants, not the constants
       /// themselves. Editing FrameRateDescription or ClientSettingsProviderServiceUriDescription
       /// alone therefore does not change the output.
       /// </summary>
       public static string GetVCAPlayerDescription(string name)
        {
            string result = null ;
            switch(name)
            {
                case FrameRate:
                    result = "暂无说明" ; 
                    break;
                case ClientSettingsProviderServiceUri:
                    result = "暂无说明" ; 
                    break;
           }
           return result ; 
         }
     }
}
