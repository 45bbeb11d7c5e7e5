/*
 * Turns a flat JSON object of setting strings into ConfigInfo records for the ExChange settings
 * group, giving each key a display description and a list of verification rules.
 * GetExChangeAllConfigInfo does the work: it deserializes the text, then for each key calls
 * GetExChangeDescription and GetVerificationType. Both of those switch on the same key constants
 * declared at the top of the class. A key is kept only when its description is non-empty, so the
 * description switch also decides which keys appear. All methods are static and build fresh lists,
 * so calls share no state and need no particular order.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace 设备查找工具
{
     public class ExChangeEntries
     {
       /// <summary>
       /// Key names exactly as they must appear in the incoming JSON. The switch statements below
       /// compare with these strings case-sensitively, so changing a value here changes which
       /// incoming key is recognised.
       /// </summary>
       public const string BWScannerIP = "BWScannerIP" ;
       public const string BWScannerPort = "BWScannerPort" ;
       public const string Mode = "Mode" ;
       public const string isAutoConnect = "isAutoConnect" ;
       public const string AlarmPicPath = "AlarmPicPath" ;
       public const string AlarmRecordPath = "AlarmRecordPath" ;
       public const string AlarmRecordQuotaInGB = "AlarmRecordQuotaInGB" ;
       public const string AlarmRecordPathCREXP = "AlarmRecordPathCREXP" ;
       public const string FtpPicPath = "FtpPicPath" ;
       public const string FtpRecordPath = "FtpRecordPath" ;
       public const string bConverter = "bConverter" ;
       public const string bSyncConverter = "bSyncConverter" ;
       public const string FrameRate = "FrameRate" ;
       public const string fccHandle = "fccHandle" ;
       public const string AutoLoadInfoPath = "AutoLoadInfoPath" ;
       public const string RelayPort = "RelayPort" ;
       public const string UseCortexAPI = "UseCortexAPI" ;
       /// <summary>
       /// Display texts, tied to the keys above only through the cases in GetExChangeDescription.
       /// Each of these strings is non-empty, so all seventeen recognised keys pass the filter in
       /// GetExChangeAllConfigInfo.
       /// </summary>
       public const string BWScannerIPDescription = "分析引擎IP";
       public const string BWScannerPortDescription = "分析引擎端口";
       public const string ModeDescription = "自动连接方式";
       public const string isAutoConnectDescription = "是否自动连接";
       public const string AlarmPicPathDescription = "生成的报警截图存放的目录 (如：\"C:\\AlarmJPG\\\")";
       public const string AlarmRecordPathDescription = "生成的报警录像存放的目录 (如：\"C:\\AlarmRecord\\\")";
       public const string AlarmRecordQuotaInGBDescription = "生成的报警录像总尺寸限制，单位为GB";
       public const string AlarmRecordPathCREXPDescription = "生成的报警录像路径使用CREXP路径格式";
       public const string FtpPicPathDescription = "报警截图所在的http全路径";
       public const string FtpRecordPathDescription = "报警录像所在的http全路径";
       public const string bConverterDescription = "是否开启转码";
       public const string bSyncConverterDescription = "是否开启同步转换";
       public const string FrameRateDescription = "帧率";
       public const string fccHandleDescription = "转码格式 未压缩：541215044 MS video：1668707181";
       public const string AutoLoadInfoPathDescription = "autoloadinfo.xml所在路径,用 \\ 结尾(一般在VideoSource文件夹)";
       public const string RelayPortDescription = "META元数据转发端口";
       public const string UseCortexAPIDescription = "是否使用API";
       /// <summary>
       /// ConfigStr must be a JSON object whose values Json.NET can read as strings; a nested
       /// object or array as a value makes DeserializeObject throw. The JSON literal null
       /// deserializes to a null dictionary, and the loop below then throws on params_in.Keys.
       /// </summary>
       public static List<ConfigInfo> GetExChangeAllConfigInfo(string ConfigStr)
        {
             var result = new  List<ConfigInfo>();
             Dictionary<string, string> params_in = JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigStr) ;
             // The result follows the dictionary's key enumeration, not the order of the constants
             // declared above.
             foreach(string key in params_in.Keys)
             {
                ConfigInfo info =  new ConfigInfo();
                info.Name = key ;
                info.Value = params_in[key]  ;
                info.Description = GetExChangeDescription(key);
                // The rule list is built even for keys that the check below then discards; for an
                // unknown key it is just empty.
                info.VerificationTypeList = GetVerificationType(key);
                // GetExChangeDescription returns null for unrecognised keys, so they are dropped
                // here without any error. For example, {"Mode":"1","Foo":"x"} yields one
                // ConfigInfo named Mode with value "1".
                if(!string.IsNullOrEmpty(info.Description))
                {
                 result.Add(info)   ;   
                }
             }
            return  result ;
        }
       /// <summary>
       /// Returns the rules for one key. For a recognised key the presence rule (IsNotNull or
       /// IsNull) comes first, followed by at most one format rule. A key that matches no case,
       /// null included, gets an empty list.
       /// </summary>
       public static List<VerificationType> GetVerificationType(string name)
        {
            var result = new List<VerificationType>();
            switch(name)
            {
                case BWScannerIP:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyIP) ;
                    break; 
                case BWScannerPort:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // Mode has no format rule, only the presence rule.
                case Mode:
                    result.Add(VerificationType.IsNotNull) ;
                    break; 
                case isAutoConnect:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                case AlarmPicPath:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyDiskExists) ;
                    break; 
                case AlarmRecordPath:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyDiskExists) ;
                    break; 
                case AlarmRecordQuotaInGB:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case AlarmRecordPathCREXP:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                // FtpPicPath and FtpRecordPath are the only keys in this group that get IsNull
                // instead of IsNotNull, and neither gets a format rule.
                case FtpPicPath:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case FtpRecordPath:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case bConverter:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                case bSyncConverter:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                // VCAPlayerEntries also defines FrameRate but gives it IsNull instead of
                // IsNotNull. The two classes build their lists independently, so a change in one
                // does not affect the other.
                case FrameRate:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case fccHandle:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // AutoLoadInfoPath is checked with VerifyPath, whereas the two alarm directories
                // above use VerifyDiskExists.
                case AutoLoadInfoPath:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyPath) ;
                    break; 
                case RelayPort:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case UseCortexAPI:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
           }
            return result ;
        }

       /// <summary>
       /// Maps a key to its display text. Any key not listed returns null, and
       /// GetExChangeAllConfigInfo treats that as outside this group.
       /// </summary>
       public static string GetExChangeDescription(string name)
        {
            string result = null ;
            switch(name)
            {
                case BWScannerIP:
                    result = BWScannerIPDescription ; 
                    break;
                case BWScannerPort:
                    result = BWScannerPortDescription ; 
                    break;
                case Mode:
                    result = ModeDescription ; 
                    break;
                case isAutoConnect:
                    result = isAutoConnectDescription ; 
                    break;
                case AlarmPicPath:
                    result = AlarmPicPathDescription ; 
                    break;
                case AlarmRecordPath:
                    result = AlarmRecordPathDescription ; 
                    break;
                case AlarmRecordQuotaInGB:
                    result = AlarmRecordQuotaInGBDescription ; 
                    break;
                case AlarmRecordPathCREXP:
                    result = AlarmRecordPathCREXPDescription ; 
                    break;
                case FtpPicPath:
                    result = FtpPicPathDescription ; 
                    break;
                case FtpRecordPath:
                    result = FtpRecordPathDescription ; 
                    break;
                case bConverter:
                    result = bConverterDescription ; 
                    break;
                case bSyncConverter:
                    result = bSyncConverterDescription ; 
                    break;
                case FrameRate:
                    result = FrameRateDescription ; 
                    break;
                case fccHandle:
                    result = fccHandleDescription ; 
                    break;
                case AutoLoadInfoPath:
                    result = AutoLoadInfoPathDescription ; 
                    break;
                case RelayPort:
                    result = RelayPortDescription ; 
                    break;
                case UseCortexAPI:
                    result = UseCortexAPIDescription ; 
                    break;
           }
           return result ; 
         }
     }
}
