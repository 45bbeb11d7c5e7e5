/*
 * Gives the API's public names their wire values. Call and message types, connection and error
 * codes, command strings and XML tag names are each set from an MU constant, so both sides read
 * the same number or text. Enum members and consts are copied into every assembly that uses them
 * when it is compiled, so a changed MU value reaches callers only after they are rebuilt.
 */
using LorbeDex;

namespace CortexAPILib
{
    /// <summary>
    /// Call types of requests; a call type is sent as the header's message type.
    /// </summary>
    public enum CrtxCallTypes
    {
        GetScannersMsg = MU.MSG_GET_SCANNERS_LIST,
        GetRelaysMsg = MU.MSG_GET_RELAY_LIST,
        SetRelay4System = MU.MSG_SET_RELAY_4_SYSTEM
    }

    public enum enCallType
    {
        AddDeviceToVRP = MU.MSG_ADD_DEVICE_TO_VRP,
        DeliteDeviceToVRP = MU.MSG_DELETE_DEVICE_TO_VRP,
        AddChannelToVRP = MU.MSG_ADD_CHANNEL_TO_VRP,
        DeleteChannelToVRP = MU.MSG_DELETE_CHANNEL_TO_VRP,
        DeleteGroupToVRP = MU.MSG_DELETE_GROUP_TO_VRP,
        SelectDeviceToVRP = MU.MSG_SELECT_DEVICE_TO_VRP
    }

    public enum MsgType
    {
        /// <summary>
        /// START_LIVE_VIDEO and VIDEOSOURCECOMMONFUCTION hold the same values as
        /// CMSG.VIDEO_START_LIVE and CMSG.VIDEO_SOURCE_COMMON_FUNCITON, so either name builds the
        /// same request.
        /// </summary>
        START_LIVE_VIDEO = MU.MSG_LIVE_VIDEO_REQ,
        STARTLIVEVIDEOSOURCE = MU.MSG_SET_VIDEO_SOURCE,
        DELETEVIDEOSOURCE = MU.MSG_DELETE_VIDEO_SOURCE,
        VIDEOSOURCECOMMONFUCTION = MU.MSG_COMMON_VIDEO_SOURCE
    }

    /// <summary>
    /// Message numbers as plain int constants, for places that take an int without a cast from an
    /// enum.
    /// </summary>
    public static class CMSG
    {
        public const int VIDEO_START_LIVE = MU.MSG_LIVE_VIDEO_REQ;
        public const int VIDEO_STOP_LIVE = MU.MSG_STOP_VIDEO_SESSION;
        public const int VIDEO_SET_OVERLAY = MU.MSG_SEND_OVERLAY;
        public const int VIDEO_SET_ENCIF_STATUS = MU.MSG_SET_VIDEO_SIZE;
        public const int VIDEO_CHANGE_FRAMERATE = MU.MSG_CHANGE_FRAME_RATE;
        public const int VIDEO_SOURCE_COMMON_FUNCITON = MU.MSG_COMMON_VIDEO_SOURCE;
        /// <summary>
        /// All three alarm queries use MU.MSG_DB_QUERY, so the message type alone does not tell
        /// them apart, and no two of these names can be case labels in one switch.
        /// </summary>
        public const int AV_MANAGER_GET_ALARM = MU.MSG_DB_QUERY;
        public const int AV_MANAGER_ALL_ALARMCOUNT = MU.MSG_DB_QUERY;
        public const int AV_MANAGER_UNCONFIRMEDALARM = MU.MSG_DB_QUERY;
    }

    /// <summary>
    /// Message types between the API and the manager. The ones the manager sends must differ from
    /// the numbers Comm.OnDataIn lists in its own cases.
    /// </summary>
    public enum ENUM_MSG_TYPES
    {
        MSG_MANAGER_DISCONNECT = MU.MSG_MANAGER_DISCONNECT,
        MSG_CMU_SENDING_STATUS = MU.MSG_MANAGER_CONNECT,
        MSG_MANAGER_DATA_XML = MU.MSG_DIRECT_MSG,
        MSG_COMM_LOST = MU.MSG_DISCONNECT,
        MSG_MANAGER_GENERAL_INFO = MU.MSG_GENERAL_INFO,
        MSG_MANAGER_ACK_XML_CMDS = MU.MSG_ACK,
        MSG_COMM_DO_NOT_DISCARD_IN_SAME_TIME = MU.XML_MESSAGE,
        MSG_MANAGER_BACKUP_READ_CFG_XML = MU.MSG_UNIT_SETUP
    }

    /// <summary>
    /// CONNECTION_ERROR_CODES and MDEC_Connection share the success and connection-failed values,
    /// so a cast between them keeps the meaning of those two members; the send and disconnect
    /// values of MDEC_Connection have no name in CONNECTION_ERROR_CODES.
    /// </summary>
    public enum CONNECTION_ERROR_CODES
    {
        NO_ERROR = MU.API_ERR_SUCCESS,
        SERVER_IS_NOT_LISTENING = MU.API_ERR_CONNECTION_FAILED
    }

    public enum MDEC_Connection
    {
        NO_ERROR = MU.API_ERR_SUCCESS,
        NOT_CONNECTED = MU.API_ERR_CONNECTION_FAILED,
        WSASEND_ERROR = MU.API_ERR_SEND_FAILED,
        DISCONNECTED = MU.API_ERR_DISCONNECTED
    }

    /// <summary>
    /// Reasons in a manager's disconnect message that stop the API; numbered after
    /// MU.ConncetionRejectReason.
    /// </summary>
    public enum enDisconnectReason
    {
        /// <summary>
        /// These are plain literals rather than MU constants, so they must be kept equal to the
        /// reject reasons by hand; a reason outside 4 to 6 has no name here.
        /// </summary>
        AUXServerWasDisconnected = 4,
        UserDisconnectRequest = 5,
        LogInTimedOut = 6
    }

    public static class CrtxApiErrors
    {
        /// <summary>
        /// Equals every NO_ERROR member above, since all of them are MU.API_ERR_SUCCESS.
        /// </summary>
        public const int Success = MU.API_ERR_SUCCESS;
        public const int CantConnectToServer = MU.API_ERR_CONNECTION_FAILED;
        public const int ConnectedScannerNotFound = MU.API_ERR_NO_SCANNERS_CONNECTED;
    }

    public static class CrtxApiCommands
    {
        /// <summary>
        /// A const string can only be set from constants, so MU.XML_GET_SCANNERS_MSG and
        /// MU.XML_GET_OC_FEEDS_MSG must themselves be const strings.
        /// </summary>
        public const string GetScannersMsg = MU.XML_GET_SCANNERS_MSG;
        public const string GetOCFeedsMsg = MU.XML_GET_OC_FEEDS_MSG;
    }

    public static class CrtxApiTags
    {
        public const string SessionID = MU.XML_SESSION_ID;
        public const string CustomerNumber = MU.XML_CUSTOMER_NUMBER;
        public const string FeedNumber = MU.XML_FEED_NUMBER;
        public const string FeedStatus = MU.XML_FEED_STATUS;
        public const string DeviceName = MU.XML_DEVICE_NAME;
        public const string DeviceType = MU.XML_DEVICE_TYPE;
        public const string SubDeviceType = MU.XML_SUB_DEVICE_TYPE;
        public const string CameraType = MU.XML_CAMERA_TYPE;
        public const string VideoSizeX = MU.XML_VIDEO_SIZE_X;
        public const string VideoSizeY = MU.XML_VIDEO_SIZE_Y;
        public const string Brightness = MU.XML_BRIGHTNESS;
        public const string Color = MU.XML_COLOR;
        public const string Contrast = MU.XML_CONTRAST;
        public const string MultiPresetEnabled = MU.XML_MULTI_PRESET_ENABLED;
        public const string Relay4System = MU.XML_ACTIVATE_RELAY_FOR_SYSTEM;
        public const string FCIF_SUPPORT = MU.XML_4_CIF_SUPPORT;
        public const string Permition = MU.XML_PERMISSION;
        public const string VideoSourceIP = MU.XML_VIDEO_SOURCE_IP;
        public const string VideoSourceChannelNumber = MU.XML_VIDEO_SOURCE_CHANNEL_NUM;
        public const string NumberOfSceneSwitchSupported = MU.XML_NumberSceneSwitch_Support;
        public const string Enabled = MU.XML_ACTIVE;
        public const string ZoomSupport = MU.XML_ZOOM_SUPPORT;
        public const string NumberOfFeeds = MU.XML_NUMBER_OF_FEEDS;
        /// <summary>
        /// The only tag here given as a literal, so it does not change with MU's tag names.
        /// </summary>
        public const string TotalFeeds = "TotalFeeds";
        public const string NumberOfIO = MU.XML_NUMBER_OF_IO_FEEDS;
        public const string NumberOfAudioMicChannels = MU.XML_NUMBER_OF_AUDIO_MIC;
        public const string NumberOfAudioSpeakerChannels = MU.XML_NUMBER_OF_AUDIO_SPEAKER;
        public const string MultiMSFSupported = MU.XML_MULTIPLE_MSF_SUPPORTD;
        public const string Version = MU.XML_VERSION;
        public const string IP = MU.XML_IP;
        public const string RelayActive = MU.XML_RELAY_ACTIVE;
        public const string SupportedAlarms = MU.XML_SUPPORTED_ALARMS;
        public const string Type = MU.XML_TYPE;
        public const string AlarmDependencySupport = MU.XML_Alarm_Dependency_Support;
        public const string AlarmDependencySupportV2 = MU.XML_Alarm_Dependency_Support_V2;
        public const string AlarmPeopleCountingSideViewSupport = MU.XML_Alarm_People_Counting_SideView_Support;
    }
}
