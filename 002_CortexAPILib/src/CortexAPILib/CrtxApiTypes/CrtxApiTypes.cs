/*
 * Plain data carriers for feeds, audio channels, alarms and counting events, plus a device-state
 * enum; nothing here holds logic beyond FeedData's one wrapped property. The two classes are built
 * empty and filled field by field, with FeedData starting several flags at fixed defaults. The
 * structs use sequential layout with 8-byte packing, so their field order and alignment are fixed
 * when marshaled to native code. String fields tagged LPStr marshal as pointers to ANSI
 * null-terminated strings.
 */
using System;
using System.Runtime.InteropServices;
using LorbeDex;

namespace CortexAPILib.CrtxApiTypes
{
    public class AudioChanData
    {
        public int chanNumber;
        public string nickname;
        public enFeedStatus status;

        public AudioChanData()
        {
        }
    }

    public class FeedData
    {
        public byte feedType;
        public string systemIP;
        public int systemChannelNumber;
        public int imageSizeX;
        public int imageSizeY;
        public string nickname;
        public int feedNumber;
        public enFeedStatus status;
        public int brightness;
        public int contrast;
        public int color;
        public DateTime videoReqTimestamp;
        public int videoReqCounter;
        public bool multipresetEnabled;
        public int? CurrentPresetOnStatusMessage;

        private int m_NumberOfPresetsOnFeed;
        public int NumberOfPresetsOnFeed
        {
            get { return m_NumberOfPresetsOnFeed; }
            set { m_NumberOfPresetsOnFeed = value; }
        }

        /// <summary>
        /// These defaults hold until a caller changes them: relay activation on, CIF support off,
        /// MSF treated as consistent and not yet checked, RTSP off with an empty URL.
        /// </summary>
        public bool activateRelay4System = true;
        public bool fCifSupport = false;
        public bool isMsfConsistent = true;
        public bool WasMsfConsistentcyChecked = false;
        public bool IsRTSPEnabled = false;
        public string rtspFeedUrl = string.Empty;

        public FeedData()
        {
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AlarmDesc
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string DVRAlarmID;
        public int ScannerCustomerNumber;
        public int ScannerFeedNumber;
        public int ScannerAlarmID;
        [MarshalAs(UnmanagedType.LPStr)]
        public string JPBPath;
        [MarshalAs(UnmanagedType.LPStr)]
        public string DVRSystemID;
        public int DVRChannelID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AudioChanDesc
    {
        public int audioChannelNumber;
        public MU.enChannelType type;
        public enFeedStatus status;
        public string nickname;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct CountingEventDescription
    {
        public int ScannerID;
        public int FeedNumber;
        public int InLastDay;
        public int OutLastDay;
        public int InLastHour;
        public int OutLastHour;
    }

    public enum DeviceState : int
    {
        Inactive = 0,
        Connected = 1,
        FirstStatus = 2,
        SyncMsf = 3,
        Registered = 4,
        /// <summary>
        /// Alias of Inactive with the same value 0, so a stored 0 cannot tell the two apart, and
        /// converting it to a name yields only one of them.
        /// </summary>
        NotRegistered = Inactive,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FeedDesc
    {
        public int ScannerCustomerNumber;
        [MarshalAs(UnmanagedType.LPStr)]
        public string ScannerName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string ScannerType;
        public int ScannerFeedNumber;
        [MarshalAs(UnmanagedType.LPStr)]
        public string SystemIP;
        [MarshalAs(UnmanagedType.LPStr)]
        public string NickName;
        public int SystemChanNumber;
        public int imageSizeX;
        public int imageSizeY;
        public int FeedStatus;
        public enFeedStatus status;
        public int FeedType;
        public int contrast;
        public int color;
        public int brightness;
        public bool isMultiPreset;
        public bool isActivateRelayForSystemEvents;
        public enPermissionType permissionType;
        public bool fCifSupport;
        public int? CurrentPresetOnStatusMessage;
        public int NumberOfPresetsOnFeed;
        public string fileName;
    }
}
