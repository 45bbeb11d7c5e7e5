/*
 * Turns XML messages from edge devices and the management side into typed calls on the viewer
 * event sink mCrtxApiEvents, and starts audio sessions with a device. Each handler reads its
 * XmlDocument or raw string with GetElementsByTagName, takes the first match of each tag, fills a
 * description object or local values, and then calls one delegate method. Most handlers wrap
 * parsing in a try block, so a missing required tag or a bad number is logged and the message is
 * dropped. The video handlers also reply with an AckMsg built by XmlBuilder and sent through
 * mComm. Audio state is shared through mAudioSessDeviceID: StartAudio sets it after a successful
 * handshake, and OnScannerAddRemoved stops audioMgr and clears it to -1 when that device is
 * removed.
 */
using System;
using System.Text;
using CortexAPILib;


using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Management;

using System.Xml;
using System.Xml.XPath;

using System.Windows.Forms;  // for: assemble data block
using System.Drawing;  // for: Image
using System.Drawing.Drawing2D;



using System.Runtime.CompilerServices;

namespace CortexAPILib
{
    public partial class CortexAPI
    {
        #region MVS/IP
        // pass the following connection related events to the CA viewer
        internal void OnScannerAddRemoved(XmlDocument xmlDoc)
        {
            // Parses a device add/remove notification into a ScannerDesc and passes it to the
            // viewer with its active flag. NumberOfFeeds, both audio channel counts,
            // CustomerNumber, DeviceType, Name and Action are required. If one is missing,
            // theNodes[0] is null, the dereference throws, and the catch logs and drops the
            // message without calling the viewer. All other tags are optional and fall back to the
            // default set just before each is read.
            LorbeDex.MU.OutputDebugString("CortexAPI - OnScannerAddRemoved");
            CrtxApiTypes.ScannerDesc info = new CrtxApiTypes.ScannerDesc();
            try
            {
                XmlNodeList theNodes = xmlDoc.GetElementsByTagName("NumberOfFeeds");
                // Convert.ToInt32 throws FormatException for non-numeric text, which also lands in
                // the catch below, so a half-filled info never reaches the viewer.
                info.numberOfFeeds = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                theNodes = xmlDoc.GetElementsByTagName("NumberOfAudioSpeakerChannels");
                info.numberOfAudioChannelsSpeaker = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                theNodes = xmlDoc.GetElementsByTagName("NumberOfAudioMicChannels");
                info.numberOfAudioChannelsMic = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                info.IsMultipleMsf = false;
                theNodes = xmlDoc.GetElementsByTagName("MultiMSFSupported");
                if (theNodes.Count > 0)
                {
                    // Both sides are lower-cased, so "YES", "yes" and "Yes" all enable multiple
                    // MSF; any other text, including "No", leaves it false.
                    info.IsMultipleMsf = theNodes[0].FirstChild.InnerText.Trim().ToLower() == "Yes".ToLower();
                }

                theNodes = xmlDoc.GetElementsByTagName("CustomerNumber");
                // CustomerNumber becomes ScannerID, the key used below for the WAN map and the
                // value compared later with mAudioSessDeviceID.
                info.ScannerID = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                theNodes = xmlDoc.GetElementsByTagName("DeviceType");
                info.ScannerType = theNodes[0].FirstChild.InnerText.Trim();

                theNodes = xmlDoc.GetElementsByTagName("Name");
                info.ScannerName = theNodes[0].FirstChild.InnerText.Trim();

                // A missing IP tag gives an empty string, and that empty string is what IsWan
                // receives below.
                theNodes = xmlDoc.GetElementsByTagName("IP");
                if (theNodes.Count == 0)
                    info.IP = "";
                else
                    info.IP = theNodes[0].FirstChild.InnerText.Trim();

                // info.WAN = true if this is WAN or cloud
                info.WAN = LorbeDex.MU.IsWan(info.IP);
                // The static map is updated for both add and remove messages, because this runs
                // before Action is examined. An existing entry is overwritten instead of added
                // again, since Dictionary.Add would throw on a duplicate key.
                if (CortexAPI.customerNumber2IsWan.ContainsKey(info.ScannerID))
                {
                    CortexAPI.customerNumber2IsWan[info.ScannerID] = info.WAN;
                }
                else
                {
                    CortexAPI.customerNumber2IsWan.Add(info.ScannerID, info.WAN);
                }

                // relayActive starts true but is forced false when the RelayActive tag is absent,
                // or when it reads "No" in any case; only a present tag with other text keeps it
                // true.
                info.relayActive = true; // for backwards competability
                info.numberOfRelays = 0;
                theNodes = xmlDoc.GetElementsByTagName("RelayActive");
                if (theNodes.Count == 0)
                    info.relayActive = false;
                else if (theNodes[0].FirstChild.InnerText.Trim().Equals("No",StringComparison.OrdinalIgnoreCase))
                    info.relayActive = false;
                // A missing NumOfRelays leaves the count at 0; a present but non-numeric value
                // throws and drops the whole message.
                theNodes = xmlDoc.GetElementsByTagName("NumOfRelays");
                if (theNodes.Count == 0)
                {
                    info.numberOfRelays = 0;
                }
                else
                {
                    info.numberOfRelays = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                }

                // The IP is read a second time, now from the element's own InnerText, and
                // overwrites the earlier value. SameSubnet is computed only when an IP tag exists;
                // otherwise it keeps the ScannerDesc default.
                theNodes = xmlDoc.GetElementsByTagName("IP");
                if (theNodes.Count != 0)
                {
                    info.IP = theNodes[0].InnerText.Trim();

                    // subnet mask could be a problem since we get it our information from the far end.
                    info.SameSubnet = LorbeDex.MU.IsSameSubnet(info.IP, mComm.localIP(), mComm.localSubnet());

                }

                info.IsZoomSupported = false;
                theNodes = xmlDoc.GetElementsByTagName("ZoomSupport");
                if (theNodes.Count != 0)
                {
                    // This comparison uses InnerText without Trim, so only text that is exactly
                    // "Yes" in any case turns zoom support on; surrounding whitespace leaves it
                    // false.
                    if (theNodes[0].InnerText.Equals("Yes", StringComparison.OrdinalIgnoreCase))
                        info.IsZoomSupported = true;
                }

                theNodes = xmlDoc.GetElementsByTagName("SupportedAlarms");
                if (theNodes.Count > 0)
                {
                    // Each Type element under the first SupportedAlarms element gives one array
                    // entry, in document order. With no SupportedAlarms tag, supportedAlarms keeps
                    // its default; an empty SupportedAlarms gives a zero-length array.
                    XmlNodeList supportedAlaramsXmlNodes = ((XmlElement)theNodes[0]).GetElementsByTagName("Type");
                    info.supportedAlarms = new string[supportedAlaramsXmlNodes.Count];
                    for (int i = 0; i < supportedAlaramsXmlNodes.Count; i++)
                    {
                        // A Type element with no content has a null FirstChild, which throws and
                        // drops the whole add/remove message.
                        info.supportedAlarms[i] = supportedAlaramsXmlNodes[i].FirstChild.InnerText;
                    }
                }

                // I/O

                theNodes = xmlDoc.GetElementsByTagName("ConcurrentAlarmsPerMSF");
                if (theNodes.Count != 0)
                {
                    // FirstChild.Value is the text of the text node. When the tag is absent,
                    // AlarmsPerMSF keeps its default, and non-numeric text throws.
                    info.AlarmsPerMSF = Convert.ToInt32(theNodes[0].FirstChild.Value.Trim());
                }


                // The three dependency and people-counting flags use one pattern: reset to false,
                // then set true only when the tag exists and its trimmed text equals "Yes"
                // ignoring case.
                theNodes = xmlDoc.GetElementsByTagName("AlarmDependencySupport");
                info.dependencySupport = false;
                if (theNodes.Count > 0)
                {
                    if (theNodes[0].InnerText.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase))
                        info.dependencySupport = true;
                }

                theNodes = xmlDoc.GetElementsByTagName("AlarmDependencySupportV2");
                info.dependencySupportV2 = false;
                if (theNodes.Count > 0)
                {
                    if (theNodes[0].InnerText.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase))
                        info.dependencySupportV2 = true;
                }

                theNodes = xmlDoc.GetElementsByTagName("AlarmPeopleCountingSideViewSupport");
                info.peopleCountingSideViewSupport = false;
                if (theNodes.Count > 0)
                {
                    if (theNodes[0].InnerText.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase))
                        info.peopleCountingSideViewSupport = true;
                }

                theNodes = xmlDoc.GetElementsByTagName("Action");
                // active is true only for Action "Add" in any case; every other value, such as
                // "Remove", is treated as a removal.
                info.active = (theNodes[0].FirstChild.InnerText.Trim().Equals("Add", StringComparison.OrdinalIgnoreCase));

                LorbeDex.MU.OutputDebugString("CortexAPI - OnScannerAddRemoved calling viewer delegate");

                // On removal, if this device owns the current audio session, both directions are
                // stopped and the owner is reset to -1 before the viewer is notified, so
                // StartAudio will accept another device afterwards.
                if (!info.active)
                {
                    //  disconnect from everything
                    if (mAudioSessDeviceID == info.ScannerID)
                    {
                        audioMgr.Stop(LorbeDex.MU.enChannelType.Send);
                        audioMgr.Stop(LorbeDex.MU.enChannelType.Receive);
                        mAudioSessDeviceID = -1;
                    }
                }
                // The viewer delegate runs inside the try, so an exception it throws is caught and
                // logged here as well.
                mCrtxApiEvents.OnScannerAddRemoved(info, info.active);
                LorbeDex.MU.OutputDebugString("CortexAPI - OnScannerAddRemoved returned from viewer delegate");
            }
            catch (Exception e)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - OnScannerAddRemoved exception - " + e.Message, e);
            }
        }

        /// <summary>
        /// Handles a request to prepare for incoming live video from a device feed. SessionID,
        /// CustomerNumber and FeedNumber are required; Width, Height, RTSPSupported, IP and
        /// FeedVideoURL are optional, with defaults of 0, false and empty. The video server is told
        /// to start and returns the channel it accepts on, which goes back in an AckMsg carrying
        /// the same SessionID. If parsing or the server call throws, no acknowledgement is sent.
        /// </summary>
        internal void StartReceivingLiveVideo(string str)
        {
            LorbeDex.MU.OutputDebugString("CortexAPI - MVSIP StartReceivingLiveVideo");
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str);

                XmlNodeList theNodes = doc.GetElementsByTagName("SessionID");
                // SessionID is kept as text here and echoed as is, so a non-numeric ID is still
                // accepted on this path.
                string sessID = theNodes[0].FirstChild.InnerText.Trim();

                theNodes = doc.GetElementsByTagName("CustomerNumber");
                int CustomerNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                theNodes = doc.GetElementsByTagName("FeedNumber");
                int FeedNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                int width = 0;
                int height = 0;
                bool rtspSupported = false;
                string deviceIp = string.Empty;

                theNodes = doc.GetElementsByTagName("Width");
                if (theNodes.Count > 0)
                {
                    width = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                }

                theNodes = doc.GetElementsByTagName("Height");
                if (theNodes.Count > 0)
                {
                    height = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                }

                theNodes = doc.GetElementsByTagName("RTSPSupported");
                if (theNodes.Count > 0)
                {
                    // RTSP is on only when the tag parses to exactly 1; "0" or "2" give false, and
                    // non-numeric text throws.
                    rtspSupported = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim()) == 1;
                }

                theNodes = doc.GetElementsByTagName("IP");
                if (theNodes.Count > 0)
                {
                    // An IP element with no child, such as an empty tag, gives an empty string
                    // instead of a null dereference; FeedVideoURL below follows the same rule.
                    deviceIp = theNodes[0].FirstChild == null ? string.Empty : theNodes[0].InnerText;
                }

                string videoUrl = string.Empty;
                theNodes = doc.GetElementsByTagName("FeedVideoURL");
                if (theNodes.Count > 0)
                {
                    videoUrl = theNodes[0].FirstChild == null ? string.Empty : theNodes[0].InnerText;
                }

                // Passing true selects the start path of this shared start/stop entry point;
                // OnStopReceivingVideo calls the same method with false.
                int acceptingChannel = MvsIp.VideoServer.OnStartStopReceivingVideo(CustomerNumber, FeedNumber, true, width, height, rtspSupported, deviceIp, videoUrl);
                // send acceptance
                string strMsg = "";
                using (LorbeDex.XmlBuilder xmlBuilder = new LorbeDex.XmlBuilder())
                {
                    xmlBuilder.XML_DECLARATION();
                    xmlBuilder.XML_BEGIN_TAG("AckMsg");
                    // The request's SessionID is echoed so the sender can match this
                    // acknowledgement to its request.
                    xmlBuilder.XML_LINE("SessionID", sessID.ToString());
                    xmlBuilder.XML_LINE("MessageType", "PrepareForLiveVideo");
                    xmlBuilder.XML_LINE("AcceptingChannel", acceptingChannel.ToString());
                    xmlBuilder.XML_END_TAG("AckMsg");
                    strMsg = xmlBuilder.ToXml();
                }

                ((EdgeDeviceConnection.ISender)mComm).Send(strMsg);
            }
            catch (System.Exception e)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - MVSIP StartReceivingLiveVideo Error - " + e.Message, e);
            }
        }

        /// <summary>
        /// Handles the end of incoming video for one feed. It first tells the video server to stop,
        /// passing zero size and an empty IP because only the stop path is taken. It then ends the
        /// matching session in mVideoThread. Both steps are skipped if FeedNumber or CustomerNumber
        /// is missing, and no acknowledgement is sent for a stop.
        /// </summary>
        internal void OnStopReceivingVideo(string str)
        {
            LorbeDex.MU.OutputDebugString("CortexAPI - MVSIP StopReceivingVideo");
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str);

                XmlNodeList theNodes = doc.GetElementsByTagName("FeedNumber");
                int feedNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                theNodes = doc.GetElementsByTagName("CustomerNumber");
                int CustomerNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                bool rtspSupported = false;
                theNodes = doc.GetElementsByTagName("RTSPSupported");
                if (theNodes.Count > 0)
                {
                    rtspSupported = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim()) == 1;
                }

                string videoUrl = string.Empty;
                theNodes = doc.GetElementsByTagName("FeedVideoURL");
                if (theNodes.Count > 0)
                {
                    videoUrl = theNodes[0].FirstChild == null ? string.Empty : theNodes[0].InnerText;
                }


                MvsIp.VideoServer.OnStartStopReceivingVideo(CustomerNumber, feedNumber, false, 0, 0, rtspSupported, string.Empty, videoUrl);
                // mVideoThread is stopped only after the video server call returns without
                // throwing; if that call throws, the catch skips this step.
                mVideoThread.StopSession(CustomerNumber, feedNumber);
            }
            catch (System.Exception ex)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - MVSIP StopReceivingVideo: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs on the device side when a viewer asks it to stop sending a feed. FeedNumber and IP
        /// are required, and FrameSize is optional with a default of Cif. The delegate is called
        /// with false, and its return value is discarded.
        /// </summary>
        internal void OnStopSendingVideo(string str)
        {
            LorbeDex.MU.OutputDebugString("CortexPI MVSIP on scanner side StopSendingVideo");
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str); //str is the message as string
                XmlNodeList theNodes = doc.GetElementsByTagName("FeedNumber");
                int feedNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                theNodes = doc.GetElementsByTagName("IP");
                string ipAddresses = theNodes[0].FirstChild.InnerText.Trim();

                // ipAddresses was already trimmed, so this second Trim returns the same text.
                string myScannerIp = ipAddresses.Trim();

                // Get the buffer size for the client
                LorbeDex.MU.enVideoSize frameSize = LorbeDex.MU.enVideoSize.Cif;
                theNodes = doc.GetElementsByTagName("FrameSize");
                if (theNodes.Count != 0)
                {
                    // Enum.Parse here is case-sensitive and accepts either a member name or a
                    // number; an unknown name throws and the stop request is dropped.
                    frameSize = (LorbeDex.MU.enVideoSize)Enum.Parse(typeof(LorbeDex.MU.enVideoSize), theNodes[0].InnerText);
                }

                mCrtxApiEvents.OnStartStopSendingVideo(feedNumber, myScannerIp, false, frameSize);
            }
            catch (System.Exception e)
            {
                LorbeDex.MU.OutputDebugString("CortexPI MVSIP on scanner side OnStopSendingVideo exception : " + e.Message, e);
            }
        }

        /// <summary>
        /// Device-side handler for a live video request. It parses FeedNumber, SessionID and IP,
        /// defaults FrameSize to Cif, asks the delegate to start sending, and replies with an
        /// AckMsg of type StartLiveVideoMsg. Unlike StartReceivingLiveVideo, SessionID must be an
        /// integer here, so non-numeric text throws before any reply is built.
        /// </summary>
        internal void LiveVideoReq(string str)
        {
            LorbeDex.MU.OutputDebugString("CortexAPI MVSIP on scanner side LiveVideoReq");
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str); //str is the message as string

                XmlNodeList theNodes = doc.GetElementsByTagName("FeedNumber");
                int feedNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                theNodes = doc.GetElementsByTagName("SessionID");
                int sessID = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                theNodes = doc.GetElementsByTagName("IP");
                string ipAddresses = theNodes[0].FirstChild.InnerText.Trim();

                string myScannerIp = ipAddresses.Trim();

                // Get the buffer size for the client
                LorbeDex.MU.enVideoSize frameSize = LorbeDex.MU.enVideoSize.Cif;

                theNodes = doc.GetElementsByTagName("FrameSize");
                if (theNodes.Count != 0)
                {
                    // As in OnStopSendingVideo, the FrameSize text must match an enVideoSize
                    // member exactly or be a number, or no reply is sent.
                    frameSize = (LorbeDex.MU.enVideoSize)Enum.Parse(typeof(LorbeDex.MU.enVideoSize), theNodes[0].InnerText); 
                }


                // sent acceptance to the viewer
                int acceptingChannel = mCrtxApiEvents.OnStartStopSendingVideo(feedNumber, myScannerIp, true, frameSize);
                // The value the delegate returns is sent as ReturnCode, so whatever channel number
                // or code it produces reaches the viewer unchanged.
                string strMsg = "";
                using (LorbeDex.XmlBuilder xmlBuilder = new LorbeDex.XmlBuilder())
                {
                    xmlBuilder.XML_DECLARATION();

                    xmlBuilder.XML_BEGIN_TAG("AckMsg");
                    xmlBuilder.XML_LINE("SessionID", sessID.ToString());
                    xmlBuilder.XML_LINE("MessageType", "StartLiveVideoMsg");
                    xmlBuilder.XML_LINE("ReturnCode", acceptingChannel);
                    xmlBuilder.XML_END_TAG("AckMsg");

                    strMsg = xmlBuilder.ToXml();
                }

                ((EdgeDeviceConnection.ISender)mComm).Send(strMsg);
            }
            catch (System.Exception e)
            {

                LorbeDex.MU.OutputDebugString("CortexPI MVSIP on scanner side OnStartStopSendingVideo: " + e.Message, e);
            }
        }
        
        /// <summary>
        /// This handler and the three after it pass the whole message through as its InnerXml
        /// string without parsing it, leaving all interpretation to the delegate.
        /// OnOCScannerCommonFunction also forwards the attached byte buffer as received.
        /// </summary>
        internal void OnVideoSourceCommonFunction(XmlDocument xmlDoc)
        {
            LorbeDex.MU.OutputDebugString("vcaapi - OnVideoSourceCommonReq");
            string str = xmlDoc.InnerXml;
            // The full XML text of every such message goes to the debug output.
            LorbeDex.MU.OutputDebugString("#5171 vcaapi xml string:" + str);

            mCrtxApiEvents.OnVideoSourceCommonFunction(str);
        }

        internal void OnViewerCommonFunction(XmlDocument xmlDoc)
        {
            LorbeDex.MU.OutputDebugString("CortexAPI - OnViewerCommonReq");
            string str = xmlDoc.InnerXml;

            mCrtxApiEvents.OnViewerCommonFunction(str);
        }

        internal void OnOCScannerCommonFunction(XmlDocument xmlDoc, byte[] beff)
        {
            LorbeDex.MU.OutputDebugString("CortexAPI - OnOCScannerCommonReq");
            string str = xmlDoc.InnerXml;

            // beff is passed on as received, with no length or null check here.
            mCrtxApiEvents.OnOCScannerCommonFunction(str, beff);
        }

        internal void OnVideoSourceAddedRemoved(XmlDocument xmlDoc)
        {
            LorbeDex.MU.OutputDebugString("CortexAPI - OnVideoSourceReq");
            string str = xmlDoc.InnerXml;

            // Video source add and remove messages are forwarded raw to OnVideoSourceReq, under a
            // delegate name that differs from this method's.
            mCrtxApiEvents.OnVideoSourceReq(str);
        }

        /// <summary>
        /// Reads the feed identity and nickname from a rename message into a FeedDesc and passes it
        /// to OnFeedNameChange. All four tags are required. tp names the tag being read so the log
        /// can say which one was missing, and any failure returns without calling the delegate.
        /// </summary>
        internal void OnFeedNameChange(XmlDocument xmlDoc)
        {
            LorbeDex.MU.OutputDebugString("CortexAPI - OnFeedNameChange");

            XmlNodeList theNodes;
            string tp = "";
            CrtxApiTypes.FeedDesc tinyInfo = new CrtxApiTypes.FeedDesc();
            try
            {
                tp = "CustomerNumber";
                theNodes = xmlDoc.GetElementsByTagName("CustomerNumber");
                tinyInfo.ScannerCustomerNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                tp = "FeedNumber";
                theNodes = xmlDoc.GetElementsByTagName("FeedNumber");
                tinyInfo.ScannerFeedNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                tp = "DeviceName";
                theNodes = xmlDoc.GetElementsByTagName("DeviceName");
                tinyInfo.ScannerName = theNodes[0].FirstChild.InnerText.Trim();

                tp = "FeedNickname";
                theNodes = xmlDoc.GetElementsByTagName("FeedNickname");
                tinyInfo.NickName = theNodes[0].FirstChild.InnerText.Trim();
            }
            catch (Exception e)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - missing parameter " + tp + " in FeedNameChange message - " + e.Message, e);
                return;
            }

            LorbeDex.MU.OutputDebugString("CortexAPI - FeedNameChange calling delegate");
            // FeedStatus is not read from this message, so the branch depends on the value
            // FeedDesc starts with; the last argument is false only when that value equals
            // DELETED.
            if (tinyInfo.FeedStatus == (int)CrtxApiTypes.enFeedStatus.DELETED)
            {
                mCrtxApiEvents.OnFeedNameChange(tinyInfo.ScannerCustomerNumber, tinyInfo.ScannerFeedNumber, tinyInfo, false);
            }
            else
                mCrtxApiEvents.OnFeedNameChange(tinyInfo.ScannerCustomerNumber, tinyInfo.ScannerFeedNumber, tinyInfo, true);

            LorbeDex.MU.OutputDebugString("CortexAPI - OnFeedNameChange returned from delegate");
        }
        
        /// <summary>
        /// Builds a full FeedDesc from a feed add, remove or status message and passes it to
        /// OnFeedAddRemoved. The last argument is false when the status is DELETED and true
        /// otherwise. tp is updated before each read so the catch can log which tag failed. Any
        /// required tag that is missing or malformed aborts the whole message without a delegate
        /// call.
        /// </summary>
        internal void OnFeedAddRemoved(XmlDocument xmlDoc)
        {
            LorbeDex.MU.OutputDebugString("CortexAPI - OnFeedAddRemoved");

            XmlNodeList theNodes;

            string tp = "";
            CrtxApiTypes.FeedDesc feedInfo = new CrtxApiTypes.FeedDesc();
            try
            {
                // get the info
                tp = "CustomerNumber";
                theNodes = xmlDoc.GetElementsByTagName("CustomerNumber");
                // Identity, device name, nickname, type, image size, color settings, source IP,
                // channel, CameraType and Status are all required in this message.
                feedInfo.ScannerCustomerNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                tp = "FeedNumber";
                theNodes = xmlDoc.GetElementsByTagName("FeedNumber");
                feedInfo.ScannerFeedNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                tp = "DeviceName";
                theNodes = xmlDoc.GetElementsByTagName("DeviceName");
                feedInfo.ScannerName = theNodes[0].FirstChild.InnerText.Trim();

                tp = "FeedNickname";
                theNodes = xmlDoc.GetElementsByTagName("FeedNickname");
                feedInfo.NickName = theNodes[0].FirstChild.InnerText.Trim();

                tp = "DeviceType";
                theNodes = xmlDoc.GetElementsByTagName("DeviceType");
                feedInfo.ScannerType = theNodes[0].FirstChild.InnerText.Trim();
                
                tp = "VideoSizeX";
                theNodes = xmlDoc.GetElementsByTagName("VideoSizeX");
                feedInfo.imageSizeX = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                tp = "VideoSizeY";
                theNodes = xmlDoc.GetElementsByTagName("VideoSizeY");
                feedInfo.imageSizeY = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                tp = "Color";
                theNodes = xmlDoc.GetElementsByTagName("Color");
                feedInfo.color = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                tp = "Contrast";
                theNodes = xmlDoc.GetElementsByTagName("Contrast");
                feedInfo.contrast = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                tp = "Brightness";
                theNodes = xmlDoc.GetElementsByTagName("Brightness");
                feedInfo.brightness = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
                
                tp = "VideoSourceIP";
                theNodes = xmlDoc.GetElementsByTagName("VideoSourceIP");
                feedInfo.SystemIP = theNodes[0].FirstChild.InnerText.Trim();
                tp = "VideoSourceChannelNumber";
                theNodes = xmlDoc.GetElementsByTagName("VideoSourceChannelNumber");
                feedInfo.SystemChanNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                tp = "FCIF_SUPPORT";
                feedInfo.fCifSupport = false;
                theNodes = xmlDoc.GetElementsByTagName("FCIF_SUPPORT");
                if (theNodes.Count != 0)
                {
                    // InnerXml is compared without Trim, so only "Yes" in any case enables full
                    // CIF; whitespace or nested markup around it leaves the flag false.
                    if (theNodes[0].InnerXml.Equals("Yes",StringComparison.OrdinalIgnoreCase))  
                    {
                        feedInfo.fCifSupport = true;
                    }
                }

                tp = "CameraType";
                theNodes = xmlDoc.GetElementsByTagName("CameraType");
                // Convert.ToByte throws both for non-numeric text and for values outside 0 to 255,
                // for example "300".
                feedInfo.FeedType = Convert.ToByte(theNodes[0].FirstChild.InnerText.Trim());

                
                feedInfo.isMultiPreset = false;
                tp = "Permition";
                theNodes = xmlDoc.GetElementsByTagName("Permition");
                // A missing Permition tag gives Setup. A present one must name an enPermissionType
                // member exactly (case-sensitive) or be a number, or the message is dropped.
                if (theNodes.Count == 0)
                {
                    feedInfo.permissionType = CrtxApiTypes.enPermissionType.Setup; // default av admin
                }
                else
                {
                    feedInfo.permissionType =(CrtxApiTypes.enPermissionType)Enum.Parse(typeof(CrtxApiTypes.enPermissionType),theNodes[0].InnerText);
                }
                feedInfo.isMultiPreset = false;
                tp = "MultiPresetEnabled";
                theNodes = xmlDoc.GetElementsByTagName("MultiPresetEnabled");
                if (theNodes.Count > 0)
                {
                    // Only a trimmed "Yes" in any case turns multi-preset on; a missing tag or
                    // other text keeps it false.
                    if (theNodes[0].FirstChild.InnerText.Trim().Equals("Yes",StringComparison.OrdinalIgnoreCase))
                    {
                        feedInfo.isMultiPreset = true;
                    }
                }
                // Relays fire for system events unless the message says "No" in any case; a
                // missing tag keeps the default of true.
                feedInfo.isActivateRelayForSystemEvents = true;
                tp = "Relay4System";
                theNodes = xmlDoc.GetElementsByTagName("Relay4System");
                if (theNodes.Count > 0)
                {
                    if (theNodes[0].FirstChild.InnerText.Trim().Equals("No", StringComparison.OrdinalIgnoreCase))
                    {
                        feedInfo.isActivateRelayForSystemEvents = false;
                    }
                }

                tp = "Status";
                theNodes = xmlDoc.GetElementsByTagName("Status");
                string strStatus = theNodes[0].FirstChild.InnerText.Trim();
                // Status is required and parsed ignoring case, so "deleted" matches DELETED; an
                // unknown name throws and the message is dropped.
                feedInfo.FeedStatus = (int)Enum.Parse(typeof(CrtxApiTypes.enFeedStatus),strStatus,true);
                // -1 marks that the message carried no usable current preset. TryParse failure
                // keeps -1 instead of throwing, so a bad CurrentPresetSceneNumber never drops the
                // message: "3" gives 3, while "abc" leaves -1.
                feedInfo.CurrentPresetOnStatusMessage = -1;
                
                theNodes = xmlDoc.GetElementsByTagName("CurrentPresetSceneNumber");
                if (theNodes.Count > 0)
                {
                    strStatus = theNodes[0].FirstChild.InnerText.Trim();
                    int processedValue = -1;
                    if (Int32.TryParse(strStatus, out processedValue))
                    {
                        feedInfo.CurrentPresetOnStatusMessage = processedValue;
                    }
                }

                // When this tag is missing or not an integer, NumberOfPresetsOnFeed keeps whatever
                // FeedDesc starts with; like the preset tag above, it cannot abort the message.
                theNodes = xmlDoc.GetElementsByTagName("NumberOfSceneSwitchSupported");
                if (theNodes.Count > 0)
                {
                    strStatus = theNodes[0].FirstChild.InnerText.Trim();
                    int processedValue = -1;
                    if (Int32.TryParse(strStatus, out processedValue))
                    {
                        feedInfo.NumberOfPresetsOnFeed = processedValue;
                    }
                }
            }
            catch (Exception e)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - missing parameter " + tp + " in FeedAddRemoved message - " + e.Message, e);
                return;
            }

            LorbeDex.MU.OutputDebugString("CortexAPI - OnFeedAddRemoved calling delegate");
            // A deleted feed still sends the full feedInfo to the delegate, so listeners can tell
            // which customer and feed were removed.
            if (feedInfo.FeedStatus == (int)CrtxApiTypes.enFeedStatus.DELETED)
            {
                mCrtxApiEvents.OnFeedAddRemoved(feedInfo.ScannerCustomerNumber, feedInfo.ScannerFeedNumber, feedInfo, false);
            }
            else
                mCrtxApiEvents.OnFeedAddRemoved(feedInfo.ScannerCustomerNumber, feedInfo.ScannerFeedNumber, feedInfo, true);
            
            LorbeDex.MU.OutputDebugString("CortexAPI - OnFeedAddRemoved returned from delegate");
        }
        
        // handle VCA event message.
        internal void OnReceiveCountingEvent(XmlDocument xmlDoc)
        {
            //counting event
            string nodeChecked = "";
            // Parses a people-counting report into a CountingEventDescription and forwards it to
            // OnCountingEvent. CustomerNumber, FeedNumber, an Event element, and In and Out counts
            // under both LastDay and LastHour must all be present. If any is absent, the method
            // returns quietly without calling the delegate; a parse failure is logged and also
            // ends it.
            XmlNodeList theNodes;

            // -1 marks "not found", so a message that actually carries -1 for either number is
            // treated the same as one where the tag is missing.
            int customerNumber = -1;
            int feedNumber = -1;
            CrtxApiTypes.CountingEventDescription message = new CrtxApiTypes.CountingEventDescription();

            try
            {
                theNodes = xmlDoc.GetElementsByTagName("CustomerNumber");
                if (theNodes.Count > 0)
                    customerNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                theNodes = xmlDoc.GetElementsByTagName("FeedNumber");
                if (theNodes.Count > 0)
                    feedNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

                if (feedNumber == -1 || customerNumber == -1)
                {
                    LorbeDex.MU.OutputDebugString("CortexAPI - OnReceiveCountingEvent: missing parameters");
                    return;
                }
                // The Event element only gates processing; the LastDay and LastHour lookups below
                // search the whole document, not just the inside of Event.
                theNodes = xmlDoc.GetElementsByTagName("Event");
                if (theNodes.Count == 0)
                {
                    LorbeDex.MU.OutputDebugString("CortexAPI - OnReceiveCountingEvent: No events");
                    return;
                }

                message.ScannerID = customerNumber;
                message.FeedNumber = feedNumber;
              
                // LastDay
                nodeChecked = "LastDay";
                theNodes = xmlDoc.GetElementsByTagName("LastDay");
                if (theNodes.Count == 0)
                    return;

                // GetElementsByTagName returns elements, so the cast allows a second lookup
                // limited to this LastDay subtree, and In and Out come from the first match inside
                // it. For example, <LastDay><In>120</In><Out>95</Out></LastDay> gives InLastDay
                // 120 and OutLastDay 95.
                XmlElement el = (XmlElement)theNodes[0];

                XmlNodeList theInOutNodes = el.GetElementsByTagName("In");
                if (theInOutNodes.Count == 0)
                    return;
                message.InLastDay = Convert.ToInt32(theInOutNodes[0].FirstChild.InnerText.Trim());

                theInOutNodes = el.GetElementsByTagName("Out");
                if (theInOutNodes.Count == 0)
                    return;
                message.OutLastDay = Convert.ToInt32(theInOutNodes[0].FirstChild.InnerText.Trim());


                // LastHour
                theNodes = xmlDoc.GetElementsByTagName("LastHour");
                if (theNodes.Count == 0)
                    return;

                // LastHour follows the same pattern; <LastHour><In>7</In><Out>4</Out></LastHour>
                // gives InLastHour 7 and OutLastHour 4.
                el = (XmlElement)theNodes[0];

                theInOutNodes = el.GetElementsByTagName("In");
                if (theInOutNodes.Count == 0)
                    return;
                message.InLastHour = Convert.ToInt32(theInOutNodes[0].FirstChild.InnerText.Trim());

                theInOutNodes = el.GetElementsByTagName("Out");
                if (theInOutNodes.Count == 0)
                    return;
                message.OutLastHour = Convert.ToInt32(theInOutNodes[0].FirstChild.InnerText.Trim());

            }
            catch (Exception e)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - OnReceiveCountingEvent: exception processing " + nodeChecked + " - " + e.Message, e);
                return;
            }
            // The delegate is called outside the try, so only fully filled messages reach it, and
            // exceptions thrown by the delegate are not caught here.
            mCrtxApiEvents.OnCountingEvent(message);
        }
        
        // handle VCA event message.
        internal void OnReceiveIOEvent(XmlDocument xmlDoc)
        {
            // Turns an IO alarm message into an OnIOInEvent or OnIOOutEvent call on the delegate.
            // There is no try block, so a non-numeric CustomerNumber or FeedNumber throws out to
            // the caller.
            XmlNodeList theNodes;
            int customerNumber = -1;
            int feedNumber = -1;
            bool isStart = true;

            // Only the tag name decides the direction: any message without an IOAlarmEventStartMsg
            // element anywhere in it is treated as a stop.
            theNodes = xmlDoc.GetElementsByTagName("IOAlarmEventStartMsg");
            if (theNodes.Count == 0)
            {
                // not a start msg - so it's a stop msg
                isStart = false;
            }
            
            theNodes = xmlDoc.GetElementsByTagName("CustomerNumber");
            if (theNodes.Count > 0)
                customerNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

            theNodes = xmlDoc.GetElementsByTagName("FeedNumber");
            if (theNodes.Count > 0)
                feedNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());

            // Missing numbers are only logged; the delegate is still called, with -1 in place of
            // each missing value.
            if (feedNumber == -1 || customerNumber == -1)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - OnReceiveIOEvent: missing parameters");
            }
            if (isStart)
                mCrtxApiEvents.OnIOInEvent(customerNumber, feedNumber);
            else
                mCrtxApiEvents.OnIOOutEvent(customerNumber, feedNumber);
            
        }
        
        // handle VCA event message.
        internal void OnReceiveAlarmEvent(XmlDocument xmlDoc, byte[] buff)
        {
            //VCA event
            XmlNodeList theNodes = xmlDoc.GetElementsByTagName("CustomerNumber");
            // A CustomerNumber tag must be present, otherwise the message is ignored, and
            // non-numeric text throws to the caller. The delegate receives the raw XML text
            // together with the attached buffer.
            int customerNumber = 0;

            if (theNodes.Count > 0)
                customerNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
            else
                return;
 
            mCrtxApiEvents.OnAlarmEvent(xmlDoc.InnerXml, buff);
        }

        internal void OnReciveAlarmSend(String alarm)
        {
            // The alarm text is forwarded unchanged, with no parsing or checks.
            mCrtxApiEvents.OnAlarmSend(alarm);
        }

        internal void OnReceiveAlarmConfirmEvent(XmlDocument xmlDoc)
        {
            // Only the first Argument element is used. Without one, the confirmation is dropped;
            // non-numeric text throws to the caller because there is no try block.
            XmlNodeList theNodes = xmlDoc.GetElementsByTagName("Argument");
            int argument = 0;

            if (theNodes.Count > 0)
                argument = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
            else
                return;


            mCrtxApiEvents.AlarmConfirmEvent(argument);
        }

        internal void OnReceiveDeleteDeviceEvent(XmlDocument xmlDoc)
        {
            // CustomerNumber and FeedNumber must both be present before DeleteDeviceEvent is
            // raised; if either is missing, the method ends silently.
            XmlNodeList theNodes = xmlDoc.GetElementsByTagName("CustomerNumber");
            int customerNumber = 0;

            if (theNodes.Count > 0)
                customerNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
            else
                return;

            theNodes = xmlDoc.GetElementsByTagName("FeedNumber");
            int feedNumber = 0;

            if (theNodes.Count > 0)
                feedNumber = Convert.ToInt32(theNodes[0].FirstChild.InnerText.Trim());
            else
                return;

            mCrtxApiEvents.DeleteDeviceEvent(customerNumber, feedNumber);
        }

        internal void OnReceiveDirectMessage(System.Xml.XmlDocument doc, ref byte[] buff)
        {
            // Splits a direct message whose buffer holds an ASCII string followed by binary data.
            // STRING_SIZE and BIN_SIZE in the XML give the two lengths, while CustomerNumber and
            // MSG_TYPE are passed on. Any missing or non-numeric tag is logged and the message is
            // dropped.
            int buflen = 0;
            int strlen = 0;
            int customerNumber = 0;
            int msgType = 0;

            // Get buffer and String sizes
            try
            {
                XmlNodeList theNodes = doc.GetElementsByTagName("STRING_SIZE");
                strlen = int.Parse(theNodes[0].FirstChild.InnerText);

                theNodes = doc.GetElementsByTagName("BIN_SIZE");
                buflen = int.Parse(theNodes[0].FirstChild.InnerText);

                theNodes = doc.GetElementsByTagName("CustomerNumber");
                customerNumber = int.Parse(theNodes[0].FirstChild.InnerText);
                
                theNodes = doc.GetElementsByTagName("MSG_TYPE");
                msgType = int.Parse(theNodes[0].FirstChild.InnerText);

            }
            catch (System.Exception ev)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - OnReceiveDirectMessage exception  bad internal message received", ev);
                return;
            }

            // buflen is checked against buff.Length - strlen instead of strlen + buflen, which
            // stays within int range because strlen is already known to fit the buffer. For
            // example, a 100-byte buffer accepts strlen 30 with buflen 70 but rejects buflen 71;
            // bytes beyond strlen + buflen are ignored.
            if (buff == null || strlen < 0 || buflen < 0 || strlen > buff.Length || buflen > buff.Length - strlen)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - OnReceiveDirectMessage bad internal message received - sizes do not match buffer");
                return;
            }

            byte[] strBuf = new byte[strlen];
            // The first strlen bytes are decoded as ASCII, so any byte above 127 comes out as '?'.
            Array.Copy(buff, 0, strBuf, 0, strlen);
            string str = Encoding.ASCII.GetString(strBuf);

            byte[] binBuf = new byte[buflen];
            // The binary part starts right after the string, at offset strlen, and is copied into
            // its own array before it is handed to the delegate.
            Array.Copy(buff, strlen, binBuf, 0, buflen);
       
             mCrtxApiEvents.OnDirectMsg(customerNumber, msgType, str, binBuf);
 
        }
        #endregion



        #region Audio Control
        

        /// <summary>
        /// Starts an audio session with one device channel in the given direction. It refuses when
        /// mComm is not connected, or when a different device already holds the audio session.
        /// Otherwise it sends an AudioSessionStart request through HandleCall, checks the
        /// ReturnCode in the reply, and starts audioMgr with the IP and sample format from that
        /// reply. Returns NSS_OK or an enNSSErr code.
        /// </summary>
        public int StartAudio(int deviceID, int deviceChannel, LorbeDex.MU.enChannelType direction)
        {
            // A call for the device that already owns the session passes the check below, and on
            // success it starts another audioMgr session for it.
            int ret;

            // Check for active comm
            if(!mComm.IsConnected)
                return (int)CrtxApiTypes.enNSSErr.NSS_MVSIP_UNAVAILABLE;

            // At this time, I'm assuming a central call would only include two parties.  If multiple parties
            // are ever involved, this logic will change.
            if (mAudioSessDeviceID != -1 && mAudioSessDeviceID != deviceID)
                return (int)CrtxApiTypes.enNSSErr.NSS_ERROR_PENDING; // already connected to another device audio

            // The session ID is registered first, so the same ID is written into the request and
            // passed to HandleCall.
            int sessionID = AddCallToPrimaryThread(0x44);

            string strMsg = "";
            using (LorbeDex.XmlBuilder xmlBuilder = new LorbeDex.XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();

                xmlBuilder.XML_BEGIN_TAG("AudioSessionStart");
                xmlBuilder.XML_LINE("SessionID", sessionID);
                xmlBuilder.XML_LINE("CustomerNumber", deviceID);
                xmlBuilder.XML_LINE("Channel", deviceChannel);
                xmlBuilder.XML_LINE("ViewerIP", mComm.localIP());
                xmlBuilder.XML_LINE("SessionType", direction.ToString());
                xmlBuilder.XML_END_TAG("AudioSessionStart");

                strMsg = xmlBuilder.ToXml();
            }

            string tgtIP = "";
            byte[] buf = null;

            // tgtIP receives the reply message text, which is parsed as XML below; a non-OK result
            // from HandleCall is returned as is, before any parsing.
            ret = HandleCall(sessionID, strMsg, null, out tgtIP, out buf);

            if (ret != (int)CrtxApiTypes.enNSSErr.NSS_OK)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - StartAudio - failed, " + LorbeDex.MU.StrError(ret));
                return ret;
            }

            // Get the response from the scanner
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(tgtIP);

                /*                            <Message MessageID="AckMsg">
                                                <SessionID>0</SessionID>
                                                <CustomerNumber>0</CustomerNumber>
                                                <MessageType>AckMsg</MessageType>
                                                <ReturnCode>0</ReturnCode>
                                                <ProtocolVersion>2.0</ProtocolVersion>
                                                <ReplySessionID>166</ReplySessionID>
                                                <IP>10.9.2.137</IP>
                                                <PTZData>qwerty</PTZData>
                                                <BitsPerSample>16</BitsPerSample>
                                                <SamplesPerSecond>8000</SamplesPerSecond>
                                            </Message>
                */
                XmlNodeList theNodes = xmlDoc.GetElementsByTagName("AckMsg");

                // ReturnCode is read from the first AckMsg element. A missing element, a missing
                // tag or non-numeric text lands in the catch and is reported as
                // NSS_INVALID_RESPONSE.
                ret = Int32.Parse(CrtxApiXml.GetTagValue(theNodes[0], "ReturnCode"));
            }
            catch (Exception e)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - ResetCounter: exception: " + e.Message, e);
                return (int)CrtxApiTypes.enNSSErr.NSS_INVALID_RESPONSE;
            }

            if (ret != (int)CrtxApiTypes.enNSSErr.NSS_OK)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - StartAudio - failed, " + LorbeDex.MU.StrError(ret));
                return ret;
            }

            // The reply is parsed again to read the session parameters. This part is outside the
            // try, so a non-numeric BitsPerSample or SamplesPerSecond throws to the caller. A
            // missing IP gives an empty string, and missing sample values give 0.
            XmlDocument acceptStop = new XmlDocument();
            acceptStop.LoadXml(tgtIP);

            XmlNodeList theNodes1;
            theNodes1 = acceptStop.GetElementsByTagName("IP");
            string xmlIpAddress = "";
            if (theNodes1.Count != 0)
            {
                xmlIpAddress = theNodes1[0].InnerText;
            }

            theNodes1 = acceptStop.GetElementsByTagName("BitsPerSample");
            int bitsPerSample = 0;
            if (theNodes1.Count != 0)
            {
                bitsPerSample = int.Parse(theNodes1[0].InnerText);
            }

            theNodes1 = acceptStop.GetElementsByTagName("SamplesPerSecond");
            int samplesPerSecond = 0;
            if (theNodes1.Count != 0)
            {
                samplesPerSecond = int.Parse(theNodes1[0].InnerText);
            }

            audioMgr.StartSession(xmlIpAddress, direction, bitsPerSample, samplesPerSecond, 1);
            // The owner is recorded only after audioMgr.StartSession returns, so a failed
            // handshake or a non-OK ReturnCode leaves mAudioSessDeviceID unchanged.
            mAudioSessDeviceID = deviceID;
            return (int)CrtxApiTypes.enNSSErr.NSS_OK;       

        }
#endregion
    }
}
