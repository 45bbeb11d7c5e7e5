/*
 * Builds ConfigInfo records for the ExtendOne settings group, which has fifty keys, using the same
 * flow as the other entry classes. GetExtendOneAllConfigInfo deserializes a flat JSON object and,
 * for each key, gets display text from GetExtendOneDescription and a rule list from
 * GetVerificationType. It keeps only keys whose text is non-empty. SQLiteDB and
 * ClientSettingsProvider.ServiceUri have empty descriptions, so they never appear in the result
 * even though they have rules. Several description cases return string literals instead of the
 * matching constants, so editing those constants alone does not change the output.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace 设备查找工具
{
     public class ExtendOneEntries
     {
       /// <summary>
       /// Fifty key names, matched case-sensitively against the JSON keys by both switch statements
       /// below.
       /// </summary>
       public const string enableFaceCheck = "enableFaceCheck" ;
       public const string enableLPR = "enableLPR" ;
       public const string enDectection = "enDectection" ;
       public const string LPRNo = "LPRNo" ;
       public const string FACENo = "FACENo" ;
       public const string FACETolly = "FACETolly" ;
       public const string FACEInterval = "FACEInterval" ;
       public const string autoRun = "autoRun" ;
       public const string SQLiteDB = "SQLiteDB" ;
       public const string ComPort = "ComPort" ;
       public const string HwID = "HwID" ;
       public const string ServerIP = "ServerIP" ;
       public const string ServerPort = "ServerPort" ;
       public const string delayTimeSeconds = "delayTimeSeconds" ;
       public const string SafeMapThreshold = "SafeMapThreshold" ;
       public const string SafeMapTimeSpan = "SafeMapTimeSpan" ;
       public const string FireThreshold = "FireThreshold" ;
       public const string FireTimeSpan = "FireTimeSpan" ;
       public const string OilPer = "OilPer" ;
       public const string FirePx = "FirePx" ;
       public const string JsonConfigStates = "JsonConfigStates" ;
       public const string ConURL = "ConURL" ;
       public const string DesKey = "DesKey" ;
       public const string RecordBuffer = "RecordBuffer" ;
       public const string GeneralORalarm = "GeneralORalarm" ;
       public const string RecordTime = "RecordTime" ;
       public const string FtpOpenClose = "FtpOpenClose" ;
       public const string DelFile = "DelFile" ;
       public const string FilePath = "FilePath" ;
       public const string FtpServer = "FtpServer" ;
       public const string FtpUser = "FtpUser" ;
       public const string FtpPassword = "FtpPassword" ;
       public const string VideoCount = "VideoCount" ;
       public const string StartProcess = "StartProcess" ;
       public const string KuaiPanOpenClose = "KuaiPanOpenClose" ;
       public const string consumer_key = "consumer_key" ;
       public const string consumer_secret = "consumer_secret" ;
       public const string oauth_token = "oauth_token" ;
       public const string oauth_token_secret = "oauth_token_secret" ;
       public const string EmailOpenClose = "EmailOpenClose" ;
       public const string EmailForm = "EmailForm" ;
       public const string EmailTo = "EmailTo" ;
       public const string SmtpServer = "SmtpServer" ;
       public const string SmtpPort = "SmtpPort" ;
       public const string EmailUser = "EmailUser" ;
       public const string EmailPassword = "EmailPassword" ;
       public const string DustDetect = "DustDetect" ;
       /// <summary>
       /// The constant's name leaves out the dot, but its value keeps it, so the JSON key must be
       /// exactly "ClientSettingsProvider.ServiceUri".
       /// </summary>
       public const string ClientSettingsProviderServiceUri = "ClientSettingsProvider.ServiceUri" ;
       public const string IsUseCortexAPI = "IsUseCortexAPI" ;
       public const string IsOverlayCharacters = "IsOverlayCharacters" ;
       /// <summary>
       /// Display texts paired with the keys above. An empty string here has the same effect as an
       /// unknown key: the setting is left out of GetExtendOneAllConfigInfo's result.
       /// </summary>
       public const string enableFaceCheckDescription = "是否做人脸检测（True：检测；False：不检测；）";
       public const string enableLPRDescription = "是否做车牌检测（True：检测；False：不检测；）";
       public const string enDectectionDescription = "是否做行车的状态检测（True：检测；False：不检测；[油罐车防盗应用]）";
       public const string LPRNoDescription = "做LPR检测的分析通道号";
       public const string FACENoDescription = "做FACE检测的分析通道号";
       public const string FACETollyDescription = "FACE check 阀值，默认70";
       public const string FACEIntervalDescription = "FACE check 时间间隔值，默认500 ms";
       public const string autoRunDescription = "是否自动加载启动运行项（true：加载；false: 禁用；）";
       /// <summary>
       /// Because this text is empty, GetExtendOneAllConfigInfo drops the SQLiteDB key, and the
       /// IsNotNull and VerifyPath rules given to it in GetVerificationType never reach a returned
       /// ConfigInfo.
       /// </summary>
       public const string SQLiteDBDescription = "";
       public const string ComPortDescription = "Com口编号";
       public const string HwIDDescription = "HwID";
       public const string ServerIPDescription = "服务器IP";
       public const string ServerPortDescription = "服务器端口";
       public const string delayTimeSecondsDescription = "时间间隔值，单位：秒";
       public const string SafeMapThresholdDescription = "安全帽阀值";
       public const string SafeMapTimeSpanDescription = "安全帽阀值_计时,单位：秒";
       public const string FireThresholdDescription = "烟火阀值";
       public const string FireTimeSpanDescription = "烟火阀值_计时,单位：秒";
       public const string OilPerDescription = "泄漏百分比";
       public const string FirePxDescription = "火的阀值";
       public const string JsonConfigStatesDescription = "是否读取远端服务器上配置信息，值为0时读取本地exe.config配置文件，值为1时读取从远端服务器下载的JSON配置文件.默认值为0";
       public const string ConURLDescription = "外网录像上传配置信息URL地址.此URL地址也将获取远程配置信息";
       public const string DesKeyDescription = "DES密钥,密钥长度必须为8位";
       public const string RecordBufferDescription = "报警录像缓冲时间";
       public const string GeneralORalarmDescription = "此参数是设置报警录像与普通录像切换,0为报警录像，1为普通录像,2为不录像";
       public const string RecordTimeDescription = "设置自动录像时长,单位：分钟";
       public const string FtpOpenCloseDescription = "是否开启录像上传功能,0为关闭，1为开启（不能与金山快盘上传同时开启）";
       public const string DelFileDescription = "是否删除上传完成后的录像(FTP上传与金山快盘上传都使用该参数来删除文件),0为不删除，1为删除";
       public const string FilePathDescription = "录像目录";
       public const string FtpServerDescription = "FTP服务器地址,当值为空时，将读取ConURL配置节点的文本信息";
       public const string FtpUserDescription = "FTP账户";
       public const string FtpPasswordDescription = "FTP密码";
       public const string VideoCountDescription = "视频源通道个数,为普通录像及录像缓冲区使用";
       public const string StartProcessDescription = "此参数设置切换娱乐模式时要带动起来的进程,使用逗号隔开,位置需对应网页面板四个娱乐程序。例如：D:\\baofeng.exe,D:\\music.exe,D:\\QQ.exe,D:\\game.exe";
       public const string KuaiPanOpenCloseDescription = "是否开启金山快盘上传功能,0为关闭,1为开启，不能与FTP上传同时开启";
       public const string consumer_keyDescription = "金山快盘申请到的key";
       public const string consumer_secretDescription = "金山快盘申请到的secret";
       /// <summary>
       /// GetExtendOneDescription returns literal text for oauth_token and oauth_token_secret
       /// instead of reading these two constants.
       /// </summary>
       public const string oauth_tokenDescription = "该参数从过consumer_key与consumer_secret计算得到";
       public const string oauth_token_secretDescription = "该参数从过consumer_key与consumer_secret计算得到";
       public const string EmailOpenCloseDescription = "设置是否开启发送电子邮件功能，0为关闭，1为开启，此处是发送报警信息及报警图片";
       public const string EmailFormDescription = "发件人地址,例如: from@163.com";
       public const string EmailToDescription = "收件人地址，可填写多个，需用逗号隔开,例如:text@qq.com,ms@qq.com";
       public const string SmtpServerDescription = "邮件服务器地址，例如:smtp.163.com";
       public const string SmtpPortDescription = "邮件服务器端口,默认为25";
       public const string EmailUserDescription = "邮件账户，此处填写邮件@前面字符，例如邮箱为demo@163.com，填写demo,使用腾讯企业邮箱时需填写整个邮箱账户信息";
       public const string EmailPasswordDescription = "邮件账户密码";
       public const string DustDetectDescription = "是否开启灰尘检测，0为关闭,1为开启";
       /// <summary>
       /// Empty for the same reason as SQLiteDBDescription, so this key is dropped from the result.
       /// </summary>
       public const string ClientSettingsProviderServiceUriDescription = "";
       /// <summary>
       /// GetExtendOneDescription returns a literal string for IsUseCortexAPI and
       /// IsOverlayCharacters instead of reading these constants.
       /// </summary>
       public const string IsUseCortexAPIDescription = "是否使用API接收报警";
       public const string IsOverlayCharactersDescription = "是否使用API接收报警";
       /// <summary>
       /// Same input rules as the other entry classes. The text must be a JSON object whose values
       /// Json.NET can read as strings. A nested object or array as a value throws. The literal
       /// null produces a null dictionary, which then throws when the loop reads Keys.
       /// </summary>
       public static List<ConfigInfo> GetExtendOneAllConfigInfo(string ConfigStr)
        {
             var result = new  List<ConfigInfo>();
             Dictionary<string, string> params_in = JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigStr) ;
             // Entries come out in the dictionary's key enumeration order.
             foreach(string key in params_in.Keys)
             {
                ConfigInfo info =  new ConfigInfo();
                info.Name = key ;
                // The value is copied as given, including credentials such as FtpPassword or
                // EmailPassword; verification happens outside this method using the attached rule
                // list.
                info.Value = params_in[key]  ;
                info.Description = GetExtendOneDescription(key);
                info.VerificationTypeList = GetVerificationType(key);
                // Example: {"SQLiteDB":"db","ServerPort":"80","Foo":"x"} returns only ServerPort.
                // SQLiteDB's description is "" and Foo's is null, and IsNullOrEmpty rejects both.
                if(!string.IsNullOrEmpty(info.Description))
                {
                 result.Add(info)   ;   
                }
             }
            return  result ;
        }
       /// <summary>
       /// Returns the rules for one key, with the presence rule first and at most one format rule
       /// after it. Unknown or null names fall through every case and get an empty list. This
       /// method does not filter anything, so it also returns rules for the two keys that
       /// GetExtendOneAllConfigInfo drops.
       /// </summary>
       public static List<VerificationType> GetVerificationType(string name)
        {
            var result = new List<VerificationType>();
            switch(name)
            {
                // On/off flags named enable..., autoRun and IsUseCortexAPI/IsOverlayCharacters are
                // checked with VerifyBool.
                case enableFaceCheck:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                case enableLPR:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                case enDectection:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                case LPRNo:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case FACENo:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case FACETolly:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case FACEInterval:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case autoRun:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                // These rules are returned, but GetExtendOneAllConfigInfo discards the SQLiteDB
                // entry because its description is empty.
                case SQLiteDB:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyPath) ;
                    break; 
                // ComPort and HwID get only IsNull and no format rule.
                case ComPort:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case HwID:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case ServerIP:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyIP) ;
                    break; 
                case ServerPort:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case delayTimeSeconds:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case SafeMapThreshold:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case SafeMapTimeSpan:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case FireThreshold:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case FireTimeSpan:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // OilPer is the only key in this group checked with VerifyDouble; every other
                // numeric key here uses VerifyInt.
                case OilPer:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyDouble) ;
                    break; 
                case FirePx:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // JsonConfigStates is described as a 0-or-1 selector, but here it is checked only
                // as IsNotNull plus VerifyInt.
                case JsonConfigStates:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // ConURL pairs IsNull with a format rule, a pattern repeated below for
                // RecordBuffer, DelFile, FilePath, FtpServer, VideoCount, EmailForm, SmtpServer
                // and SmtpPort.
                case ConURL:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyURL) ;
                    break; 
                case DesKey:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case RecordBuffer:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case GeneralORalarm:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case RecordTime:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // FtpOpenClose, KuaiPanOpenClose, EmailOpenClose, DustDetect and GeneralORalarm
                // carry numeric codes according to their descriptions. They are therefore checked
                // with VerifyInt, not VerifyBool like the enable... flags.
                case FtpOpenClose:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case DelFile:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case FilePath:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyPath) ;
                    break; 
                // FtpServer is checked with VerifyIP, while SmtpServer and ConURL use VerifyURL.
                // SUAEntries uses VerifyIPOrDomainName for its own FTP host key.
                case FtpServer:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyIP) ;
                    break; 
                case FtpUser:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case FtpPassword:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case VideoCount:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // StartProcess holds a comma-separated list according to its description, but it
                // gets only IsNull, so no per-item rule is attached.
                case StartProcess:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case KuaiPanOpenClose:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // The four credential keys consumer_key, consumer_secret, oauth_token and
                // oauth_token_secret get only IsNull.
                case consumer_key:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case consumer_secret:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case oauth_token:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case oauth_token_secret:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case EmailOpenClose:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // EmailForm is the only key given VerifyEmailUrl. EmailTo, which its description
                // says may hold several comma-separated addresses, gets IsNull alone.
                case EmailForm:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyEmailUrl) ;
                    break; 
                case EmailTo:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case SmtpServer:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyURL) ;
                    break; 
                case SmtpPort:
                    result.Add(VerificationType.IsNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                case EmailUser:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case EmailPassword:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case DustDetect:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyInt) ;
                    break; 
                // Rules are returned here even though this key is dropped from
                // GetExtendOneAllConfigInfo's output because its description is empty.
                case ClientSettingsProviderServiceUri:
                    result.Add(VerificationType.IsNull) ;
                    break; 
                case IsUseCortexAPI:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
                case IsOverlayCharacters:
                    result.Add(VerificationType.IsNotNull) ;
                    result.Add(VerificationType.VerifyBool) ;
                    break; 
           }
            return result ;
        }

       /// <summary>
       /// Returns the display text for a key. Unknown keys get null, and SQLiteDB and
       /// ClientSettingsProvider.ServiceUri get "". GetExtendOneAllConfigInfo tests with
       /// IsNullOrEmpty, so it excludes all three outcomes in the same way.
       /// </summary>
       public static string GetExtendOneDescription(string name)
        {
            string result = null ;
            switch(name)
            {
                case enableFaceCheck:
                    result = enableFaceCheckDescription ; 
                    break;
                case enableLPR:
                    result = enableLPRDescription ; 
                    break;
                case enDectection:
                    result = enDectectionDescription ; 
                    break;
                case LPRNo:
                    result = LPRNoDescription ; 
                    break;
                case FACENo:
                    result = FACENoDescription ; 
                    break;
                case FACETolly:
                    result = FACETollyDescription ; 
                    break;
                case FACEInterval:
                    result = FACEIntervalDescription ; 
                    break;
                case autoRun:
                    result = autoRunDescription ; 
                    break;
                // SQLiteDBDescription is "", so this case produces empty text and the key is then
                // filtered out just like an unrecognised one.
                case SQLiteDB:
                    result = SQLiteDBDescription ; 
                    break;
                case ComPort:
                    result = ComPortDescription ; 
                    break;
                case HwID:
                    result = HwIDDescription ; 
                    break;
                case ServerIP:
                    result = ServerIPDescription ; 
                    break;
                case ServerPort:
                    result = ServerPortDescription ; 
                    break;
                case delayTimeSeconds:
                    result = delayTimeSecondsDescription ; 
                    break;
                case SafeMapThreshold:
                    result = SafeMapThresholdDescription ; 
                    break;
                case SafeMapTimeSpan:
                    result = SafeMapTimeSpanDescription ; 
                    break;
                case FireThreshold:
                    result = FireThresholdDescription ; 
                    break;
                case FireTimeSpan:
                    result = FireTimeSpanDescription ; 
                    break;
                case OilPer:
                    result = OilPerDescription ; 
                    break;
                case FirePx:
                    result = FirePxDescription ; 
                    break;
                case JsonConfigStates:
                    result = JsonConfigStatesDescription ; 
                    break;
                case ConURL:
                    result = ConURLDescription ; 
                    break;
                case DesKey:
                    result = DesKeyDescription ; 
                    break;
                case RecordBuffer:
                    result = RecordBufferDescription ; 
                    break;
                case GeneralORalarm:
                    result = GeneralORalarmDescription ; 
                    break;
                case RecordTime:
                    result = RecordTimeDescription ; 
                    break;
                case FtpOpenClose:
                    result = FtpOpenCloseDescription ; 
                    break;
                case DelFile:
                    result = DelFileDescription ; 
                    break;
                case FilePath:
                    result = FilePathDescription ; 
                    break;
                case FtpServer:
                    result = FtpServerDescription ; 
                    break;
                case FtpUser:
                    result = FtpUserDescription ; 
                    break;
                case FtpPassword:
                    result = FtpPasswordDescription ; 
                    break;
                case VideoCount:
                    result = VideoCountDescription ; 
                    break;
                case StartProcess:
                    result = StartProcessDescription ; 
                    break;
                case KuaiPanOpenClose:
                    result = KuaiPanOpenCloseDescription ; 
                    break;
                case consumer_key:
                    result = consumer_keyDescription ; 
                    break;
                case consumer_secret:
                    result = consumer_secretDescription ; 
                    break;
                case oauth_token:
                    // The text is a literal copy of oauth_tokenDescription rather than the
                    // constant itself, so changing that constant alone leaves this output
                    // unchanged.
                    result = "该参数从过consumer_key与consumer_secret计算得到" ; 
                    break;
                case oauth_token_secret:
                    // Also a literal, not oauth_token_secretDescription; editing that constant
                    // does not affect what this case returns.
                    result = "该参数从过consumer_key与consumer_secret计算得到" ; 
                    break;
                case EmailOpenClose:
                    result = EmailOpenCloseDescription ; 
                    break;
                case EmailForm:
                    result = EmailFormDescription ; 
                    break;
                case EmailTo:
                    result = EmailToDescription ; 
                    break;
                case SmtpServer:
                    result = SmtpServerDescription ; 
                    break;
                case SmtpPort:
                    result = SmtpPortDescription ; 
                    break;
                case EmailUser:
                    result = EmailUserDescription ; 
                    break;
                case EmailPassword:
                    result = EmailPasswordDescription ; 
                    break;
                case DustDetect:
                    result = DustDetectDescription ; 
                    break;
                case ClientSettingsProviderServiceUri:
                    result = ClientSettingsProviderServiceUriDescription ; 
                    break;
                case IsUseCortexAPI:
                    // Returns a literal rather than IsUseCortexAPIDescription; the constant is not
                    // read here.
                    result = "是否使用API接收报警" ; 
                    break;
                case IsOverlayCharacters:
                    // Returns a literal rather than IsOverlayCharactersDescription; its text is
                    // the same string returned for IsUseCortexAPI just above.
                    result = "是否使用API接收报警" ; 
                    break;
           }
           return result ; 
         }
     }
}
