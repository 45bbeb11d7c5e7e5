/*
 * Turns a flat JSON object of server settings into a list of ConfigInfo rows that an editor can
 * show and check, and holds the fixed set of setting keys that drives this.
 * GetVCAServerAllConfigInfo parses the JSON into a string-to-string dictionary. For each key it
 * asks GetVCAServerDescription for the help text and GetVerificationType for the list of checks.
 * Both lookups switch on the same key constants, so a key is known only if it matches one of those
 * constants exactly, case included. Keys with no description are left out of the result, so the
 * description switch decides which settings the editor sees. The class holds no state: all members
 * are static methods or constants, and the calls need no order.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace 设备查找工具
{
    /// <summary>
    /// Static lookup class keyed by setting name. Each key constant has a matching Description
    /// constant and a case in both switch statements below. A new setting has to be added in all
    /// four places. A key missing from the description switch is dropped from
    /// GetVCAServerAllConfigInfo's result, and a key missing from the verification switch comes
    /// back with an empty check list.
    /// </summary>
    public class VCAServerEntries
    {
        #region 实体数据列名

        /// <summary>
        /// Key names as they appear in the configuration JSON. Each constant's value is spelled
        /// exactly like its identifier, so the JSON key and the C# name are interchangeable. This
        /// first group covers the database connection, color analysis, debug alarm saving, and the
        /// category engine server's address, port, default confidence and fallback sending.
        /// </summary>
        public const string ConnectionString = "ConnectionString";
        public const string IsOpenColorSearch = "IsOpenColorSearch";
        public const string IsOpenCategoryEngineServer = "IsOpenCategoryEngineServer";
        public const string IsSaveDebugAlarmInfo = "IsSaveDebugAlarmInfo";
        public const string CategoryEngineServerIP = "CategoryEngineServerIP";
        public const string CategoryEngineServerPort = "CategoryEngineServerPort";
        public const string CategoryConfidence = "CategoryConfidence";
        /// <summary>
        /// Per its description, decides whether an alarm is still sent to clients when the category
        /// server has crashed or is not running.
        /// </summary>
        public const string IsSend = "IsSend";

        /// <summary>
        /// Category rules come in per-detection sets. An XIncludeType key lists types that must be
        /// present, a NotXIncludeType key lists types that must be absent, and most detections also
        /// have an IsOpenXCoincidence key that turns on overlap checking. The descriptions give the
        /// list format as types separated by commas, each followed by ':' and that type's
        /// confidence value.
        /// </summary>
        public const string OvercrowdingIncludeType = "OvercrowdingIncludeType";
        public const string NotOvercrowdingIncludeType = "NotOvercrowdingIncludeType";
        public const string NotFireWorksIncludeType = "NotFireWorksIncludeType";
        public const string FireWorksIncludeType = "FireWorksIncludeType";
        /// <summary>
        /// Per the descriptions, a coincidence value may carry a threshold after a colon.
        /// "True:0.5" passes the category check when the overlap area divided by the alarm box area
        /// is at least 0.5. For example, an overlap of 30 on a box of 50 gives 0.6 and passes.
        /// </summary>
        public const string IsOpenFireWorksCoincidence = "IsOpenFireWorksCoincidence";
        /// <summary>
        /// Only the fire and smoke detection has this key. Its description says it decides whether
        /// an alarm is still sent when the category result is null or no target passes.
        /// </summary>
        public const string IsNullSendFireWorksIncludeType = "IsNullSendFireWorksIncludeType";
        public const string HelmetIncludeType = "HelmetIncludeType";
        public const string NotHelmetIncludeType = "NotHelmetIncludeType";
        public const string IsOpenHelmetCoincidence = "IsOpenHelmetCoincidence";
        /// <summary>
        /// Only the two helmet detections have an extend-upward flag; per the description, it
        /// stretches the alarm target box.
        /// </summary>
        public const string IsExtendUpwardHelmet = "IsExtendUpwardHelmet";
        public const string Helmet2IncludeType = "Helmet2IncludeType";
        public const string NotHelmet2IncludeType = "NotHelmet2IncludeType";
        public const string IsOpenHelmet2Coincidence = "IsOpenHelmet2Coincidence";
        public const string IsExtendUpwardHelmet2 = "IsExtendUpwardHelmet2";
        public const string VehicleStayIncludeType = "VehicleStayIncludeType";
        public const string NotVehicleStayIncludeType = "NotVehicleStayIncludeType";
        public const string IsOpenVehicleStayCoincidence = "IsOpenVehicleStayCoincidence";
        public const string LimitHighIncludeType = "LimitHighIncludeType";
        public const string NotLimitHighIncludeType = "NotLimitHighIncludeType";
        public const string IsOpenLimitHighCoincidence = "IsOpenLimitHighCoincidence";
        public const string LiftFloorIncludeType = "LiftFloorIncludeType";
        public const string NotLiftFloorIncludeType = "NotLiftFloorIncludeType";
        public const string IsOpenLiftFloorCoincidence = "IsOpenLiftFloorCoincidence";
        public const string IntrusionDetectionIncludeType = "IntrusionDetectionIncludeType";
        public const string NotIntrusionDetectionIncludeType = "NotIntrusionDetectionIncludeType";
        public const string IsOpenIntrusionDetectionCoincidence = "IsOpenIntrusionDetectionCoincidence";
        public const string FallIncludeType = "FallIncludeType";
        public const string NotFallIncludeType = "NotFallIncludeType";
        public const string IsOpenFallCoincidence = "IsOpenFallCoincidence";
        /// <summary>
        /// Single-person alert keys break the naming pattern: they end in AlertType rather than
        /// IncludeType, and there is no coincidence key for them. Overcrowding likewise has no
        /// coincidence key.
        /// </summary>
        public const string SingleAlertType = "SingleAlertType";
        public const string NotSingleAlertType = "NotSingleAlertType";

        /// <summary>
        /// General keys follow: screenshot cropping, the resource pool, cruising over presets,
        /// alarm send windows, relays, voice, error mail, parent and child server links, overlays,
        /// and database limits.
        /// </summary>
        public const string IsScreenshots = "IsScreenshots";
        public const string ScreenshotWidth = "ScreenshotWidth";
        public const string ScreenshotHeight = "ScreenshotHeight";
        public const string VRPUrl = "VRPUrl";
        public const string IsCruise = "IsCruise";
        /// <summary>
        /// Per the descriptions, cruise start and stop are times of day on a 24-hour clock with
        /// minute resolution.
        /// </summary>
        public const string CruiseStartTime = "CruiseStartTime";
        public const string CruiseStopTime = "CruiseStopTime";
        public const string CruiseInterval = "CruiseInterval";
        public const string MaxPreset = "MaxPreset";
        public const string IsPTZScreenshot = "IsPTZScreenshot";
        public const string IsOpenLogic = "IsOpenLogic";
        /// <summary>
        /// Per its description, a value of 0 or less turns off the minimum spacing between alarms
        /// on the same analysis device and channel.
        /// </summary>
        public const string MinIntervalTime = "MinIntervalTime";
        public const string AllFeedScreenshots = "AllFeedScreenshots";
        public const string ScreenshotsIntervals = "ScreenshotsIntervals";
        /// <summary>
        /// Per the descriptions, alarms outside the window from start to stop are neither sent to
        /// clients nor classified.
        /// </summary>
        public const string AlarmStartSendTime = "AlarmStartSendTime";
        public const string AlarmStopSendTime = "AlarmStopSendTime";
        /// <summary>
        /// Relay group. ComPort and ComPort2 each name a serial port for one relay; the
        /// descriptions give channels 1 to 8 to the first and 9 to 16 to the second.
        /// ComDurationTime is the number of seconds a closed relay stays closed before it opens on
        /// its own.
        /// </summary>
        public const string IsUseRelay = "IsUseRelay";
        public const string RelayType = "RelayType";
        public const string ComPort = "ComPort";
        public const string ComPort2 = "ComPort2";
        public const string ComDurationTime = "ComDurationTime";
        public const string IsPlayVoice = "IsPlayVoice";
        /// <summary>
        /// Error-mail keys. All five are marked IsNull only in GetVerificationType, so mail can be
        /// left unset.
        /// </summary>
        public const string EmailAccount = "EmailAccount";
        public const string EmailPwd = "EmailPwd";
        public const string EmailHost = "EmailHost";
        public const string EmailSubject = "EmailSubject";
        public const string MailToArray = "MailToArray";
        /// <summary>
        /// ChildServer marks this server as a child. ParentServerIP and ParentServerPort give the
        /// upper server, and per its description the IP key also accepts a domain name.
        /// </summary>
        public const string ChildServer = "ChildServer";
        public const string ParentServerIP = "ParentServerIP";
        public const string ParentServerPort = "ParentServerPort";
        public const string IsAddLayout = "IsAddLayout";
        public const string IsAddSortLogo = "IsAddSortLogo";
        public const string IsOpenPureOC = "IsOpenPureOC";
        public const string IsOpenVrp = "IsOpenVrp";
        /// <summary>
        /// Per its description, -1 removes the cap on the number of alarm tables kept in the
        /// database.
        /// </summary>
        public const string MaxDatabaseCount = "MaxDatabaseCount";
        public const string IsSaveNonAlarmImage = "IsSaveNonAlarmImage";

        #endregion

        #region 实体数据列描述

        /// <summary>
        /// Help text shown beside each key. Every one of these strings is non-empty, and
        /// GetVCAServerAllConfigInfo relies on that to keep the matching key in its result.
        /// </summary>
        public const string ConnectionStringDescription = "数据库连接字符串";
        public const string IsOpenColorSearchDescription = "是否开启颜色分析（true：分析；false：不分析；）";
        public const string IsSaveDebugAlarmInfoDescription = "是否保存DebugAlarm数据（true：保存；false：不保存）";
        public const string IsOpenCategoryEngineServerDescription = "是否开启分类模块（true：开启；false：关闭；）";
        public const string CategoryEngineServerIPDescription = "分类服务器IP/域名";
        public const string CategoryEngineServerPortDescription = "分类服务器端口";
        public const string CategoryConfidenceDescription = "设置分类目标的默认置信值";
        public const string IsSendDescription = "分类服务器崩溃或没有运行时，发生报警后是否向客户端发送报警（true：发送；false：不发送；）";

        /// <summary>
        /// These descriptions state the list format the category rules expect. GetVerificationType
        /// marks these keys IsNull only, so nothing in this class checks that format.
        /// </summary>
        public const string OvercrowdingIncludeTypeDescription = "分类_人岗超员检测_必须包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string NotOvercrowdingIncludeTypeDescription = "分类_人岗超员检测_必须不包括类型（用‘，’隔开,':'后面是设置该类型的信任值）";
        public const string NotFireWorksIncludeTypeDescription ="分类_烟火检测_必须不包括类型（用‘，’隔开,':'后面是设置该类型的信任值）";
        public const string FireWorksIncludeTypeDescription = "分类_烟火检测_必须包括类型（用‘，’隔开,':'后面是设置该类型的信任值）";
        public const string IsOpenFireWorksCoincidenceDescription = "分类_烟火检测_是否开启重合度判断（开启：true；不开启：false。如为\"True:0.5\",表示\"重合度/报警目标框面积>=0.5\"通过分类判断）";
        public const string IsNullSendFireWorksIncludeTypeDescription = "分类_烟火检测_分类返回目标为null或没有目标通过检测时，是否发送报警给客户端（true：发送；false：不发送；）";
        public const string HelmetIncludeTypeDescription ="分类_安全帽检测1_必须包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string NotHelmetIncludeTypeDescription ="分类_安全帽检测1_必须不包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string IsOpenHelmetCoincidenceDescription ="分类_安全帽检测1_是否开启重合度判断（开启：true；不开启：false。如为\"True:0.5\",表示\"重合度/报警目标框面积>=0.5\"通过分类判断）";
        public const string IsExtendUpwardHelmetDescription = "分类_安全帽检测1_是否延伸报警目标框（延伸：true；不延伸：false；）";
        public const string Helmet2IncludeTypeDescription ="分类_安全帽检测2_必须包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string NotHelmet2IncludeTypeDescription = "分类_安全帽检测2_必须不包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string IsOpenHelmet2CoincidenceDescription ="分类_安全帽检测2_是否开启重合度判断（开启：true；不开启：false。如为\"True:0.5\",表示\"重合度/报警目标框面积>=0.5\"通过分类判断）";
        public const string IsExtendUpwardHelmet2Description = "分类_安全帽检测2_是否延伸报警目标框（延伸：true；不延伸：false；）";
        public const string VehicleStayIncludeTypeDescription ="分类_停车检测_必须包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string NotVehicleStayIncludeTypeDescription ="分类_停车检测_必须不包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string IsOpenVehicleStayCoincidenceDescription ="分类_停车检测_是否开启重合度判断（开启：true；不开启：false。如为\"True:0.5\",表示\"重合度/报警目标框面积>=0.5\"通过分类判断）";
        public const string LimitHighIncludeTypeDescription ="分类_限高绊线检测_必须包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string NotLimitHighIncludeTypeDescription ="分类_限高绊线检测_必须不包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string IsOpenLimitHighCoincidenceDescription ="分类_限高绊线检测_是否开启重合度判断（开启：true；不开启：false。如为\"True:0.5\",表示\"重合度/报警目标框面积>=0.5\"通过分类判断）";
        public const string LiftFloorIncludeTypeDescription ="分类_地板滞留检测_必须包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string NotLiftFloorIncludeTypeDescription ="分类_地板滞留检测_必须不包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string IsOpenLiftFloorCoincidenceDescription ="分类_地板滞留检测_是否开启重合度判断（开启：true；不开启：false。如为\"True:0.5\",表示\"重合度/报警目标框面积>=0.5\"通过分类判断）";
        public const string IntrusionDetectionIncludeTypeDescription="分类_入侵_必须包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string NotIntrusionDetectionIncludeTypeDescription ="分类_入侵_必须不包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string IsOpenIntrusionDetectionCoincidenceDescription="分类_入侵_是否开启重合度判断（开启：true；不开启：false。如为\"True:0.5\",表示\"重合度/报警目标框面积>=0.5\"通过分类判断）";
        public const string FallIncludeTypeDescription ="分类_摔倒_必须包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string NotFallIncludeTypeDescription ="分类_摔倒_必须不包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string IsOpenFallCoincidenceDescription ="分类_摔倒_是否开启重合度判断（开启：true；不开启：false。如为\"True:0.5\",表示\"重合度/报警目标框面积>=0.5\"通过分类判断）";
        public const string SingleAlertTypeDescription ="分类_单人预警_必须包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";
        public const string NotSingleAlertTypeDescription = "分类_单人预警_必须不包括类型（用‘，’隔开,':'后面是设置该类型的置信值）";

        public const string IsScreenshotsDescription = "分类_是否截取目标框位置图片进行分析（True：截取；False：不截取；）";
        /// <summary>
        /// Per these descriptions, a width or height of 0 or less falls back to the alarm box's own
        /// size. For example, width 0 and height 200 on a 120 by 80 box give a 120 by 200 crop.
        /// </summary>
        public const string ScreenshotWidthDescription = "分类_如开启截图_发送截图的宽（值<=0,则截图的宽为报警目标框的宽）";
        public const string ScreenshotHeightDescription = "分类_如开启截图_发送截图的高（值<=0,则截图的高为报警目标框的高）";
        
        public const string VRPUrlDescription = "资源池Url";
        public const string IsCruiseDescription = "是否开启轮巡（True：开启[从VCAServer开启到关闭，一直进行所有通道的轮巡]；False：不开启；）";
        /// <summary>
        /// Cruise times use a 24-hour clock to the minute, and CruiseInterval is in seconds, so 30
        /// means a 30-second cruise interval.
        /// </summary>
        public const string CruiseStartTimeDescription ="轮巡开始时间（24小时制，最小单位：分钟）";
        public const string CruiseStopTimeDescription = "轮巡结束时间（24小时制，最小单位：分钟）";
        public const string CruiseIntervalDescription = "轮巡间隔（单位：秒）";
        public const string MaxPresetDescription = "最大预置位编号";
        public const string IsPTZScreenshotDescription = "是否在轮巡开启时，对当前预置位进行截图（该截图会保存在指定路径中\"PTZScreenshot\\\"）";
        /// <summary>
        /// Per its description, turning this on lets each preset send only one alarm while
        /// cruising, and the configured alarm interval then has no effect.
        /// </summary>
        public const string IsOpenLogicDescription = "是否开启在轮巡下，每个预置位只发送一次报警给客户端逻辑(开启后设置的报警间隔时间将无效)。True：开启；False：关闭；";
        public const string MinIntervalTimeDescription = "设置同一分析设备和通道下，报警(通过分类服务)间隔的最小时间,单位：秒(当设置的值<= 0时，相应逻辑无效！)";
        /// <summary>
        /// Per these descriptions, timed channel screenshots run only while cruising is off, and
        /// ScreenshotsIntervals sets their spacing in seconds.
        /// </summary>
        public const string AllFeedScreenshotsDescription = "轮巡未开启时，是否定时获取各个通道截图（该截图会保存在指定路径中\"PTZScreenshot\\\"）True：开启；False：关闭；";
        public const string ScreenshotsIntervalsDescription = "设置获取各个通道截图的间隔时间，单位：秒";
        public const string AlarmStartSendTimeDescription ="报警开始发送时间（24小时制，最小单位：分钟；[设置时间段，在时间段外发生的报警不发送给客户端，并且不执行分类]）";
        public const string AlarmStopSendTimeDescription ="报警结束发送时间（24小时制，最小单位：分钟；[设置时间段，在时间段外发生的报警不发送给客户端，并且不执行分类]）";
        public const string IsUseRelayDescription = "继电器开关（True：使用继电器；False：不使用继电器；）";
        /// <summary>
        /// The relay model is free text that GetVerificationType checks only for presence. The
        /// description lists the two models supported.
        /// </summary>
        public const string RelayTypeDescription = "继电器型号（目前支持“EasyRun”和“XunDa”）";
        public const string ComPortDescription = "继电器1的COM号（负责分析通道的1-8通道）";
        public const string ComPort2Description = "继电器1的COM号（负责分析通道的9-16通道）";
        public const string ComDurationTimeDescription ="继电器自动断开的超时时间（闭合多长时间后自动断开），单位：秒";
        public const string IsPlayVoiceDescription = "视频设备是否播放语音（目前支持“Hik”）";

        public const string EmailAccountDescription = "错误信息邮件发送者";
        public const string EmailPwdDescription = "错误信息邮件发送者密码";
        public const string EmailHostDescription = "SMTP邮件服务器";
        public const string EmailSubjectDescription = "错误信息邮件标题";
        /// <summary>
        /// Per the description, recipients are separated by semicolons with no trailing semicolon.
        /// Nothing in this class splits or checks the addresses.
        /// </summary>
        public const string MailToArrayDescription = "收件人地址(多人用‘;’隔开,最后面不要有; alice@mail.example;bob@mail.example;carol@mail.example)"; 
        public const string ChildServerDescription = "是否设置为子级Server（true：是子级；false：不是子级）";
        public const string ParentServerIPDescription = "上级服务器IP（支持域名解析）";
        public const string ParentServerPortDescription = "上级服务器端口";
        /// <summary>
        /// The overlay and watermark flags are both required booleans in GetVerificationType.
        /// </summary>
        public const string IsAddLayoutDescription = "是否叠加框";
        public const string IsAddSortLogoDescription = "是否添加水印";
        public const string IsOpenPureOCDescription = "是否开启纯粹OC模式（开启后，需在SUA中将BW移出保活程序，并且只支持OC或Face规则）";
        public const string IsOpenVrpDescription = "是否开启资源池";
        /// <summary>
        /// GetVerificationType tags this key VerifyInt; the description documents -1 as meaning no
        /// limit.
        /// </summary>
        public const string MaxDatabaseCountDescription = "数据库中报警表的最大数量（-1：不限数量）";
        public const string IsSaveNonAlarmImageDescription = "是否保存非报警图片（false：不保存；true：保存）";

        #endregion

        #region 获取VCAServer所有配置信息

        /// <summary>
        /// Builds one ConfigInfo per key of the JSON object in ConfigStr, in the dictionary's
        /// enumeration order. Each row gets the key as Name, the raw string as Value, its help text
        /// and its check list, and only keys with a description are kept. For example,
        /// {"IsCruise":"true","Foo":"1"} yields a single IsCruise row with checks IsNotNull and
        /// VerifyBool, because Foo has no description. An empty object yields an empty list. The
        /// JSON text null yields a null dictionary, so dic.Keys throws NullReferenceException.
        /// </summary>
        public static List<ConfigInfo> GetVCAServerAllConfigInfo(string ConfigStr)
        {
            List<ConfigInfo> list = new List<ConfigInfo>();
            // Values stay as the strings from the JSON, so booleans and numbers reach
            // ConfigInfo.Value as text, without conversion.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigStr);//json数据转化为字典
            // Reading dic[key] while looping over dic.Keys works because the loop never changes
            // the dictionary. Adding or removing entries inside it would make the enumerator
            // throw.
            foreach (var key in dic.Keys)
            {
                // A new ConfigInfo per key, so rows never share an instance.
                ConfigInfo model = new ConfigInfo();
                model.Name = key;
                model.Value = dic[key];
                // A null description marks a key this class does not know. The check list is still
                // built for that key, but the row is dropped below.
                model.Description = GetVCAServerDescription(key);
                model.VerificationTypeList = GetVerificationType(key);
                // IsNullOrEmpty catches the null returned for unknown keys. Every Description
                // constant is non-empty, so any key matched in the switch passes.
                if (!string.IsNullOrEmpty(model.Description))
                {
                    list.Add(model);
                }
            }
            // The result can be shorter than the JSON object but never longer, and each Name keeps
            // the JSON's own spelling of the key.
            return list;
        }

        #endregion

        #region 获取model数据列的描述信息

        /// <summary>
        /// Maps a key to its help text by exact, case-sensitive match against the key constants. A
        /// switch on constant strings uses ordinal equality, so "isCruise", or a key with a
        /// trailing space, gets null. A null name matches no case and also returns null.
        /// </summary>
        public static string GetVCAServerDescription(string name)
        {
            // Stays null unless a case matches. That null is what GetVCAServerAllConfigInfo
            // filters on.
            string description = null;
            switch (name)
            {
                // The order of the cases does not change the result, because the compiler rejects
                // duplicate labels and each constant has a distinct value. IsSaveDebugAlarmInfo,
                // for instance, is declared near the top but handled near the end.
                case ConnectionString:
                    description = ConnectionStringDescription;
                    break;
                case IsOpenColorSearch:
                    description = IsOpenColorSearchDescription;
                    break;
                case IsOpenCategoryEngineServer:
                    description = IsOpenCategoryEngineServerDescription;
                    break;
                case CategoryEngineServerIP:
                    description = CategoryEngineServerIPDescription;
                    break;
                case CategoryEngineServerPort:
                    description = CategoryEngineServerPortDescription;
                    break;
                case CategoryConfidence:
                    description = CategoryConfidenceDescription;
                    break;
                case IsSend:
                    description = IsSendDescription;
                    break;
                case OvercrowdingIncludeType:
                    description = OvercrowdingIncludeTypeDescription;
                    break;
                case NotOvercrowdingIncludeType:
                    description = NotOvercrowdingIncludeTypeDescription;
                    break;
                case NotFireWorksIncludeType:
                    description = NotFireWorksIncludeTypeDescription;
                    break;
                case FireWorksIncludeType:
                    description = FireWorksIncludeTypeDescription;
                    break;
                case IsOpenFireWorksCoincidence:
                    description = IsOpenFireWorksCoincidenceDescription;
                    break;
                case IsNullSendFireWorksIncludeType:
                    description = IsNullSendFireWorksIncludeTypeDescription;
                    break;
                case HelmetIncludeType:
                    description = HelmetIncludeTypeDescription;
                    break;
                case NotHelmetIncludeType:
                    description = NotHelmetIncludeTypeDescription;
                    break;
                case IsOpenHelmetCoincidence:
                    description = IsOpenHelmetCoincidenceDescription;
                    break;
                case IsExtendUpwardHelmet:
                    description = IsExtendUpwardHelmetDescription;
                    break;
                case Helmet2IncludeType:
                    description = Helmet2IncludeTypeDescription;
                    break;
                case NotHelmet2IncludeType:
                    description = NotHelmet2IncludeTypeDescription;
                    break;
                case IsOpenHelmet2Coincidence:
                    description = IsOpenHelmet2CoincidenceDescription;
                    break;
                case IsExtendUpwardHelmet2:
                    description = IsExtendUpwardHelmet2Description;
                    break;
                case VehicleStayIncludeType:
                    description = VehicleStayIncludeTypeDescription;
                    break;
                case NotVehicleStayIncludeType:
                    description = NotVehicleStayIncludeTypeDescription;
                    break;
                case IsOpenVehicleStayCoincidence:
                    description = IsOpenVehicleStayCoincidenceDescription;
                    break;
                case LimitHighIncludeType:
                    description = LimitHighIncludeTypeDescription;
                    break;
                case NotLimitHighIncludeType:
                    description = NotLimitHighIncludeTypeDescription;
                    break;
                case IsOpenLimitHighCoincidence:
                    description = IsOpenLimitHighCoincidenceDescription;
                    break;
                case LiftFloorIncludeType:
                    description = LiftFloorIncludeTypeDescription;
                    break;
                case NotLiftFloorIncludeType:
                    description = NotLiftFloorIncludeTypeDescription;
                    break;
                case IsOpenLiftFloorCoincidence:
                    description = IsOpenLiftFloorCoincidenceDescription;
                    break;
                case IntrusionDetectionIncludeType:
                    description = IntrusionDetectionIncludeTypeDescription;
                    break;
                case NotIntrusionDetectionIncludeType:
                    description = NotIntrusionDetectionIncludeTypeDescription;
                    break;
                case IsOpenIntrusionDetectionCoincidence:
                    description = IsOpenIntrusionDetectionCoincidenceDescription;
                    break;
                case FallIncludeType:
                    description = FallIncludeTypeDescription;
                    break;
                case NotFallIncludeType:
                    description = NotFallIncludeTypeDescription;
                    break;
                case IsOpenFallCoincidence:
                    description = IsOpenFallCoincidenceDescription;
                    break;
                case SingleAlertType:
                    description = SingleAlertTypeDescription;
                    break;
                case NotSingleAlertType:
                    description = NotSingleAlertTypeDescription;
                    break;

                case IsScreenshots:
                    description = IsScreenshotsDescription;
                    break;
                case ScreenshotWidth:
                    description = ScreenshotWidthDescription;
                    break;
                case ScreenshotHeight:
                    description = ScreenshotHeightDescription;
                    break;
                case VRPUrl:
                    description = VRPUrlDescription;
                    break;
                case IsCruise:
                    description = IsCruiseDescription;
                    break;
                case CruiseStartTime:
                    description = CruiseStartTimeDescription;
                    break;
                case CruiseStopTime:
                    description = CruiseStopTimeDescription;
                    break;
                case CruiseInterval:
                    description = CruiseIntervalDescription;
                    break;
                case MaxPreset:
                    description = MaxPresetDescription;
                    break;
                case IsPTZScreenshot:
                    description = IsPTZScreenshotDescription;
                    break;
                case IsOpenLogic:
                    description = IsOpenLogicDescription;
                    break;
                case MinIntervalTime:
                    description = MinIntervalTimeDescription;
                    break;
                case AllFeedScreenshots:
                    description = AllFeedScreenshotsDescription;
                    break;
                case ScreenshotsIntervals:
                    description = ScreenshotsIntervalsDescription;
                    break;
                case AlarmStartSendTime:
                    description = AlarmStartSendTimeDescription;
                    break;
                case AlarmStopSendTime:
                    description = AlarmStopSendTimeDescription;
                    break;
                case IsUseRelay:
                    description = IsUseRelayDescription;
                    break;
                case RelayType:
                    description = RelayTypeDescription;
                    break;
                case ComPort:
                    description = ComPortDescription;
                    break;
                case ComPort2:
                    description = ComPort2Description;
                    break;
                case ComDurationTime:
                    description = ComDurationTimeDescription;
                    break;
                case IsPlayVoice:
                    description = IsPlayVoiceDescription;
                    break;
                case IsSaveDebugAlarmInfo:
                    description = IsSaveDebugAlarmInfoDescription;
                    break;

                case EmailAccount:
                    description = EmailAccountDescription;
                    break;
                case EmailPwd:
                    description = EmailPwdDescription;
                    break;
                case EmailHost:
                    description = EmailHostDescription;
                    break;
                case EmailSubject:
                    description = EmailSubjectDescription;
                    break;
                case MailToArray:
                    description = MailToArrayDescription;
                    break;
                case ChildServer:
                    description = ChildServerDescription;
                    break;
                case ParentServerIP:
                    description = ParentServerIPDescription;
                    break;
                case ParentServerPort:
                    description = ParentServerPortDescription;
                    break;
                case IsAddLayout:
                    description = IsAddLayoutDescription;
                    break;
                case IsAddSortLogo:
                    description = IsAddSortLogoDescription;
                    break;
                case IsOpenPureOC:
                    description = IsOpenPureOCDescription;
                    break;
                case IsOpenVrp:
                    description = IsOpenVrpDescription;
                    break;
                case MaxDatabaseCount:
                    description = MaxDatabaseCountDescription;
                    break;
                case IsSaveNonAlarmImage:
                    description = IsSaveNonAlarmImageDescription;
                    break;
            }
            // One return after the switch means any name without a case yields the initial null,
            // with no default branch needed.
            return description;
        }

        #endregion

        #region 获取验证类型
        /// <summary>
        /// 获取验证类型
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static List<VerificationType> GetVerificationType(string name)
        {
            // Starts empty, so an unknown or null name returns an empty list rather than null.
            // Callers can enumerate the result without a null check.
            List<VerificationType> list = new List<VerificationType>();
            // Each case adds IsNull or IsNotNull first and, for some keys, one format marker
            // second. The list therefore holds zero, one or two entries, and the nullability
            // marker always leads.
            switch (name)
            {
                // ConnectionString is the only key tagged VerifyDatabaseConnection, and it is
                // marked IsNotNull.
                case ConnectionString:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyDatabaseConnection);
                    break;
                case IsOpenColorSearch:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case IsOpenCategoryEngineServer:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                // Unlike the other format-tagged keys above, the category server address and port
                // pair IsNull rather than IsNotNull with their format marker. The screenshot and
                // resource-pool keys below use the same pairing.
                case CategoryEngineServerIP:
                    list.Add(VerificationType.IsNull);
                    list.Add(VerificationType.VerifyIPOrDomainName);
                    break;
                case CategoryEngineServerPort:
                    list.Add(VerificationType.IsNull);
                    list.Add(VerificationType.VerifyInt);
                    break;
                // CategoryConfidence is the only key tagged VerifyDouble.
                case CategoryConfidence:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyDouble);
                    break;
                case IsSend:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                // Every category include, exclude, coincidence and extend key gets IsNull alone,
                // with no format marker. This holds even for the coincidence and extend flags,
                // whose descriptions say they take true or false.
                case OvercrowdingIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotOvercrowdingIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotFireWorksIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case FireWorksIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsOpenFireWorksCoincidence:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsNullSendFireWorksIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case HelmetIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotHelmetIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsOpenHelmetCoincidence:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsExtendUpwardHelmet:
                    list.Add(VerificationType.IsNull);
                    break;
                case Helmet2IncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotHelmet2IncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsOpenHelmet2Coincidence:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsExtendUpwardHelmet2:
                    list.Add(VerificationType.IsNull);
                    break;
                case VehicleStayIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotVehicleStayIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsOpenVehicleStayCoincidence:
                    list.Add(VerificationType.IsNull);
                    break;
                case LimitHighIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotLimitHighIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsOpenLimitHighCoincidence:
                    list.Add(VerificationType.IsNull);
                    break;
                case LiftFloorIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotLiftFloorIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsOpenLiftFloorCoincidence:
                    list.Add(VerificationType.IsNull);
                    break;
                case IntrusionDetectionIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotIntrusionDetectionIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsOpenIntrusionDetectionCoincidence:
                    list.Add(VerificationType.IsNull);
                    break;
                case FallIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotFallIncludeType:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsOpenFallCoincidence:
                    list.Add(VerificationType.IsNull);
                    break;
                case SingleAlertType:
                    list.Add(VerificationType.IsNull);
                    break;
                case NotSingleAlertType:
                    list.Add(VerificationType.IsNull);
                    break;

                // These four keys are optional but format-tagged. VRPUrl is the only key tagged
                // VerifyURL.
                case IsScreenshots:
                    list.Add(VerificationType.IsNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case ScreenshotWidth:
                    list.Add(VerificationType.IsNull);
                    list.Add(VerificationType.VerifyInt);
                    break;
                case ScreenshotHeight:
                    list.Add(VerificationType.IsNull);
                    list.Add(VerificationType.VerifyInt);
                    break;
                case VRPUrl:
                    list.Add(VerificationType.IsNull);
                    list.Add(VerificationType.VerifyURL);
                    break;
                case IsCruise:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                // The cruise times, like the alarm send window times and RelayType, get IsNotNull
                // alone, with no format marker for their 24-hour time text.
                case CruiseStartTime:
                    list.Add(VerificationType.IsNotNull);
                    break;
                case CruiseStopTime:
                    list.Add(VerificationType.IsNotNull);
                    break;
                case CruiseInterval:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyInt);
                    break;
                case MaxPreset:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyInt);
                    break;
                case IsPTZScreenshot:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case IsOpenLogic:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case MinIntervalTime:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyInt);
                    break;
                case AllFeedScreenshots:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case ScreenshotsIntervals:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyInt);
                    break;
                case AlarmStartSendTime:
                    list.Add(VerificationType.IsNotNull);
                    break;
                case AlarmStopSendTime:
                    list.Add(VerificationType.IsNotNull);
                    break;
                case IsUseRelay:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case RelayType:
                    list.Add(VerificationType.IsNotNull);
                    break;
                // Both serial port keys take IsNull alone, with no format marker.
                case ComPort:
                    list.Add(VerificationType.IsNull);
                    break;
                case ComPort2:
                    list.Add(VerificationType.IsNull);
                    break;
                case ComDurationTime:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyInt);
                    break;
                case IsPlayVoice:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case IsSaveDebugAlarmInfo:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;

                case EmailAccount:
                    list.Add(VerificationType.IsNull);
                    break;
                case EmailPwd:
                    list.Add(VerificationType.IsNull);
                    break;
                case EmailHost:
                    list.Add(VerificationType.IsNull);
                    break;
                case EmailSubject:
                    list.Add(VerificationType.IsNull);
                    break;
                case MailToArray:
                    list.Add(VerificationType.IsNull);
                    break;
                // ChildServer is a required boolean. ParentServerIP and ParentServerPort below
                // take IsNull alone with no format marker, even though one is an address and one a
                // port. These lists do not tie the parent fields to ChildServer being true.
                case ChildServer:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case ParentServerIP:
                    list.Add(VerificationType.IsNull);
                    break;
                case ParentServerPort:
                    list.Add(VerificationType.IsNull);
                    break;
                case IsAddLayout:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case IsAddSortLogo:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case IsOpenPureOC:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                case IsOpenVrp:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
                // MaxDatabaseCount is required and tagged VerifyInt.
                case MaxDatabaseCount:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyInt);
                    break;
                case IsSaveNonAlarmImage:
                    list.Add(VerificationType.IsNotNull);
                    list.Add(VerificationType.VerifyBool);
                    break;
            }
            // A new list is built on each call, so a caller may change the returned list without
            // affecting later lookups.
            return list;
        }
        #endregion
    }
}
