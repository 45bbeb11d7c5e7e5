/*
 * These methods send XML requests to the connected manager and parse its XML replies. They cover
 * listing scanners and SUA units, fetching, storing, renaming, deleting, activating and
 * deactivating MSFs per scanner feed, and video-source commands such as PTZ moves and frame grabs.
 * Each request first takes a session ID from AddCallToPrimaryThread and writes it into the
 * message. It then hands both to HandleCall, which returns a status code, the reply text and an
 * optional binary part. Asynchronous ACKs enter through OnMessageACK, which stores their text in
 * shared fields (strVideoSourceCommonResponse, strViewerCommonResponse, dicHDImg,
 * mVideoSourceReqStatus). VideoSourceCommonFunction clears and then polls one of these fields, so
 * the send and the ACK handler work as a pair.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Threading;
using LorbeDex;
using CortexAPILib.CrtxApiTypes;

namespace CortexAPILib
{
    public partial class CortexAPI
    {

        /// <summary>
        /// Sends a GetScannersMsg for deviceID and feedId and returns the trimmed text of the first
        /// ScannerChangedMsg element, also copied to reservedString. It returns "" when
        /// disconnected, on a nonzero HandleCall status, or when no ScannerChangedMsg exists. It
        /// returns null when the reply fails to parse or that element's first child is not a text
        /// node, because the catch swallows the exception.
        /// </summary>
        public string QueryVrpDeviceByDeviceName(out string reservedString, string deviceID, string feedId, int scannerID = -1)
        {
            // Assigned first so every early return leaves the out parameter set.
            reservedString = null;
            if (!mComm.IsConnected)
            {
                return "";
            }
            MU.OutputDebugString("CortexAPI - GetScannerDetails\n");

            // The same session ID is both embedded in the message and passed to HandleCall.
            int sessionID = AddCallToPrimaryThread(44);

            string strXmlMsg;
            using (XmlBuilder Builder = new XmlBuilder())
            {
                Builder.XML_DECLARATION();
                Builder.XML_BEGIN_TAG("GetScannersMsg");

                // When scannerID is given, a CustomerNumber is written before SessionID. The
                // deviceID CustomerNumber below is always written, so the message can carry two
                // CustomerNumber elements.
                if (scannerID != -1)
                {
                    Builder.XML_LINE("CustomerNumber", scannerID);
                }

                Builder.XML_LINE("SessionID", sessionID.ToString());
                Builder.XML_LINE("CustomerNumber", deviceID);
                Builder.XML_LINE("FeedID", feedId);
                Builder.XML_END_TAG("GetScannersMsg"); 
                strXmlMsg = Builder.ToXml();
            }

            byte[] bIms = null;
            string outMsg;
            int sts = HandleCall(sessionID, strXmlMsg, null, out outMsg, out bIms);

            // Only the fact of failure reaches the caller; the numeric status is dropped in favour
            // of "".
            if (sts != 0) return "";

            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                xmlDoc.LoadXml(outMsg);
                XmlNodeList l = xmlDoc.GetElementsByTagName("ScannerChangedMsg");
                if (l.Count == 0)
                {
                    MU.OutputDebugString("CortexAPI - GetScannerDetails: no connected scanners");
                    return "";
                }

                // FirstChild.Value is the text only when the first child is a text node; an
                // element child or no child makes Trim throw into the catch below.
                reservedString = l[0].FirstChild.Value.Trim();
            }
            catch
            {
                //failed 
            }
            return reservedString;
        }


        /// <summary>
        /// Same as GetSUADetails with no scanner filter (scannerID -1).
        /// </summary>
        public int GetSUAList(out SUADesc[] scannersList)
        {
            return GetSUADetails(out scannersList);
        }

        /// <summary>
        /// Returns API_ERR_DISCONNECTED, HandleCall's nonzero status, or 0. Zero is returned even
        /// when the reply fails to parse, so scannersList can then be null or hold null entries
        /// past the point where parsing stopped.
        /// </summary>
        public int GetSUADetails(out SUADesc[] scannersList, int scannerID = -1)
        {
            scannersList = null;
            if (!mComm.IsConnected)
            {
                return MU.API_ERR_DISCONNECTED;
            }
            MU.OutputDebugString("CortexAPI - GetSUADetails\n");

            int sessionID = AddCallToPrimaryThread(126);

            string strXmlMsg;
            using (XmlBuilder Builder = new XmlBuilder())
            {
                Builder.XML_DECLARATION();
                Builder.XML_BEGIN_TAG("GetSUAMsg");

                // Optional filter element; omitted when scannerID is -1.
                if (scannerID != -1)
                {
                    Builder.XML_LINE("CustomerNumber", scannerID);
                }

                Builder.XML_LINE("SessionID", sessionID.ToString());
                Builder.XML_END_TAG("GetSUAMsg");
                strXmlMsg = Builder.ToXml();
            }

            byte[] bIms = null;
            string outMsg;
            int sts = HandleCall(sessionID, strXmlMsg, null, out outMsg, out bIms);

            if (sts != 0) return sts;

            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                xmlDoc.LoadXml(outMsg);
                XmlNodeList l = xmlDoc.GetElementsByTagName("SUA");
                if (l.Count == 0)
                {
                    MU.OutputDebugString("CortexAPI - GetSUADetails: no connected SUA");
                }
                int j = 0;

                // Sized from every SUA element anywhere in the reply; an empty result gives a
                // zero-length array, not null.
                scannersList = new SUADesc[l.Count];


                foreach (XmlNode SUANode   in l)
                {
                    scannersList[j] = new SUADesc();
                    String value = CrtxApiXml.GetTagValue(SUANode, "CustomerNumber");
                    // A non-numeric CustomerNumber throws here, ending the loop at the catch with
                    // the rest of the array left null.
                    scannersList[j].SUAID = Convert.ToInt32(value);
                    scannersList[j].SUAName = CrtxApiXml.GetTagValue(SUANode, "DeviceName");

                    value = CrtxApiXml.GetTagValue(SUANode, "Enabled");
                    // A disabled unit (Enabled equal to "No", any case) keeps only its ID, name
                    // and active=false; version, types, IP and WAN stay at their defaults.
                    if (value.Equals("No", StringComparison.OrdinalIgnoreCase))
                    {
                        scannersList[j].active = false;
                        j++;
                        continue;
                    }
                    scannersList[j].active = true;

                    value = CrtxApiXml.GetTagValue(SUANode, "MultiMSFSupported");

                    // Parsed under the current culture; on failure the version is forced to 0,
                    // e.g. "3.2" gives 3.2 and "abc" gives 0.
                    if (!double.TryParse(CrtxApiXml.GetTagValue(SUANode, "Version"), out scannersList[j].version))
                    {
                        scannersList[j].version = 0;
                    }

                    scannersList[j].SUAType = CrtxApiXml.GetTagValue(SUANode, "DeviceType");
                    scannersList[j].DeviceSubType = CrtxApiXml.GetTagValue(SUANode, "SubDeviceType");

                    scannersList[j].IP = CrtxApiXml.GetTagValue(SUANode, "IP");
                    // The WAN flag is derived from the IP text by MU.IsWan.
                    scannersList[j].WAN = MU.IsWan(scannersList[j].IP);

                    MU.OutputDebugString("CortexAPI - GetSUADetails SUA " + j + ") name:" + scannersList[j].SUAName + " type:" + scannersList[j].SUAType);
                    j++;
                }
                string s = "CortexAPI - GetSUADetails " + j + " SUA";
                MU.OutputDebugString(s);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - GetSUADetails exception - " + e.Message + "\n", e);
            }
            // Reached after the catch too, so 0 does not prove the list was filled.
            return 0;
        }



        /// <summary>
        /// If known message is found, pass it to the corresponding handler.
        /// </summary>
        public void OnMessageACK(XmlDocument xmlDoc)
        {
            // Only the first MessageType element is used. Documents without one, or with an
            // unlisted type, are ignored.
            XmlNodeList lMessageType = xmlDoc.GetElementsByTagName("MessageType");
            if (lMessageType.Count == 0)
                return;

            // A MessageType without a text child throws here; nothing in this method catches it.
            string strMessageType = lMessageType[0].FirstChild.Value.Trim();

            switch (strMessageType)
            {
                // Set and delete ACKs share one handler, which only records success or failure.
                case "SetVideoSourceACK":
                case "DeleteVideoSourceACK":
                    ResponseToVideoSourceReqEvent(xmlDoc);
                    break;
                case "CommonVideoSourceACK":
                    ResponseToVideoSourceCommonEvent(xmlDoc);
                    break;
                case "CommonViewerACK":
                    ResponseToViewerCommonEvent(xmlDoc);
                    break;
            }



        }





        /// <summary>
        /// Keeps the full inner text of the first CommonViewerACK in strViewerCommonResponse. An
        /// ACK lacking that element makes lBodyContent[0] null and throws.
        /// </summary>
        public void ResponseToViewerCommonEvent(XmlDocument xmlDoc)
        {
            XmlNodeList lBodyContent = xmlDoc.GetElementsByTagName("CommonViewerACK");
            strViewerCommonResponse = lBodyContent[0].InnerText;

        }


        public void ResponseToVideoSourceCommonEvent(XmlDocument xmlDoc)
        {

            // This field is what VideoSourceCommonFunction polls for, so storing it ends that
            // method's wait.
            XmlNodeList lBodyContent = xmlDoc.GetElementsByTagName("CommonVideoSourceACK");
            strVideoSourceCommonResponse = lBodyContent[0].InnerText;


            // A body longer than 500 characters is treated as a frame reply and is also stored in
            // dicHDImg under the message's first SessionID, replacing any earlier entry. For
            // example, a 501-character body with SessionID 7 lands in dicHDImg[7].
            if (strVideoSourceCommonResponse.Length > 500)//GetSingleFrame response
            {
                lBodyContent = xmlDoc.GetElementsByTagName("SessionID");
                int sessionID = Convert.ToInt32(lBodyContent[0].InnerText);
                dicHDImg[sessionID] = strVideoSourceCommonResponse;

            }
        }

        public void ResponseToVideoSourceReqEvent(XmlDocument xmlDoc)
        {
            // Text containing "Yes" anywhere counts as success; any other text marks the request
            // failed in mVideoSourceReqStatus.
            XmlNodeList l = xmlDoc.GetElementsByTagName("Status");
            string strStatus = l[0].FirstChild.Value.Trim();
            if (strStatus.Contains("Yes"))
            {
                mVideoSourceReqStatus = MU.enVideoSourceReqStatus.SendSuccess;
            }
            else
            {
                mVideoSourceReqStatus = MU.enVideoSourceReqStatus.SendFailed;
            }
            
        }

        /// <summary>
        /// Uses the Other category.
        /// </summary>
        public int GetMsfList(int scannerID, int feedID, out string[] msfList)
        {
            return GetMsfList(scannerID, feedID, MU.enMsfCategory.Other, out msfList);
        }
        /// <summary>
        /// Returns HandleCall's nonzero status with msfList null, or 0 otherwise. After a parse
        /// error the result is still 0, with msfList null or partly filled.
        /// </summary>
        public int GetMsfList(int scannerID, int feedID,MU.enMsfCategory category, out string[] msfList)
        {
            MU.OutputDebugString("GetMsfList");
            msfList = null;


            byte[] bIms;
            string outMsg;
            int sessionID = AddCallToPrimaryThread(42);

            string strXmlMsg;
            using (XmlBuilder Builder = new XmlBuilder())
            {
                Builder.XML_DECLARATION();
                Builder.XML_BEGIN_TAG("GetMSFNamesListMsg");
                Builder.XML_LINE("SessionID", sessionID);

                // Scanner and feed are nested inside a FeedID element here, while the rename and
                // deactivate messages place them flat in the root.
                Builder.XML_BEGIN_TAG("FeedID");
                Builder.XML_LINE("CustomerNumber", scannerID);
                Builder.XML_LINE("FeedNumber", feedID);
                Builder.XML_END_TAG("FeedID");

                Builder.XML_LINE("MsgCategory", category.ToString());

                Builder.XML_END_TAG("GetMSFNamesListMsg");
                strXmlMsg = Builder.ToXml();
            }

            int sts = HandleCall(sessionID, strXmlMsg, null, out outMsg, out bIms);

            if (sts != 0)
            {
                MU.OutputDebugString("CortexAPI - GetMsfList failed with return code " + sts);
                return sts;
            }

            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                xmlDoc.LoadXml(outMsg);
                XmlNodeList l = xmlDoc.GetElementsByTagName("MSFName");
                // Allocated before the empty check, so a reply with no MSFName elements yields a
                // zero-length array rather than null.
                msfList = new string[l.Count];
                if (l.Count == 0)
                {
                    MU.OutputDebugString("CortexAPI - GetMsfList no MSFs");
                    return 0;
                }

                int j = 0;
                foreach (XmlNode MSFNameNode in l)
                {
                    XmlElement MSFName = (XmlElement) MSFNameNode;
                    string name;
                    // The text of each MSFName's first child passes through MU.FromAsciiToUnicode,
                    // and the returned string is stored; the out value is not kept.
                    msfList[j] = MU.FromAsciiToUnicode(MSFName.FirstChild.InnerText, out name);
                    j++;
                }
                string s = "CortexAPI - GetMsfList " + j + " MSFs";
                MU.OutputDebugString(s);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - GetMsfList exception - " + e.Message, e);
            }
            return 0;
        }

        /// <summary>
        /// Uses the Other category and discards the binary part.
        /// </summary>
        public int GetMSF(int scannerID, int feedID, string name, out string msf)
        {
            return GetMSF(scannerID, feedID, MU.enMsfCategory.Other, name, out msf);
        }

        /// <summary>
        /// Discards the binary part returned with the MSF.
        /// </summary>
        public int GetMSF(int scannerID, int feedID, MU.enMsfCategory category, string name,out string msf)
        {
            byte[] ims;
            return GetMSF(scannerID,feedID,category,name, out msf, out ims);
        }

        /// <summary>
        /// Uses the Other category.
        /// </summary>
        public int GetMSF(int scannerID, int feedID, string name, out string msf, out byte[] ims)
        {
            return GetMSF(scannerID, feedID, MU.enMsfCategory.Other, name, out msf, out ims);
        }

        /// <summary>
        /// The raw reply is returned in msf and any binary part in ims. The result is HandleCall's
        /// nonzero status, the ReturnCode carried by an error reply, or 0; an empty reply also
        /// gives 0, with msf "".
        /// </summary>
        public int GetMSF(int scannerID, int feedID,MU.enMsfCategory Category, string name, out string msf, out byte[] ims)
        {
            ims = null;
            MU.OutputDebugString("GetMSF");
            msf = "";

            int sessionID = AddCallToPrimaryThread(28);

            // The base feed message is built as text and parsed again so extra elements can be
            // inserted into it.
            string strGetMSFMsg = CrtxApiXml.FeedMessage("GetMSFMsg", scannerID, feedID, sessionID);


            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(strGetMSFMsg);
            }
            catch (Exception e)
            {
                string s = e.Message;
                return MU.API_ERR_WRONG_MSF_FORMAT;
            }

            XmlNodeList l = xmlDoc.GetElementsByTagName("GetMSFMsg");
            XmlElement MsfNameNode = xmlDoc.CreateElement("MSFName");
            string ustring;
            // Names are converted with MU.FromUnicodeToAscii before sending, while GetMsfList
            // applies MU.FromAsciiToUnicode to the names it receives.
            MsfNameNode.InnerText = MU.FromUnicodeToAscii(name, out ustring);
            l[0].InsertAfter(MsfNameNode, l[0].FirstChild);

            XmlElement CategoryNode = xmlDoc.CreateElement("MsgCategory");
            CategoryNode.InnerText = Category.ToString();
            // Both inserts go after the root's first child, so MsgCategory lands before MSFName:
            // first child, MsgCategory, MSFName.
            l[0].InsertAfter(CategoryNode, l[0].FirstChild);

            int sts = HandleCall(sessionID, xmlDoc.InnerXml, null, out msf, out ims);


            if (sts != 0)
            {
                MU.OutputDebugString("CortexAPI - GetMSF - failed with reurn code " + sts);
                return sts;
            }

            if ("" == msf)
            {
                MU.OutputDebugString("CortexAPI - GetMSF found no MSFs");
                return 0;
            }

            XmlDocument reply = new XmlDocument();
            // Not guarded: a non-empty reply that is not XML throws to the caller.
            reply.LoadXml(msf);
            // A ReturnCode anywhere in the reply marks an error reply and its integer becomes the
            // result; a normal MSF reply carries none.
            l = reply.GetElementsByTagName("ReturnCode");
            if (l.Count != 0)
            {
                int code = Convert.ToInt32(l[0].FirstChild.InnerText.Trim());
                MU.OutputDebugString("CortexAPI - GetMSF received an error reply, code - " + code);
                return code;
            }

            // A missing binary part is only logged; the result is still 0.
            if (ims == null)
            {
                MU.OutputDebugString("CortexAPI - GetMSF found no roi");
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Takes MSF XML, such as GetMSF returns, stamps a fresh session ID and the Enabled flag,
        /// and sends it with ims as the binary part. It returns the AckMsg ReturnCode,
        /// API_ERR_WRONG_MSF_FORMAT for unusable input, or API_ERR_INTERNAL_TYPE_CONVERSION_FAILED
        /// when the ack cannot be read.
        /// </summary>
        public int SetMSF(string msfBuff, byte[] ims,int imsSize, bool active)
        {			
            MU.OutputDebugString("MSFMsg");
            XmlDocument xmlDoc = new XmlDocument();
            // Set before loading so InnerXml resends the MSF with its original whitespace.
            xmlDoc.PreserveWhitespace = true;           
            try
            {
                xmlDoc.LoadXml(msfBuff);
            }
            catch (Exception e)
            {                
                string s = e.Message;              
                MU.OutputDebugString("CortexAPI - SetMSF - illegal MSF, wrong XML format",e);
                return MU.API_ERR_WRONG_MSF_FORMAT;
            }

            int sessionID = AddCallToPrimaryThread(30);

            // An existing SessionID has its first child's text replaced. Otherwise a new SessionID
            // is inserted after the first child of MSFMsg, and input with neither element is
            // rejected.
            XmlNodeList l = xmlDoc.GetElementsByTagName("SessionID");
            if (l.Count != 0)
            {
                l[0].FirstChild.InnerText = sessionID.ToString();
            }
            else
            {
                l = xmlDoc.GetElementsByTagName("MSFMsg");
                if ( l.Count == 0)
                {
                    return MU.API_ERR_WRONG_MSF_FORMAT;
                }
                XmlElement SessionIDElement = xmlDoc.CreateElement("SessionID");
                SessionIDElement.InnerText = sessionID.ToString();
                l[0].InsertAfter(SessionIDElement, l[0].FirstChild);
            }

            // Needs at least one Enabled element; only the first is set, and its absence throws
            // uncaught.
            l = xmlDoc.GetElementsByTagName("Enabled");
            if (active)
                l[0].InnerText = "Yes";
            else
                l[0].InnerText = "No";

            string outMsg;
            byte[] bIms;
            int sts = HandleCall(sessionID, xmlDoc.InnerXml, ims, out outMsg, out bIms);

            if (sts != 0)
            {
                MU.OutputDebugString("CortexAPI - SetMSF - failed");                
                return sts;
            }

            try
            {
                XmlDocument o = new XmlDocument();
                o.LoadXml(outMsg);
                XmlNodeList a = o.GetElementsByTagName("AckMsg");
                // Any failure while reading the ack leaves outMsg as "" through the catch, which
                // selects the conversion-failed code below.
                outMsg = CrtxApiXml.GetTagValue(a[0], "ReturnCode");

            }
            catch
            {
                //failed 
                outMsg = "";
            }

            if ("" == outMsg)
            {
                MU.OutputDebugString("CortexAPI - SetMSF - wrong ack formt - " + outMsg);                
                return MU.API_ERR_INTERNAL_TYPE_CONVERSION_FAILED;
            }
            // The ReturnCode text becomes the result, e.g. "0" gives 0. Non-numeric text throws to
            // the caller.
            return Convert.ToInt32(outMsg);
        }

        /// <summary>
        /// Uses the Other category.
        /// </summary>
        public int DeleteMSF(int scannerID, int feedID, string name)
        {
            return DeleteMSF(scannerID, feedID, MU.enMsfCategory.Other, name);
        }

        /// <summary>
        /// The result is HandleCall's nonzero status, API_ERR_WRONG_MSF_FORMAT if the built message
        /// will not parse, API_ERR_OPPERATION_FAILED if the ack is unreadable, or else the AckMsg
        /// ReturnCode. Unlike GetMSF, the name is sent without MU.FromUnicodeToAscii.
        /// </summary>
        public int DeleteMSF(int scannerID, int feedID,MU.enMsfCategory category, string name)
        {
            MU.OutputDebugString("DeleteMSF");

            byte[] bIms;
            string outMsg = "";

            int sessionID = AddCallToPrimaryThread(50);

            string strXmlMSGToDel = CrtxApiXml.FeedMessage("DeleteMsfMsg", scannerID, feedID, sessionID);

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(strXmlMSGToDel);
            }
            catch (Exception e)
            {
                string s = e.Message;
                return MU.API_ERR_WRONG_MSF_FORMAT;
            }

            XmlNodeList l = xmlDoc.GetElementsByTagName("DeleteMsfMsg");
            XmlElement MsfNameNode = xmlDoc.CreateElement("MSFName");
            MsfNameNode.InnerText = name;
            l[0].InsertAfter(MsfNameNode, l[0].FirstChild);

            XmlElement CategoryNode = xmlDoc.CreateElement("MsgCategory");
            CategoryNode.InnerText = category.ToString();
            // Inserted after the first child like MSFName, so MsgCategory ends up ahead of it.
            l[0].InsertAfter(CategoryNode, l[0].FirstChild);

            int sts = HandleCall(sessionID, xmlDoc.InnerXml, null, out outMsg,out bIms);

            if (sts != 0)
            {
                MU.OutputDebugString("CortexAPI - DeleteMSF - failed");              
                return sts;
            }
            try
            {
                XmlDocument o = new XmlDocument();
                o.LoadXml(outMsg);
                XmlNodeList a = o.GetElementsByTagName("AckMsg");
                sts = Convert.ToInt32(CrtxApiXml.GetTagValue(a[0], "ReturnCode"));
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - deleteMSF: illegal return XML from manager - " + e.Message,e);
                return MU.API_ERR_OPPERATION_FAILED;
            }

            return sts;
        }

        /// <summary>
        /// Same flow as DeleteMSF, but it carries a Preset number instead of a name and category,
        /// inserted after the root's first child.
        /// </summary>
        public int DeleteAllMSFsForPreset(int scannerID, int feedID, int preset)
        {
            MU.OutputDebugString("DeleteAllMSFsForPreset");

            byte[] bIms;
            string outMsg = "";

            int sessionID = AddCallToPrimaryThread(80);

            string strXmlMSGToDel = CrtxApiXml.FeedMessage("DeleteAllMsfMsg", scannerID, feedID, sessionID);

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(strXmlMSGToDel);
            }
            catch (Exception e)
            {
                string s = e.Message;
                return MU.API_ERR_WRONG_MSF_FORMAT;
            }

            XmlNodeList l = xmlDoc.GetElementsByTagName("DeleteAllMsfMsg");
            XmlElement presetNode = xmlDoc.CreateElement("Preset");
            presetNode.InnerText = preset.ToString();
            l[0].InsertAfter(presetNode, l[0].FirstChild);


            int sts = HandleCall(sessionID, xmlDoc.InnerXml, null, out outMsg, out bIms);

            if (sts != 0)
            {
                MU.OutputDebugString("CortexAPI - DeleteAllMSFsForPreset - failed");
                return sts;
            }
            try
            {
                XmlDocument o = new XmlDocument();
                o.LoadXml(outMsg);
                XmlNodeList a = o.GetElementsByTagName("AckMsg");
                // An AckMsg missing or without a numeric ReturnCode goes to the catch and becomes
                // API_ERR_OPPERATION_FAILED.
                sts = Convert.ToInt32(CrtxApiXml.GetTagValue(a[0], "ReturnCode"));
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - DeleteAllMSFsForPreset: illegal return XML from manager - " + e.Message, e);
                return MU.API_ERR_OPPERATION_FAILED;
            }

            return sts;
        }

        /// <summary>
        /// Uses the Other category.
        /// </summary>
        public int RenameMSF(int scannerID, int feedID, string oldName,string newName)
        {
            return RenameMSF(scannerID, feedID, MU.enMsfCategory.Other, oldName, newName);
        }

        /// <summary>
        /// Sends old and new names flat in RenameMsfMsg. It returns HandleCall's nonzero status,
        /// API_ERR_OPPERATION_FAILED on an unreadable ack, or the AckMsg ReturnCode.
        /// </summary>
        public int RenameMSF(int scannerID, int feedID, MU.enMsfCategory category, string oldName, string newName)
        {
            MU.OutputDebugString("RenameMSF");

            byte[] bIms;
            string outMsg="";

            int sessionID = AddCallToPrimaryThread(71);

            string strXmlMsg;
            using (XmlBuilder Builder = new XmlBuilder())
            {
                Builder.XML_DECLARATION();
                Builder.XML_BEGIN_TAG("RenameMsfMsg");
                Builder.XML_LINE("SessionID", sessionID.ToString());
                Builder.XML_LINE("CustomerNumber", scannerID);
                Builder.XML_LINE("FeedNumber", feedID);
                Builder.XML_LINE("MsgCategory", category.ToString());
                Builder.XML_LINE("NewName", newName);
                Builder.XML_LINE("OldName", oldName);
                Builder.XML_END_TAG("RenameMsfMsg");
                strXmlMsg = Builder.ToXml();
            }

            int sts = HandleCall(sessionID, strXmlMsg, null, out outMsg,out bIms);

            if (sts != 0)
            {
                MU.OutputDebugString("CortexAPI - RenameMSF - failed");
                
                return sts;
            }
            try
            {
                XmlDocument resDoc = new XmlDocument();
                resDoc.LoadXml(outMsg);
                XmlNodeList resAckNodes = resDoc.GetElementsByTagName("AckMsg");
                sts = Convert.ToInt32(CrtxApiXml.GetTagValue(resAckNodes[0], "ReturnCode"));
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - RenameMSF: illegal return XML from manager - " + e.Message,e);
                return MU.API_ERR_OPPERATION_FAILED;
            }

            return sts;
        }


        /// <summary>
        /// Deactivates every MSF on the feed, then re-enables the last name in the list by fetching
        /// it with GetMSF and resending it through SetMSF with active=true. For example, with names
        /// A, B and C, all three are deactivated and C is reactivated. No status from these calls
        /// reaches the caller.
        /// </summary>
        public void ActiveMSF(int scannerID, int feedID)
        {
            string[] list;
            // The status is ignored; a null or empty list means there is nothing to switch.
            GetMsfList(scannerID, feedID, out list);
            if (list == null || list.Length == 0 )
            {
                return;
            }

            //1. deactive all ----------------------------------------------------------------
            foreach (string item in list)
            {               
                // Each name is sent in the Other category, and failures are ignored so the loop
                // covers every name.
                DeactivateMSF(scannerID, feedID, MU.enMsfCategory.Other, item);              
            }

            //2. active one
            string msf="";
            byte[] ims;
            // Both branches fetch list[list.Length - 1]; with one MSF that is list[0].
            if (list.Length > 1)
            {
                int sts = GetMSF(scannerID, feedID, MU.enMsfCategory.Other, list[list.Length-1], out msf, out ims);
                if (sts == 0)
                {
                    // The size argument is the binary part's length, or 0 when GetMSF returned
                    // none.
                    sts = SetMSF(msf, ims, ims == null ? 0 : ims.Length, true);
                }
            }
            else
            {
                string msf1 = "";
                byte[] ims1;
                int sts1 = GetMSF(scannerID, feedID, MU.enMsfCategory.Other, list[list.Length - 1], out msf1, out ims1);
                if (sts1 == 0)
                {
                    sts1 = SetMSF(msf1, ims1, ims1 == null ? 0 : ims1.Length, true);
                }
            }
        }

        /// <summary>
        /// Deactivates every MSF of one feed; every per-name status, like the list status, is
        /// discarded.
        /// </summary>
        public void DeactivateMSF(int scannerID, int feedID)
        {
            string[] list;
            int sts = GetMsfList(scannerID, feedID, out list);
            if (list == null || list.Length == 0)
            {
                return;
            }
            //deactive all ----------------------------------------------------------------
            foreach (string item in list)
            {                
                int stsone = DeactivateMSF(scannerID, feedID, MU.enMsfCategory.Other, item);
            }
        }

        /// <summary>
        /// Sends the caller's document unchanged under a new session ID, so any SessionID already
        /// inside it is not updated. It returns HandleCall's nonzero status or 0, and an exception
        /// is logged and also yields 0.
        /// </summary>
        public int sendStatus(XmlDocument newxmlDoc) {
            try
            {
                int sessionID = AddCallToPrimaryThread(127);
                string outMsg;
                byte[] bIms = null;
                int sts = HandleCall(sessionID, newxmlDoc.InnerXml, null, out outMsg, out bIms);
                if (sts != 0)
                    return sts;

            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - SendServerReport exception - " + e.Message + "\n", e);
            }
            return 0;
        }
        /// <summary>
        /// Calls ActiveMSF on every feed of every scanner from GetScannersList. Feeds are numbered
        /// from 1, so numberOfFeeds 3 visits feeds 1, 2 and 3.
        /// </summary>
        public void ActiveAllMSF()
        {
            ScannerDesc[] list;
            GetScannersList(out list);
            if (list == null)
            {
                return;
            }

            string[] msfNames = new string[list.Length];

            for (int i = 0; i < list.Length; i++)
            {
                for (int j = 0; j < list[i].numberOfFeeds; j++)
                {
                    ActiveMSF(list[i].ScannerID, j+1);
                }
            }
        }

        /// <summary>
        /// Calls the per-feed DeactivateMSF for feeds 1 through numberOfFeeds of every listed
        /// scanner.
        /// </summary>
        public void DeactivateAllMSF()
        {
            ScannerDesc[] list;
            GetScannersList(out list);
            if (list == null)
            {
                return;
            }

            string[] msfNames = new string[list.Length];

            for (int i = 0; i < list.Length; i++)
            {
                for (int j = 0; j < list[i].numberOfFeeds; j++)
                {
                    DeactivateMSF(list[i].ScannerID, j+1);
                }
            }
        }


        /// <summary>
        /// Returns the trimmed AlarmType values of the first MSF whose Enabled is exactly "Yes".
        /// The result is empty when none is enabled. An MSF that cannot be fetched is passed over.
        /// </summary>
        public string[] GetActiveRuleType(int scannerID, int feedID)
        {
            string[] list;
            GetMsfList(scannerID, feedID, out list);
            if (list == null || list.Length == 0)
            {
                return new string[0];
            }

            foreach (string item in list)
            {
                string strMsf = "";
                // The four-argument GetMSF fetches each name in the Other category.
                if (GetMSF(scannerID, feedID, item, out strMsf) != 0 || strMsf == "")
                    continue;

                XmlDocument xmlAlarm = new XmlDocument();
                // Not guarded: a fetched MSF that is not valid XML throws to the caller.
                xmlAlarm.LoadXml(strMsf);
                XmlNodeList nodeEnableds = xmlAlarm.GetElementsByTagName("Enabled");
                if (nodeEnableds.Count > 0)
                {
                    string strEnable = nodeEnableds[0].InnerText;
                    // Only the first Enabled element is checked, and the comparison is exact and
                    // case-sensitive.
                    if (strEnable == "Yes")
                    {
                        // AlarmType elements are gathered from the whole document. An enabled MSF
                        // with none does not end the search; the loop moves on to the next name.
                        nodeEnableds = xmlAlarm.GetElementsByTagName("AlarmType");
                        if(nodeEnableds.Count > 0)
                        {
                            string[] strRuleTypes = new string[nodeEnableds.Count];
                            for (int i = 0; i < nodeEnableds.Count; i++)
                            {
                                strRuleTypes[i] = nodeEnableds[i].InnerText.Trim();
                            }
                            return strRuleTypes;
                        }
                    }
                }                        
            }
            return new string[0];
        }

        /// <summary>
        /// Sends DeactivateMsfMsg with flat scanner, feed, category and name elements. It returns
        /// HandleCall's nonzero status, API_ERR_OPPERATION_FAILED for an unreadable ack, or the
        /// AckMsg ReturnCode.
        /// </summary>
        public int DeactivateMSF(int scannerID, int feedID, MU.enMsfCategory category, string msfName)
        {
            MU.OutputDebugString("DeactivateMSF");

            byte[] bIms;
            string outMsg = "";

            int sessionID = AddCallToPrimaryThread(82);

            string strXmlMsg;
            using (XmlBuilder Builder = new XmlBuilder())
            {
                Builder.XML_DECLARATION();
                Builder.XML_BEGIN_TAG("DeactivateMsfMsg");
                Builder.XML_LINE("SessionID", sessionID.ToString());
                Builder.XML_LINE("CustomerNumber", scannerID);
                Builder.XML_LINE("FeedNumber", feedID);
                Builder.XML_LINE("MsgCategory", category.ToString());
                Builder.XML_LINE("MSFName", msfName);
                
                Builder.XML_END_TAG("DeactivateMsfMsg");
                strXmlMsg = Builder.ToXml();
            }

            int sts = HandleCall(sessionID, strXmlMsg, null, out outMsg,out bIms);

            if (sts != 0)
            {
                MU.OutputDebugString("CortexAPI - DeactivateMSF - failed");

                return sts;
            }
            try
            {
                XmlDocument resDoc = new XmlDocument();
                resDoc.LoadXml(outMsg);
                XmlNodeList resAckNodes = resDoc.GetElementsByTagName("AckMsg");
                sts = Convert.ToInt32(CrtxApiXml.GetTagValue(resAckNodes[0], "ReturnCode"));
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - DeactivateMSF: illegal return XML from manager - " + e.Message,e);
                return MU.API_ERR_OPPERATION_FAILED;
            }

            return sts;

        }


        /// <summary>
        /// Returns "" without sending anything.
        /// </summary>
        public string GetVideoSourceVideoDiscription(int customerNumber, int feedNumber)
        {
            return "";
        }

        /// <summary>
        /// Sends a CommonVideoSource message whose BodyContent is strDescription, then waits for
        /// ResponseToVideoSourceCommonEvent to fill the shared response field. It returns that
        /// text, "" on timeout, HandleCall's nonzero status as a decimal string, or "Falied" after
        /// an exception.
        /// </summary>
        public string VideoSourceCommonFunction(int customerNumber, string strDescription, int timeOutMillionSecond)
        {
            try
            {
                //common Video Source Msg
                MU.OutputDebugString("#2218 CortexApi.cs\\VideoSourceCommonFunction()");
                byte[] bIms;
                string outMsg = "";
                int sessionID = AddCallToPrimaryThread(97);

                string strXmlMSGToSend;
                using (XmlBuilder Builder = new XmlBuilder())
                {
                    Builder.XML_DECLARATION();
                    Builder.XML_BEGIN_TAG("CommonVideoSource");
                    Builder.XML_LINE("SessionID", sessionID.ToString());
                    Builder.XML_LINE("CustomerNumber", customerNumber.ToString());
                    Builder.XML_LINE("BodyContent", strDescription);

                    Builder.XML_END_TAG("CommonVideoSource");
                    strXmlMSGToSend = Builder.ToXml();
                }
                MU.OutputDebugString("#2234 CortexApi.cs\\VideoSourceCommonFunction(),XML_COMMON_VIDEO_SOURCE_MSG \r" + strXmlMSGToSend);
                // strVideoSourceCommonResponse is shared by every caller of this method and by the
                // ACK handler that fills it.
                strVideoSourceCommonResponse = "";
                int sts = HandleCall(sessionID, strXmlMSGToSend, null, out outMsg, out bIms);

                if (sts != 0)
                {
                    MU.OutputDebugString("CortexAPI - VideoSourceCommonFunction - HandleCall failed");
                    return sts.ToString();
                }

                // Wait on response
                for (int i = 0; i < (timeOutMillionSecond / 100); i++)
                {
                    // Any non-empty value ends the wait; the field was cleared before the send.
                    if (strVideoSourceCommonResponse != "")
                        break;
                    // Each pass sleeps 100 ms, so timeOutMillionSecond 2500 gives 25 checks, about
                    // 2.5 s. Any value under 100 gives no pass, so only a reply that has already
                    // arrived is returned.
                    Thread.Sleep(100);
                }
                // Copied and then cleared so a later call does not read this reply.
                string strTemp = strVideoSourceCommonResponse;
                strVideoSourceCommonResponse = "";

                return strTemp;
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - CommonVideoSource exception - " + e.Message, e);
            }

            return "Falied";
        }

        /// <summary>
        /// Passes a function name and its parameter string, here empty, to the four-argument
        /// VideoSourceCommonFunction.
        /// </summary>
        public string GetLoadInformation(int customerNumber, int timeOutMillionSecond)
        {
            return VideoSourceCommonFunction(customerNumber, "GetLoadInformation", "", timeOutMillionSecond);
        }

        public string GetVideoSourceDrivesList(int customerNumber, int timeOutMillionSecond)
        {
            // The parameter is the literal text "null", not a null reference.
            return VideoSourceCommonFunction(customerNumber, "GetVideoSourceDrivesList", "null", timeOutMillionSecond);
        }

        public string FeedNameChange(int customerNumber, int feedNumber, string newName, int timeOutMillionSecond)
        {
            // Parameters are joined as feed,newName, e.g. feed 2 and "Gate" give "2,Gate".
            return VideoSourceCommonFunction(customerNumber, "FeedNameChange", feedNumber.ToString() + "," + newName, timeOutMillionSecond);
        }

        /// <summary>
        /// Send GetSingleFrame request; the full response is saved into dicHDImg
        /// </summary>
        /// <param name="customerNumber"></param>
        /// <param name="feedNumber"></param>
        /// <param name="timeOutMillionSecond"></param>
        /// <returns></returns>
        public string GetSingleFrame(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            // The dicHDImg copy is made by ResponseToVideoSourceCommonEvent only when the ACK body
            // exceeds 500 characters.
            MU.OutputDebugString("#2311 vca api,call VideoSourceCommonFunction(FUN_GET_SINGLE_FRAME)");
            return VideoSourceCommonFunction(customerNumber, "GetSingleFrame", feedNumber.ToString(), timeOutMillionSecond);
        }

        public string PTZControl(int customerNumber, int feedNumber, string direction, int speed, int moveTime)
        {
            MU.OutputDebugString("#2317 vca api,call VideoSourceCommonFunction(FUN_PTZ_CONTROL)");
            // Timeout 0 means no wait, so the result is usually "" unless a reply is already
            // stored. Feed 1, "Left", speed 5 and moveTime 2000 send "1,Left,5,2000".
            return VideoSourceCommonFunction
                (customerNumber, "PTZControl", feedNumber.ToString() + "," + direction + "," + speed.ToString() + "," + moveTime.ToString(), 0);
        }

        public string PTZControl(int customerNumber, int feedNumber, string direction, int speed, int moveTime, int timeOutMillionSecond)
        {
            MU.OutputDebugString("#2322 vca api,call VideoSourceCommonFunction(FUN_PTZ_CONTROL)");
            // Same parameters as above, but it waits up to timeOutMillionSecond for the reply.
            return VideoSourceCommonFunction(customerNumber, "PTZControl", feedNumber.ToString() + "," + direction + "," + speed.ToString() + "," + moveTime.ToString(), timeOutMillionSecond);
        }

        public string AlarmConfirmToVCAServer(int customerNumber, int alarmId)
        {
            // The three alarm methods all pass the function name "AlarmConfirmToVCAServer" with
            // timeout 0 and differ only in the final argument, 1, 2 or 3.
            return ViewerCommonFunction(customerNumber, "AlarmConfirmToVCAServer", alarmId.ToString(), 0, null, 1);
        }

        public string AlarmSendToVCAServer(int customerNumber, string alarmId)
        {
            // alarmId is already a string here; ToString returns the same text.
            return ViewerCommonFunction(customerNumber, "AlarmConfirmToVCAServer", alarmId.ToString(), 0, null, 2);
        }

        public string AlarmReturnToVCAServer(int customerNumber, string alarmId)
        {
            return ViewerCommonFunction(customerNumber, "AlarmConfirmToVCAServer", alarmId.ToString(), 0, null, 3);
        }

        public string PTZSelZoomIn(int customerNumber, int feedNumber, int xTop, int yTOP, int xBottom,
            int yBottom, int width, int height, int timeOutMillionSecond)
        {
            // Sends feed, both corners, width and height comma-joined, e.g.
            // "1,10,20,110,220,640,480".
            return VideoSourceCommonFunction
                (customerNumber, "PTZSelZoomIn", feedNumber.ToString() + "," + xTop.ToString() + "," + yTOP.ToString() + ","
                + xBottom.ToString() + "," + yBottom.ToString() + "," + width.ToString() + "," + height.ToString(), timeOutMillionSecond);
        }

        public string PTZSelZoomIn(int customerNumber, int feedNumber, int xTop, int yTOP, int xBottom,
            int yBottom, int width, int height)
        {
            // Same message with timeout 0, so it does not wait for a reply.
            return VideoSourceCommonFunction
                (customerNumber, "PTZSelZoomIn", feedNumber.ToString() + "," + xTop.ToString() + "," + yTOP.ToString() + ","
                + xBottom.ToString() + "," + yBottom.ToString() + "," + width.ToString() + "," + height.ToString(), 0);
        }

        public string PTZPresetControl(int customerNumber, int feedNumber, string direction, int PresetNumber, string PresetName, int timeOutMillionSecond)
        {
            string strPresetName = "";
            if (!string.IsNullOrEmpty(PresetName))
            {
                // The name is sent as Base64 of its UTF-8 bytes, e.g. "Door" becomes "RG9vcg==".
                // Base64 contains no commas, so the name cannot add fields to the comma-joined
                // list; an empty or null name leaves the last field empty.
                byte[] bytes = Encoding.UTF8.GetBytes(PresetName);
                strPresetName = Convert.ToBase64String(bytes);
            }
            return VideoSourceCommonFunction(customerNumber, "PTZPresetControl",
                feedNumber.ToString() + "," + direction + "," + PresetNumber.ToString() + "," + strPresetName, timeOutMillionSecond);
        }

        public string GetPTZPresetInfo(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            // The parameter string is just the feed number.
            return VideoSourceCommonFunction(customerNumber, "GetPTZPresetInfo", feedNumber.ToString(), timeOutMillionSecond);
        }

        public string PauseVideoPlayback(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            // The feed number is the only parameter.
            return VideoSourceCommonFunction(customerNumber, "PauseVideoPlayback", feedNumber.ToString(), timeOutMillionSecond);
        }

        public string ResumeVideoPlayback(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            // The feed number is the only parameter.
            return VideoSourceCommonFunction(customerNumber, "ResumeVideoPlayback", feedNumber.ToString(), timeOutMillionSecond);
        }

        public string SaveAutoLoadInfo(int customerNumber, int timeOutMillionSecond)
        {
            // The customer number is sent both as the target and as the parameter string.
            return VideoSourceCommonFunction(customerNumber, "SaveAutoLoadInfo", customerNumber.ToString(), timeOutMillionSecond);
        }

    }
}
