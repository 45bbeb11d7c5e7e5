/*
 * Turns a JSON object of video source settings into ConfigInfo entries, each pairing a key's value
 * with its description text and a list of value checks. GetVideoSource2AllConfigInfo parses the
 * text and, for each key, calls GetVideoSource2Description and GetVerificationType. It keeps only
 * keys whose description is non-empty. The keys and texts repeat those of VideoSourceEntries, and
 * FrameInterval is matched through that class's constants, so the two classes are tied together.
 * All members are static and share no state.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace 设备查找工具
{
    public class VideoSource2Entries
    {
        /// <summary>
        /// Each key's value equals its member name, except ClientSettingsProviderServiceUri, which
        /// contains a dot; both switches compare these case-sensitively.
        /// </summary>
        public const string Host = "Host";
        public const string Port = "Port";
        public const string MaxBufferSize = "MaxBufferSize";
        /// <summary>
        /// The key is MaxConnectCout exactly as written here, and the JSON must use that same
        /// spelling to be matched.
        /// </summary>
        public const string MaxConnectCout = "MaxConnectCout";
        public const string AuthAddr = "AuthAddr";
        public const string PlatformAddr = "PlatformAddr";
        public const string ApiUrl = "ApiUrl";
        public const string PhoneNumber = "PhoneNumber";
        public const string AppKey = "AppKey";
        public const string SecretKey = "SecretKey";
        public const string UserId = "UserId";
        public const string SafeKey = "SafeKey";
        public const string AccessToken = "AccessToken";
        public const string VRPEndPoint = "VRPEndPoint";
        public const string RestartTime = "RestartTime";
        public const string IsMultiProgress = "IsMultiProgress";
        public const string RestartCount = "RestartCount";
        public const string ClientSettingsProviderServiceUri = "ClientSettingsProvider.ServiceUri";
        public const string FrameInterval = "FrameInterval";
        public const string HostDescription = "IP或HOST（any表示绑定所有本地IP）";
        public const string PortDescription = "端口";
        public const string MaxBufferSizeDescription = "数据包最大缓冲区";
        /// <summary>
        /// The text gives a default of 5000 and a ceiling of 100,000, but GetVerificationType
        /// attaches only IsNull and VerifyInt, so no range is part of this key's checks.
        /// </summary>
        public const string MaxConnectCoutDescription = "最大连接数，按实际情况而设，太大内存占用太多，太小连接不够用 默认5000，最大可以设置 10万";
        public const string AuthAddrDescription = "认证域名使用默认";
        public const string PlatformAddrDescription = "平台域名使用默认";
        public const string ApiUrlDescription = "HTTP请求接口地址";
        public const string PhoneNumberDescription = "注册的手机号码帐号";
        public const string AppKeyDescription = "AppKey";
        public const string SecretKeyDescription = "AppKey";
        public const string UserIdDescription = "用户ID自定义";
        public const string SafeKeyDescription = "设备验证码默认,无验证码使用ABCDE";
        public const string AccessTokenDescription = "向平台申请的AppKey";
        public const string VRPEndPointDescription = "资源池Url";
        /// <summary>
        /// The text says that zero or an unset value falls back to a default; this class attaches
        /// only IsNotNull and VerifyInt, so nothing here rejects 0.
        /// </summary>
        public const string RestartTimeDescription = "设置VideoSource在SVS子进程多长时间连续没有更新共享内存中的数据时，关闭并重启子进程。时间单位：分钟(不能设置为0，如未设置或设置为0，则默认为1)。当是单进程时，设置VideoSource在连续多长时间断开视频时，关闭VideoSource。时间单位：分钟(不能设置为0，如未设置或设置为0，则默认为5)";
        public const string IsMultiProgressDescription = "设置VideoSource是否使用多进程 （true:使用；false：不使用）";
        public const string RestartCountDescription = "当是单进程时，设置VideoSource在多少设备没有视频数据时，关闭VideoSource。(不能设置为0，如未设置或设置为0，则默认为1)";
        /// <summary>
        /// This empty text fails the IsNullOrEmpty test in GetVideoSource2AllConfigInfo, so the
        /// ServiceUri key never appears in that method's result.
        /// </summary>
        public const string ClientSettingsProviderServiceUriDescription = "";
        /// <summary>
        /// The text allows zero or negative values, which mean the file's own frame rate, so the
        /// only check attached is VerifyInt, with no lower bound.
        /// </summary>
        public const string FrameIntervalDescription = "设置文件播放接口的帧间隔(单位:毫秒)，如设置值<=0,则以视频文件的原始帧率播放";
        /// <summary>
        /// Parses ConfigStr as a JSON object (malformed JSON makes Json.NET throw) and returns one
        /// ConfigInfo per key with a non-empty description, in the order the dictionary yields its
        /// keys. Example: {"Port":"9000","SafeKey":"k","X":"1"} yields Port with IsNull then
        /// VerifyInt, and SafeKey with IsNotNull; X has no description and is skipped.
        /// </summary>
        public static List<ConfigInfo> GetVideoSource2AllConfigInfo(string ConfigStr)
        {
            List<ConfigInfo> AllConfigInfoList = new List<ConfigInfo>();
            var rethash = JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigStr);
            foreach (var item in rethash.Keys)
            {
                ConfigInfo info = new ConfigInfo();
                info.Name = item;
                // Values are held as strings, and this method does no conversion or checking of
                // its own; the checks are only attached as a list.
                info.Value = rethash[item];
                info.Description = GetVideoSource2Description(item);
                info.VerificationTypeList = GetVerificationType(item);
                // Only this test decides which keys are kept, so a new key needs a case in
                // GetVideoSource2Description; a case in GetVerificationType alone leaves it out.
                if (!string.IsNullOrEmpty(info.Description))
                {
                    AllConfigInfoList.Add(info);
                }
            }
            return AllConfigInfoList;
        }
        /// <summary>
        /// Maps a key to its description text with a case-sensitive switch; null or any unlisted
        /// key falls to default and gives null.
        /// </summary>
        public static string GetVideoSource2Description(string name)
        {
            string Desc = null;
            switch (name)
            {
                case Host:
                    Desc = HostDescription;
                    break;
                case Port:
                    Desc = PortDescription;
                    break;
                case MaxBufferSize:
                    Desc = MaxBufferSizeDescription;
                    break;
                case MaxConnectCout:
                    Desc = MaxConnectCoutDescription;
                    break;
                case AuthAddr:
                    Desc = AuthAddrDescription;
                    break;
                case PlatformAddr:
                    Desc = PlatformAddrDescription;
                    break;
                case ApiUrl:
                    Desc = ApiUrlDescription;
                    break;
                case PhoneNumber:
                    Desc = PhoneNumberDescription;
                    break;
                case AppKey:
                    Desc = AppKeyDescription;
                    break;
                case SecretKey:
                    Desc = SecretKeyDescription;
                    break;
                case UserId:
                    Desc = UserIdDescription;
                    break;
                case SafeKey:
                    Desc = SafeKeyDescription;
                    break;
                case AccessToken:
                    Desc = AccessTokenDescription;
                    break;
                case VRPEndPoint:
                    Desc = VRPEndPointDescription;
                    break;
                case RestartTime:
                    Desc = RestartTimeDescription;
                    break;
                case IsMultiProgress:
                    Desc = IsMultiProgressDescription;
                    break;
                case RestartCount:
                    Desc = RestartCountDescription;
                    break;
                // This case uses VideoSourceEntries' FrameInterval pair, whose strings equal this
                // class's own, so an edit to VideoSourceEntries would change the result here as
                // well.
                case VideoSourceEntries.FrameInterval:
                    Desc = VideoSourceEntries.FrameIntervalDescription;
                    break;
                case ClientSettingsProviderServiceUri:
                    Desc = ClientSettingsProviderServiceUriDescription;
                    break;
                default:
                    break;
            }
            return Desc;
        }


        /// <summary>
        /// Builds a new check list per key, with the presence check first. Host through
        /// AccessToken, except SafeKey, along with VRPEndPoint and ServiceUri, start with IsNull.
        /// SafeKey and the restart, process and frame keys start with IsNotNull. An unlisted key
        /// gets an empty list.
        /// </summary>
        public static List<VerificationType> GetVerificationType(string name)
        {
            List<VerificationType> VerificationTypeList = new List<VerificationType>();
            switch (name)
            {
                case Host:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                case Port:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case MaxBufferSize:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case MaxConnectCout:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case AuthAddr:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    VerificationTypeList.Add(VerificationType.VerifyURL);
                    break;
                case PlatformAddr:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    VerificationTypeList.Add(VerificationType.VerifyURL);
                    break;
                case ApiUrl:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    VerificationTypeList.Add(VerificationType.VerifyURL);
                    break;
                // PhoneNumber is the only key in this class checked with VerifyPhone.
                case PhoneNumber:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    VerificationTypeList.Add(VerificationType.VerifyPhone);
                    break;
                // AppKey, SecretKey, UserId and AccessToken get only the presence check and no
                // format check.
                case AppKey:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                case SecretKey:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                case UserId:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                case SafeKey:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                case AccessToken:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                case VRPEndPoint:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    VerificationTypeList.Add(VerificationType.VerifyURL);
                    break;
                case RestartTime:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case IsMultiProgress:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyBool);
                    break;
                case RestartCount:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                // Matched through VideoSourceEntries' constant, as in the description switch
                // above.
                case VideoSourceEntries.FrameInterval:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case ClientSettingsProviderServiceUri:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                default:
                    break;
            }
            return VerificationTypeList;
        }

    }
}
