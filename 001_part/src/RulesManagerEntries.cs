/*
 * For the RulesManager group only the key password is recognised. GetRulesManagerAllConfigInfo
 * deserializes the JSON object and keeps that key with its non-empty placeholder description and
 * an IsNotNull rule. It drops every other key because GetRulesManagerDescription returns null for
 * them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace 设备查找工具
{
     public class RulesManagerEntries
     {
       public const string password = "password" ;
       public const string passwordDescription = "暂无说明";
       public static List<ConfigInfo> GetRulesManagerAllConfigInfo(string ConfigStr)
        {
             var result = new  List<ConfigInfo>();
             Dictionary<string, string> params_in = JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigStr) ;
             foreach(string key in params_in.Keys)
             {
                ConfigInfo info =  new ConfigInfo();
                info.Name = key ;
                info.Value = params_in[key]  ;
                info.Description = GetRulesManagerDescription(key);
                info.VerificationTypeList = GetVerificationType(key);
                // Example: {"password":"p","x":"y"} returns a single ConfigInfo named password
                // with value "p". The password value is copied as given.
                if(!string.IsNullOrEmpty(info.Description))
                {
                 result.Add(info)   ;   
                }
             }
            return  result ;
        }
       public static List<VerificationType> GetVerificationType(string name)
        {
            var result = new List<VerificationType>();
            switch(name)
            {
                case password:
                    result.Add(VerificationType.IsNotNull) ;
                    break; 
           }
            return result ;
        }

       public static string GetRulesManagerDescription(string name)
        {
            string result = null ;
            switch(name)
            {
                case password:
                    result = passwordDescription ; 
                    break;
           }
           return result ; 
         }
     }
}
