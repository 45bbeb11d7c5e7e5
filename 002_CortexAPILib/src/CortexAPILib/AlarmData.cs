using System;

namespace CortexAPILib
{
    /// <summary>
    /// One alarm as the manager's alarm queries describe it.
    /// </summary>
    public class AlarmData
    {
        public int AlarmID;
        public string AlarmType;
        public string AlarmRule;
        public int ScannerAlarmID;
        public string DvrAlarmID;
        public string ScannerName;
        public string ScannerType;
        public string ScannerIP;
        public int ScannerCustomerNumber;
        public int ScannerFeedNumber;
        public string feedNickname;
        public int PresetNumber;
        public DateTime ManagerAlarmTime;
        public DateTime ManagerStartTime;
        public DateTime ManagerEndTime;
        public string JPBPath;
        public string JpbIp;
        public int VideoSourceChannelID;
        public string VideoSourceSystemID;
        public int ThumbnailSize;
        public int ThumbnailJpgSize;
        public int ThumbnailLayoutSize;
        public int ConfirmAlarm;
        public int AlarmLevelID;
        public int UserID;
        public int DVUID;
        public DateTime ackTime;
    }

    /// <summary>
    /// Rounds of a feed's cruise, sent to the server as JSON (StartCruiseInterval).
    /// </summary>
    public class RoundInfo
    {
    }

    /// <summary>
    /// A device, channel, group and user channel of the VRP, each sent as its serialized XML.
    /// </summary>
    public class VRPDeviceData
    {
    }

    public class VRPChannelData
    {
    }

    public class VRPGroupData
    {
    }

    public class VRPUserChannelData
    {
    }
}
