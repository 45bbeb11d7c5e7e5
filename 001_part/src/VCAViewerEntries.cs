/*
 * Turns a JSON object of viewer settings into a list of ConfigInfo entries, each holding one
 * setting's value, its description text and the checks attached to that value.
 * GetVCAViewerAllConfigInfo drives the work: it parses the text, then for each key asks
 * GetVideoSource2Description for the description and GetVerificationType for the check list. It
 * keeps only keys that got a non-empty description. Both lookups switch on the same key constants,
 * so a key constant, its Description constant and its cases in the two switches must be kept in
 * step. Every member is static, and no state is kept between calls.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace 设备查找工具
{
    /// <summary>
    /// Each key constant is also the JSON property name both switches match on, and each has a
    /// paired Description constant whose text becomes ConfigInfo.Description.
    /// </summary>
    public class VCAViewerEntries
    {
        /// <summary>
        /// Each value equals its member name, and string switches compare case-sensitively, so a
        /// JSON key written as treeview1_backcolor matches nothing and is dropped from the result.
        /// </summary>
        public const string treeView1_BackColor = "treeView1_BackColor";
        public const string treeView1_ForeColor = "treeView1_ForeColor";
        public const string listView1_BackColor = "listView1_BackColor";
        public const string listView1_ForeColor = "listView1_ForeColor";
        public const string FontSystemSettings = "FontSystemSettings";
        public const string VideoPanel_BackColor = "VideoPanel_BackColor";
        public const string VideoPanel_ForeColor = "VideoPanel_ForeColor";
        public const string UcPTZ1_BackColor = "UcPTZ1_BackColor";
        public const string UcPTZ1_ForeColor = "UcPTZ1_ForeColor";
        /// <summary>
        /// Unlike the member name, the value contains a dot, so the JSON key that matches is
        /// ClientSettingsProvider.ServiceUri.
        /// </summary>
        public const string ClientSettingsProviderServiceUri = "ClientSettingsProvider.ServiceUri";
        public const string AlarmItemsCount = "AlarmItemsCount";
        public const string IsFullScreen = "IsFullScreen";
        public const string SolidorDotted = "SolidorDotted";
        public const string Alarmvoicemode = "Alarmvoicemode";
        /// <summary>
        /// IsFull is a separate key from IsFullScreen, with its own description, though both get
        /// the same IsNotNull and VerifyBool checks.
        /// </summary>
        public const string IsFull = "IsFull";
        public const string IsShowFullScreenBT = "IsShowFullScreenBT";
        public const string SplitScreen = "SplitScreen";
        public const string YuntaicontrolTime = "YuntaicontrolTime";
        public const string Pauseloop = "Pauseloop";
        public const string IsPauseloop = "IsPauseloop";
        public const string PausePictureTime = "PausePictureTime";
        public const string ValidaManagerProc = "ValidaManagerProc";
        public const string VRPEndPoint = "VRPEndPoint";
        public const string AlarmSoundFile = "AlarmSoundFile";
        public const string PullFlowType = "PullFlowType";
        public const string IsVerification = "IsVerification";
        public const string urlFaceEntry = "urlFaceEntry";
        public const string urlRulesManager = "urlRulesManager";
        public const string urlRetrieval = "urlRetrieval";

        /// <summary>
        /// The colour texts give an R,G,B triple as their example and the font text a name,size
        /// pair; GetVerificationType attaches only IsNotNull to these keys, so no check of that
        /// format is in their list.
        /// </summary>
        public const string treeView1_BackColorDescription = "树状图的背景色，例如：37,37,38";
        public const string treeView1_ForeColorDescription = "树状图的字体颜色，例如：255,255,255";
        public const string listView1_BackColorDescription = "报警信息显示栏的背景色，例如：37,37,38";
        public const string listView1_ForeColorDescription = "报警信息显示栏的字体颜色，例如：255,255,255";
        public const string FontSystemSettingsDescription = "全局字体设置设置，例如：宋体,12";
        public const string VideoPanel_BackColorDescription = "播放窗口的Panel容器的背景色，例如：0,0,0";
        public const string VideoPanel_ForeColorDescription = "播放窗口的Panel容器的字体颜色，例如：0,0,0";
        public const string UcPTZ1_BackColorDescription = "云台控制容器的背景色，例如：37,37,38";
        public const string UcPTZ1_ForeColorDescription = "云台控制容器的字体颜色，例如：255,255,255";
        /// <summary>
        /// This text is non-empty, so the ServiceUri key passes the filter in
        /// GetVCAViewerAllConfigInfo here, while both video source classes drop the same key.
        /// </summary>
        public const string ClientSettingsProviderServiceUriDescription = "暂无说明";
        public const string AlarmItemsCountDescription = "界面最多显示报警信息数";
        public const string IsFullScreenDescription = "是否全屏 true:全屏  false：不全屏";
        public const string SolidorDottedDescription = "框框实线or虚线  true:实线  false：虚线";
        public const string AlarmvoicemodeDescription = "报警语音模式  true:实时  false：等待";
        public const string IsFullDescription = "判断屏幕状态 不做配置";
        public const string IsShowFullScreenBTDescription = "是否显示退出全屏按钮";
        public const string SplitScreenDescription = "初始化分屏数量";
        public const string YuntaicontrolTimeDescription = "云台控制  时间（毫秒）";
        /// <summary>
        /// The text names modes 1, 2 and 3, but GetVerificationType attaches only IsNotNull and
        /// VerifyInt, so nothing in this class limits the value to that range.
        /// </summary>
        public const string PauseloopDescription = "报警停顿提醒模式 1关闭  2实时  3积累 ";
        public const string IsPauseloopDescription = "判断报警停顿提醒模式是否开启过true  关闭 false 不做配置";
        public const string PausePictureTimeDescription = "报警画面等待时间间隔";
        public const string ValidaManagerProcDescription = "验证服务器IP端口号 不要轻易更改";
        public const string VRPEndPointDescription = "资源池路径，例如：http://192.168.1.40:8081/1.0/";
        public const string AlarmSoundFileDescription = "报警声音文件存放路径";
        /// <summary>
        /// The numbered choices here (1 to 3, and 1 or 2 for IsVerification) are likewise checked
        /// only with VerifyInt, not against the listed values.
        /// </summary>
        public const string PullFlowTypeDescription = "拉流模式 1.VideoSource  2.VCAView  3.VideoSource+VCAView";
        public const string IsVerificationDescription = "是否需要验证 1.验证 2.不验证";
        public const string urlFaceEntryDescription = "人脸录入网页地址";
        public const string urlRulesManagerDescription = "规则管理网页地址";
        public const string urlRetrievalDescription = "报警检索网页地址";

        /// <summary>
        /// Builds one ConfigInfo per recognised key in ConfigStr, which must be a JSON object;
        /// malformed JSON makes Json.NET throw. The result follows the order in which the
        /// dictionary yields its keys, and any key without a description is skipped with no error.
        /// Example: {"SplitScreen":"4","Foo":"1"} gives a single entry with Name SplitScreen, Value
        /// 4, SplitScreenDescription, and the checks IsNotNull then VerifyInt; Foo has no
        /// description and is left out.
        /// </summary>
        public static List<ConfigInfo> GetVCAViewerAllConfigInfo(string ConfigStr)
        {
            List<ConfigInfo> AllConfigInfoList = new List<ConfigInfo>();
            // Every value is held as a string, and this method converts none of them, so numbers
            // and booleans stay in text form.
            var rethash = JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigStr);
            foreach (var item in rethash.Keys)
             {
                ConfigInfo info = new ConfigInfo();
                info.Name = item;
                info.Value = rethash[item];
                // Calls this class's own GetVideoSource2Description, not the method of that name
                // in VideoSource2Entries; it returns null for keys it does not list.
                info.Description = GetVideoSource2Description(item);
                // The check list is built even for keys that the filter below will drop; for a key
                // not in the switch it is an empty list, never null.
                info.VerificationTypeList = GetVerificationType(item);
                // Only this test decides which keys make it into the result: a new setting needs a
                // case in the description switch, and a case in GetVerificationType alone is not
                // enough.
                if (!string.IsNullOrEmpty(info.Description))
                {
                    AllConfigInfoList.Add(info);
                }
            }
            return AllConfigInfoList;
        }


        /// <summary>
        /// Maps a key to its Description constant with a case-sensitive switch; any other key, null
        /// included, falls to default and yields null.
        /// </summary>
        public static string GetVideoSource2Description(string name)
        {
            string Desc = null;
            switch (name)
            {
                case treeView1_BackColor:
                    Desc = treeView1_BackColorDescription;
                    break;
                case treeView1_ForeColor:
                    Desc = treeView1_ForeColorDescription;
                    break;
                case listView1_BackColor:
                    Desc = listView1_BackColorDescription;
                    break;
                case listView1_ForeColor:
                    Desc = listView1_ForeColorDescription;
                    break;
                case FontSystemSettings:
                    Desc = FontSystemSettingsDescription;
                    break;
                case VideoPanel_BackColor:
                    Desc = VideoPanel_BackColorDescription;
                    break;
                case VideoPanel_ForeColor:
                    Desc = VideoPanel_ForeColorDescription;
                    break;
                case UcPTZ1_BackColor:
                    Desc = UcPTZ1_BackColorDescription;
                    break;
                case UcPTZ1_ForeColor:
                    Desc = UcPTZ1_ForeColorDescription;
                    break;
                // The class qualifier changes nothing; this is the same constant as the
                // unqualified form and matches the dotted key.
                case VCAViewerEntries.ClientSettingsProviderServiceUri:
                    Desc = ClientSettingsProviderServiceUriDescription;
                    break;
                case AlarmItemsCount:
                    Desc = AlarmItemsCountDescription;
                    break;
                case IsFullScreen:
                    Desc = IsFullScreenDescription;
                    break;
                case SolidorDotted:
                    Desc = SolidorDottedDescription;
                    break;
                case Alarmvoicemode:
                    Desc = AlarmvoicemodeDescription;
                    break;
                case IsFull:
                    Desc = IsFullDescription;
                    break;
                case IsShowFullScreenBT:
                    Desc = IsShowFullScreenBTDescription;
                    break;
                case SplitScreen:
                    Desc = SplitScreenDescription;
                    break;
                case YuntaicontrolTime:
                    Desc = YuntaicontrolTimeDescription;
                    break;
                case Pauseloop:
                    Desc = PauseloopDescription;
                    break;
                case IsPauseloop:
                    Desc = IsPauseloopDescription;
                    break;
                case PausePictureTime:
                    Desc = PausePictureTimeDescription;
                    break;
                case ValidaManagerProc:
                    Desc = ValidaManagerProcDescription;
                    break;
                case VRPEndPoint:
                    Desc = VRPEndPointDescription;
                    break;
                case AlarmSoundFile:
                    Desc = AlarmSoundFileDescription;
                    break;
                case PullFlowType:
                    Desc = PullFlowTypeDescription;
                    break;
                case IsVerification:
                    Desc = IsVerificationDescription;
                    break;
                case urlFaceEntry:
                    Desc = urlFaceEntryDescription;
                    break;
                case urlRulesManager:
                    Desc = urlRulesManagerDescription;
                    break;
                case urlRetrieval:
                    Desc = urlRetrievalDescription;
                    break;
                // An unlisted key leaves Desc null, and that null is what makes
                // GetVCAViewerAllConfigInfo leave the key out.
                default:
                    break;
            }
            return Desc;
        }


        /// <summary>
        /// Returns a new list of checks for a key, with the presence check first and a format check
        /// second where there is one. A key not listed here gets an empty list, so a setting added
        /// only to the description switch would come back with no checks at all.
        /// </summary>
        public static List<VerificationType> GetVerificationType(string name)
        {
            List<VerificationType> VerificationTypeList = new List<VerificationType>();
            switch (name)
            {
                // The colour and font keys get only IsNotNull; their R,G,B or name,size text has
                // no format check attached.
                case treeView1_BackColor:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                case treeView1_ForeColor:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                case listView1_BackColor:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                case listView1_ForeColor:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                case FontSystemSettings:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                case VideoPanel_BackColor:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                case VideoPanel_ForeColor:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                case UcPTZ1_BackColor:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                case UcPTZ1_ForeColor:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    break;
                // In this class only this key gets IsNull rather than IsNotNull, and it gets no
                // format check.
                case VCAViewerEntries.ClientSettingsProviderServiceUri:
                    VerificationTypeList.Add(VerificationType.IsNull);
                    break;
                case AlarmItemsCount:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case IsFullScreen:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyBool);
                    break;
                case SolidorDotted:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyBool);
                    break;
                case Alarmvoicemode:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyBool);
                    break;
                case IsFull:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyBool);
                    break;
                case IsShowFullScreenBT:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyBool);
                    break;
                case SplitScreen:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case YuntaicontrolTime:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                // Pauseloop gets only VerifyInt, so the 1-to-3 mode range in its description is
                // not part of this list.
                case Pauseloop:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case IsPauseloop:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyBool);
                    break;
                case PausePictureTime:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case ValidaManagerProc:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    // An address with its port: no check of a single format fits it.
                    VerificationTypeList.Add(VerificationType.NotVerified);
                    break;
                case VRPEndPoint:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyURL);
                    break;
                // AlarmSoundFile is the only key in this class checked with VerifyPath.
                case AlarmSoundFile:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyPath);
                    break;
                case PullFlowType:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                case IsVerification:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyInt);
                    break;
                // The three web page address keys get the same two checks as VRPEndPoint:
                // IsNotNull, then VerifyURL.
                case urlFaceEntry:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyURL);
                    break;
                case urlRulesManager:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyURL);
                    break;
                case urlRetrieval:
                    VerificationTypeList.Add(VerificationType.IsNotNull);
                    VerificationTypeList.Add(VerificationType.VerifyURL);
                    break;
                // An unmatched key leaves the list empty, and the empty list is returned as it is.
                default:
                    break;
            }
            return VerificationTypeList;
        }

    }
}
