/*
 * Turns a JSON object of video source settings into ConfigInfo entries that pair each recognised
 * key's value with a description and a list of value checks. GetVideoSourceAllConfigInfo parses
 * the text and, key by key, calls GetVideoSourceDescription and GetVerificationType. It keeps an
 * entry only when its description is non-empty. Besides the keys declared as constants, the
 * description switch also takes a literal OSS key, which has no constant and no case in
 * GetVerificationType. All members are static and share no state.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace 设备查找工具
{
    public class VideoSourceEntries
    {
        /// <summary>
        /// The key constants have the same values as those in VideoSource2Entries, which also
        /// matches FrameInterval through this class. Each value equals its member name except the
        /// dotted ClientSettingsProviderServiceUri.
        /// </summary>
        public const string Host = "Host";
        public const string Port = "Port";
        public const string MaxBufferSize = "MaxBufferSize";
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
        /// The default of 5000 and ceiling of 100,000 in this text are not enforced by the checks
        /// here, which are IsNull and VerifyInt only.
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
        /// The text says zero or unset falls back to a default, and no check attached in this class
        /// rejects 0.
        /// </summary>
        public const string RestartTimeDescription = "设置VideoSource在SVS子进程多长时间连续没有更新共享内存中的数据时，关闭并重启子进程。时间单位：分钟(不能设置为0，如未设置或设置为0，则默认为1)。当是单进程时，设置VideoSource在连续多长时间断开视频时，关闭VideoSource。时间单位：分钟(不能设置为0，如未设置或设置为0，则默认为5)";
        public const string IsMultiProgressDescription = "设置VideoSource是否使用多进程 （true:使用；false：不使用）";
        public const string RestartCountDescription = "当是单进程时，设置VideoSource在多少设备没有视频数据时，关闭VideoSource。(不能设置为0，如未设置或设置为0，则默认为1)";
        /// <summary>
        /// Being empty, this text fails the IsNullOrEmpty test, so GetVideoSourceAllConfigInfo
        /// leaves the ServiceUri key out of its result.
        /// </summary>
        public const string ClientSettingsProviderServiceUriDescription = "";
        /// <summary>
        /// VideoSource2Entries reads this pair for its own FrameInterval case, so changing the key
        /// or text here changes that class as well.
        /// </summary>
        public const string FrameIntervalDescription = "设置文件播放接口的帧间隔(单位:毫秒)，如设置值<=0,则以视频文件的原始帧率播放";
        /// <summary>
        /// Parses ConfigStr as a JSON object (Json.NET throws on malformed JSON) and returns one
        /// ConfigInfo per key with a non-empty description, in the dictionary's key order. Example:
        /// {"OSS":"b","Host":"h","Z":"1"} yields OSS with an empty check list and Host with IsNull;
        /// Z has no description and is skipped.
        /// </summary>
        public static List<ConfigInfo> GetVideoSourceAllConfigInfo(string ConfigStr)
        {
            List<ConfigInfo> AllConfigInfoList = new List<ConfigInfo>();
            var rethash = JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigStr);
             foreach (var item in rethash.Keys)
             {
                ConfigInfo info = new ConfigInfo();
                info.Name = item;
                info.Value = rethash[item];
                // The description comes from GetVideoSourceDescription, which, unlike the
                // VideoSource2Entries lookup, also knows the OSS key.
                info.Description = GetVideoSourceDescription(item);
                info.VerificationTypeList = GetVerificationType(item);
                // Keys with a null or empty description are dropped here, which removes both
                // unknown keys and ServiceUri.
                if (!string.IsNullOrEmpty(info.Description))
                {
                    AllConfigInfoList.Add(info);
                }
            }
            return AllConfigInfoList;
        }
        /// <summary>
        /// Maps a key to its description text with a case-sensitive switch; null or an unlisted key
        /// yields null.
        /// </summary>
        public static string GetVideoSourceDescription(string name)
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
                // Qualified with this class's own name, so it is the same constant as the
                // unqualified FrameInterval.
                case VideoSourceEntries.FrameInterval:
                    Desc = VideoSourceEntries.FrameIntervalDescription;
                    break;
                case ClientSettingsProviderServiceUri:
                    Desc = ClientSettingsProviderServiceUriDescription;
                    break;
                // OSS is matched by a literal with an inline description and no constant.
                // GetVerificationType has no OSS case, so an OSS entry is returned with an empty
                // check list.
                case "OSS":
                    Desc = "存储桶地址";
                    break;
                default:
                    break;
            }
            return Desc;
        }


        /// <summary>
        /// Builds a new check list per key, with the presence check first and a format check second
        /// where one applies. Keys without a case, OSS among them, get an empty list rather than
        /// null.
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
                case AppKey:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                case SecretKey:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                case UserId:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                // SafeKey is the only connection or account key that starts with IsNotNull instead
                // of IsNull, and it has no format check.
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
                case VideoSourceEntries.FrameInterval:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case ClientSettingsProviderServiceUri:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                // Unlisted keys, including OSS, fall through here, and the list is returned empty.
                default:
                    break;
            }
            return VerificationTypeList;
        }

    }
}
