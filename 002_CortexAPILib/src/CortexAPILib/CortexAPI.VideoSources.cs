/*
 * Builds XML requests for video-source, viewer and live-video operations on a Cortex unit chosen
 * by customer number, sends each through HandleCall under a session id from
 * AddCallToPrimaryThread, and then waits for the result. Most public methods only pack their
 * parameters into a delimited argument or feed-initialization string and hand off to a shared
 * sender: VideoSourceCommonFunction, ViewerCommonFunction or a StartVideoSource overload. Results
 * come back through the instance fields strVideoSourceCommonResponse, strViewerCommonResponse and
 * mVideoSourceReqStatus, which the senders clear or set around the send and then poll in 100 ms
 * steps up to the caller's timeout. Each field holds one reply at a time, so the senders clear or
 * reset it after reading. StartLiveVideoWithRecord instead reads the channel straight from the
 * HandleCall reply, or works out a local channel, and registers a session with mVideoThread.
 */
using System;
using System.Xml;
using System.Threading;
using System.Windows.Forms;
using System.Net.Sockets;
using LorbeDex;
using BaseTools;

namespace CortexAPILib
{
    public partial class CortexAPI
    {
        /// <summary>
        /// Asks for the video window info of one feed; the feed number is the only argument, and
        /// the reply text is whatever VideoSourceCommonFunction collects within the timeout.
        /// </summary>
        public string GetVideoSourceVideoWindowInfo(int customerNumber, int feedNuber, int timeOutMillionSecond)
        {
            // Concatenating with "" turns the int into its decimal text, so feed 7 is sent as the
            // argument "7".
            return VideoSourceCommonFunction(customerNumber, "GetVideoSourceVideoWindowInfo", "" + feedNuber, timeOutMillionSecond);
        }

        public string GetDeviceActivationString(int customerNumber, int feedNuber, int timeOutMillionSecond)
        {
            // Same pattern as GetVideoSourceVideoWindowInfo, with only the function name changed.
            return VideoSourceCommonFunction(customerNumber, "GetDeviceActivationString", "" + feedNuber, timeOutMillionSecond);
        }


        /// <summary>
        /// The argument is five comma-joined fields in a fixed order: feed, size enum cast to its
        /// int value, isLayout as "True" or "False", server IP and port.
        /// </summary>
        public string StartForwardVideoStream(int customerNumber, int feedNumber, MU.enVideoSize enSize, bool isLayout, string serverIP, int serverPort, int timeOutMillionSecond)
        {
            // Worked example: feed 3, a size whose enum value is 2, isLayout false and port 9000
            // give "3,2,False,<serverIP>,9000".
            return VideoSourceCommonFunction(customerNumber, "StartForwardVideoStreamMsg", "" + feedNumber + "," + (int)enSize + "," + isLayout + "," + serverIP + "," + serverPort, timeOutMillionSecond);
        }

        public string StartForwardAlarmVideo(int customerNumber, string path, string serverIP, int serverPort, int timeOutMillionSecond)
        {
            // Three comma-joined fields (path, server IP, port); no feed number is sent for this
            // function.
            return VideoSourceCommonFunction(customerNumber, "StartForwardAlarmVideo", "" + path + "," + serverIP + "," + serverPort, timeOutMillionSecond);
        }

        public string StopForwardVideoStream(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            // Only the feed number is sent, so this stops forwarding for that one feed on the
            // given unit.
            return VideoSourceCommonFunction(customerNumber, "StopForwardVideoStreamMsg", "" + feedNumber, timeOutMillionSecond);
        }

        public string StartForwardVideoStreamRtsp(int customerNumber, int feedNumber, MU.enVideoSize enSize, bool isLayout, string serverIP, int serverPort, string guid, int timeOutMillionSecond)
        {
            // Same field order as StartForwardVideoStream with the guid appended as a sixth field.
            return VideoSourceCommonFunction(customerNumber, "StartForwardVideoStreamRtspMsg", "" + feedNumber + "," + (int)enSize + "," + isLayout + "," + serverIP + "," + serverPort + "," + guid, timeOutMillionSecond);
        }

        public string StartForwardDeviceRtsp(int customerNumber, int feedNumber, MU.enVideoSize enSize, string serverIP, int serverPort, string guid, int timeOutMillionSecond)
        {
            // Like StartForwardVideoStreamRtsp but without isLayout, so the guid moves to the
            // fifth field.
            return VideoSourceCommonFunction(customerNumber, "StartForwardDeviceRtspMsg", "" + feedNumber + "," + (int)enSize + "," + serverIP + "," + serverPort + "," + guid, timeOutMillionSecond);
        }


        public string StartForwardAlarmVideo2021(int customerNumber, string deviceId, string rtsp, string serverIP, int serverPort, int timeOutMillionSecond)
        {
            // Sends four comma-joined fields (device id, RTSP address, server IP, port) under the
            // function name "StartForwardDeviceRtspMsg".
            return VideoSourceCommonFunction(customerNumber, "StartForwardDeviceRtspMsg", "" + deviceId + "," + rtsp + "," + serverIP + "," + serverPort, timeOutMillionSecond);
        }

        public string StopForwardVideoStreamRtsp(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            // Only the feed number is sent.
            return VideoSourceCommonFunction(customerNumber, "StopForwardVideoStreamRtspMsg", "" + feedNumber, timeOutMillionSecond);
        }

        public string StartLiveStreamRtsp(int customerNumber, string rtspurl, MU.enVideoSize enSize, bool isLayout, string serverIP, int serverPort, string guid, int timeOutMillionSecond)
        {
            // The RTSP URL takes the first position that a feed number holds in the forward-stream
            // calls; the rest follows StartForwardVideoStreamRtsp.
            return VideoSourceCommonFunction(customerNumber, "StartLiveStreamRtspMsg", "" + rtspurl + "," + (int)enSize + "," + isLayout + "," + serverIP + "," + serverPort + "," + guid, timeOutMillionSecond);
        }

        public string StopLiveStreamRtsp(int customerNumber, string rtspUrl, int timeOutMillionSecond)
        {
            // ToString on a string returns that same string; a null rtspUrl throws
            // NullReferenceException here, before the try in VideoSourceCommonFunction, so it
            // reaches the caller.
            return VideoSourceCommonFunction(customerNumber, "StopStartLiveStreamRtspMsg", rtspUrl.ToString(), timeOutMillionSecond);
        }

        public string SendVoice(int customerNumber, int feedNumber, string path, int timeOutMillionSecond)
        {
            // Two comma-joined fields: feed number, then path.
            return VideoSourceCommonFunction(customerNumber, "SendVoiceMsg", "" + feedNumber + "," + path, timeOutMillionSecond);
        }

       
       /// <summary>
       /// A timeout of 0 makes VideoSourceCommonFunction skip polling and return at once with
       /// whatever reply text has arrived by the time HandleCall returns, often "". The method is
       /// virtual, so a derived class can replace it.
       /// </summary>
       public virtual string GetCameraScreenshotVideoStream(int customerNumber,int feedNumber)
        {
            return VideoSourceCommonFunction(customerNumber, "GetCamera_Screenshots", "" + feedNumber, 0);
        }

       public virtual string StartTakeVideo(int customerNumber, int feedNumber)
        {
            // Same zero-timeout behaviour as GetCameraScreenshotVideoStream: no waiting for a
            // reply.
            return VideoSourceCommonFunction(customerNumber, "StartTakeVideo", "" + feedNumber, 0);
        }

       public virtual string StopTakeVideo(int customerNumber, int feedNumber)
        {
            // Same zero-timeout behaviour as StartTakeVideo.
            return VideoSourceCommonFunction(customerNumber, "StopTakeVideo", "" + feedNumber, 0);
        }

        public string HikLogin(int customerNumber,string ip ,string port,string userName,string pwd,int timeOutMillionSecond)
        {
            // The argument carries ip, port, user name and password; VideoSourceCommonFunction
            // logs only the function name for this call rather than the request text.
            return VideoSourceCommonFunction(customerNumber, "HikLogin", ip + "," + port + "," + userName + "," + pwd, timeOutMillionSecond);
        }
        /// <summary>
        /// The container of common function,we can put all the viedo source functions here.
        /// </summary>
        private string VideoSourceCommonFunction(int customerNumber, string strFunctionName, string strArgument, int timeOutMillionSecond)
        {
            // Any exception in building, sending or waiting is logged in the catch below and
            // turned into the "Failed" result.
            try
            {
                MU.OutputDebugString("#2445 CortexApi.cs\\VideoSourceCommonFunction(" + strFunctionName + ")");
                string strRep = "";
                byte[] baRep = null;

                // The session id is tagged with the VIDEOSOURCECOMMONFUCTION message type; the
                // same id goes into the SessionID element and into HandleCall.
                int SessionId = AddCallToPrimaryThread((int)MsgType.VIDEOSOURCECOMMONFUCTION);

				#region build packet
				string strRequest = "";
                // The builder is disposed when the using block ends, so the XML text is copied out
                // with ToXml inside it.
                using (XmlBuilder msg = new XmlBuilder())
                {
                    msg.XML_DECLARATION();
                    // Request shape: a CommonVideoSource root with SessionID, CustomerNumber,
                    // Function and Argument children, in that order.
                    msg.XML_BEGIN_TAG("CommonVideoSource");
                    msg.XML_LINE("SessionID", SessionId.ToString());
                    msg.XML_LINE("CustomerNumber", customerNumber.ToString());
                    msg.XML_LINE("Function", strFunctionName);
                    msg.XML_LINE("Argument", strArgument);
                    msg.XML_END_TAG("CommonVideoSource");

                    strRequest = msg.ToXml();
                }
                #endregion
                // For HikLogin the full request, which holds the user name and password, is left
                // out of the debug output and only the function name is logged.
                MU.OutputDebugString("#2462 cortexAPI.cs 发送报文\r" + (strFunctionName == "HikLogin" ? strFunctionName : strRequest));
                // Cleared before the send so that the polling below cannot return a reply left
                // over from an earlier call that used this same field.
                strVideoSourceCommonResponse = "";

                // The reply text in strRep is not used; this method takes its result from
                // strVideoSourceCommonResponse instead.
                int iResult = HandleCall(SessionId, strRequest, null, out strRep, out baRep);
                if (iResult != 0)
                {
                    MU.OutputDebugString("#2466 CortexAPI - VideoSourceCommonFunction - failed");
                    // A non-zero HandleCall code is returned as its decimal text, e.g. 5 becomes
                    // "5", so callers get a string result in every case.
                    return iResult.ToString();
                }

                if (timeOutMillionSecond == 0)
                {
                    // Read, then clear, so the next call starts with an empty field.
                    string strRes = strVideoSourceCommonResponse;
                    strVideoSourceCommonResponse = "";
                    return strRes;
                }
                else
                {
                    // The number of checks is timeOutMillionSecond / 100 with integer division:
                    // 3000 gives 30 checks of about 3 s in all, 250 gives 2, and anything below
                    // 100 gives none, so the field is read at once.
                    for (int i = 0; i < timeOutMillionSecond / 100; ++i)
                    {
                        // Any non-empty text counts as the reply; if none arrives in time the
                        // method returns "".
                        if (strVideoSourceCommonResponse != "") break;
                        Thread.Sleep(100);
                    }

                    // Read and clear, as in the zero-timeout branch.
                    string strRes = strVideoSourceCommonResponse;
                    strVideoSourceCommonResponse = "";
                    return strRes;
                }
            }
            catch (Exception e)
            {
                MU.OutputDebugString("#2512 CortexAPI - CommonVideoSource exception - " + e.Message, e);
            }
            // Possible results are therefore a numeric HandleCall code, the reply text, "" when
            // nothing came back in time, or "Failed" after an exception.
            return "Failed";
        }

        /// <summary>
        /// 上传日志文件
        /// </summary>
        /// <param name="customerNumber">视频接入Cortex编号</param>
        public string UploadLog(int customerNumber)
        {
            // A timeout of 0 makes ViewerCommonFunction return "0" once HandleCall succeeds,
            // without waiting for any reply.
            return ViewerCommonFunction(customerNumber, "UploadLog", "", 0);
        }


        /// <summary>
        /// 上传日志文件
        /// </summary>
        /// <param name="customerNumber">视频接入Cortex编号</param>
        public string UploadLog(int customerNumber,string para)
        {
            // Same as the single-argument UploadLog, except the caller's text is sent as the
            // argument.
            return ViewerCommonFunction(customerNumber, "UploadLog", para, 0);
        }

        /// <summary>
        /// 上传VCA
        /// </summary>
        /// <param name="customerNumber">视频接入Cortex编号</param>
        public string UploadVCA(int customerNumber)
        {
            // Also sent with a zero timeout, so the result is "0" on a successful send.
            return ViewerCommonFunction(customerNumber, "UploadVCA", "", 0);
        }

        /// <summary>
        /// 获取WebConfig文件输出内容
        /// </summary>
        /// <param name="customerNumber">视频接入Cortex编号</param>
        /// <param name="name">WebConfig中的key值，传空则输出所有</param>
        /// <param name="timeOutMillionSecond">超时时间</param>
        public string GetWebConfigInfo(int customerNumber, string name, int timeOutMillionSecond)
        {
            // The reply text is whatever lands in strViewerCommonResponse within the timeout, or
            // "" if nothing does.
            return ViewerCommonFunction(customerNumber, "GetWebConfigInfo", name, timeOutMillionSecond);
        }

        /// <summary>
        /// 设置WebConfig文件内容
        /// </summary>
        /// <param name="customerNumber">视频接入Cortex编号</param>
        /// <param name="name">WebConfig中的key值</param>
        /// <param name="info">参数内容</param>
        /// <param name="timeOutMillionSecond">超时时间</param>
        public string SetWebConfigInfo(int customerNumber, string name, string info, int timeOutMillionSecond)
        {
            // Key and value are joined with a pipe, e.g. name "k" and info "v" give the argument
            // "k|v".
            return ViewerCommonFunction(customerNumber, "SetWebConfigInfo", name + "|" + info, timeOutMillionSecond);
        }

        /// <summary>
        /// 重启指定的exe文件
        /// </summary>
        /// <param name="customerNumber">视频接入Cortex编号</param>
        /// <param name="name">指定exe全路径</param>
        /// <param name="timeOutMillionSecond">超时时间</param>
        public string RestartExe(int customerNumber, string name, int timeOutMillionSecond)
        {
            // The full exe path is the only argument.
            return ViewerCommonFunction(customerNumber, "RestartExe", name, timeOutMillionSecond);
        }

        /// <summary>
        /// 获取授权信息
        /// </summary>
        /// <param name="customerNumber">视频接入Cortex编号</param>
        /// <param name="timeOutMillionSecond">超时时间</param>
        public string GetAuthorizationInfo(int customerNumber, int timeOutMillionSecond)
        {
            // No argument is sent; the result is the reply text collected within the timeout.
            return ViewerCommonFunction(customerNumber, "GetAuthorizationInfo", "", timeOutMillionSecond);
        }

        /// <summary>
        /// 设置授权信息
        /// </summary>
        /// <param name="customerNumber">视频接入Cortex编号</param>
        /// <param name="info">参数内容</param>
        /// <param name="timeOutMillionSecond">超时时间</param>
        public string SetAuthorizationInfo(int customerNumber, string info, int timeOutMillionSecond)
        {
            // The info text is sent as the argument unchanged.
            return ViewerCommonFunction(customerNumber, "SetAuthorizationInfo", info, timeOutMillionSecond);
        }

        /// <summary>
        /// 获取注册表信息
        /// </summary>
        /// <param name="customerNumber">视频接入Cortex编号</param>
        /// <param name="timeOutMillionSecond">超时时间</param>
        public string GetHWRegInfo(int customerNumber, int timeOutMillionSecond)
        {
            // No argument is sent; the result is the reply text collected within the timeout.
            return ViewerCommonFunction(customerNumber, "GetHWRegInfo", "", timeOutMillionSecond);
        }

        /// <summary>
        /// 发送模拟报警信息
        /// </summary>
        /// <param name="customerNumber">Cortex编号</param>
        /// <param name="feedNumber">视频源编号</param>
        /// <param name="feesNickName">视频源昵称</param>
        /// <param name="alarmType">报警类型：变化(CHANGE)， 入侵(INTRUSION)</param>
        /// <param name="alarmName">报警名称（这个报警名称需要和客户端对应，如果不同则无法接收到报警事件）</param>
        /// <param name="x">报警区域坐标位置X</param>
        /// <param name="y">报警区域坐标位置Y</param>
        /// <param name="w">报警区域坐标宽度</param>
        /// <param name="h">报警区域坐标高度</param>
        /// <param name="alarmTime">报警时间</param>
        /// <param name="timeOutMillionSecond">超时时间</param>
        public string SendAnalogAlarm(int customerNumber, int feedNumber, string feesNickName, string alarmType, string alarmName, int x, int y, int w, int h, string alarmTime, byte[] alarmImg, int timeOutMillionSecond)
        {
            // Nine pipe-joined fields; e.g. feed 2, nickname "cam", INTRUSION, name "a1" and the
            // box 10,20,100,50 give "2|cam|INTRUSION|a1|10|20|100|50|" followed by the alarm time.
            string strArgument = "" + feedNumber + "|" + feesNickName + "|" + alarmType + "|" + alarmName + "|" + x + "|" + y + "|" + w + "|" + h + "|" + alarmTime;
            // The whole argument goes through extendFunc.ConverToUnicodeStr with "Unicode" before
            // it is placed in the XML, as the FilePlay feed string does.
            string strUnicodeArgument = extendFunc.ConverToUnicodeStr(strArgument, "Unicode");
            // alarmImg travels as the binary part of the HandleCall request rather than inside the
            // argument, and SendType 1 is chosen explicitly.
            return ViewerCommonFunction(customerNumber, "SendAnalogAlarm", strUnicodeArgument, timeOutMillionSecond, alarmImg, 1);
        }

       /// <param name="type">0 不回覆、1 回复OK、2 回复字符串</param>
        private string ViewerCommonFunction(int customerNumber, string strFunctionName, string strArgument, int timeOutMillionSecond, byte[] img = null, int type = 1)
        {
            // Same send-and-poll pattern as VideoSourceCommonFunction, but with the CommonViewer
            // root, an extra SendType element and its own reply field.
            try
            {
                MU.OutputDebugString("CortexApi.cs\\ViewerCommonFunction()");
                string strRep = "";
                byte[] baRep = null;

                // The same VIDEOSOURCECOMMONFUCTION message type as VideoSourceCommonFunction is
                // used; only the XML root tag tells the two request kinds apart.
                int SessionId = AddCallToPrimaryThread((int)MsgType.VIDEOSOURCECOMMONFUCTION);

                #region build packet
                string strRequest = "";
                using (XmlBuilder msg = new XmlBuilder())
                {
                    msg.XML_DECLARATION();
                    msg.XML_BEGIN_TAG("CommonViewer");
                    msg.XML_LINE("SessionID", SessionId.ToString());
                    msg.XML_LINE("CustomerNumber", customerNumber.ToString());
                    msg.XML_LINE("Function", strFunctionName);
                    msg.XML_LINE("Argument", strArgument);
                    // type defaults to 1, and SendAnalogAlarm is the only caller here that passes
                    // it explicitly.
                    msg.XML_LINE("SendType", type);
                    msg.XML_END_TAG("CommonViewer");

                    strRequest = msg.ToXml();
                }
                #endregion

                // img is null for every caller here except SendAnalogAlarm, which passes the alarm
                // image as the binary payload.
                int iResult = HandleCall(SessionId, strRequest, img, out strRep, out baRep);
                if (iResult != 0)
                {
                    MU.OutputDebugString("CortexAPI - ViewerCommonFunction - failed");
                    return iResult.ToString();
                }

                if (timeOutMillionSecond == 0)
                {
                    // iResult is 0 at this point, so a zero timeout always yields "0" and
                    // strViewerCommonResponse is left as it is.
                    return iResult.ToString();
                }
                else
                {

                    // strViewerCommonResponse is not cleared before the send in this method; it is
                    // only cleared after a timed read. The check count is timeOutMillionSecond /
                    // 100, e.g. 2000 gives 20 checks of 100 ms.
                    for (int i = 0; i < timeOutMillionSecond / 100; ++i)
                    {

                        // IsNullOrEmpty already covers both null and "", so the loop ends as soon
                        // as any text is present.
                        if (!string.IsNullOrEmpty(strViewerCommonResponse) && strViewerCommonResponse != "") break;
                        Thread.Sleep(100);
                    }

                    // Read and clear, so the next timed call does not see this reply.
                    string strRes = strViewerCommonResponse;
                    strViewerCommonResponse = "";
                    return strRes;
                }
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - ViewerCommonFunction exception - " + e.Message, e);
            }

            // After an exception a fixed failure text is returned instead of a code.
            return "Falied";
        }

        public string StartVideoSourceByMingJing(int customerNumber, int feedNumber, string host, int port, string deviceId, int channel, int videoType, Boolean addrMap, string nickname, int timeOutMillionSecond)
        {
            // Six slash-separated fields: host, port, device id, channel, videoType and addrMap as
            // "True" or "False".
            string feedInitializeString = host + "/" + port.ToString() + "/" + deviceId + "/" + channel.ToString() + "/" + videoType.ToString() + "/" + addrMap.ToString();
            string deviceType = "MingJing";
            return StartVideoSource(customerNumber, feedNumber, deviceType, host, feedInitializeString, nickname, timeOutMillionSecond);
        }

        /// <summary>
        /// Eleven slash-separated fields with two fixed "0" fields between videoType and isScale;
        /// e.g. port 8000, channel 1, videoType 0, isScale true, no screenshot mode, interval 1
        /// give host/8000/user/pass/1/0/0/0/True/False/1.
        /// </summary>
        public string StartVideoSourceByHIK(int customerNumber, int feedNumber, string host, int port, string username, string password, int channel, int videoType, Boolean isScale, string nickname, Boolean isScreenshotMode,int ScreenshotInterval, int timeOutMillionSecond)
        {
            string feedInitializeString = host + "/" + port.ToString() + "/" + username + "/" + password + "/" + channel.ToString() + "/" + videoType.ToString() + "/0/0/" + isScale.ToString() + "/" + isScreenshotMode.ToString() + "/" + ScreenshotInterval.ToString();
            string deviceType = "HiK";
            return StartVideoSource(customerNumber, feedNumber, deviceType, host, feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByHIK(int customerNumber, int feedNumber, string host, int port, string username, string password, int channel, int videoType, bool isScale, string nickname, int timeOutMillionSecond)
        {
            // Builds the same layout as the screenshot overload with screenshot mode fixed at
            // False and interval 1.
            string feedInitializeString = host + "/" + port.ToString() + "/" + username + "/" + password + "/" + channel.ToString() + "/" + videoType.ToString() + "/0/0/" + isScale.ToString()+"/False/1";
            string deviceType = "HiK";
            return StartVideoSource(customerNumber, feedNumber, deviceType, host, feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByDH(int customerNumber, int feedNumber, string host, int port, string username, string password, int channel, int videoType, Boolean isScale, string nickname, int timeOutMillionSecond)
        {
            // The DaHua layout has only one fixed "0" after videoType, so it holds ten fields, not
            // eleven as for HiK.
            string feedInitializeString = host + "/" + port.ToString() + "/" + username + "/" + password + "/" + channel.ToString() + "/" + videoType.ToString() + "/0/" + isScale.ToString() + "/False/1";
            string deviceType = "DaHua";

            return StartVideoSource(customerNumber, feedNumber, deviceType, host, feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByDH(int customerNumber, int feedNumber, string host, int port, string username, string password, int channel, int videoType, Boolean isScale, string nickname, Boolean isScreenshotMode, int ScreenshotInterval, int timeOutMillionSecond)
        {
            // Same ten-field DaHua layout, with the caller's screenshot mode and interval in place
            // of False and 1.
            string feedInitializeString = host + "/" + port.ToString() + "/" + username + "/" + password + "/" + channel.ToString() + "/" + videoType.ToString() + "/0/" + isScale.ToString() + "/" + isScreenshotMode.ToString() + "/" + ScreenshotInterval.ToString();
            string deviceType = "DaHua";

            return StartVideoSource(customerNumber, feedNumber, deviceType, host, feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByHikPt(int customerNumber, int feedNumber, string host, int port, string username, string password, string indexCode, int streamType, string nickname, int timeOutMillionSecond)
        {
            // Six fields in which streamType comes before indexCode and no channel is sent.
            string feedInitializeString = host + "/" + port.ToString() + "/" + username + "/" + password + "/" + streamType.ToString() + "/" + indexCode;
            string deviceType = "Hik_Pt";
            return StartVideoSource(customerNumber, feedNumber, deviceType, host, feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByHuaWei(int customerNumber, int feedNumber, string host, int port, string username, string password, string channel, string DeviceName, int videoType, Boolean isScale, string nickname, int timeOutMillionSecond)
        {
            // Channel and DeviceName are passed as text here, followed by videoType and isScale.
            string feedInitializeString = host + "/" + port.ToString() + "/" + username + "/" + password + "/" + channel + "/" + DeviceName + "/" + videoType.ToString() + "/" + isScale.ToString();
            string deviceType = "HuaWei";
            return StartVideoSource(customerNumber, feedNumber, deviceType, host, feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByFilePlay(int customerNumber, int feedNumber, string filename, bool loopReplay, bool scale, string nickname, int timeOutMillionSecond)
        {
            // Layout is two one-character flags followed directly by the file name; e.g.
            // loopReplay true, scale false and "a.mp4" give "10a.mp4" before conversion.
            string feedInitializeString = "";
            feedInitializeString += loopReplay ? "1" : "0";
            feedInitializeString += scale ? "1" : "0";
            feedInitializeString += filename;

            // The combined string is converted with extendFunc.ConverToUnicodeStr, as
            // SendAnalogAlarm does with its argument.
            feedInitializeString = extendFunc.ConverToUnicodeStr(feedInitializeString, "Unicode");
            string deviceType = "FilePlay";
            // An empty host is sent because the source is a file, not a network device.
            return StartVideoSource(customerNumber, feedNumber, deviceType, "", feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByOnvif(int customerNumber, int feedNumber, string host, string username, string pwd, int frameWidth, int frameHeight, int fps, string nickname, int timeOutMillionSecond)
        {
            // The credentials and host form a URL; e.g. a 640 by 480 frame at 25 fps ends with
            // "/video?resolution=640x480&maxframerate=unlimited&req_fps=25".
            string feedInitializeString = string.Format("http://{0}:{1}@{2}/video?resolution={3}x{4}&maxframerate=unlimited&req_fps={5}", username, pwd, host, frameWidth, frameHeight, fps);
            string deviceType = "Onvif";
            // The host is already inside the URL, so the IP element is sent empty.
            return StartVideoSource(customerNumber, feedNumber, deviceType, "", feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByRtsp(int customerNumber, int feedNumber, string url, string username, string pwd, string nickname, int timeOutMillionSecond)
        {
            // Fields are separated by "&&": credentials, the stream URL, nickname and a cache flag
            // fixed at False; the nickname is also sent again as the NickName element.
            string feedInitializeString = string.Format("http://{0}:{1}&&{2}&&nickname={3}&&isCache=False", username, pwd, url, nickname);
            string deviceType = "Rtsp";
            return StartVideoSource(customerNumber, feedNumber, deviceType, "", feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByRtsp(int customerNumber, int feedNumber, string url, string username, string pwd, string nickname, bool isCache, int timeOutMillionSecond)
        {
            // string.Format writes the bool as "True" or "False", so the layout matches the
            // overload without isCache.
            string feedInitializeString = string.Format("http://{0}:{1}&&{2}&&nickname={3}&&isCache={4}", username, pwd, url, nickname, isCache);
            string deviceType = "Rtsp";
            return StartVideoSource(customerNumber, feedNumber, deviceType, "", feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByNVCRtsp(int customerNumber, int feedNumber, string url, string username, string pwd, string nickname, int timeOutMillionSecond)
        {
            // Same layout as StartVideoSourceByRtsp; only the device type differs.
            string feedInitializeString = string.Format("http://{0}:{1}&&{2}&&nickname={3}&&isCache=False", username, pwd, url, nickname);
            string deviceType = "NVCRtsp";
            return StartVideoSource(customerNumber, feedNumber, deviceType, "", feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByNVCRtsp(int customerNumber, int feedNumber, string url, string username, string pwd, string nickname, bool isCache, int timeOutMillionSecond)
        {
            // Same layout as the isCache overload of StartVideoSourceByRtsp, under the NVCRtsp
            // device type.
            string feedInitializeString = string.Format("http://{0}:{1}&&{2}&&nickname={3}&&isCache={4}", username, pwd, url, nickname, isCache);
            string deviceType = "NVCRtsp";
            return StartVideoSource(customerNumber, feedNumber, deviceType, "", feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByQSVRtsp(int customerNumber, int feedNumber, string url, string username, string pwd, string nickname, int timeOutMillionSecond)
        {
            // Same layout as StartVideoSourceByRtsp, under the QSVRtsp device type.
            string feedInitializeString = string.Format("http://{0}:{1}&&{2}&&nickname={3}&&isCache=False", username, pwd, url, nickname);
            string deviceType = "QSVRtsp";
            return StartVideoSource(customerNumber, feedNumber, deviceType, "", feedInitializeString, nickname, timeOutMillionSecond);
        }

        public string StartVideoSourceByQSVRtsp(int customerNumber, int feedNumber, string url, string username, string pwd, string nickname, bool isCache, int timeOutMillionSecond)
        {
            // Same layout as the isCache overload of StartVideoSourceByRtsp, under the QSVRtsp
            // device type.
            string feedInitializeString = string.Format("http://{0}:{1}&&{2}&&nickname={3}&&isCache={4}", username, pwd, url, nickname, isCache);
            string deviceType = "QSVRtsp";
            return StartVideoSource(customerNumber, feedNumber, deviceType, "", feedInitializeString, nickname, timeOutMillionSecond);
        }

        /// <summary>
        /// The string-returning overload used by every StartVideoSourceByX helper: it sends a
        /// SetVideoSource request and waits on strVideoSourceCommonResponse, as
        /// VideoSourceCommonFunction does.
        /// </summary>
        public string StartVideoSource(int customerNumber, int feedNumber, string deviceType, string host, string feedInitializeString, string nickname, int timeOutMillionSecond)
        {
            try
            {
                // The session id is tagged STARTLIVEVIDEOSOURCE; the int overloads use the same
                // type.
                int iSessionId = AddCallToPrimaryThread((int)MsgType.STARTLIVEVIDEOSOURCE);                  /// pick up a session ID

                #region build Xml packet

                string strRequest = "";
                using (XmlBuilder msg = new XmlBuilder())
                {
                    msg.XML_DECLARATION();
                    // Root SetVideoSource with session, customer, feed, device type, IP,
                    // feed-initialization string and nickname.
                    msg.XML_BEGIN_TAG("SetVideoSource");
					msg.XML_LINE("SessionID", iSessionId.ToString());
                    msg.XML_LINE("CustomerNumber", customerNumber.ToString());
                    msg.XML_LINE("FeedNumber", feedNumber);
                    msg.XML_LINE("DeviceType", deviceType);
                    msg.XML_LINE("IP", host);
                    msg.XML_LINE("FeedInitializeString", feedInitializeString);
                    msg.XML_LINE("NickName", nickname);
                    msg.XML_END_TAG("SetVideoSource");

                    strRequest = msg.ToXml();
                }
                #endregion

				string strResp = "";

				byte[] baResp = null;

				// Cleared before the send so that only a reply to this request is returned.
				strVideoSourceCommonResponse = "";
				int iResult = HandleCall(iSessionId, strRequest, null, out strResp, out baResp);

				if (iResult != 0)
				{
					// A non-zero HandleCall code comes back as its decimal text.
					return iResult.ToString();
				}

				// The status is set after the send here; this overload returns the reply text and
				// does not read the status itself.
				mVideoSourceReqStatus = MU.enVideoSourceReqStatus.Send;
                // Wait a second. then poll for transaction done or error

                if (timeOutMillionSecond == 0)
                {
                    // With a zero timeout the reply text present right after HandleCall is
                    // returned without waiting.
                    string strRes = strVideoSourceCommonResponse;
                    strVideoSourceCommonResponse = "";
                    return strRes;
                }
                else
                {

                    // Checks the field every 100 ms, timeOutMillionSecond / 100 times, stopping at
                    // the first non-empty text.
                    for (int i = 0; i < timeOutMillionSecond / 100; ++i)
                    {

                        if (strVideoSourceCommonResponse != "") break;
                        Thread.Sleep(100);
                    }

                    // Read and clear, so the next request starts with an empty field.
                    string strRes = strVideoSourceCommonResponse;
                    strVideoSourceCommonResponse = "";
                    return strRes;
                }
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - StopLiveVideo exception - " + e.Message, e);
            }
            // After an exception "" is returned, the same value as a timed-out wait.
            return "";
        }


        /// <summary>
        /// Int-returning variant that adds the VrpDeviceID, VrpVCAID and VrpUserID elements and
        /// reports through mVideoSourceReqStatus instead of reply text.
        /// </summary>
        public int StartVideoSource(int customerNumber, int feedNumber, string deviceType, string host, string feedInitializeString, string nickname, int timeOutMillionSecond, int VrpDeviceID, int VrpVCAID, string VrpUserID)
        {
            try
            {
                int iSessionId = AddCallToPrimaryThread((int)MsgType.STARTLIVEVIDEOSOURCE);                  /// pick up a session ID

                #region build Xml packet


                string strRequest = "";
                using (XmlBuilder msg = new XmlBuilder())
                {
                    msg.XML_DECLARATION();
                    msg.XML_BEGIN_TAG("SetVideoSource");
                    msg.XML_LINE("SessionID", iSessionId.ToString());
                    msg.XML_LINE("CustomerNumber", customerNumber.ToString());
                    msg.XML_LINE("FeedNumber", feedNumber);
                    msg.XML_LINE("DeviceType", deviceType);
                    msg.XML_LINE("IP", host);
                    msg.XML_LINE("FeedInitializeString", feedInitializeString);
                    // The three Vrp values sit between FeedInitializeString and NickName in the
                    // request.
                    msg.XML_LINE("VrpDeviceID", VrpDeviceID);
                    msg.XML_LINE("VrpVCAID", VrpVCAID);
                    msg.XML_LINE("VrpUserID", VrpUserID);
                    msg.XML_LINE("NickName", nickname);
                    msg.XML_END_TAG("SetVideoSource");

                    strRequest = msg.ToXml();
                }
                #endregion

                string strResp = "";

                byte[] baResp = null;

                // Setting Send before HandleCall means a status change made while the call is
                // still in progress is not overwritten afterwards.
                mVideoSourceReqStatus = MU.enVideoSourceReqStatus.Send;
                int iResult = HandleCall(iSessionId, strRequest, null, out strResp, out baResp);

                if (iResult != 0)
                {
                    // The HandleCall code is returned unchanged, and the status is left at Send on
                    // this path.
                    return iResult;
                }

                // The loop waits for the status, pending since before the send, to move to
                // SendSuccess or SendFailed.
                // Wait a second. then poll for transaction done or error
                for (int i = 0; i < timeOutMillionSecond / 100; ++i)
                {
                    // Stops as soon as the status leaves Send; e.g. a 2000 ms timeout allows 20
                    // checks.
                    if (mVideoSourceReqStatus != MU.enVideoSourceReqStatus.Send) break;
                    Thread.Sleep(100);
                }

                // Send after the wait maps to 10, SendSuccess to 0 and SendFailed to 16; any other
                // status leaves iResult at 0, since non-zero codes have already returned.
                switch (mVideoSourceReqStatus)
                {
                    case MU.enVideoSourceReqStatus.Send:
                        iResult = 10;
                        break;
                    case MU.enVideoSourceReqStatus.SendSuccess:
                        iResult = 0;
                        break;
                    case MU.enVideoSourceReqStatus.SendFailed:
                        iResult = 16;
                        break;
                }
                // The status is reset to WaitCommand so the next request starts from a known state.
                mVideoSourceReqStatus = MU.enVideoSourceReqStatus.WaitCommand;
                return iResult;
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - StopLiveVideo exception - " + e.Message, e);
            }
            // After an exception the generic MU.API_ERR_OPPERATION_FAILED code is returned, and
            // the status is not reset on this path.
            return MU.API_ERR_OPPERATION_FAILED;
        }

        /// <summary>
        /// Sends the device details as separate XML elements (port, user name, password, channel,
        /// video size, scale) rather than as one feed-initialization string.
        /// </summary>
        public int StartVideoSource(int customerNumber, int feedNumber, string deviceType, string host, int port, string user, string passwd, int channel, int videoType, bool isSacle, string nickname, int timeOutMillionSecond)
        {
            try
            {
                // The log line names customer, host, port and channel but not the user name or
                // password.
                MU.OutputDebugString("CortexAPI - SET VideoSource for: " + customerNumber + " host: " + host + " port: " + port + " channel: " + channel);
                int iSessionId = AddCallToPrimaryThread((int)MsgType.STARTLIVEVIDEOSOURCE);                  /// pick up a session ID

                #region build Xml packet


                string strRequest = "";
                using (XmlBuilder msg = new XmlBuilder())
                {
                    msg.XML_DECLARATION();
                    msg.XML_BEGIN_TAG("SetVideoSource");
                    msg.XML_LINE("SessionID", iSessionId.ToString());
                    msg.XML_LINE("CustomerNumber", customerNumber.ToString());
                    msg.XML_LINE("FeedNumber", feedNumber);
                    msg.XML_LINE("IP", host);
                    msg.XML_LINE("Port", port.ToString());
                    msg.XML_LINE("UserName", user);
                    msg.XML_LINE("Password", passwd);
                    msg.XML_LINE("Channel", channel.ToString());
                    msg.XML_LINE("VideoSize", videoType.ToString());
                    msg.XML_LINE("DeviceType", deviceType);
                    msg.XML_LINE("Scale", isSacle.ToString());
                    msg.XML_LINE("NickName", nickname);
                    msg.XML_END_TAG("SetVideoSource");

                    strRequest = msg.ToXml();
                }
                #endregion

                string strResp = "";

                byte[] baResp = null;

                // Set before the send, for the same reason as in the Vrp overload.
                mVideoSourceReqStatus = MU.enVideoSourceReqStatus.Send;
                int iResult = HandleCall(iSessionId, strRequest, null, out strResp, out baResp);

                if (iResult != 0)
                {
                    return iResult;
                }

                // Wait a second. then poll for transaction done or error
                for (int i = 0; i < timeOutMillionSecond / 100; ++i)
                {
                    // Same 100 ms status polling as the Vrp overload.
                    if (mVideoSourceReqStatus != MU.enVideoSourceReqStatus.Send) break;
                    Thread.Sleep(100);
                }


                // Same code mapping: 10 for no answer, 0 for success, 16 for failure.
                switch (mVideoSourceReqStatus)
                {
                    case MU.enVideoSourceReqStatus.Send:
                        iResult = 10;
                        break;
                    case MU.enVideoSourceReqStatus.SendSuccess:
                        iResult = 0;
                        break;
                    case MU.enVideoSourceReqStatus.SendFailed:
                        iResult = 16;
                        break;
                }
                // Reset so the next status-based request starts from WaitCommand.
                mVideoSourceReqStatus = MU.enVideoSourceReqStatus.WaitCommand;
                return iResult;
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - StopLiveVideo exception - " + e.Message, e);
            }
            return MU.API_ERR_OPPERATION_FAILED;

        }


        /// <summary>
        /// Removes one feed using the same status protocol and code mapping as the int
        /// StartVideoSource overloads.
        /// </summary>
        public int DeleteVideoSource(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            try
            {
                MU.OutputDebugString("CortexAPI - Delete VideoSource for: " + customerNumber + " feedNumber: " + feedNumber);
                // The session id is tagged DELETEVIDEOSOURCE.
                int iSessionId = AddCallToPrimaryThread((int)MsgType.DELETEVIDEOSOURCE);                  /// pick up a session ID

                #region build Xml packet
                string strRequest = "";
                using (XmlBuilder msg = new XmlBuilder())
                {
                    msg.XML_DECLARATION();
                    msg.XML_BEGIN_TAG("DeleteVideoSource");
                    msg.XML_LINE("SessionID", iSessionId.ToString());
                    msg.XML_LINE("CustomerNumber", customerNumber.ToString());
                    // Only customer and feed identify the source to delete.
                    msg.XML_LINE("FeedNumber", feedNumber.ToString());
                    msg.XML_END_TAG("DeleteVideoSource");

                    strRequest = msg.ToXml();
                }
                #endregion

                string strResp = "";

                byte[] baResp = null;

                // Set before the send so that a completion arriving during HandleCall is kept.
                mVideoSourceReqStatus = MU.enVideoSourceReqStatus.Send;
                int iResult = HandleCall(iSessionId, strRequest, null, out strResp, out baResp);

                if (iResult != 0)
                {
                    return iResult;
                }

                // Wait a second. then poll for transaction done or error
                for (int i = 0; i < timeOutMillionSecond / 100; ++i)
                {
                    // Ends early once the status is no longer Send.
                    if (mVideoSourceReqStatus != MU.enVideoSourceReqStatus.Send) break;
                    Thread.Sleep(100);
                }


                // 10 means no answer within the timeout, 16 means failure and 0 means success.
                switch (mVideoSourceReqStatus)
                {
                    case MU.enVideoSourceReqStatus.Send:
                        iResult = 10;
                        break;
                    case MU.enVideoSourceReqStatus.SendSuccess:
                        iResult = 0;
                        break;
                    case MU.enVideoSourceReqStatus.SendFailed:
                        iResult = 16;
                        break;
                }
                // Reset to WaitCommand, as in StartVideoSource.
                mVideoSourceReqStatus = MU.enVideoSourceReqStatus.WaitCommand;
                return iResult;
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - StopLiveVideo exception - " + e.Message, e);
            }
            return MU.API_ERR_OPPERATION_FAILED;

        }

        public int StartLiveVideo(int customerNumber, int feedNumber, out int channel)
        {
            // default(MU.enVideoSize) is the enum's zero value, passed on when the caller gives no
            // size.
            return StartLiveVideo(customerNumber, feedNumber, out channel, default(MU.enVideoSize));
        }

        public int StartLiveVideo(int customerNumber, int feedNumber, out int channel, MU.enVideoSize enSize)
        {
            // Passes null for the control.
            return StartLiveVideo(customerNumber, feedNumber, out channel, enSize, null);
        }


        public int StartLiveVideo(int customerNumber, int feedNumber, out int channel, Control ctl)
        {
            // Uses the default size with the caller's control.
            return StartLiveVideo(customerNumber, feedNumber, out channel, default(MU.enVideoSize), ctl);
        }


        /// <summary>
        /// Remote units get a StartLiveVideoMsg and the channel from the reply; the unit whose
        /// number equals mMyCustomerNumber gets a channel worked out locally and no request.
        /// </summary>
        public int StartLiveVideoWithRecord(int customerNumber, int feedNumber, out int channel, MU.enVideoSize enSize, Control ctl)
        {
            string strMsg = "CortexAPI - StartLiveVideo scanner: " + customerNumber + " feed: " + feedNumber;
            Boolean isWan = false;
            MU.OutputDebugString(strMsg);
            int iResult = 0;
            // channel stays -1 whenever the remote path does not find an AcceptingChannel element.
            channel = -1;
            if (customerNumber != mMyCustomerNumber)
            {
                // The session id is tagged START_LIVE_VIDEO.
                int sessionId = AddCallToPrimaryThread((int)MsgType.START_LIVE_VIDEO);
                string strRes;
                byte[] baBin;

                #region build packet
                string strRequest = "";
                using (XmlBuilder msg = new XmlBuilder())
                {
                    msg.XML_DECLARATION();
                    msg.XML_BEGIN_TAG("StartLiveVideoMsg");
                    // The frame rate divider is fixed at 1, and FrameSize carries the enum's name
                    // text, not its int value as in the forward-stream calls.
                    msg.XML_LINE("FrameRateDivider", "1");
                    msg.XML_LINE("SessionID", sessionId.ToString());
                    msg.XML_LINE("FrameSize", enSize.ToString());
                    // CrtxApiXml.XmlFeedID adds the customer and feed identity to the request.
                    CrtxApiXml.XmlFeedID(msg, customerNumber, feedNumber);
                    msg.XML_END_TAG("StartLiveVideoMsg");

                    strRequest = msg.ToXml();
                }
                #endregion

                // Unlike the polling senders, this path reads its answer straight from the
                // HandleCall reply text.
                iResult = HandleCall(sessionId, strRequest, null, out strRes, out baBin);
                if (iResult == 0)
                {

                    XmlDocument doc = new XmlDocument();
                    // LoadXml throws on a malformed reply, and this method has no try block, so
                    // the exception reaches the caller.
                    doc.LoadXml(strRes);
                    XmlNodeList stationList = doc.GetElementsByTagName("AcceptingChannel");
                    if (stationList.Count > 0)
                    {
                        // The channel is the trimmed text of the first child of the first
                        // AcceptingChannel element; Convert.ToInt32 throws if that text is not a
                        // number.
                        channel = Convert.ToInt32(stationList[0].FirstChild.InnerText.Trim());
                    }
                    else
                    {
                        // With no channel element the ReturnCode text becomes the result, and with
                        // neither element the result is 27.
                        stationList = doc.GetElementsByTagName("ReturnCode");
                        if (stationList.Count == 0)
                        {
                            iResult = 27;
                        }
                        else
                        {
                            iResult = int.Parse(stationList[0].InnerText);
                        }
                    }
                    // The WAN flag is looked up only on success and never for AndroidMobile
                    // devices; a customer missing from customerNumber2IsWan stays non-WAN.
                    if (iResult == 0 && mDeviceType != MU.enDeviceType.AndroidMobile)
                    {
                        if (customerNumber2IsWan.ContainsKey(customerNumber))
                        {
                            isWan = (bool)customerNumber2IsWan[customerNumber];
                        }
                    }
                    if (iResult == 0)
                    {
                        // The remote session is registered with a null control, whatever ctl was
                        // passed.
                        mVideoThread.AddSession(null, customerNumber, feedNumber, channel, isWan);
                        MU.OutputDebugString("CortexAPI - StartLiveVideo - scanner: " + customerNumber + " feed: " + feedNumber + " channel: " + channel);
                    }
                    else
                    {
                        // Any non-zero code after a successful HandleCall sends StopLiveVideo for
                        // the same feed.
                        StopLiveVideo(customerNumber, feedNumber);
                    }
                }
            }
            else
            {
                // The local channel is feedNumber + 63, so feed 1 maps to 64 and feed 4 to 67.
                channel = feedNumber + 64 - 1;
                MU.OutputDebugString("CortexAPI - video requset, from local PC");
                // The default size registers the session on that channel; any other size adds 16,
                // so feed 1 uses 80 while the out channel still reports 64.
                if (enSize == default(MU.enVideoSize))
                {
                    mVideoThread.AddSession(ctl, customerNumber, feedNumber, channel, false);
                }
                else
                    mVideoThread.AddSession(ctl, customerNumber, feedNumber, channel + 16, false);
            }
            if (iResult != 0)
            {
                // Logged for both HandleCall failures and non-zero return codes from the reply.
                MU.OutputDebugString("CortexAPI - StartLiveVideo - failed with return code " + iResult);
            }
            // 0 on success; otherwise the HandleCall code, the reply's ReturnCode or 27.
            return iResult;
        }

    }
}
