/*
 * Runs a background loop that drains server event messages from a queue and dispatches each one by
 * its integer type. Each type goes to a handler on either the CrtxApiEvents object or the
 * CortexAPI object, and some types are routed further by which XML elements the document contains.
 * The loop runs until the static CortexAPI.GotReset flag becomes true. It waits on the queue with
 * a timeout of 1000, so the flag is rechecked even when no messages arrive. Exceptions raised
 * while handling a message are logged and the loop moves on to the next pass.
 */
using System;
using System.Linq;
using System.Xml;
using System.Globalization;

namespace CortexAPILib
{
    /// <summary>
    /// This thread handles events from the cortex server
    /// </summary>
    class CrtxApiEventsThread : MyThread.CThread
    {
        /// <summary>
        /// Queue this loop drains; each entry yields a type, a message id, optional binary data and
        /// an XML document.
        /// </summary>
        MessageQueue.CMessageQ mEventMsqQ;
        /// <summary>
        /// Receives the connect, alarm-stop and face-spot callbacks; every other handled type goes
        /// to mCrtxApi.
        /// </summary>
        CrtxApiEvents mEvents;
        CortexAPI mCrtxApi;

        public CrtxApiEventsThread(MessageQueue.CMessageQ inEventQ, CrtxApiEvents events,  CortexAPI crtxApi)
        {
            mEventMsqQ  = inEventQ;
            mEvents     = events;
            mCrtxApi    = crtxApi;
            // mRunning is inherited from CThread and starts false here.
            mRunning    = false;
        }

        /// <summary>
        /// This loop gets messages from the Cortex server and informs the suitable event to be trigered
        /// </summary>
        protected override void ThreadMain()
        {
            DateTime now = DateTime.Now;
            // GotReset is static, so all instances of this thread read the same flag and a reset
            // ends each of their loops.
            while (!CortexAPI.GotReset)
            {
                try
                {
                    int type, msgID;
                    byte[] binData;
                    XmlDocument displayXmldoc;

                    // Any return code other than Empty is treated as a delivered message; on Empty
                    // the pass only sleeps and the reset flag is checked again.
                    if (mEventMsqQ.DequeueMessage(out type, out msgID, out binData, out displayXmldoc, 1000) != MessageQueue.CMessageQ.eReturnCodes.Empty)
                    {
                            LorbeDex.MU.OutputDebugString("#41 CMessageQ收到返回报文....");
                            LorbeDex.MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture,
                                "CortexAPI : CrtxAPIEventThread ThreadMain dequequed message with type {0},{1}", type, type.ToString()));

                            // Types with no case below, including unknown values, are dropped
                            // after the debug line above.
                            switch (type)
                            {
                                case (int)LorbeDex.MU.CortexMessageType.SCANNER_ADD_REMOVE_MESSAGE:
                                    // This case and LOGIN_ACK catch and log handler exceptions
                                    // themselves; the other cases rely on the outer catch, which
                                    // logs with a longer prefix. Either way the loop continues.
                                    try
                                    {
                                        LorbeDex.MU.OutputDebugString("CortexAPI - CrtxAPI_OnScannerAddRemoved");
                                        mCrtxApi.OnScannerAddRemoved(displayXmldoc);
                                    }
                                    catch (Exception expFEAR)
                                    {
                                        LorbeDex.MU.OutputDebugString(expFEAR.Message,expFEAR);
                                    }
                                    break;
                               case (int)LorbeDex.MU.CortexMessageType.LOGIN_ACK:
                                    try
                                    {
                                        LorbeDex.MU.OutputDebugString("CortexAPI - CrtxAPI_onConnect");
                                        // The text passed is fixed; nothing from the reply
                                        // document is used.
                                        mEvents.OnConnect("Connection approved");
                                    }
                                    catch (Exception exp4)
                                    {
                                        LorbeDex.MU.OutputDebugString(exp4.Message,exp4);
                                    }
                                    break;
                                    
                                case (int)LorbeDex.MU.CortexMessageType.LOGIN_NACK:
                                    // A rejected login is handed to CortexAPI together with the
                                    // reply document.
                                    mCrtxApi.OnDisconnect(displayXmldoc);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.REQ_LIVE_VIDEO:
                                    // The live-video cases pass the XML as a string (InnerXml)
                                    // rather than the document itself.
                                    mCrtxApi.StartReceivingLiveVideo(displayXmldoc.InnerXml);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.SEND_LIVE_VIDEO:
                                    mCrtxApi.LiveVideoReq(displayXmldoc.InnerXml);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.STOP_SENDING_VIDEO:
                                    mCrtxApi.OnStopSendingVideo(displayXmldoc.InnerXml);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.STOP_RECEIVING_VIDEO:
                                    mCrtxApi.OnStopReceivingVideo(displayXmldoc.InnerXml);
                                    break;

                                // feed / alarm / response events
                                case (int)LorbeDex.MU.CortexMessageType.ALARM:
                                    //Check if it is Alarm stop event xml
                                    if (displayXmldoc.GetElementsByTagName("AlarmEventStopMsg").Count != 0)
                                        mEvents.OnAlarmStopEvent(displayXmldoc.InnerXml);
                                    else if (displayXmldoc.GetElementsByTagName("FaceSpotMsg").Count != 0)
                                        mEvents.OnFaceSpotEvent(displayXmldoc.InnerXml, binData);
                                    else // handle normal alarm event
                                        mCrtxApi.OnReceiveAlarmEvent(displayXmldoc, binData);
                                    // The tag checks above run in order, so a document holding
                                    // both AlarmEventStopMsg and FaceSpotMsg goes to
                                    // OnAlarmStopEvent. Only documents with neither tag reach
                                    // OnReceiveAlarmEvent, which also gets the binary data.
                                    break;
                               
                                case (int)LorbeDex.MU.CortexMessageType.IO:
                                    mCrtxApi.OnReceiveIOEvent(displayXmldoc);
                                    break;
                               
                                case (int)LorbeDex.MU.CortexMessageType.FEED_ADDREMOVED:
                                    mCrtxApi.OnFeedAddRemoved(displayXmldoc);
                                    break;
                                case (int)LorbeDex.MU.CortexMessageType.FEED_NAME_CHANGED2:
                                    mCrtxApi.OnFeedNameChange(displayXmldoc);
                                    break;
                                
                                case (int)LorbeDex.MU.CortexMessageType.COUNT:
                                    mCrtxApi.OnReceiveCountingEvent(displayXmldoc);
                                    break;	

                                case (int)LorbeDex.MU.CortexMessageType.DEVICE_DIRECT_MSG:
                                    // binData is passed by ref, so the handler may replace the
                                    // local array; the next dequeue overwrites it regardless.
                                    mCrtxApi.OnReceiveDirectMessage( displayXmldoc, ref binData);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.AUDIO_CHANGED:
                                    mCrtxApi.OnAudioChanged(displayXmldoc);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.RELAY_CHANGED:
                                    mCrtxApi.OnRelayChanged(displayXmldoc);
                                    break;


                                // These four types share one device-XML handler that also receives
                                // the binary data.
                                case (int)LorbeDex.MU.CortexMessageType.SETUP:
                                case (int)LorbeDex.MU.CortexMessageType.CFG_SENSOR_NUM:
                                case (int)LorbeDex.MU.CortexMessageType.SCANNER_MODULE_MSG:
                                case (int)LorbeDex.MU.CortexMessageType.SOCIAL_DIST_MSG:
                                    mCrtxApi.OnXMLMessageFromDevice(displayXmldoc, binData);
                                    break;
                               
                                // video source (feed) events
                                case (int)LorbeDex.MU.CortexMessageType.VIDEO_SOURCE_ADD:
                                // Add and remove both go to one handler, which receives only the
                                // document and not the type.
                                case (int)LorbeDex.MU.CortexMessageType.VIDEO_SOURCE_REMOVE:
                                    mCrtxApi.OnVideoSourceAddedRemoved(displayXmldoc);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.COMMON_VIDEO_SOURCE:
                                    LorbeDex.MU.OutputDebugString(string.Format( "#128 收到报文，MSG_COMMON_VIDEO_SOURCE=97 (_ACK= 98 ),{0}", type));
                                    mCrtxApi.OnVideoSourceCommonFunction(displayXmldoc);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.COMMON_VIDEO_SOURCE_ACK:
                                case (int)LorbeDex.MU.CortexMessageType.COMMON_ACK:
                                    LorbeDex.MU.OutputDebugString(string.Format("#133 收到返回ACK报文，type is MSG_xxx{0}", type));
                                    // Both ACK types are handed to OnMessageACK with the reply
                                    // document.
                                    mCrtxApi.OnMessageACK(displayXmldoc);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.COMMON_VIEWER:
                                    LorbeDex.MU.OutputDebugString(string.Format("#137 收到返回ACK报文，type is MSG_xxx{0}", type));
                                    // With a Function element present, SendType decides the route,
                                    // and a missing SendType counts as "1". Without Function, a
                                    // DeleteDeviceToVCAServer element selects device deletion, and
                                    // anything else goes to OnViewerCommonFunction.
                                    if (displayXmldoc.GetElementsByTagName("Function").Count > 0)
                                    {
                                        // Values are read through FirstChild.InnerText and
                                        // trimmed. If an element has no child node, FirstChild is
                                        // null, and the resulting exception is caught by the outer
                                        // handler, so the message is dropped.
                                        if (displayXmldoc.GetElementsByTagName("SendType").Count == 0 || displayXmldoc.GetElementsByTagName("SendType")[0].FirstChild.InnerText.Trim() == "1")
                                        {
                                            // Only the exact trimmed Function text
                                            // AlarmConfirmToVCAServer is treated as an alarm
                                            // confirmation.
                                            if (displayXmldoc.GetElementsByTagName("Function")[0].FirstChild.InnerText.Trim() == "AlarmConfirmToVCAServer")
                                            {
                                                mCrtxApi.OnReceiveAlarmConfirmEvent(displayXmldoc);//传给制定的sender
                                            }
                                            else
                                            {
                                                mCrtxApi.OnViewerCommonFunction(displayXmldoc);
                                                LorbeDex.MU.OutputDebugString(string.Format("#144 收到返回ACK报文，type is MSG_xxx{0}", type));
                                            }
                                        }
                                        else if (displayXmldoc.GetElementsByTagName("SendType")[0].FirstChild.InnerText.Trim() == "2")
                                        {
                                            // The key joins CustomerNumber and Argument with '-'.
                                            // For example, CustomerNumber "C1" and Argument "7"
                                            // give "C1-7".
                                            string key = displayXmldoc.GetElementsByTagName("CustomerNumber")[0].FirstChild.InnerText.Trim() + "-" + displayXmldoc.GetElementsByTagName("Argument")[0].FirstChild.InnerText.Trim();
                                            mCrtxApi.OnReciveAlarmSend(key);
                                        }
                                        else if (displayXmldoc.GetElementsByTagName("SendType")[0].FirstChild.InnerText.Trim() == "3")
                                        {
                                            // SendType 3 uses '@', giving "C1@7" for the same
                                            // values, so the two key forms stay distinct. A
                                            // SendType other than 1, 2 or 3 matches no branch and
                                            // the message is ignored.
                                            string key = displayXmldoc.GetElementsByTagName("CustomerNumber")[0].FirstChild.InnerText.Trim() + "@" + displayXmldoc.GetElementsByTagName("Argument")[0].FirstChild.InnerText.Trim();
                                            mCrtxApi.OnReciveAlarmSend(key);
                                        }
                                    }
                                    else if (displayXmldoc.GetElementsByTagName("DeleteDeviceToVCAServer").Count > 0)
                                    {
                                        mCrtxApi.OnReceiveDeleteDeviceEvent(displayXmldoc);
                                    }
                                    else
                                    {
                                        mCrtxApi.OnViewerCommonFunction(displayXmldoc);
                                    }
                                    break;
                               
                                case (int)LorbeDex.MU.CortexMessageType.COMMON_OCSCANNER:
                                    mCrtxApi.OnOCScannerCommonFunction(displayXmldoc, binData);
                                    break;

                                case (int)LorbeDex.MU.CortexMessageType.QUERY_SCANNERS_LIST:
                                    // This type is only logged; no handler is called.
                                    LorbeDex.MU.OutputDebugString("MSG_GET_SCANNERS_LIST==44");
                                    break;
                            }
                    }
                }
                catch (Exception exp)
                {
                    // Catching here keeps the loop alive after a failure in a handler or while
                    // reading the XML.
                    LorbeDex.MU.OutputDebugString("CortexAPI - EventThread main function exception " + exp.Message,exp);
                }
                // The short pause follows every pass, including ones that handled a message, so
                // one message at most is processed per pass.
                System.Threading.Thread.Sleep(5);

            }


        }
    }
}
