/*
 * Defines shared types for crossing between managed and unmanaged code: sequentially laid-out
 * structs whose string fields marshal as ANSI char pointers, delegate signatures for the API's
 * event callbacks, and integer-backed enums. The callbacks carry those structs along with raw XML,
 * byte buffers and numeric ids. The enums cover audio channel kind, counting direction, feed
 * status, viewer output resolution, permission level and relay state. Struct fields are matched by
 * order and offset, so adding, removing or reordering fields changes the layout native code sees.
 */
using CortexAPILib.CrtxApiTypes;
using LorbeDex;
using System.Runtime.InteropServices;
using System.Xml;

namespace CortexAPILib.CrtxApiTypes
{
  /// <summary>
  /// Sequential layout with Pack 8 keeps fields in declared order and aligns each one to the
  /// smaller of its size and 8. On a 64-bit process, the int ScannerCustomerNumber takes offset 0
  /// and the ScannerName pointer lands at offset 8, after 4 bytes of padding.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 8)]
  public struct IOFeedDesc
  {
    public int ScannerCustomerNumber;
    [MarshalAs(UnmanagedType.LPStr)]
    public string ScannerName;
    [MarshalAs(UnmanagedType.LPStr)]
    public string ScannerType;
    public int ScannerFeedNumber;
    /// <summary>
    /// A bool field with no MarshalAs is marshaled as a 4-byte Win32 BOOL, so native code must
    /// declare it as a 4-byte integer, not a 1-byte bool; any nonzero value reads back as true.
    /// </summary>
    public bool IOFeedStatus;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 8)]
  public struct MsfDesc
  {
    public int ScannerID;
    public int FeedNumber;
    public bool active;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
    public string[] supportedAlarms;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 8)]
  public struct RelayData
  {
    public int relayNumber;
    /// <summary>
    /// The enum field marshals as its underlying int: off is 0, on is 1 and unknown is 2.
    /// </summary>
    public enRelayStatus status;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 8)]
  public struct SUADesc
  {
    public int SUAID;
    [MarshalAs(UnmanagedType.LPStr)]
    public string SUAType;
    [MarshalAs(UnmanagedType.LPStr)]
    public string SUAName;
    [MarshalAs(UnmanagedType.LPStr)]
    public string IP;
    public bool active;
    [MarshalAs(UnmanagedType.LPStr)]
    public string DeviceSubType;
    public bool WAN;
    /// <summary>
    /// Under Pack 8 this double is aligned to an 8-byte boundary, so padding may be inserted before
    /// it depending on the preceding fields and the pointer size.
    /// </summary>
    public double version;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 8)]
  public struct ScannerDesc
  {
    public int ScannerID;
    [MarshalAs(UnmanagedType.LPStr)]
    public string ScannerType;
    [MarshalAs(UnmanagedType.LPStr)]
    public string ScannerName;
    public int numberOfFeeds;
    public int totalFeeds;
    public int numberOfIOFeeds;
    [MarshalAs(UnmanagedType.LPStr)]
    public string IP;
    public bool active;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
    public string[] supportedAlarms;
    public int numberOfAudioChannelsMic;
    public int numberOfAudioChannelsSpeaker;
    [MarshalAs(UnmanagedType.LPStr)]
    public string DeviceSubType;
    public bool relayActive;
    public int numberOfRelays;
    public bool WAN;
    public bool SameSubnet;
    public bool IsMultipleMsf;
    public bool IsZoomSupported;
    public double version;
    public bool dependencySupport;
    public int AlarmsPerMSF;
    public bool dependencySupportV2;
    public bool peopleCountingSideViewSupport;
  }

  public delegate void delegateOnActiveMsfChanged(int scannerID, int feedNumber, MsfDesc desc);

  public delegate void delegateOnAlarmAccepted(int alarmID);

  public delegate void delegateOnAlarmConfirmEvent(int alarmId);

  public delegate void delegateOnAlarmEvent(string eventXml, byte[] thumbnail);

  public delegate void delegateOnAlarmEventEx(AlarmDesc alram, byte[] thumbnail, byte[] layout);

  public delegate void delegateOnAlarmSend(string alarm);

  public delegate void delegateOnAlarmStopEvent(string eventXml);

  public delegate void delegateOnAudioChannelStatusChanged(int scannerID, int ChannelNumber, AudioChanDesc desc);

  public delegate void delegateOnConnect(string strDescription);

  public delegate void delegateOnCountingEvent(CountingEventDescription desc);

  public delegate void delegateOnDeleteDeviceEvent(int customerNumber, int feednumber);

  public delegate void delegateOnDirectMsg(int senderCustomerNumber, int seconderyMsgType, string str, byte[] bin);

  public delegate void delegateOnDisconnect(string strDescription);

  public delegate void delegateOnFaceSpotEvent(string eventXml, byte[] thumbnail);

  public delegate void delegateOnFeedAddRemoved(int scannerCustomerNumber, int feedNumber, FeedDesc desc, bool active);

  public delegate void delegateOnFeedNameChange(int scannerCustomerNumber, int feedNumber, FeedDesc desc, bool active);

  public delegate void delegateOnFrameReady(int channel, bool tracks, byte[] buff, ManagedFrameHeader stFrameHeader);

  public delegate void delegateOnIOEvent(int customerNumber, int feedNumber);

  public delegate void delegateOnOCScannerCommonFunc(string strDescription, byte[] beff);

  public delegate void delegateOnReceiveDVRAlarmIDMsg(int scannerCustomerNumber, int feedNum, int ScannerAlarmID, string DvrAlarmID, string jpbPath, string VideoSourceIP, int VideoSourceChanNum);

  public delegate void delegateOnRelayChanged(int scannerID, int relayNumber, enRelayStatus newStatus);

  public delegate void delegateOnScannerAddRemoved(int feedsNum, int scannerID, string scannerType, string ScannerName, bool active);

  public delegate void delegateOnScannerAddRemovedEx(ScannerDesc desc, bool active);

  public delegate void delegateOnStartPlayingFile(string path);

  /// <summary>
  /// Unlike most callbacks here, this one and the next return an int, which goes back to whoever
  /// invokes the delegate.
  /// </summary>
  public delegate int delegateOnStartStopReceivingVideo(int customerNumber, int feednumber, bool start);

  public delegate int delegateOnStartStopSendingVideo(int feednumber, string requestingIP, bool start, LorbeDex.MU.enVideoSize videoSize);

  public delegate void delegateOnVideoSourceCommonFunc(string strDescription);

  public delegate void delegateOnVideoSourceReq(string strDescription);

  public delegate void delegateOnViewerCommonFunc(string strDescription);

  public delegate void delegateOnXMLMessageFromDevice(int scannerID, XmlDocument xmlDoc, byte[] buff);

  public enum enChannelType
  {
    /// <summary>
    /// speaker takes the implicit value 0 and microphone 1, so a default-initialized enChannelType
    /// reads as speaker.
    /// </summary>
    speaker,
    microphone
  }

  public enum enCountingEventType
  {
    /// <summary>
    /// No member equals 0, so default(enCountingEventType) is an unnamed value that Enum.IsDefined
    /// reports as false.
    /// </summary>
    In = 1,
    Out = 2
  }

  public enum enFeedStatus
  {
    /// <summary>
    /// Every value is explicit, so the numbers stay fixed if members are reordered.
    /// CortexApi.enFeedStatus uses the same numbers for -1 through 5, while 6 through 12 exist only
    /// here.
    /// </summary>
    Error = -1,
    Idle = 0,
    Active = 1,
    Alarmed = 2,
    Disconnected = 3,
    NoMsf = 4,
    Unknown = 5,
    Unauthorized = 6,
    PresetMismatch = 7,
    DisMsf = 8,
    DELETED = 9,
    Failover = 10,
    NOT_INITIALIZED = 11,
    feedStatusNotConnected = 12
  }

  public enum enMaxViewerOutputResolution
  {
    /// <summary>
    /// outputResMax gets the implicit value 0; the other two are pinned to 1 and 4, which leaves 2
    /// and 3 unnamed.
    /// </summary>
    outputResMax,
    outputRes1Cif = 1,
    outputRes4Cif = 4
  }

  public enum enPermissionType
  {
    /// <summary>
    /// Nothing is 0, so an unset or default permission value means Nothing rather than View or
    /// Setup.
    /// </summary>
    Nothing,
    View,
    Setup
  }

  public enum enRelayStatus
  {
    off,
    on,
    unknown
  }
}
