/*
 * Sends live-video and alarm requests to a server over XML messages and turns the replies into
 * return codes, channel numbers, frame rates and AlarmData records. Each request reserves a
 * session ID with AddCallToPrimaryThread, writes that ID into an XmlBuilder message, and passes
 * both to HandleCall, which returns the reply XML and any binary payload. When the customer number
 * equals mMyCustomerNumber, some operations act directly on mVideoThread instead of messaging the
 * server. Alarm lookups can also fetch a JPB file through a separate downloader process, reached
 * by a WM_COPYDATA message to its window. Failures are logged with MU.OutputDebugString and
 * returned as Definitions.ERROR_CODES values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using BaseTools;
using LorbeDex;
using EdgeDeviceConnection;
using System.Windows.Forms;

namespace CortexAPILib
{
    public partial class CortexAPI
    {
        /// <summary>
        /// Start live video for a feed
        /// </summary>
        /// <param name="customerNumber">customer number of the device</param>
        /// <param name="feedNumber">feed number</param>
        /// <param name="channel">Output the accepting channel</param>
        /// <param name="enSize">requested frame size</param>
        /// <param name="ctl">display control</param>
        /// <returns>On Successful return OK else
        /// Error Codes for failures</returns>
        public int StartLiveVideo(int customerNumber, int feedNumber, out int channel, MU.enVideoSize enSize, Control ctl)
        {
            // Sends StartLiveVideoMsg with the session ID, frame size and feed ID, then reads the
            // accepting channel from the reply. If the server accepts, the feed is registered with
            // mVideoThread. If a reply arrives but reports failure, the feed is torn down again
            // with StopLiveVideo.
            string msg = "CortexAPI - StartLiveVideo scanner: " + customerNumber + " feed: " + feedNumber;
            int rc = Definitions.ERROR_CODES.SYS_OK;
            bool isWan = false;

            MU.OutputDebugString(msg);

            // Preset to -1 so the out value is defined on every return path, including a failed
            // HandleCall.
            channel = -1;

            // The reserved session ID is written into the message and passed to HandleCall with
            // it, so both must use the same value.
            int sessionID = AddCallToPrimaryThread(CMSG.VIDEO_START_LIVE);

            string outMsg;
            using (XmlBuilder x = new XmlBuilder())
            {
                x.XML_DECLARATION();
                x.XML_BEGIN_TAG("StartLiveVideoMsg");
                x.XML_LINE("SessionID", sessionID.ToString());
                // enSize.ToString() sends the enum member's name, not its numeric value.
                x.XML_LINE("FrameSize", enSize.ToString());
                CrtxApiXml.XmlFeedID(x, customerNumber, feedNumber);
                x.XML_END_TAG("StartLiveVideoMsg");
                outMsg = x.ToXml();
            }

            byte[] inData;
            string returnedMessage;
            rc = HandleCall(sessionID, outMsg, null, out returnedMessage, out inData);
            // The reply is parsed only when HandleCall succeeded. Otherwise its error code is
            // returned directly and no stop request is sent.
            if (rc == Definitions.ERROR_CODES.SYS_OK)
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(returnedMessage);
                XmlNodeList nodes = xdoc.GetElementsByTagName("AcceptingChannel");
                if (nodes.Count > 0)
                {
                    // An AcceptingChannel element alone means success: rc stays SYS_OK and any
                    // ReturnCode in the same reply is not read.
                    channel = Convert.ToInt32(nodes[0].FirstChild.InnerText.Trim());
                }
                else
                {
                    // Without AcceptingChannel, ReturnCode decides the result, and a reply with
                    // neither becomes SYS_RETURN_CODE_NODE_MISSING. A ReturnCode equal to SYS_OK
                    // still counts as success, with channel left at -1.
                    nodes = xdoc.GetElementsByTagName("ReturnCode");
                    if (nodes.Count == 0)
                    {
                        rc = Definitions.ERROR_CODES.SYS_RETURN_CODE_NODE_MISSING;
                    }
                    else
                    {
                        // int.Parse throws on a non-numeric value. This method has no try block,
                        // so that exception, like one from LoadXml, reaches the caller.
                        rc = int.Parse(nodes[0].InnerText);
                    }
                }
                //find out if this is a wan call
                if (rc == Definitions.ERROR_CODES.SYS_OK && (mDeviceType != MU.enDeviceType.ePC_UNDEFINED))
                {
                    // isWan stays false unless the device type is defined and customerNumber2IsWan
                    // holds an entry for this customer.
                    if (customerNumber2IsWan.ContainsKey(customerNumber))
                    {
                        isWan = (bool)customerNumber2IsWan[customerNumber];
                    }
                }

                if (rc == Definitions.ERROR_CODES.SYS_OK)
                {
                    // The session is registered with the video thread only after the server has
                    // accepted the start. channel then holds the accepting channel; frames go to
                    // ctl when one is given.
                    mVideoThread.AddSession(ctl, customerNumber, feedNumber, channel, isWan);
                    MU.OutputDebugString("CortexAPI - StartLiveVideo - scanner: " + customerNumber + " feed: " + feedNumber + " channel: " + channel);
                }
                else
                {
                    // Any non-OK result after a reply triggers StopLiveVideo as cleanup. That call
                    // normally sleeps 500 ms, so a rejected start returns no sooner than that.
                    StopLiveVideo(customerNumber, feedNumber);
                }
            }
            MU.OutputDebugString("CortexAPI - StartLiveVideo - returned with return code " + rc);
            return rc;
        }

        public string GetHDScreenShotVideoStream(int customerNumber, int feedNumber, string path, int timeOutMillionSecond)
        {
            // Runs the common video-source call with function name "GetHD_ScreenShot" and the feed
            // number as its argument. The string returned is whatever MVSHandleCommonVideoSource
            // produces.
            return MVSHandleCommonVideoSource(customerNumber, "GetHD_ScreenShot", feedNumber.ToString(), path, timeOutMillionSecond);
        }

        private string MVSHandleCommonVideoSource(int customerNumber, string strFunctionName, string strArgument, string path, int timeOutMillionSecond)
        {
            // Sends a CommonVideoSource request naming a function, an argument and a file path,
            // then optionally waits for a result string keyed by the session ID. The result can be
            // a polled result, an empty string, or an error code as text.
            byte[] data;
            string returnedMessage = "";
            int rc = Definitions.ERROR_CODES.SYS_OK;

            try
            {
                MU.OutputDebugString("#2445 CortexApi.cs\\VideoSourceCommonFunction(" + strFunctionName + ")");
                returnedMessage = "";
                int sessionID = AddCallToPrimaryThread(CMSG.VIDEO_SOURCE_COMMON_FUNCITON);
                string path1 = null;
                string outMsg;
                using (XmlBuilder x = new XmlBuilder())
                {
                    x.XML_DECLARATION();
                    x.XML_BEGIN_TAG("CommonVideoSource");
                    x.XML_LINE("SessionID", sessionID.ToString());
                    x.XML_LINE("CustomerNumber", customerNumber.ToString());
                    x.XML_LINE("Function", strFunctionName);
                    x.XML_LINE("Argument", strArgument);
                    // The path goes through MU.FromUnicodeToAscii before it is written to
                    // FilePath.
                    x.XML_LINE("FilePath", MU.FromUnicodeToAscii(path, out path1));
                    x.XML_END_TAG("CommonVideoSource");
                    outMsg = x.ToXml();
                }
                MU.OutputDebugString("#2462 cortexAPI.cs 发送报文\r" + outMsg);
                rc = HandleCall(sessionID, outMsg, null, out returnedMessage, out data);
                if (rc != Definitions.ERROR_CODES.SYS_OK)
                {
                    MU.OutputDebugString("#2466 CortexAPI - VideoSourceCommonFunction - failed");
                    // A transport failure comes back as the error code's decimal text, inside the
                    // same string return used for real results.
                    return rc.ToString();
                }
                //if API urged no need to get return feedback message, we return directlly.
                if (timeOutMillionSecond == 0)
                {
                    // A timeout of 0 sends the request and returns "" at once, without waiting for
                    // any result.
                    return "";
                }

                //wait the result message to returns
                int waitCount = 0;
                string result = "";
                // The number of checks is timeOutMillionSecond / 100 using integer division, each
                // followed by a 100 ms sleep. For example, 2500 gives 25 checks, about 2.5 s.
                // Timeouts from 1 to 99, or negative ones, give no checks and return "".
                while (waitCount < (timeOutMillionSecond / 100))
                {
                    // dicHDImg is shared state filled by session ID. An entry holding "" counts as
                    // not ready and is left in place. A non-empty entry is taken and removed, so
                    // the dictionary does not keep finished results.
                    if (dicHDImg.ContainsKey(sessionID))
                    {
                        if (dicHDImg[sessionID] != "")
                        {
                            result = dicHDImg[sessionID];
                            dicHDImg.Remove(sessionID);
                            break;
                        }
                    }
                    waitCount = waitCount + 1;
                    Thread.Sleep(100);
                }
                // Stays "" when the wait runs out before a non-empty entry appears.
                return result;
            }
            catch (Exception e)
            {
                // Any exception, including one from XML building or the dictionary, is logged and
                // turned into "".
                MU.OutputDebugString("#2512 CortexAPI - CommonVideoSource exception - " + e.Message, e);
            }
            return "";
        }

        /// <summary>
        /// Stop all video
        /// </summary>
        private void StopAllVideo()
        {
            // Without a video thread there is nothing to stop. GetAllActiveChannels fills two
            // parallel arrays and returns their count, and each customer/feed pair goes through
            // StopLiveVideo, which costs about 500 ms per feed.
            if (mVideoThread != null)
            {
                int[] customerNumberArr, feedNumberArr;
                int size = mVideoThread.GetAllActiveChannels(out customerNumberArr, out feedNumberArr);
                for (int i = 0; i < size; i++)
                {
                    StopLiveVideo(customerNumberArr[i], feedNumberArr[i]);
                }
            }
        }


        /// <summary>
        /// Stop the currently running video for this scanner and feed.
        /// </summary>
        /// <param name="customerNumber">customer number of the device</param>
        /// <param name="feedNumber">Feed Number</param>
        /// <returns>On Successful return OK else
        /// Error Codes for failures</returns>
        public int StopLiveVideo(int customerNumber, int feedNumber)
        {
            try
            {
                MU.OutputDebugString("CortexAPI - stop live video for: " + customerNumber + " feed: " + feedNumber);
                // For another device, a StopLiveVideoMsg is sent with mComm.Send and no reply is
                // awaited. For the client's own customer number, the session is ended directly in
                // mVideoThread.
                if (customerNumber != mMyCustomerNumber)
                {
                    string endLiveVideoMessage = CrtxApiXml.FeedMessage("StopLiveVideoMsg", customerNumber, feedNumber, 0);
                    mComm.Send(CMSG.VIDEO_STOP_LIVE, endLiveVideoMessage);
                }
                else
                {
                    mVideoThread.StopSession(customerNumber, feedNumber);
                }
                // The 500 ms pause runs on both branches before SYS_OK is returned. On the remote
                // branch, success only means Send returned.
                Thread.Sleep(500);
                return Definitions.ERROR_CODES.SYS_OK;
            }
            catch (Exception e)
            {
                // An exception from building, sending or stopping is logged and reported as
                // NVAPI_STATUS_ERROR.
                MU.OutputDebugString("CortexAPI - StopLiveVideo exception - " + e.Message, e);
            }
            return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;
        }

        /// <summary>
        /// Configure Media Server to show or hide overlay in video.
        /// </summary>
        /// <param name="deviceID">scanner number</param>
        /// <param name="feedNumber">Feed Number</param>
        /// <param name="SendOverlay">True/Show or False/Hide overlay 
        /// in video</param>
        /// <returns>On Successful return NVAPI_STATUS_SUCCESS else
        /// Error Codes for failures</returns>
        public int SetVideoOverlay(int deviceID, int feedNumber, bool SendOverlay)
        {
            // rc starts at 0 and is returned unchanged for the client's own customer number. In
            // that case no message is sent, although a session ID is still reserved.
            int rc = 0;
            MU.OutputDebugString("CortexAPI - SetVideoOverlay " + deviceID + " feed " + feedNumber);
            try
            {
                int sessionID = AddCallToPrimaryThread(CMSG.VIDEO_SET_OVERLAY);
                if (deviceID != mMyCustomerNumber)
                {
                    string outMsg;
                    using (XmlBuilder x = new XmlBuilder())
                    {
                        x.XML_DECLARATION();
                        x.XML_BEGIN_TAG("HideShowOverlayMsg");
                        x.XML_LINE("SessionID", sessionID);
                        x.XML_LINE("CustomerNumber", deviceID);
                        x.XML_LINE("FeedNumber", feedNumber);
                        // The show/hide flag travels as the text "Yes" or "No".
                        if (SendOverlay)
                            x.XML_LINE("ShowOverlay", "Yes");
                        else
                            x.XML_LINE("ShowOverlay", "No");
                        x.XML_END_TAG("HideShowOverlayMsg");
                        outMsg = x.ToXml();
                    }

                    byte[] inData;
                    string returnedMessage;
                    rc = HandleCall(sessionID, outMsg, null, out returnedMessage, out inData);
                    if (rc == Definitions.ERROR_CODES.SYS_OK)
                    {
                        XmlDocument xdoc = new XmlDocument();
                        xdoc.LoadXml(returnedMessage);
                        XmlNodeList xml_list = xdoc.GetElementsByTagName("ReturnCode");
                        // ReturnCode is required. When it is absent, xml_list[0] is null and the
                        // FirstChild access throws, and the catch turns that into
                        // NVAPI_STATUS_ERROR.
                        rc = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                        if (rc != Definitions.ERROR_CODES.SYS_OK)
                        {
                            MU.OutputDebugString("CortexAPI - SetVideoOverlay returned " + rc);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - SetVideoOverlay exception - " + e.Message, e);
                return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;
            }
            return rc;
        }

        ///<summary>
        /// Configure NVVS to transcode to the requested video size from server
        /// side for the particular client
        /// </summary>
        /// <param name="customerNumber">customer number of the device</param>
        /// <param name="feedNumber">Feed Number</param>
        /// <param name="videoSize">requested video size</param>
        /// <returns>On Successful return NVAPI_STATUS_SUCCESS else
        /// Error Codes for failures</returns>
        public int Set4VideoSize(int customerNumber, int feedNumber, MU.enVideoSize videoSize)
        {
            try
            {
                // retValue stays 0 on the local branch, whatever the restart there returns.
                int retValue = 0;
                MU.OutputDebugString("CortexAPI - Set4VideoSize for " + customerNumber + " feed " + feedNumber + " videoSize = " + videoSize);
                // For another device, a SetVideoSize message is sent with Preset fixed at 0 in its
                // FeedID. For the client's own customer number, live video is restarted at the new
                // size instead.
                if (customerNumber != mMyCustomerNumber)
                {
                    int sessionID = AddCallToPrimaryThread(CMSG.VIDEO_SET_ENCIF_STATUS);
                    string SetEnCifMessage;
                    using (XmlBuilder x = new XmlBuilder())
                    {
                        x.XML_DECLARATION();
                        x.XML_BEGIN_TAG("SetVideoSize");
                        x.XML_LINE("SessionID", sessionID.ToString());
                        x.XML_BEGIN_TAG("FeedID");
                        x.XML_LINE("CustomerNumber", customerNumber.ToString());
                        x.XML_LINE("FeedNumber", feedNumber.ToString());
                        x.XML_LINE("Preset", 0);
                        x.XML_END_TAG("FeedID");
                        x.XML_LINE("VideoSize", videoSize.ToString());
                        x.XML_END_TAG("SetVideoSize");
                        SetEnCifMessage = x.ToXml();
                    }
                    byte[] data;
                    string returnedMessage;
                    retValue = HandleCall(sessionID, SetEnCifMessage, null, out returnedMessage, out data);
                    if (retValue == Definitions.ERROR_CODES.SYS_OK)
                    {
                        XmlDocument xdoc = new XmlDocument();
                        xdoc.LoadXml(returnedMessage);
                        XmlNodeList xml_list = xdoc.GetElementsByTagName("ReturnCode");
                        // As in SetVideoOverlay, a reply without ReturnCode throws here and ends
                        // in NVAPI_STATUS_ERROR.
                        retValue = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                        if (retValue != Definitions.ERROR_CODES.SYS_OK)
                        {
                            MU.OutputDebugString("CortexAPI - Set4CifStatus returned " + retValue);
                        }

                    }
                }
                else
                {
                    int sv;
                    // The stop comes first so the existing mVideoThread session ends before
                    // StartLiveVideo registers the feed again. The new channel in sv is discarded.
                    StopLiveVideo(customerNumber, feedNumber);
                    StartLiveVideo(customerNumber, feedNumber, out sv, videoSize);
                }
                return (retValue);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - Set4CifStatus exception - " + e.Message, e);
            }
            return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;
        }

        /// <summary>
        /// </summary>
        /// <param name="customerNumber">customer number of the device</param>
        /// <param name="feedNumber">Feed Number</param>
        /// <param name="inc">True - Increase frame rate, False - 
        /// decrease frame rate</param>
        /// <param name="Dfr">Actual Frame Rate</param>
        /// <param name="MaxDfr">Max Frame Rate</param>
        /// <returns>
        /// On Successful return NVAPI_STATUS_SUCCESS else
        /// Error Codes for failures
        /// </returns>
        public int ChangeFrameRate(int customerNumber, int feedNumber, bool inc, out int Dfr, out int MaxDfr)
        {
            // Preset to -1 so both out values are defined when HandleCall fails or an exception is
            // caught.
            Dfr = -1;
            MaxDfr = -1;
            try
            {
                int retValue = 0;
                if (inc)
                    MU.OutputDebugString("CortexAPI - ChangeFrameRate for " + customerNumber + " feed " + feedNumber + " inc ");
                else
                    MU.OutputDebugString("CortexAPI - ChangeFrameRate for " + customerNumber + " feed " + feedNumber + " dec ");
                int sessionID = AddCallToPrimaryThread(CMSG.VIDEO_CHANGE_FRAMERATE);
                string ChangeFrameRateMessage;
                using (XmlBuilder x = new XmlBuilder())
                {
                    x.XML_DECLARATION();
                    x.XML_BEGIN_TAG("ChangeFrameRateMsg");
                    x.XML_LINE("SessionID", sessionID.ToString());
                    x.XML_BEGIN_TAG("FeedID");
                    x.XML_LINE("CustomerNumber", customerNumber.ToString());
                    x.XML_LINE("FeedNumber", feedNumber.ToString());
                    x.XML_LINE("Preset", 0);
                    x.XML_END_TAG("FeedID");
                    // Only a direction is sent, "increase" or "decrease", with no target rate.
                    if (inc)
                        x.XML_LINE("Change", "increase");
                    else
                        x.XML_LINE("Change", "decrease");
                    x.XML_END_TAG("ChangeFrameRateMsg");
                    ChangeFrameRateMessage = x.ToXml();
                }
                byte[] data;
                string returnedMessage;
                retValue = HandleCall(sessionID, ChangeFrameRateMessage, null, out returnedMessage, out data);
                if (retValue == Definitions.ERROR_CODES.SYS_OK)
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.LoadXml(returnedMessage);
                    XmlNodeList xml_list = xdoc.GetElementsByTagName("ReturnCode");
                    // ReturnCode is required. A missing one throws and the method returns
                    // NVAPI_STATUS_ERROR, with Dfr and MaxDfr still -1.
                    retValue = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                    if (retValue != Definitions.ERROR_CODES.SYS_OK)
                    {
                        MU.OutputDebugString("CortexAPI - ChangeFrameRate returned " + retValue);
                    }
                    // CurrentDFR and MaxDFR are optional and are read even when ReturnCode is not
                    // SYS_OK. A missing element leaves its out value at -1.
                    xml_list = xdoc.GetElementsByTagName("CurrentDFR");
                    if (xml_list.Count > 0)
                        Dfr = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                    xml_list = xdoc.GetElementsByTagName("MaxDFR");
                    if (xml_list.Count > 0)
                        MaxDfr = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                }
                return (retValue);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - ChangeFrameRate exception - " + e.Message, e);
            }
            return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;

        }//CortexAPI.ChangeFrameRate()

        public int QueryGetLastAlarms(out AlarmData[] retAlarms, int number)
        {
            // Uses -1 as the alarm ID.
            return QueryGetLastAlarms(out retAlarms, number, -1);
        }
        public int QueryGetLastAlarms(out AlarmData[] retAlarms, int number, int alarmID)
        {
            String[] alarmType = new String[0];
            // Passes an empty alarm-type array, -1 for customer and feed, the full
            // DateTime.MinValue to DateTime.MaxValue range and "", and forwards number unchanged
            // as the last argument.
            return QueryForAlarm(out retAlarms, alarmType, -1, -1, DateTime.MinValue, DateTime.MaxValue, alarmID, "", number);
        }

        public int GetAlarmByAlarmID(int alarmID, bool getJPB, out AlarmData ad)
        {
            byte[] thumb, layout;
            // alarmIDType becomes the element name in the request, so this sends the ID inside an
            // AlarmID element. This overload discards the thumbnail and layout arrays.
            return GetAlarmByID(alarmID.ToString(), "AlarmID", getJPB, out ad, out thumb, out layout);
        }

        public int GetAlarmByAlarmID(int alarmID, bool getJPB, out AlarmData ad, out byte[] thumbnail, out byte[] layout)
        {
            return GetAlarmByID(alarmID.ToString(), "AlarmID", getJPB, out ad, out thumbnail, out layout);
        }

        public int GetAlarmByDVRAlarmID(string DVRAlarmID, bool getJPB, out AlarmData ad, out byte[] thumbnail, out byte[] layout)
        {
            // The DVR ID string is sent as it is, inside a DvrAlarmID element.
            return GetAlarmByID(DVRAlarmID, "DvrAlarmID", getJPB, out ad, out thumbnail, out layout);
        }

        public int GetAlarmByDVRAlarmID(string DVRAlarmID, bool getJPB, out AlarmData ad)
        {
            byte[] thumb, layout;
            return GetAlarmByID(DVRAlarmID, "DvrAlarmID", getJPB, out ad, out thumb, out layout);
        }

        private int GetAlarmByID(string alarmID, string alarmIDType, bool getJPB, out AlarmData ad, out byte[] thumbnail, out byte[] layout)
        {
            // Requests one alarm by the given ID element and fills AlarmData from the reply. The
            // binary payload is split into a thumbnail JPEG and layout bytes, and the alarm's JPB
            // file can optionally be located or downloaded.
            MU.OutputDebugString("starting GetAlarmByID");
            // Outputs are set first, so early returns leave ad as a fresh AlarmData and both
            // arrays null.
            ad = new AlarmData();
            layout = null;
            thumbnail = null;

            int rc;
            int sessionID = AddCallToPrimaryThread(CMSG.AV_MANAGER_GET_ALARM);

            string outMsg;
            using (XmlBuilder x = new XmlBuilder())
            {

                x.XML_DECLARATION();
                x.XML_BEGIN_TAG("GetAlarmMsg");
                x.XML_LINE("SessionID", sessionID.ToString());
                x.XML_LINE(alarmIDType, alarmID);
                x.XML_END_TAG("GetAlarmMsg");
                outMsg = x.ToXml();
            }


            string returnedMessage;
            byte[] inData;
            rc = HandleCall(sessionID, outMsg, null, out returnedMessage, out inData);
            // A transport failure is returned before any parsing, so ad keeps its defaults.
            if (rc != Definitions.ERROR_CODES.SYS_OK)
            {
                MU.OutputDebugString("CortexAPI - GetAlarmMsg - failed");
                return rc;
            }


            //get JPB filename from XML, then go get it
            string errTxt = "";
            // errTxt names the step in progress so the catch log shows which element or action
            // failed.
            try
            {
                XmlDocument xdoc = new XmlDocument();
                errTxt = "load";
                xdoc.LoadXml(returnedMessage);
                errTxt = "ReturnCode";
                XmlNodeList xml_list = xdoc.GetElementsByTagName("ReturnCode");
                // ReturnCode is optional here. If it is missing, parsing continues; if it is not
                // SYS_OK, that code is returned with ad still empty.
                if (xml_list.Count != 0)
                {
                    rc = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                    if (rc != Definitions.ERROR_CODES.SYS_OK)
                    {
                        MU.OutputDebugString("CortexAPI - GetAlarmByID returned " + rc);
                        return rc;
                    }
                }
                errTxt = "JpbFilename";
                xml_list = xdoc.GetElementsByTagName("JpbFilename");
                // JpbFilename and the other elements read without a Count check are required. A
                // missing one throws, and the method returns NVAPI_STATUS_ERROR with ad partly
                // filled.
                string jpbFileName = xml_list[0].FirstChild.InnerText.Trim();
                // This base-plus-filename path remains the result unless the download branch below
                // picks the scanner's local path.
                ad.JPBPath = mJpbBasePath + jpbFileName;
                errTxt = "JpbLocalPath";
                xml_list = xdoc.GetElementsByTagName("JpbLocalPath");
                string jpbLocalPath = xml_list[0].FirstChild.InnerText.Trim();
                errTxt = "AlarmID";
                xml_list = xdoc.GetElementsByTagName("AlarmID");
                ad.AlarmID = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                errTxt = "DeviceAlarmID";
                xml_list = xdoc.GetElementsByTagName("DeviceAlarmID");
                ad.ScannerAlarmID = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                errTxt = "DvrAlarmID";
                xml_list = xdoc.GetElementsByTagName("DvrAlarmID");
                ad.DvrAlarmID = xml_list[0].FirstChild.InnerText.Trim();
                errTxt = "DeviceName";
                xml_list = xdoc.GetElementsByTagName("DeviceName");
                ad.ScannerName = xml_list[0].FirstChild.InnerText.Trim();
                errTxt = "DeviceType";
                xml_list = xdoc.GetElementsByTagName("DeviceType");
                ad.ScannerType = xml_list[0].FirstChild.InnerText.Trim();
                errTxt = "CustomerNumber";
                xml_list = xdoc.GetElementsByTagName("CustomerNumber");
                ad.ScannerCustomerNumber = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                errTxt = "FeedNumber";
                xml_list = xdoc.GetElementsByTagName("FeedNumber");
                ad.ScannerFeedNumber = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                errTxt = "Type";
                xml_list = xdoc.GetElementsByTagName("Type");
                ad.AlarmType = xml_list[0].FirstChild.InnerText.Trim();
                errTxt = "AlarmTime";
                xml_list = xdoc.GetElementsByTagName("AlarmTime");
                errTxt = "VideoSourceChannelNumber";
                xml_list = xdoc.GetElementsByTagName("VideoSourceChannelNumber");
                // VideoSourceChannelNumber and VideoSourceIP are optional and leave their fields
                // untouched when absent.
                if (xml_list.Count > 0)
                    ad.VideoSourceChannelID = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                errTxt = "VideoSourceIP";
                xml_list = xdoc.GetElementsByTagName("VideoSourceIP");
                if (xml_list.Count > 0)
                    ad.VideoSourceSystemID = xml_list[0].FirstChild.InnerText.Trim();
                errTxt = "FeedNickname";
                xml_list = xdoc.GetElementsByTagName("FeedNickname");
                ad.feedNickname = xml_list[0].FirstChild.InnerText.Trim();
                errTxt = "IP";
                xml_list = xdoc.GetElementsByTagName("IP");
                ad.ScannerIP = xml_list[0].FirstChild.InnerText.Trim();
                //some alarms will not contain JpbIP such as ALARMID1
                errTxt = "AVCIP";
                xml_list = xdoc.GetElementsByTagName("AVCIP");
                if (xml_list.Count > 0)
                    ad.JpbIp = xml_list[0].FirstChild.InnerText.Trim();
                errTxt = "LayoutSize";
                xml_list = xdoc.GetElementsByTagName("LayoutSize");
                // LayoutSize is required even when the reply carries no payload.
                ad.ThumbnailLayoutSize = Convert.ToInt32(xml_list[0].FirstChild.InnerText.Trim());
                // ThumbnailSize is set only when a payload arrived.
                if (inData != null)
                    ad.ThumbnailSize = inData.Length;
                ManagedFrameHeader mfh = new ManagedFrameHeader();
                int mfhSize = Marshal.SizeOf(mfh);
                // The thumbnail JPEG is the received payload less the layout bytes that follow it.
                // The negative-size guard keeps the array allocation from throwing.
                ad.ThumbnailJpgSize = ad.ThumbnailSize - ad.ThumbnailLayoutSize;
                if (ad.ThumbnailJpgSize < 0)
                {
                    MU.OutputDebugString("ad.ThumbnailJpgSize has a negative value");
                    ad.ThumbnailJpgSize = 0;
                }

                errTxt = "copy";
                // The payload holds the JPEG first and the layout after it. For example, a
                // 10,000-byte payload with LayoutSize 1,200 gives an 8,800-byte thumbnail copied
                // from offset 0 and a layout copied from offset 8,800. Without a payload, both
                // arrays are allocated but stay zero-filled.
                thumbnail = new byte[ad.ThumbnailJpgSize];
                if (inData != null)
                {
                    System.Array.Copy(inData, 0, thumbnail, 0, ad.ThumbnailJpgSize);
                }
                layout = new byte[ad.ThumbnailLayoutSize];
                if (inData != null)
                {
                    System.Array.Copy(inData, ad.ThumbnailJpgSize, layout, 0, ad.ThumbnailLayoutSize);
                }
                // The JPB is handled only when the caller asks for it and a downloader application
                // is configured. Otherwise the method returns SYS_OK with JPBPath as base plus
                // filename.
                if (getJPB && mJpbDownloadApp != "")
                {
                    // if the alarm came from the scanner running the client then don't download the alarm to save set-top's flash memory
                    // just point to the alarm on new flash memory
                    if (ad.ScannerIP == mComm.localIP())
                    {
                        // The scanner's own path from JpbLocalPath is used as it is, with no
                        // containment check and no download.
                        ad.JPBPath = jpbLocalPath;
                        return Definitions.ERROR_CODES.SYS_OK;
                    }
                    else
                    {
                        ad.JPBPath = mJpbBasePath + jpbFileName;
                        errTxt = "get JPB";
                        // The reply-supplied filename is checked after resolving, so a name whose
                        // ".." segments lead outside mJpbBasePath is refused before anything is
                        // written there.
                        if (!IsInJpbBasePath(ad.JPBPath))
                        {
                            MU.OutputDebugString("CortexAPI - GetAlarmByID - JPB path outside base path: " + ad.JPBPath);
                            return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;
                        }
                        // The download result becomes this method's return code, while ad stays
                        // filled either way.
                        return GetJpb(ad.ScannerIP, jpbLocalPath, ad.JPBPath);
                    }
                }
                return Definitions.ERROR_CODES.SYS_OK;
            }
            catch (Exception e)
            {
                // Logs the errTxt step with the exception. Outputs assigned so far are kept.
                MU.OutputDebugString("CortexAPI - GetJpbByID : at " + errTxt + " - " + e.Message, e);
            }
            return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;
        }
        private bool IsInJpbBasePath(string path)
        {
            // An empty or null base means the current directory; the appended separator makes the
            // resolved base end with one.
            string basePath = string.IsNullOrEmpty(mJpbBasePath)
                ? Path.GetFullPath("." + Path.DirectorySeparatorChar)
                : Path.GetFullPath(mJpbBasePath);
            string fullPath = Path.GetFullPath(path);
            // The path must resolve strictly below the base, compared ignoring case. For example,
            // base "C:\jpb\" accepts "C:\jpb\a.jpb" but rejects "C:\jpb\..\x.jpb", which resolves
            // to "C:\x.jpb", and rejects the base itself.
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        private int StartAvcDownloader()
        {
            // Treats a null or empty application setting as not configured.
            if (mJpbDownloadApp == "" || mJpbDownloadApp == null)
            {
                MU.OutputDebugString("CortexAPI - GetJpb - missing registry parameter for DownloadApp");
                return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;
            }

            Process p = null;
            // A window with title mJpbDownloadWinName counts as the downloader already running, so
            // a second process is started only when none is found.
            IntPtr myWindow = MU.FindWindow(null, mJpbDownloadWinName);
            if (myWindow == IntPtr.Zero)
            {
                MU.OutputDebugString("CortexAPI - GetJpb - starting " + mJpbDownloadApp);
                try
                {
                    //start application Downloader.exe
                    p = Process.Start(mJpbDownloadApp + ".exe");
                }
                catch (Exception ex)
                {
                    MU.OutputDebugString("CortexAPI - GetJpb - failed to start " + mJpbDownloadApp + " - " + ex.Message, ex);
                    return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;
                }
            }
            // Also returned when the window already existed.
            return Definitions.ERROR_CODES.SYS_OK;
        }
        public int GetJpb(string scannerIP, string jpbPathOnScanner, string jpbPathHere)
        {
            //start application Downloader.exe
            int result = StartAvcDownloader();

            // The window is looked up right after StartAvcDownloader with no wait, so the call
            // fails unless the window exists now. This check comes before the start result is
            // examined.
            IntPtr myWindow = MU.FindWindow(null, mJpbDownloadWinName);
            if (myWindow == IntPtr.Zero)
            {
                MU.OutputDebugString("CortexAPI - GetJpb - failed to find window for " + mJpbDownloadApp);
                return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;
            }

            if (result != Definitions.ERROR_CODES.SYS_OK)
                return result;

            //copy any old files in the target directly to a list
            char[] splitters = new char[] { '\\', '/' };
            // The last segment after either separator is treated as the file name, and the rest,
            // with its trailing separator, is the directory. For example, "D:\jpb\sub\a.jpb" gives
            // "D:\jpb\sub\".
            string[] pathNdx = jpbPathHere.Split(splitters);
            string localFileSystemPathWithNoFileName = jpbPathHere.Substring(0, jpbPathHere.Length - pathNdx[pathNdx.Length - 1].Length);
            if (!Directory.Exists(localFileSystemPathWithNoFileName))
            {
                Directory.CreateDirectory(localFileSystemPathWithNoFileName);
            }

            // Listed before the request is sent, so only files that existed beforehand are deleted
            // below.
            string[] fileNames = Directory.GetFiles(localFileSystemPathWithNoFileName);

            MU.COPYDATASTRUCT jpbGetData = new MU.COPYDATASTRUCT(); //set the paramters as a string seperated by semicolon
            // The three values are joined with semicolons and encoded as UTF-8 for the downloader
            // window.
            string jpbGetParameters = scannerIP + ";" + jpbPathOnScanner + ";" + jpbPathHere;
            byte[] parameters = Encoding.UTF8.GetBytes(jpbGetParameters);
            // The extra byte, left zero by the zero-initialized allocation, ends the text with a
            // terminator after the copied bytes.
            jpbGetData.cbData = parameters.Length + 1;
            jpbGetData.lpData = MU.LocalAlloc(0x0040, jpbGetData.cbData);   // LMEM_ZEROINIT
            Marshal.Copy(parameters, 0, jpbGetData.lpData, parameters.Length);
            // dwData carries the eJPBGetByIP command code alongside the parameter text.
            jpbGetData.dwData = (IntPtr)(int)Definitions.CONTROLLER_COMMAND.eJPBGetByIP;

            MU.SendCDMessage(myWindow, MU.WM_COPYDATA, IntPtr.Zero, ref jpbGetData);


            //delete any old JPBS
            for (int i = 0; i < fileNames.Length; i++)
            {
                try
                {
                    // An exact string match keeps the target file; every other older file in the
                    // directory is deleted, and a failed delete is only logged.
                    if (fileNames[i] != jpbPathHere)
                        File.Delete(fileNames[i]);
                }
                catch (Exception ex)
                {
                    MU.OutputDebugString("CortexAPI - GetJpb faild deleting file " + fileNames[i] + " " + ex.Message, ex);
                }
            }

            int count = 0;
            // Waits up to 39 times 100 ms, about 3.9 s, for the file to appear. The final
            // existence check, not the loop, decides the result.
            while (!File.Exists(jpbPathHere) && (count < 39))
            {
                Thread.Sleep(100);
                count++;
            }
            if (File.Exists(jpbPathHere)) // make sure we got the file
                return Definitions.ERROR_CODES.SYS_OK;
            return Definitions.ERROR_CODES.NVAPI_STATUS_ERROR;
        }

        public int QueryForAlarm(out AlarmData[] retAlarms, string[] alarmType, int customerNumber, int feedNumber, DateTime startTimeInterval, DateTime endTimeInterval)
        {
            // Fills in the remaining arguments: -1 for the alarm ID, "" for the string filter, and
            // -1 as the last argument.
            return QueryForAlarm(out retAlarms, alarmType, customerNumber, feedNumber, startTimeInterval, endTimeInterval, -1, "", -1);
        }
        public int AllAlarmCount(int userid)
        {
            // Asks the server for an alarm count for one user ID.
            MU.OutputDebugString("CrtexAPI - AllAlarmCount started");
            int SessionID = AddCallToPrimaryThread(CMSG.AV_MANAGER_ALL_ALARMCOUNT);

            string outMsg;
            using (XmlBuilder x = new XmlBuilder())
            {
                x.XML_DECLARATION();
                x.XML_BEGIN_TAG("AllAlarmCount");
                x.XML_LINE("SessionID", SessionID);
                x.XML_LINE("UserID", userid);
                x.XML_END_TAG("AllAlarmCount");
                outMsg = x.ToXml();
            }


            int rc;
            string returnedMessage;
            byte[] data;
            rc = HandleCall(SessionID, outMsg, null, out returnedMessage, out data);
            // A transport failure is returned as it is, before the reply is parsed.
            if (rc != Definitions.ERROR_CODES.SYS_OK)
            {
                MU.OutputDebugString("CortexAPI AllAlarmCount - failed return code " + rc);
                return rc;
            }
            // LoadXml and the conversions below have no try block, so a malformed reply throws to
            // the caller.
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(returnedMessage);
            XmlNodeList nodes = xdoc.GetElementsByTagName("ReturnCode");
            // A nonzero ReturnCode is returned as it is. After a zero one the AllAlarmCount value
            // replaces rc, so the method returns the count itself, not a status, and a count of 0
            // equals SYS_OK. Without ReturnCode or AllAlarmCount, rc stays SYS_OK.
            if (nodes.Count != 0)
            {
                rc = Convert.ToInt32(nodes[0].InnerText);
                if (rc != Definitions.ERROR_CODES.SYS_OK)
                    return rc;
                nodes = xdoc.GetElementsByTagName("AllAlarmCount");
                if (nodes.Count != 0)
                    rc = Convert.ToInt32(nodes[0].FirstChild.InnerText);
            }
            // Only a value of -1 is logged as a failure; the same value is returned either way.
            if (rc != -1)
            {
                MU.OutputDebugString("CortexAPI AllAlarmCount - Success");
            }
            else
            {
                MU.OutputDebugString("CortexAPI AllAlarmCount - failed return code " + rc);
            }


            return rc;
        }
        public int UnconfirmedAlarm(out AlarmData[] retAlarms, int userid)
        {
            MU.OutputDebugString("CrtexAPI - UnconfirmedAlarm started");
            // Set first so the caller receives a non-null array on every return path.
            retAlarms = new AlarmData[0];
            int SessionID = AddCallToPrimaryThread(CMSG.AV_MANAGER_UNCONFIRMEDALARM);

            string outMsg;
            using (XmlBuilder x = new XmlBuilder())
            {
                x.XML_DECLARATION();
                x.XML_BEGIN_TAG("UnconfirmedAlarm");
                x.XML_LINE("SessionID", SessionID);
                x.XML_LINE("UserID", userid);
                x.XML_END_TAG("UnconfirmedAlarm");
                outMsg = x.ToXml();
            }


            int rc;
            string returnedMessage;
            byte[] inData;
            rc = HandleCall(SessionID, outMsg, null, out returnedMessage, out inData);
            // A transport failure returns its code with an empty array.
            if (rc != Definitions.ERROR_CODES.SYS_OK)
            {
                MU.OutputDebugString("CortexAPI UnconfirmedAlarm - failed return code " + rc);
                return rc;
            }

            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(returnedMessage);
                // Each Alarm element, found at any depth, becomes one AlarmData entry.
                XmlNodeList nodes = xdoc.GetElementsByTagName("Alarm");
                // A reply with no Alarm elements is a success with an empty array.
                if (nodes.Count == 0)
                {
                    MU.OutputDebugString("UnconfirmedAlarm: no returnd alarms");
                    retAlarms = new AlarmData[0];
                    return Definitions.ERROR_CODES.SYS_OK;
                }

                List<AlarmData> dynAlarmData = new List<AlarmData>();
                for (int i = 0; i < nodes.Count; i++)
                {
                    String ss = CrtxApiXml.GetTagValue(nodes[i], "Preset");
                    ss = CrtxApiXml.GetTagValue(nodes[i], "AlarmTime");
                    DateTime dt = MU.String2DateTime(ss);
                    AlarmData data = new AlarmData();
                    data = new AlarmData();
                    // Numeric fields go through Convert.ToInt32. A value it cannot parse throws,
                    // and the catch returns SYS_RETURN_CODE_NODE_MISSING with retAlarms still
                    // empty, since the array is built only after the loop.
                    data.AlarmID = Convert.ToInt32(CrtxApiXml.GetTagValue(nodes[i], "AlarmID"));
                    data.AlarmType = CrtxApiXml.GetTagValue(nodes[i], "Type");
                    data.AlarmRule = CrtxApiXml.GetTagValue(nodes[i], "AlarmName");
                    data.ScannerCustomerNumber = Convert.ToInt32(CrtxApiXml.GetTagValue(nodes[i], "CustomerNumber"));
                    data.ScannerFeedNumber = Convert.ToInt32(CrtxApiXml.GetTagValue(nodes[i], "FeedNumber"));
                    ss = CrtxApiXml.GetTagValue(nodes[i], "Preset");
                    // An empty Preset value becomes -1.
                    if (ss != "")
                    {
                        data.PresetNumber = Convert.ToInt32(ss);
                    }
                    else
                    {
                        data.PresetNumber = -1;
                    }
                    ss = CrtxApiXml.GetTagValue(nodes[i], "AlarmTime");
                    // The alarm, start and end times are each converted with MU.String2DateTime.
                    data.ManagerAlarmTime = MU.String2DateTime(ss);
                    ss = CrtxApiXml.GetTagValue(nodes[i], "AlarmStartTime");
                    data.ManagerStartTime = MU.String2DateTime(ss);
                    ss = CrtxApiXml.GetTagValue(nodes[i], "AlarmEndTime");
                    data.ManagerEndTime = MU.String2DateTime(ss);
                    data.ScannerIP = CrtxApiXml.GetTagValue(nodes[i], "IP");
                    data.JpbIp = CrtxApiXml.GetTagValue(nodes[i], "AVCIP");
                    data.JPBPath = CrtxApiXml.GetTagValue(nodes[i], "JpbFilename");
                    data.ScannerAlarmID = Convert.ToInt32(CrtxApiXml.GetTagValue(nodes[i], "DeviceAlarmID"));
                    data.ScannerName = CrtxApiXml.GetTagValue(nodes[i], "DeviceName");
                    data.ScannerType = CrtxApiXml.GetTagValue(nodes[i], "DeviceType");
                    data.feedNickname = CrtxApiXml.GetTagValue(nodes[i], "FeedNickname");

                    // ConfirmAlarm is taken from the spareInt3 element.
                    data.ConfirmAlarm = Convert.ToInt32(CrtxApiXml.GetTagValue(nodes[i], "spareInt3"));
                    data.AlarmLevelID = Convert.ToInt32(CrtxApiXml.GetTagValue(nodes[i], "AlarmLevelID"));
                    data.UserID = Convert.ToInt32(CrtxApiXml.GetTagValue(nodes[i], "UserID"));
                    data.DVUID = Convert.ToInt32(CrtxApiXml.GetTagValue(nodes[i], "DVUID"));

                    dynAlarmData.Add(data);
                }

                // The list is copied into the out array only after every alarm has parsed.
                if (dynAlarmData.Count > 0)
                {
                    retAlarms = new AlarmData[dynAlarmData.Count];
                    for (int i = 0; i < dynAlarmData.Count; i++)
                    {
                        retAlarms[i] = dynAlarmData[i];
                    }
                }
            }
            catch (Exception e)
            {
                MU.OutputDebugString("QueryForAlarm: exception: " + e.Message, e);
                return Definitions.ERROR_CODES.SYS_RETURN_CODE_NODE_MISSING;
            }

            // rc is still the SYS_OK returned by HandleCall.
            return rc;
        }
    }
}
