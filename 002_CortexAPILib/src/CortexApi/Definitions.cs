/*
 * Declares an alarm description struct laid out for native marshaling, delegate signatures for
 * connection, device, feed, alarm and frame events, and enums for device kind and feed status.
 * Inside namespace CortexApi, these names take precedence over same-named types brought in by the
 * using directive.
 */
using CortexAPILib.CrtxApiTypes;
using LorbeDex;
using System.Runtime.InteropServices;

namespace CortexApi
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AlarmDescription
    {
        public int deviceID;
        [MarshalAs(UnmanagedType.LPStr)]
        public string deviceType;
        public int feedNumber;
        [MarshalAs(UnmanagedType.LPStr)]
        public string alarmType;
        public int alarmID;
        public int deviceAlarmID;
        public int timeStamp;
        /// <summary>
        /// ByValArray with SizeConst 1 marshals this array as one inline element within the struct
        /// rather than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] thumbnail;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] Layout;
        [MarshalAs(UnmanagedType.LPStr)]
        public string avcPathOnScanner;
        [MarshalAs(UnmanagedType.LPStr)]
        public string avcIP;
    }

    public delegate void dlgtOnAlarmEvent(AlarmDescription desc);

    public delegate void dlgtOnAlarmSend(string alarm);

    public delegate void dlgtOnAlarmStopEvent(int deviceID, int feedNumber, int alarmID);

    public delegate void dlgtOnConnect(string description);

    public delegate void dlgtOnDeviceAddedRemoved(int deviceID, int numberOfFeeds, string deviceType, string deviceName, bool active);

    public delegate void dlgtOnDisconnect(string description);

    public delegate void dlgtOnFeedAddedRemoved(int deviceID, int feedNumber, FeedDescription desc, bool active);

    public delegate void dlgtOnFrameReady(int channel, byte[] jpg, byte[] layout, ManagedFrameHeader stFrameHeader);

    public enum enDeviceType
    {
        Scanner,
        JpbSender,
        Viewer,
        RulesMgr,
        Trigger,
        MvsIp_Scanner_side,
        VideoSource,
        SnapIn,
        PolicyManager,
        iSense
    }

    /// <summary>
    /// Only -1 through 5 are named here, with the same numbers as
    /// CortexAPILib.CrtxApiTypes.enFeedStatus. Casting a value of 6 or higher from that enum yields
    /// an unnamed value of this type.
    /// </summary>
    public enum enFeedStatus
    {
        Error = -1,
        Idle = 0,
        Active = 1,
        Alarmed = 2,
        Disconnected = 3,
        NoMsf = 4,
        Unknown = 5 // feed status is unknown
    }
}
