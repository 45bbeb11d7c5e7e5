using System;
using System.Xml;

namespace LorbeDex
{
    /// <summary>
    /// Message types, codes and formats of the Cortex client. Each value that goes on the wire
    /// stands for the MSG_*, API_ERR_*, FrameFormat* or *_INDEX constant it is set from.
    /// </summary>
    public partial class MU
    {
        /// <summary>
        /// Message types that Comm.OnDataIn passes to the events queue.
        /// </summary>
        public enum CortexMessageType
        {
            SETUP = MSG_UNIT_SETUP,
            ALARM = MSG_ALARM,
            IO = MSG_IO_EVENT,
            FEED_ADDREMOVED = MSG_FEED_ADD_REMOVE,
            SEND_LIVE_VIDEO = MSG_LIVE_VIDEO_REQ,
            LOGIN_NACK = MSG_MANAGER_DISCONNECT,
            LOGIN_ACK = MSG_STATUS,
            QUERY_SCANNERS_LIST = MSG_GET_SCANNERS_LIST,
            REQ_LIVE_VIDEO = MSG_PREPARE_FOR_VIDEO,
            STOP_SENDING_VIDEO = MSG_STOP_SENDING_VIDEO,
            STOP_RECEIVING_VIDEO = MSG_STOP_RECEIVING_VIDEO,
            SCANNER_ADD_REMOVE_MESSAGE = MSG_SCANNER_ADD_REMOVED,
            COUNT = MSG_COUNTING_EVENT,
            DEVICE_DIRECT_MSG = MSG_DIRECT_MSG,
            AUDIO_CHANGED = MSG_AUDIO_CHANGED,
            RELAY_CHANGED = MSG_RELAY_CHANGED,
            CFG_SENSOR_NUM = MSG_DEVICE_MSF_LIST,
            VIDEO_SOURCE_ADD = MSG_SET_VIDEO_SOURCE,
            VIDEO_SOURCE_REMOVE = MSG_DELETE_VIDEO_SOURCE,
            COMMON_ACK = MSG_ACK,
            COMMON_VIDEO_SOURCE = MSG_COMMON_VIDEO_SOURCE,
            COMMON_VIDEO_SOURCE_ACK = MSG_COMMON_VIDEO_SOURCE_ACK,
            FEED_NAME_CHANGED2 = MSG_FEED_NAME_CHANGE,
            SCANNER_MODULE_MSG = XML_MESSAGE,
            SOCIAL_DIST_MSG = MSG_OCSCANNER_ALARM_INFO,
            COMMON_VIEWER = MSG_COMMON_VIEWER_SOURCE,
            COMMON_OCSCANNER = MSG_COMMON_OCSCANNER_SOURCE
        }

        public enum MsgType
        {
            ET_MSG_2_PC_ANALOG_VIDEO_FRAME = SEND_BUFFER
        }

        public enum VideoFrameFormat
        {
            YCBCR422 = FrameFormatBGR,
            YUY2 = FrameFormatYUY2,
            RGB = FrameFormatRGB,
            JPEG = FrameFormatJPGBGR,
            MJPEG = FrameFormatJPGRGB
        }

        public enum enCortexAPI_ErrorTypes
        {
            NO_ERROR = API_ERR_SUCCESS,
            ERROR_AUDIO_NOT_INITIALIZED = API_ERR_AUDIO_DISABLED,
            ERROR_AUDIO_SEND_ALREADY_OPEN = API_ERR_AUDIO_SESSION_ALLREADY_OPEN
        }

        /// <summary>
        /// Commands to a device, sent as the header's message type.
        /// </summary>
        public enum enDevicesCommands
        {
            dc_GetMSFMsg = MSG_GET_MSF,
            dc_GetMSFListMsg = MSG_GET_MSF_LIST,
            dc_TimeStampRequest = MSG_TIME_STAMP
        }

        /// <summary>
        /// Header start byte of a device command; 0 as in the other text messages.
        /// </summary>
        public enum enDataType
        {
            dtParameter = 0
        }

        public enum enRemoteCommands
        {
            rem_cmd_none = 0
        }

        public enum RemoteAccessType
        {
            rat_none = 0
        }

        public enum enErrorCode
        {
            ecOK = 0,
            ecNoSuchDevice,
            ecLicensing,
            ecNoDeviceFeeds
        }

        public enum FormTypes
        {
            NVRViewerMulti = 0
        }

        /// <summary>
        /// Device types that index ManagerDeviceTypeNames.
        /// </summary>
        public enum DeviceType
        {
            Eagle = SCANNER_INDEX,
            Eagle_Infinity = ISENSE_INDEX
        }

        /// <summary>
        /// Device types that index ManagerDeviceTypeNames.
        /// </summary>
        public enum enDevicesType
        {
            dt_Pelco = MVS_IP_INDEX,
            dt_PelcoRTSP = MVS_INDEX,
            dt_PTZ = OCScanner_INDEX
        }

        /// <summary>
        /// Text of the node at xPath under xmlNode, or an empty string when either is missing.
        /// </summary>
        public static string GetInnerTextUsingXPath(XmlNode xmlNode, String xPath)
        {
            return GetInnerTextUsingXPath(xmlNode, xPath, string.Empty, true);
        }
    }
}
