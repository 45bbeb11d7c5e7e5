/*
 * Sends audio-stop, audio-channel, zoom and VRP requests to the server and turns server
 * notifications about audio channels, disconnects, relays and device XML into calls on
 * mCrtxApiEvents. Each request method first registers a call with AddCallToPrimaryThread and gets
 * a session id. It then builds an XML request with XmlBuilder that carries that id, passes the
 * request and the same id to HandleCall, and parses the XML reply, usually an AckMsg ReturnCode or
 * a ReturnCode followed by AllAlarmCount. The notification handlers receive documents that are
 * already parsed, read the fields they need and forward them to the listeners. The VS integration
 * methods take a different path: they connect on demand and send one way through ISender, with no
 * session id and no reply parsing. State shared across these methods includes mComm, audioMgr,
 * mAudioSessDeviceID, mDeviceType and the primary thread's call map.
 */
using Definitions;
using LorbeDex;
using System;
using System.Runtime.CompilerServices;
using System.Xml;
namespace CortexAPILib
{
    public partial class CortexAPI
    {
        /// <summary>
        /// Returns 0 on success, 21 when not connected, 27 when the reply cannot be read, or else
        /// the code from HandleCall or from the server's ReturnCode.
        /// </summary>
        public int StopAudio(int deviceID, int deviceChannel, MU.enChannelType direction)
        {
            // Local audio is stopped before the connection is even checked, so it is halted even
            // when the server cannot be told and 21 is returned.
            audioMgr.Stop(direction);
            // num holds the single result. Every branch except the parse-failure catch assigns it
            // and falls through to the one return at the end.
            int num;
            // When not connected, no call is registered in the call map and no request is built,
            // so nothing is left pending for this stop.
            if (!this.mComm.IsConnected)
            {
                num = 21;
            }
            else
            {
                // Registers the call under type 69 and takes back the session id. The same value
                // goes into the SessionID line below and is passed again to HandleCall.
                int num2 = this.AddCallToPrimaryThread(69);
                string text;
                using (XmlBuilder xmlBuilder = new XmlBuilder())
                {
                    xmlBuilder.XML_DECLARATION();
                    xmlBuilder.XML_BEGIN_TAG("AudioSessionStop");
                    xmlBuilder.XML_LINE("SessionID", num2);
                    xmlBuilder.XML_LINE("CustomerNumber", deviceID);
                    xmlBuilder.XML_LINE("Channel", deviceChannel);
                    // The viewer's local address is read from mComm when the request is built and
                    // is sent along with the device and channel.
                    xmlBuilder.XML_LINE("ViewerIP", this.mComm.localIP());
                    // direction is sent as its enum member name, for example microphone or
                    // speaker, the two MU.enChannelType members this file uses.
                    xmlBuilder.XML_LINE("SessionType", direction.ToString());
                    xmlBuilder.XML_END_TAG("AudioSessionStop");
                    // ToXml is read inside the using block, before the builder is disposed at the
                    // closing brace.
                    text = xmlBuilder.ToXml();
                }
                string text2;
                byte[] array;
                // No binary payload is sent, since the third argument is null, and the byte array
                // that comes back is not read by this method.
                int num3 = this.HandleCall(num2, text, null, out text2, out array);
                // A nonzero code from HandleCall is logged and returned as it is, and no reply
                // parsing is tried.
                if (num3 != 0)
                {
                    MU.OutputDebugString("CortexAPI - StopAudio - failed, " + MU.StrError(num3));
                    num = num3;
                }
                else
                {
                    try
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        // With XmlResolver set to null, LoadXml does not fetch any external DTD or
                        // entity that the reply refers to.
                        xmlDocument.XmlResolver = null;
                        xmlDocument.LoadXml(text2);
                        XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("AckMsg");
                        XmlNode node = elementsByTagName[0];
                        string tagValue = CrtxApiXml.GetTagValue(node, "ReturnCode");
                        // A ReturnCode outside the int range also throws, an OverflowException,
                        // and ends in the same catch and the same code 27.
                        num3 = int.Parse(tagValue);
                    }
                    catch (Exception ex)
                    {
                        // Any parse failure, whether the reply is missing, has no AckMsg or has a
                        // non-numeric ReturnCode, is mapped to code 27. Local audio is already
                        // stopped by then.
                        MU.OutputDebugString("CortexAPI - StopAudio: exception: " + ex.Message, ex);
                        num = 27;
                        // Returning from inside the catch skips the mAudioSessDeviceID update
                        // further down, so the device binding is left as it was.
                        return num;
                    }
                    // A nonzero server code is logged and returned. Local audio is already stopped
                    // and mAudioSessDeviceID keeps its value.
                    if (num3 != 0)
                    {
                        MU.OutputDebugString("CortexAPI - StopAudio - failed, " + MU.StrError(num3));
                        num = num3;
                    }
                    else
                    {
                        // The device is forgotten only when neither direction is still active.
                        // Stopping just the mic leaves the speaker session bound to its device.
                        if (!(audioMgr.mReceive) && !(audioMgr.mSending))
                            mAudioSessDeviceID = -1;

                        num = 0;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Handles an AudioChannelChanged notification. Type and Status are matched to enum names
        /// ignoring case, and any missing or bad field drops the whole event after it is logged.
        /// </summary>
        internal void OnAudioChanged(XmlDocument xmlDoc)
        {
            try
            {
                XmlNodeList elementsByTagName = xmlDoc.GetElementsByTagName("AudioChannelChanged");
                // Only the first AudioChannelChanged element is read. Any further elements in the
                // same document are ignored.
                XmlNode node = elementsByTagName[0];
                string tagValue = CrtxApiXml.GetTagValue(node, "CustomerNumber");
                // int.Parse throws on a missing, empty or non-numeric CustomerNumber, and the
                // catch below then drops the event.
                int deviceID = int.Parse(tagValue);
                string tagValue2 = CrtxApiXml.GetTagValue(node, "AudioChannelNumber");
                int num = int.Parse(tagValue2);
                string tagValue3 = CrtxApiXml.GetTagValue(node, "AudioChannelType");
                string tagValue4 = CrtxApiXml.GetTagValue(node, "Status");
                string tagValue5 = CrtxApiXml.GetTagValue(node, "Name");
                // default sets every field to zero or null first, so any AudioChanDesc field not
                // assigned below keeps its default value.
                CrtxApiTypes.AudioChanDesc audioChanDesc = default(CrtxApiTypes.AudioChanDesc);
                audioChanDesc.audioChannelNumber = num;
                // Besides matching names ignoring case, Enum.Parse also accepts a numeric string,
                // and it returns that number even when no member is defined for it.
                audioChanDesc.type = (MU.enChannelType)Enum.Parse(typeof(MU.enChannelType), tagValue3, true);
                audioChanDesc.status = (CrtxApiTypes.enFeedStatus)Enum.Parse(typeof(CrtxApiTypes.enFeedStatus), tagValue4, true);
                audioChanDesc.nickname = tagValue5;
                // The listener is called on this thread and inside the try, so an exception thrown
                // by a handler is also caught and logged as a read failure.
                this.mCrtxApiEvents.OnAudioChannelStatusChanged(deviceID, num, audioChanDesc);
            }
            catch (Exception ex)
            {
                // After a failure the event is not raised for this message, and nothing is
                // returned to the sender.
                MU.OutputDebugString("OnAudioChanged - failed reading message", ex);
            }
        }
        /// <summary>
        /// Each out array is left null, not empty, when the reply has no elements of that kind.
        /// Callers must check for null.
        /// </summary>
        public int GetAudioChannels(int deviceID, out CrtxApiTypes.AudioChanDesc[] micChannels, out CrtxApiTypes.AudioChanDesc[] speakerChannels)
        {
            MU.OutputDebugString("CortexAPI - GetAudioChannels for " + deviceID.ToString());
            // Both outs are set before anything else, so they are null when HandleCall fails and
            // the method returns its code early.
            micChannels = null;
            speakerChannels = null;
            // Registers under call type 73. The returned id is written as SessionID and passed to
            // HandleCall.
            int callID = this.AddCallToPrimaryThread(73);
            string xml;
            using (XmlBuilder xmlBuilder = new XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("GetAudioChansMsg");
                xmlBuilder.XML_LINE("SessionID", callID);
                xmlBuilder.XML_LINE("CustomerNumber", deviceID);
                xmlBuilder.XML_END_TAG("GetAudioChansMsg");
                xml = xmlBuilder.ToXml();
            }
            string xmlResponse;
            byte[] array;
            // No binary payload is sent, and the returned bytes are ignored.
            int num = this.HandleCall(callID, xml, null, out xmlResponse, out array);
            int result;
            if (num != 0)
            {
                // On failure both arrays stay null and the HandleCall code is returned.
                result = num;
            }
            else
            {
                // Unlike StopAudio, the parsing here is not wrapped in try/catch, so a bad reply
                // or an unknown status throws to the caller.
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                // LoadXml throws on a null or malformed reply, and nothing in this method catches
                // it.
                xmlDocument.LoadXml(xmlResponse);
                // GetElementsByTagName searches the whole reply at any depth and returns matches
                // in document order, so the array order follows the reply.
                XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("AudioDeviceMicChannel");
                if (elementsByTagName.Count != 0)
                {
                    // The array is sized exactly to the element count. For example, three mic
                    // elements give indexes 0 to 2.
                    micChannels = new CrtxApiTypes.AudioChanDesc[elementsByTagName.Count];
                    for (int i = 0; i < elementsByTagName.Count; i++)
                    {
                        micChannels[i] = default(CrtxApiTypes.AudioChanDesc);
                        XmlNode node = elementsByTagName[i];
                        // type comes from which element name was matched, not from any field in
                        // the reply.
                        micChannels[i].type = MU.enChannelType.microphone;
                        string tagValue = CrtxApiXml.GetTagValue(node, "AudioChannelNumber");
                        // An int.Parse failure on any element stops the whole method with an
                        // exception, so later elements and the speaker list are not read.
                        micChannels[i].audioChannelNumber = int.Parse(tagValue);
                        tagValue = CrtxApiXml.GetTagValue(node, "AudioChannelNickname");
                        micChannels[i].nickname = tagValue;
                        tagValue = CrtxApiXml.GetTagValue(node, "AudioChannelStatus");
                        // The status is parsed with case mattering, unlike OnAudioChanged, so the
                        // server must send the exact enum name.
                        micChannels[i].status = (CrtxApiTypes.enFeedStatus)Enum.Parse(typeof(CrtxApiTypes.enFeedStatus), tagValue);
                    }
                }
                // Speaker elements are collected on their own. A reply with mic elements and no
                // speaker ones returns a filled micChannels and a null speakerChannels.
                elementsByTagName = xmlDocument.GetElementsByTagName("AudioDeviceSpeakerChannel");
                if (elementsByTagName.Count != 0)
                {
                    speakerChannels = new CrtxApiTypes.AudioChanDesc[elementsByTagName.Count];
                    for (int j = 0; j < elementsByTagName.Count; j++)
                    {
                        speakerChannels[j] = default(CrtxApiTypes.AudioChanDesc);
                        XmlNode node2 = elementsByTagName[j];
                        // As with the mic list, the channel type is fixed by the element name,
                        // here speaker.
                        speakerChannels[j].type = MU.enChannelType.speaker;
                        string tagValue = CrtxApiXml.GetTagValue(node2, "AudioChannelNumber");
                        speakerChannels[j].audioChannelNumber = int.Parse(tagValue);
                        tagValue = CrtxApiXml.GetTagValue(node2, "AudioChannelNickname");
                        speakerChannels[j].nickname = tagValue;
                        tagValue = CrtxApiXml.GetTagValue(node2, "AudioChannelStatus");
                        speakerChannels[j].status = (CrtxApiTypes.enFeedStatus)Enum.Parse(typeof(CrtxApiTypes.enFeedStatus), tagValue);
                    }
                }
                MU.OutputDebugString("CortexAPI - GetAudioChannels return for " + deviceID.ToString());
                // 0 is returned even when both arrays are still null, so success does not mean
                // that any channel was found.
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Sends the region as X, Y, Width and Height. Note that Width is written before Height,
        /// the reverse of the parameter order.
        /// </summary>
        public int ZoomIn(int deviceID, int feedNumber, int X, int Y, int height, int width, CrtxApiTypes.enMaxViewerOutputResolution maxViewerOutputResolution)
        {
            int returnCode = 0;

            MU.OutputDebugString("CortexAPI - Zoom");

            // The zoom-in, zoom-out and zoom-reset methods all register under call type 88.
            int sessionID = AddCallToPrimaryThread(88);
            string xmlRequest;

            using (XmlBuilder xml = new XmlBuilder())
            {
                xml.XML_DECLARATION();

                xml.XML_BEGIN_TAG("ZoomInMsg");

                // SessionID is the id just registered, which HandleCall also receives.
                xml.XML_LINE("SessionID", sessionID);

               
                // FeedID is a nested element that holds CustomerNumber and FeedNumber. ZoomOut and
                // ZoomReset send it with the same layout.
                xml.XML_BEGIN_TAG("FeedID");

                xml.XML_LINE("CustomerNumber", deviceID);
                xml.XML_LINE("FeedNumber", feedNumber);

                xml.XML_END_TAG("FeedID");

                // X and Y are sent as given. There is no check against the size of the feed or
                // against negative values.
                xml.XML_LINE("X", X);
                xml.XML_LINE("Y", Y);
                xml.XML_LINE("Width", width);
                xml.XML_LINE("Height", height);
                // The resolution limit is sent as its enum member name through ToString.
                xml.XML_LINE("Max_Viewer_Output_res", maxViewerOutputResolution.ToString());
                xml.XML_END_TAG("ZoomInMsg");

                xmlRequest = xml.ToXml();
            }

            string xmlResponse;
            Byte[] serverMessages;

            // No binary payload goes with the request, and serverMessages is not read afterwards.
            returnCode = HandleCall(sessionID, xmlRequest, null, out xmlResponse, out serverMessages);

            // A nonzero HandleCall code is returned at once, before any reply parsing.
            if (returnCode != 0)
            {
                MU.OutputDebugString("ResetCounter - failed");
                return returnCode;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // A null or malformed reply throws inside the try, so it also ends as
                // API_ERR_WRONG_XML_FORMAT.
                xmlDoc.LoadXml(xmlResponse);
                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("AckMsg");
                XmlNode node = nodeList[0];

                string retCode = CrtxApiXml.GetTagValue(node, "ReturnCode");
                // The server's ReturnCode is returned as it is. A reply that cannot be parsed
                // gives 27, the same code StopAudio uses.
                returnCode = int.Parse(retCode);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("ResetCounter: exception: " + e.Message, e);
                return MU.API_ERR_WRONG_XML_FORMAT;
            }

            // A nonzero server code reaches the caller here, as does 0.
            return returnCode;
        }

        /// <summary>
        /// Sends a zoom-out request for one feed with a scale factor and a resolution limit.
        /// HandleCall failures and reply parsing are handled as in ZoomIn.
        /// </summary>
        public int ZoomOut(int deviceID, int feedNumber, float factor, CrtxApiTypes.enMaxViewerOutputResolution maxViewerOutputResolution)
        {
            int returnCode = 0;

            MU.OutputDebugString("CortexAPI - Zoom");

            // Uses the same call type and the same SessionID pattern as ZoomIn.
            int sessionID = AddCallToPrimaryThread(88);
            string xmlRequest;

            using (XmlBuilder xml = new XmlBuilder())
            {
                xml.XML_DECLARATION();

                xml.XML_BEGIN_TAG("ZoomOutMsg");

                xml.XML_LINE("SessionID", sessionID);


                xml.XML_BEGIN_TAG("FeedID");

                xml.XML_LINE("CustomerNumber", deviceID);
                xml.XML_LINE("FeedNumber", feedNumber);

                xml.XML_END_TAG("FeedID");

                // The factor is written with the invariant culture, so the server receives "1.5"
                // and not "1,5" whatever the local decimal separator.
                xml.XML_LINE("Factor", factor.ToString(System.Globalization.CultureInfo.InvariantCulture));
                // The resolution limit comes after the factor, in the same form as in ZoomIn.
                xml.XML_LINE("Max_Viewer_Output_res", maxViewerOutputResolution.ToString());
                xml.XML_END_TAG("ZoomOutMsg");

                xmlRequest = xml.ToXml();
            }

            string xmlResponse;
            Byte[] serverMessages;

            // The request carries no binary data, and serverMessages is not used.
            returnCode = HandleCall(sessionID, xmlRequest, null, out xmlResponse, out serverMessages);

            if (returnCode != 0)
            {
                MU.OutputDebugString("ResetCounter - failed");
                return returnCode;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlResponse);
                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("AckMsg");
                XmlNode node = nodeList[0];

                string retCode = CrtxApiXml.GetTagValue(node, "ReturnCode");
                // int.Parse throws on a missing or non-numeric ReturnCode, and the catch below
                // turns that into API_ERR_WRONG_XML_FORMAT.
                returnCode = int.Parse(retCode);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("ResetCounter: exception: " + e.Message, e);
                return MU.API_ERR_WRONG_XML_FORMAT;
            }

            return returnCode;
        }


        /// <summary>
        /// Sends only the feed and the resolution limit. It carries no region and no factor, and
        /// its reply is decoded as in the other zoom methods except for how ReturnCode is
        /// converted.
        /// </summary>
        public int ZoomReset(int deviceID, int feedNumber, CrtxApiTypes.enMaxViewerOutputResolution maxViewerOutputResolution)
        {
            int returnCode = 0;

            MU.OutputDebugString("CortexAPI - Zoom");

            int sessionID = AddCallToPrimaryThread(88);
            string xmlRequest;

            using (XmlBuilder xml = new XmlBuilder())
            {
                xml.XML_DECLARATION();

                xml.XML_BEGIN_TAG("ZoomResetMsg");

                xml.XML_LINE("SessionID", sessionID);


                xml.XML_BEGIN_TAG("FeedID");

                xml.XML_LINE("CustomerNumber", deviceID);
                xml.XML_LINE("FeedNumber", feedNumber);

                xml.XML_END_TAG("FeedID");

                // The resolution limit is the only field after FeedID in this request.
                xml.XML_LINE("Max_Viewer_Output_res", maxViewerOutputResolution.ToString());
                xml.XML_END_TAG("ZoomResetMsg");

                xmlRequest = xml.ToXml();
            }

            string xmlResponse;
            Byte[] serverMessages;

            // As in the other zoom methods, a nonzero HandleCall result is returned without
            // parsing.
            returnCode = HandleCall(sessionID, xmlRequest, null, out xmlResponse, out serverMessages);

            if (returnCode != 0)
            {
                MU.OutputDebugString("ResetCounter - failed");
                return returnCode;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlResponse);
                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("AckMsg");
                XmlNode node = nodeList[0];

                string retCode = CrtxApiXml.GetTagValue(node, "ReturnCode");
                // Convert.ToInt32 turns a null ReturnCode into 0, that is success, where int.Parse
                // in the other zoom methods throws and gives 27.
                returnCode = Convert.ToInt32(retCode);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("ResetCounter: exception: " + e.Message, e);
                return MU.API_ERR_WRONG_XML_FORMAT;
            }

            return returnCode;
        }
        /// <summary>
        /// Forwards the connection id and description to mComm.OnDisonnected. Nothing else in the
        /// API's state is changed here.
        /// </summary>
        internal void DisconnectCommunication(int connectionID, string description)
        {
            mComm.OnDisonnected(connectionID, description);
        }
        internal void OnDisconnect(XmlDocument doc)
        {
            try
            {
                // This default text is what listeners receive when doc is null or the document has
                // no Reason element.
                string disconnectReason = "Disconnect";
                // A null document means the disconnect came from this side. No Reason is read, the
                // default "Disconnect" is kept, and mComm.Disconnect is not called again.
                if (doc != null)
                {
                    // GetElementsByTagName finds Reason elements at any depth in the notification.
                    var discResList = doc.GetElementsByTagName("Reason");
                    // An empty Reason element has no FirstChild, so the read below throws. The
                    // catch then returns before mComm.Disconnect, the event or CrtxApiStop can
                    // run.
                    if (discResList.Count != 0)
                    {
                        // Only the text of the first Reason element's first child is used, trimmed
                        // so it can match the numeric strings compared below.
                        disconnectReason = discResList[0].FirstChild.InnerText.Trim();
                    }

                    // For a received notification, mComm.Disconnect runs whether or not a Reason
                    // element was present.
                    mComm.Disconnect();
                }

                // Video is stopped before listeners hear of the disconnect, and only for these two
                // device types.
                if (mDeviceType == MU.enDeviceType.CrossPoint || mDeviceType == MU.enDeviceType.X2A)
                {
                    MvsIp.VideoServer.StopAllVids();
                }

                // Listeners are told before CrtxApiStop runs, so a handler still sees the API in
                // its pre-stop state.
                mCrtxApiEvents.OnDisconnect(disconnectReason);

                // Only these three numeric reasons, or any reason text containing "2:", stop the
                // whole API. Every other reason just raises the disconnect event and leaves the
                // API running.
                if (disconnectReason == ((int)enDisconnectReason.AUXServerWasDisconnected).ToString() ||
                     disconnectReason == ((int)enDisconnectReason.UserDisconnectRequest).ToString() ||
                     disconnectReason == ((int)enDisconnectReason.LogInTimedOut).ToString() ||
                     disconnectReason.IndexOf("2:") > -1)
                {
                    // IndexOf matches anywhere in the text, so a reason such as "12: timeout" also
                    // contains "2:" and stops the API.
                    CrtxApiStop();

                    MU.OutputDebugString("CortexAPI - disconnected and stopped for reason: " + disconnectReason);
                }
            }
            catch (Exception exp)
            {
                // Any exception in the steps above, including one thrown by a listener or by
                // CrtxApiStop, ends here, and the remaining steps are skipped.
                MU.OutputDebugString("CortexAPI - crash 9 on disconnect exception " + exp.Message, exp);

                return;
            }
        }

        internal void OnRelayChanged(XmlDocument xmlDoc)
        {
            try
            {
                XmlNodeList relayNodes = xmlDoc.GetElementsByTagName("RelayChangedMsg");
                // Only the first RelayChangedMsg element is read.
                XmlNode relayNode = relayNodes[0];
                // Convert.ToInt32 turns a missing tag into 0, so relay 0 of device 0 can be
                // reported rather than the message being dropped.
                int customerNumber = Convert.ToInt32(CrtxApiXml.GetTagValue(relayNode, "CustomerNumber"));
                // Convert.ToInt32 still throws on text that is present but not numeric, and the
                // catch then drops the message.
                int relayNumber = Convert.ToInt32(CrtxApiXml.GetTagValue(relayNode, "Number"));
                string status = CrtxApiXml.GetTagValue(relayNode, "Status");


                CrtxApiTypes.enRelayStatus relayStatus = CrtxApiTypes.enRelayStatus.off;
                // Anything other than "On", in any case, including a missing status, is reported
                // as off.
                if (!string.IsNullOrEmpty(status) && status.Equals("On", StringComparison.OrdinalIgnoreCase))
                {
                    relayStatus = CrtxApiTypes.enRelayStatus.on;
                }


                // The listener runs inside the try, so an exception it throws is logged here as a
                // read failure.
                mCrtxApiEvents.OnRelayChanged(customerNumber, relayNumber, relayStatus);
            }
            catch (Exception exp)
            {

                MU.OutputDebugString("OnRelayChanged - failed reading message" + exp.Message, exp);

                return;
            }
        }
        internal void OnXMLMessageFromDevice(XmlDocument xmlDoc, byte[] buff)
        {

            // The device identifier is always passed as 0 here, whatever device sent the message.
            mCrtxApiEvents.OnXMLMessageFromDevice(0, xmlDoc, buff);
        }
        #region VS_integration
        /// <summary>
        /// The id this returns is the session id that the request carries and that HandleCall waits
        /// on.
        /// </summary>
        public int AddCallToPrimaryThread(int callType)
        {
            // The call type is recorded in the primary thread's call map. Every request method in
            // this file calls this once for each request, before building it.
            return mPrimThread.mCallMap.AddCall(callType);
        }

        /// <summary>
        /// Sends an EventLog message one way. Unlike the request methods above, it registers no
        /// call, carries no SessionID and parses no reply.
        /// </summary>
        public int UpdateEventLogToVS(int customerNumber, int feedID, string EventMessage)
        {
            try
            {
                string xmlReq = null;

                using (XmlBuilder xml = new XmlBuilder())
                {
                    xml.XML_DECLARATION();

                    xml.XML_BEGIN_TAG("EventLog");
                    // CustomerNumber is passed as an already formatted string, while FeedID is
                    // passed as an int for XmlBuilder to write.
                    xml.XML_LINE("CustomerNumber", customerNumber.ToString());
                    xml.XML_LINE("VersionNumber", FormatVersionNumber(typeof(CortexAPI).Assembly.GetName().Version.ToString()));
                    xml.XML_LINE("FeedID", feedID);
                    xml.XML_LINE("EventMessage", EventMessage);

                    xml.XML_END_TAG("EventLog");
                    xmlReq = xml.ToXml();
                }

                // Connects on demand. If Connect throws, the error is caught below and -1 is
                // returned.
                if (mComm.IsConnected == false)
                {
                    System.Diagnostics.Trace.WriteLine("CortexAPI_VS Connect()");
                    // Connect runs on the calling thread before the send. Any exception it throws
                    // is caught below and turned into -1.
                    mComm.Connect();
                }
                // Sent one way through ISender, with no reply handling. The result is whatever
                // Send returns, and -1 means an exception.
                int loginRetCode = ((EdgeDeviceConnection.ISender)mComm).Send(xmlReq);
                System.Diagnostics.Trace.WriteLine("CortexAPI_VS UpdateEventLogToVS() return:" + loginRetCode.ToString());
                return (int)loginRetCode;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("CortexAPI_VS Exception:" + ex.Message + ex.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// Sends a DeleteDeviceToVCAServer message with the same one-way path as
        /// UpdateEventLogToVS: connect if needed, send through ISender, and return Send's result or
        /// -1.
        /// </summary>
        public int DeleteDevice(int customerNumber, int feedNumber)
        {
            try
            {
                string xmlReq = null;

                using (XmlBuilder xml = new XmlBuilder())
                {
                    xml.XML_DECLARATION();

                    xml.XML_BEGIN_TAG("DeleteDeviceToVCAServer");
                    xml.XML_LINE("CustomerNumber", customerNumber.ToString());
                    // The version is formatted the same way as in UpdateEventLogToVS.
                    xml.XML_LINE("VersionNumber", FormatVersionNumber(typeof(CortexAPI).Assembly.GetName().Version.ToString()));
                    // FeedNumber is the only field that differs from the event-log message's
                    // layout, apart from the root tag.
                    xml.XML_LINE("FeedNumber", feedNumber);


                    xml.XML_END_TAG("DeleteDeviceToVCAServer");
                    xmlReq = xml.ToXml();
                }

                if (mComm.IsConnected == false)
                {
                    System.Diagnostics.Trace.WriteLine("CortexAPI_VS Connect()");
                    mComm.Connect();
                }
                // The trace text is shared with UpdateEventLogToVS, so log lines from deleting a
                // device show under that name.
                int loginRetCode = ((EdgeDeviceConnection.ISender)mComm).Send(xmlReq);
                System.Diagnostics.Trace.WriteLine("CortexAPI_VS UpdateEventLogToVS() return:" + loginRetCode.ToString());
                return (int)loginRetCode;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("CortexAPI_VS Exception:" + ex.Message + ex.StackTrace);
                return -1;
            }
        }
        private static string FormatVersionNumber(string ver)
        {
            // Dots are replaced before splitting, so the part count is the number of version
            // parts. For example, "1.2" becomes "1_2" with two parts, and the loop adds four "_0"
            // to give "1_2_0_0_0_0".
            string s = ver.Replace('.', '_');
            string[] strs = s.Split('_');

            // The bound is fixed before the loop runs, since strs is not changed by the appends.
            // Four parts give two iterations and six parts give none.
            for (int i = 0; i < 6 - strs.Length; i++)
            {
                s += "_0";
            }
            // Strings that already have six or more parts are returned unchanged, because the loop
            // bound is then zero or negative.
            return s;
        }


        #endregion VS_integration
        #region VRP_Integration
        /// <summary>
        /// Serializes the device to XML, sends it inside an AddDeviceToVRP request and returns
        /// either a failure code or a value read from the reply.
        /// </summary>
        public int AddDeviceToVRP(VRPDeviceData vrpDevice)
        {
            MU.OutputDebugString("CrtexAPI - AddDeviceToVRP started");

            // Registers under enCallType.AddDeviceToVRP. The id is written as SessionID and passed
            // to HandleCall.
            int addDeviceSessionID = AddCallToPrimaryThread((int)enCallType.AddDeviceToVRP);

            // What the bytes contain is decided by Definitions.SerializeHelper. This method only
            // converts them to text and wraps them.
            byte[] deviceSO = Definitions.SerializeHelper.SerializeToXml(vrpDevice);
            // The serialized bytes are decoded with the machine's default ANSI code page, not a
            // fixed encoding. Characters outside that code page may not survive the round trip.
            string deviceXmlString = System.Text.Encoding.Default.GetString(deviceSO);
            string addDevxmlReq;
            using (var addDeviceReq = new XmlBuilder())
            {
                addDeviceReq.XML_DECLARATION();

                addDeviceReq.XML_BEGIN_TAG("AddDeviceToVRP");
                addDeviceReq.XML_LINE("SessionID", addDeviceSessionID);
                // The whole serialized device XML is sent as the text of one element, so it relies
                // on XmlBuilder to escape it for the request to stay well formed.
                addDeviceReq.XML_LINE("DeviceInfo", deviceXmlString);
                addDeviceReq.XML_END_TAG("AddDeviceToVRP");

                addDevxmlReq = addDeviceReq.ToXml();
            }

            string addDevxmlResponse;
            Byte[] addDevserverMessages;

            // No binary payload is sent, and the returned bytes are not read.
            int addDevreturnCode = HandleCall(addDeviceSessionID, addDevxmlReq, null, out addDevxmlResponse, out addDevserverMessages);

            if (addDevreturnCode != 0)
            {
                MU.OutputDebugString("CortexAPI AddDeviceToVRP - failed return code " + addDevreturnCode.ToString());
                return addDevreturnCode;
            }
            else
            {
                System.Xml.XmlDocument vrpAddDeviceResponse = new XmlDocument();
                vrpAddDeviceResponse.XmlResolver = null;
                // LoadXml is outside any try, so a null or malformed reply throws to the caller
                // instead of returning a code.
                vrpAddDeviceResponse.LoadXml(addDevxmlResponse);
                // A nonzero ReturnCode is returned as it is. After a zero one the value returned
                // comes from the first AllAlarmCount element, when the reply has one.
                XmlNodeList vrpRetCodeNodeList = vrpAddDeviceResponse.GetElementsByTagName("ReturnCode");
                if (vrpRetCodeNodeList.Count != 0)
                {
                    // InnerText is never null, so an empty ReturnCode element makes
                    // Convert.ToInt32 throw a FormatException rather than give 0.
                    addDevreturnCode = Convert.ToInt32(vrpRetCodeNodeList[0].InnerText);
                    if (addDevreturnCode != 0)
                        return addDevreturnCode;
                    // The same variable is reused for the AllAlarmCount lookup.
                    vrpRetCodeNodeList = vrpAddDeviceResponse.GetElementsByTagName("AllAlarmCount");
                    // FirstChild is the text node of AllAlarmCount. An empty element has no
                    // FirstChild and throws, and nothing in this method catches it.
                    if (vrpRetCodeNodeList.Count != 0)
                        addDevreturnCode = Convert.ToInt32(vrpRetCodeNodeList[0].FirstChild.InnerText);
                }
            }

            // Only -1 counts as failure at this point, so any other AllAlarmCount value, or 0 when
            // no ReturnCode came back, is reported as success.
            if (addDevreturnCode != -1)
            {
                MU.OutputDebugString("CortexAPI AddDeviceToVRP - Success");
            }
            else
            {

                MU.OutputDebugString("CortexAPI AddDeviceToVRP - failed return code " + addDevreturnCode.ToString());
            }
            // The caller receives a HandleCall code, a nonzero ReturnCode, an AllAlarmCount value,
            // or 0, and cannot tell these apart by value alone.
            return addDevreturnCode;

        }

        /// <summary>
        /// Does the same as AddDeviceToVRP for a channel. The serialized VRPChannelData is sent as
        /// ChannelInfo under the AddChannelToVRP call type.
        /// </summary>
        public int AddChannelToVRP(VRPChannelData vrpChannel)
        {
            MU.OutputDebugString("CrtexAPI - AddChannelToVRP started");

            int addChannelSessionID = AddCallToPrimaryThread((int)enCallType.AddChannelToVRP);

            byte[] channelSO = Definitions.SerializeHelper.SerializeToXml(vrpChannel);
            // Decoded with the default ANSI code page, as in AddDeviceToVRP.
            string channelXmlString = System.Text.Encoding.Default.GetString(channelSO);
            string addChannelxmlReq;
            using (var addChannelReq = new XmlBuilder())
            {
                addChannelReq.XML_DECLARATION();

                addChannelReq.XML_BEGIN_TAG("AddChannelToVRP");
                addChannelReq.XML_LINE("SessionID", addChannelSessionID);
                // The serialized channel XML becomes the text of ChannelInfo.
                addChannelReq.XML_LINE("ChannelInfo", channelXmlString);
                addChannelReq.XML_END_TAG("AddChannelToVRP");

                addChannelxmlReq = addChannelReq.ToXml();
            }

            string addChannelxmlResponse;
            Byte[] addChannelserverMessages;

            int addChannelreturnCode = HandleCall(addChannelSessionID, addChannelxmlReq, null, out addChannelxmlResponse, out addChannelserverMessages);

            if (addChannelreturnCode != 0)
            {
                MU.OutputDebugString("CortexAPI AddChannelToVRP - failed return code " + addChannelreturnCode.ToString());
                return addChannelreturnCode;
            }
            else
            {
                System.Xml.XmlDocument vrpAddChannelResponse = new XmlDocument();
                vrpAddChannelResponse.XmlResolver = null;
                // A malformed reply throws here to the caller, since this method has no catch.
                vrpAddChannelResponse.LoadXml(addChannelxmlResponse);
                XmlNodeList vrpRetCodeNodeList = vrpAddChannelResponse.GetElementsByTagName("ReturnCode");
                if (vrpRetCodeNodeList.Count != 0)
                {
                    addChannelreturnCode = Convert.ToInt32(vrpRetCodeNodeList[0].InnerText);
                    if (addChannelreturnCode != 0)
                        return addChannelreturnCode;
                    vrpRetCodeNodeList = vrpAddChannelResponse.GetElementsByTagName("AllAlarmCount");
                    if (vrpRetCodeNodeList.Count != 0)
                        addChannelreturnCode = Convert.ToInt32(vrpRetCodeNodeList[0].FirstChild.InnerText);
                }
            }

            if (addChannelreturnCode != -1)
            {
                MU.OutputDebugString("CortexAPI AddChannelToVRP - Success");
            }
            else
            {

                MU.OutputDebugString("CortexAPI AddChannelToVRP - failed return code " + addChannelreturnCode.ToString());
            }
            return addChannelreturnCode;

        }

        /// <summary>
        /// Sends the serialized VRPGroupData as GroupInfo in an AddGroupToVRP request. Its reply is
        /// decoded with the same ReturnCode-then-AllAlarmCount rule as the other VRP methods.
        /// </summary>
        public int AddGroupToVRP(VRPGroupData vrpGroup)
        {
            MU.OutputDebugString("CrtexAPI - AddGroupToVRP started");

            // Registered under the AddChannelToVRP call type although this builds an AddGroupToVRP
            // request, so the call map sees it as a channel add.
            int addGroupSessionID = AddCallToPrimaryThread((int)enCallType.AddChannelToVRP);

            byte[] groupSO = Definitions.SerializeHelper.SerializeToXml(vrpGroup);
            string groupXmlString = System.Text.Encoding.Default.GetString(groupSO);
            string addGroupxmlReq;
            using (var addGroupReq = new XmlBuilder())
            {
                addGroupReq.XML_DECLARATION();

                addGroupReq.XML_BEGIN_TAG("AddGroupToVRP");
                addGroupReq.XML_LINE("SessionID", addGroupSessionID);
                // The group XML, decoded with the default code page, is the text of GroupInfo.
                addGroupReq.XML_LINE("GroupInfo", groupXmlString);
                addGroupReq.XML_END_TAG("AddGroupToVRP");

                addGroupxmlReq = addGroupReq.ToXml();
            }

            string addGroupxmlResponse;
            Byte[] addGroupserverMessages;

            int addGroupreturnCode = HandleCall(addGroupSessionID, addGroupxmlReq, null, out addGroupxmlResponse, out addGroupserverMessages);

            if (addGroupreturnCode != 0)
            {
                MU.OutputDebugString("CortexAPI AddGroupToVRP - failed return code " + addGroupreturnCode.ToString());
                return addGroupreturnCode;
            }
            else
            {
                System.Xml.XmlDocument vrpAddGroupResponse = new XmlDocument();
                vrpAddGroupResponse.XmlResolver = null;
                // A null or malformed reply throws to the caller.
                vrpAddGroupResponse.LoadXml(addGroupxmlResponse);
                XmlNodeList vrpRetCodeNodeList = vrpAddGroupResponse.GetElementsByTagName("ReturnCode");
                if (vrpRetCodeNodeList.Count != 0)
                {
                    addGroupreturnCode = Convert.ToInt32(vrpRetCodeNodeList[0].InnerText);
                    if (addGroupreturnCode != 0)
                        return addGroupreturnCode;
                    vrpRetCodeNodeList = vrpAddGroupResponse.GetElementsByTagName("AllAlarmCount");
                    if (vrpRetCodeNodeList.Count != 0)
                        addGroupreturnCode = Convert.ToInt32(vrpRetCodeNodeList[0].FirstChild.InnerText);
                }
            }

            if (addGroupreturnCode != -1)
            {
                MU.OutputDebugString("CortexAPI AddGroupToVRP - Success");
            }
            else
            {

                MU.OutputDebugString("CortexAPI AddGroupToVRP - failed return code " + addGroupreturnCode.ToString());
            }
            return addGroupreturnCode;

        }

        /// <summary>
        /// Sends the serialized VRPUserChannelData as UserChannelInfo in an AddUserChannelToVRP
        /// request. Its reply is decoded as in AddDeviceToVRP.
        /// </summary>
        public int AddUserChannelToVRP(VRPUserChannelData vrpUserChannel)
        {
            MU.OutputDebugString("CrtexAPI - AddUserChannelToVRP started");

            // Registered under the AddChannelToVRP call type as well, not a user-channel type of
            // its own.
            int addUserChannelSessionID = AddCallToPrimaryThread((int)enCallType.AddChannelToVRP);

            byte[] userChannelSO = Definitions.SerializeHelper.SerializeToXml(vrpUserChannel);
            string userChannelXmlString = System.Text.Encoding.Default.GetString(userChannelSO);
            string addUserChannelxmlReq;
            using (var addUserChannelReq = new XmlBuilder())
            {
                addUserChannelReq.XML_DECLARATION();

                addUserChannelReq.XML_BEGIN_TAG("AddUserChannelToVRP");
                addUserChannelReq.XML_LINE("SessionID", addUserChannelSessionID);
                // The user-channel XML becomes the text of UserChannelInfo.
                addUserChannelReq.XML_LINE("UserChannelInfo", userChannelXmlString);
                addUserChannelReq.XML_END_TAG("AddUserChannelToVRP");

                addUserChannelxmlReq = addUserChannelReq.ToXml();
            }

            string addUserChannelxmlResponse;
            Byte[] addUserChannelserverMessages;

            int addUserChannelreturnCode = HandleCall(addUserChannelSessionID, addUserChannelxmlReq, null, out addUserChannelxmlResponse, out addUserChannelserverMessages);

            if (addUserChannelreturnCode != 0)
            {
                MU.OutputDebugString("CortexAPI AddUserChannelToVRP - failed return code " + addUserChannelreturnCode.ToString());
                return addUserChannelreturnCode;
            }
            else
            {
                System.Xml.XmlDocument vrpAddUserChannelResponse = new XmlDocument();
                vrpAddUserChannelResponse.XmlResolver = null;
                // This parse is not wrapped either, so bad XML throws to the caller.
                vrpAddUserChannelResponse.LoadXml(addUserChannelxmlResponse);
                XmlNodeList vrpRetCodeNodeList = vrpAddUserChannelResponse.GetElementsByTagName("ReturnCode");
                if (vrpRetCodeNodeList.Count != 0)
                {
                    addUserChannelreturnCode = Convert.ToInt32(vrpRetCodeNodeList[0].InnerText);
                    if (addUserChannelreturnCode != 0)
                        return addUserChannelreturnCode;
                    vrpRetCodeNodeList = vrpAddUserChannelResponse.GetElementsByTagName("AllAlarmCount");
                    if (vrpRetCodeNodeList.Count != 0)
                        addUserChannelreturnCode = Convert.ToInt32(vrpRetCodeNodeList[0].FirstChild.InnerText);
                }
            }

            if (addUserChannelreturnCode != -1)
            {
                MU.OutputDebugString("CortexAPI AddUserChannelToVRP - Success");
            }
            else
            {

                MU.OutputDebugString("CortexAPI AddUserChannelToVRP - failed return code " + addUserChannelreturnCode.ToString());
            }
            return addUserChannelreturnCode;

        }

        /// <summary>
        /// Asks the server to remove one device by id. It builds a small request with no serialized
        /// payload.
        /// </summary>
        public int DeleteDeviceToVRP(int deviceID)
        {
            string xml;
            MU.OutputDebugString("CrtexAPI - DeleteDeviceToVRP started");
            // Every VRP delete and select below decodes its reply as the add methods do:
            // a nonzero ReturnCode is the result, after a zero one AllAlarmCount when present.
            int callID = this.AddCallToPrimaryThread((int)enCallType.DeliteDeviceToVRP);
            using (var builder = new XmlBuilder())
            {
                builder.XML_DECLARATION();

                builder.XML_BEGIN_TAG("DeleteDeviceToVRP");

                builder.XML_LINE("SessionID", callID);
                // Only the device id is sent, under the name DeviceID, next to the session id.
                builder.XML_LINE("DeviceID", deviceID);
                builder.XML_END_TAG("DeleteDeviceToVRP");
                xml = builder.ToXml();
            }
            string xmlResponse;
            Byte[] serverMessages;

            int returnCode = HandleCall(callID, xml, null, out xmlResponse, out serverMessages);

            if (returnCode != 0)
            {
                MU.OutputDebugString("CortexAPI DeleteDeviceToVRP - failed return code " + returnCode.ToString());
                return returnCode;
            }
            else
            {
                System.Xml.XmlDocument vrpDeleteDeviceResponse = new XmlDocument();
                vrpDeleteDeviceResponse.XmlResolver = null;
                // A null or malformed reply throws to the caller.
                vrpDeleteDeviceResponse.LoadXml(xmlResponse);
                XmlNodeList vrpRetCodeNodeList = vrpDeleteDeviceResponse.GetElementsByTagName("ReturnCode");
                if (vrpRetCodeNodeList.Count != 0)
                {
                    returnCode = Convert.ToInt32(vrpRetCodeNodeList[0].InnerText);
                    if (returnCode != 0)
                        return returnCode;
                    vrpRetCodeNodeList = vrpDeleteDeviceResponse.GetElementsByTagName("AllAlarmCount");
                    if (vrpRetCodeNodeList.Count != 0)
                        returnCode = Convert.ToInt32(vrpRetCodeNodeList[0].FirstChild.InnerText);
                }
            }

            if (returnCode != -1)
            {
                MU.OutputDebugString("CortexAPI DeleteDeviceToVRP - Success");
            }
            else
            {

                MU.OutputDebugString("CortexAPI DeleteDeviceToVRP - failed return code " + returnCode.ToString());
            }
            return returnCode;
        }

        /// <summary>
        /// Asks the server to remove one channel by id, under the DeleteChannelToVRP call type.
        /// </summary>
        public int DeleteChannelToVRP(int channelID)
        {
            string xml;
            MU.OutputDebugString("CrtexAPI - DeleteChannelToVRP started");
            int callID = this.AddCallToPrimaryThread((int)enCallType.DeleteChannelToVRP);
            using (var builder = new XmlBuilder())
            {
                builder.XML_DECLARATION();

                builder.XML_BEGIN_TAG("DeleteChannelToVRP");

                builder.XML_LINE("SessionID", callID);
                // ChannelID is the only field besides SessionID.
                builder.XML_LINE("ChannelID", channelID);
                builder.XML_END_TAG("DeleteChannelToVRP");
                xml = builder.ToXml();
            }
            string xmlResponse;
            Byte[] serverMessages;

            int returnCode = HandleCall(callID, xml, null, out xmlResponse, out serverMessages);

            if (returnCode != 0)
            {
                MU.OutputDebugString("CortexAPI DeleteChannelToVRP - failed return code " + returnCode.ToString());
                return returnCode;
            }
            else
            {
                System.Xml.XmlDocument vrpDeleteChannelResponse = new XmlDocument();
                vrpDeleteChannelResponse.XmlResolver = null;
                // No try surrounds this parse, so bad XML reaches the caller as an exception.
                vrpDeleteChannelResponse.LoadXml(xmlResponse);
                XmlNodeList vrpRetCodeNodeList = vrpDeleteChannelResponse.GetElementsByTagName("ReturnCode");
                if (vrpRetCodeNodeList.Count != 0)
                {
                    returnCode = Convert.ToInt32(vrpRetCodeNodeList[0].InnerText);
                    if (returnCode != 0)
                        return returnCode;
                    vrpRetCodeNodeList = vrpDeleteChannelResponse.GetElementsByTagName("AllAlarmCount");
                    if (vrpRetCodeNodeList.Count != 0)
                        returnCode = Convert.ToInt32(vrpRetCodeNodeList[0].FirstChild.InnerText);
                }
            }

            if (returnCode != -1)
            {
                MU.OutputDebugString("CortexAPI DeleteChannelToVRP - Success");
            }
            else
            {

                MU.OutputDebugString("CortexAPI DeleteChannelToVRP - failed return code " + returnCode.ToString());
            }
            return returnCode;
        }

        /// <summary>
        /// Asks the server to remove one group by id, under the DeleteGroupToVRP call type.
        /// </summary>
        public int DeleteGroupToVRP(int groupID)
        {
            string xml;
            MU.OutputDebugString("CrtexAPI - DeleteGroupToVRP started");
            int callID = this.AddCallToPrimaryThread((int)enCallType.DeleteGroupToVRP);
            using (var builder = new XmlBuilder())
            {
                builder.XML_DECLARATION();

                builder.XML_BEGIN_TAG("DeleteGroupToVRP");

                builder.XML_LINE("SessionID", callID);
                // GroupID is the only field besides SessionID.
                builder.XML_LINE("GroupID", groupID);
                builder.XML_END_TAG("DeleteGroupToVRP");
                xml = builder.ToXml();
            }
            string xmlResponse;
            Byte[] serverMessages;

            int returnCode = HandleCall(callID, xml, null, out xmlResponse, out serverMessages);

            if (returnCode != 0)
            {
                MU.OutputDebugString("CortexAPI DeleteGroupToVRP - failed return code " + returnCode.ToString());
                return returnCode;
            }
            else
            {
                System.Xml.XmlDocument vrpDeleteGroupResponse = new XmlDocument();
                vrpDeleteGroupResponse.XmlResolver = null;
                // A malformed reply throws here to the caller.
                vrpDeleteGroupResponse.LoadXml(xmlResponse);
                XmlNodeList vrpRetCodeNodeList = vrpDeleteGroupResponse.GetElementsByTagName("ReturnCode");
                if (vrpRetCodeNodeList.Count != 0)
                {
                    returnCode = Convert.ToInt32(vrpRetCodeNodeList[0].InnerText);
                    if (returnCode != 0)
                        return returnCode;
                    vrpRetCodeNodeList = vrpDeleteGroupResponse.GetElementsByTagName("AllAlarmCount");
                    if (vrpRetCodeNodeList.Count != 0)
                        returnCode = Convert.ToInt32(vrpRetCodeNodeList[0].FirstChild.InnerText);
                }
            }

            if (returnCode != -1)
            {
                MU.OutputDebugString("CortexAPI DeleteGroupToVRP - Success");
            }
            else
            {

                MU.OutputDebugString("CortexAPI DeleteGroupToVRP - failed return code " + returnCode.ToString());
            }
            return returnCode;
        }

        /// <summary>
        /// Sends a SelectDeviceToVRP request for one device feed. BWID is written as CustomerNumber
        /// and FeedID as FeedNumber.
        /// </summary>
        public int SelectDeviceToVRP(int BWID, int FeedID)
        {
            string xml;
            MU.OutputDebugString("CrtexAPI - SelectDeviceToVRP started");
            int callID = this.AddCallToPrimaryThread((int)enCallType.SelectDeviceToVRP);
            using (var builder = new XmlBuilder())
            {
                builder.XML_DECLARATION();

                builder.XML_BEGIN_TAG("SelectDeviceToVRP");

                builder.XML_LINE("SessionID", callID);
                // The parameter names differ from the element names. BWID fills CustomerNumber,
                // matching the field used by the zoom and audio requests.
                builder.XML_LINE("CustomerNumber", BWID);
                builder.XML_LINE("FeedNumber", FeedID);
                builder.XML_END_TAG("SelectDeviceToVRP");
                xml = builder.ToXml();
            }
            string xmlResponse;
            Byte[] serverMessages;

            int returnCode = HandleCall(callID, xml, null, out xmlResponse, out serverMessages);

            if (returnCode != 0)
            {
                MU.OutputDebugString("CortexAPI SelectDeviceToVRP - failed return code " + returnCode.ToString());
                return returnCode;
            }
            else
            {
                System.Xml.XmlDocument vrpSelectResponse = new XmlDocument();
                vrpSelectResponse.XmlResolver = null;
                // A null or malformed reply throws to the caller, with no code returned.
                vrpSelectResponse.LoadXml(xmlResponse);
                XmlNodeList vrpRetCodeNodeList = vrpSelectResponse.GetElementsByTagName("ReturnCode");
                if (vrpRetCodeNodeList.Count != 0)
                {
                    returnCode = Convert.ToInt32(vrpRetCodeNodeList[0].InnerText);
                    if (returnCode != 0)
                        return returnCode;
                    vrpRetCodeNodeList = vrpSelectResponse.GetElementsByTagName("AllAlarmCount");
                    if (vrpRetCodeNodeList.Count != 0)
                        returnCode = Convert.ToInt32(vrpRetCodeNodeList[0].FirstChild.InnerText);
                }
            }

            if (returnCode != -1)
            {
                MU.OutputDebugString("CortexAPI SelectDeviceToVRP - Success");
            }
            else
            {

                MU.OutputDebugString("CortexAPI SelectDeviceToVRP - failed return code " + returnCode.ToString());
            }
            // As with the other VRP methods, any value other than -1 was logged as success before
            // being returned.
            return returnCode;
        }
        #endregion VRP_Integration
    }
}
