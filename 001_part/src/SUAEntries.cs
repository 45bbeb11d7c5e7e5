/*
 * Builds ConfigInfo records for the SUA settings group of ten keys, with the same flow as the
 * other entry classes. It deserializes the flat JSON object, looks up each key's description and
 * rule list, and keeps only keys whose description is non-empty. All ten descriptions here are
 * non-empty, so every recognised key appears in the result and any other key is dropped.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace 设备查找工具
{
     public class SUAEntries
     {
       /// <summary>
       /// Matched case-sensitively, so FTPServerIP here is a different key from FtpServer in
       /// ExtendOneEntries, and the two never share rules.
       /// </summary>
       public const string IsOpenStatusUpload = "IsOpenStatusUpload" ;
       public const string TelemetryIP = "TelemetryIP" ;
       public const string TelemetryPort = "TelemetryPort" ;
       public const string IsOpenLogUpload = "IsOpenLogUpload" ;
       public const string UploadLogTime = "UploadLogTime" ;
       public const string FTPServerIP = "FTPServerIP" ;
       public const string FTPServerUserName = "FTPServerUserName" ;
       public const string FTPServerPass = "FTPServerPass" ;
       public const string IsDelete = "IsDelete" ;
       public const string BuiltInWebServicePort = "BuiltInWebServicePort" ;
       public const string IsOpenStatusUploadDescription = "是否开启状态上传";
       public const string TelemetryIPDescription = "设置接收状态信息的IP/域名（status.example）";
       public const string TelemetryPortDescription = "设置接收状态信息的端口";
       public const string IsOpenLogUploadDescription = "是否开启日志上传功能";
       public const string UploadLogTimeDescription = "设置日志每天的上传时间";
       public const string FTPServerIPDescription = "FTP服务器IP";
       public const string FTPServerUserNameDescription = "FTP用户名";
       public const string FTPServerPassDescription = "FTP密码";
       public const string IsDeleteDescription = "是否在上传完成后删除本地日志文件";
       public const string BuiltInWebServicePortDescription = "内置Web服务端口，默认80";
       /// <summary>
       /// Throws if ConfigStr holds a nested object or array as a value. If it is the JSON literal
       /// null, params_in is null and reading Keys throws.
       /// </summary>
       public static List<ConfigInfo> GetSUAAllConfigInfo(string ConfigStr)
        {
             var result = new  List<ConfigInfo>();
             Dictionary<string, string> params_in = JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigStr) ;
             foreach(string key in params_in.Keys)
             {
                ConfigInfo info =  new ConfigInfo();
                info.Name = key ;
                info.Value = params_in[key]  ;
                info.Description = GetSUADescription(key);
                info.VerificationTypeList = GetVerificationType(key);
                // Example: {"IsDelete":"true","Other":"1"} yields only IsDelete, because
                // GetSUADescription returns null for Other.
                if(!string.IsNullOrEmpty(info.Description))
                {
                 result.Add(info)   ;   
                }
             }
            return  result ;
        }
       /// <summary>
       /// The three on/off keys (IsOpenStatusUpload, IsOpenLogUpload, IsDelete) get IsNotNull plus
       /// VerifyBool. The other seven get IsNull, with the two host keys checked by
       /// VerifyIPOrDomainName and the two port keys by VerifyInt. An unknown key gets an empty
       /// list.
       /// </summary>
       public static List<VerificationType> GetVerificationType(string name)
        {
            var result = new List<VerificationType>();
            switch(name)
            {
                case IsOpenStatusUpload:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                case IsOpenLogUpload:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                case TelemetryIP:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyIPOrDomainName) ;
                    break; 
                case TelemetryPort:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // UploadLogTime has no format rule, so no entry in this list checks its
                // time-of-day value.
                case UploadLogTime:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case FTPServerIP:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyIPOrDomainName) ;
                    break; 
                case FTPServerUserName:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case FTPServerPass:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case IsDelete:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                case BuiltInWebServicePort:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
           }
            return result ;
        }

       /// <summary>
       /// Case order is irrelevant for a string switch; listing IsOpenLogUpload second does not
       /// change which text a key receives.
       /// </summary>
       public static string GetSUADescription(string name)
        {
            string result = null ;
            switch(name)
            {
                case IsOpenStatusUpload:
                    result = IsOpenStatusUploadDescription ; 
                    break;
                case IsOpenLogUpload:
                    result = IsOpenLogUploadDescription ; 
                    break;
                case TelemetryIP:
                    result = TelemetryIPDescription ; 
                    break;
                case TelemetryPort:
                    result = TelemetryPortDescription ; 
                    break;
                case UploadLogTime:
                    result = UploadLogTimeDescription ; 
                    break;
                case FTPServerIP:
                    result = FTPServerIPDescription ; 
                    break;
                case FTPServerUserName:
                    result = FTPServerUserNameDescription ; 
                    break;
                case FTPServerPass:
                    result = FTPServerPassDescription ; 
                    break;
                case IsDelete:
                    result = IsDeleteDescription ; 
                    break;
                case BuiltInWebServicePort:
                    result = BuiltInWebServicePortDescription ; 
                    break;
           }
           return result ; 
         }
     }
}
