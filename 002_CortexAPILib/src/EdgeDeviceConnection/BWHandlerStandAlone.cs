/*
 * Links the standalone server to edge scanners for MSF files. It parses MSF reports from a device,
 * keeps them in an in-memory cache, and builds XML command messages (set, delete, delete-all,
 * multi-preset enable and reset). MU.PrepareMessage wraps each message, and the ISender pushes it
 * out. Connections are found by customer number or device type through NodeArrayUtilities and the
 * IGetDevicesData store, and device state changes are passed to the ICortexHandlerStandAlone.
 * Every MSF method shares the cache: SetMSF, DeleteMSF and RenameMsf use it to decide what to
 * remove on the device, and GetMSFList and GetMSF answer from it alone. The base class's
 * policy-manager and consistency hooks are left empty.
 */
using System;
using System.Net.Sockets;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using LorbeDex;
using CortexAPILib;
using CortexAPILib.CrtxApiTypes;

namespace EdgeDeviceConnection
{
    /// <summary>
    /// implementation class of IBWHandler 
    /// </summary>
    public class BWHandlerStandAlone : BWHandlerBase
    {
        /// <summary>
        /// Logger used for message traces and handed to MsfInfo.FromMsfNode when feed nodes are
        /// parsed.
        /// </summary>
        private ILogger m_Logger = null;

        /// <summary>
        /// Transport for every outgoing message. When it is null, SendInformation reports success
        /// without sending anything. The multi-preset and delete-all methods call it directly
        /// instead.
        /// </summary>
        private ISender m_Sender = null;
        private IGetDevicesData m_IGetDevicesData = null;
        private ICortexHandlerStandAlone m_ICortexHandlerStandAlone = null;

        /// <summary>
        /// Cache of known MSFs, keyed by the entry itself. Lookups build a key from customer, feed,
        /// category and name, then read preset, ID, document and ROI from the stored value. It is
        /// filled from device reports and from successful sends. Entries leave it only through
        /// DeleteMSF and RenameMsf.
        /// </summary>
        private Dictionary<MSFInfoExtended, MSFInfoExtended> m_MSFReceivedCache = new Dictionary<MSFInfoExtended, MSFInfoExtended>();
        /// <summary>
        /// Passes the shared collaborators to the base class and also keeps its own references,
        /// which the MSF methods below use directly.
        /// </summary>
        public BWHandlerStandAlone(ILogger logger, ISender sender, IGetDevicesData iGetDevicesData, ICortexHandlerStandAlone iCortexHandlerStandAlone)
            : base(logger, iGetDevicesData, iCortexHandlerStandAlone)
        {               
            m_Logger = logger;
            m_Sender = sender;
            m_IGetDevicesData = iGetDevicesData;
            m_ICortexHandlerStandAlone = iCortexHandlerStandAlone;
        }

        /// <summary>
        /// Returns true when ISender.Send reports 0 and false for any other result. connectionID
        /// selects nothing here; the message goes to the one ISender. With no sender set, the
        /// message is dropped and true is returned.
        /// </summary>
        protected override bool SendInformation (int connectionID, byte[] byteMsg)
        {
            if (m_Sender != null)
            {
                if (0 == m_Sender.Send(byteMsg))
                    return true;
                else
                    return false;
            }

            return true;
        }

        protected override void CheckMSFConsistency(int connectionID, int feed, XmlElement xmlElement)
        {
            //No Need in OS&FS
        }

        protected override void PolicyManagerHandleDevice(int customerNumber, int connectionID, int numberOfFeeds)
        {
            // no insatance of PolicyManager here (removed from base class)
        }

        protected override void PolicyManagerUpdateFeedData(int customerNumber, int connectionID, int feed)
        {
            // no insatance of PolicyManager here (removed from base class)
        }

        protected override bool LicenseChecking(int connectionID, string deviceType, int customerNumber)
        {
            // no insatance of PolicyManager here (removed from base class). base implementation handles as no PolicyManager exists.
            return true;
        }

        /// <summary>
        /// Returns false when GetDeviceDataAtIndex(connectionID, true) finds no device. Only a
        /// Registered device is changed: it becomes Inactive, and its removal is reported without
        /// the 10 second delay. Devices in any other state are left as they are, and true is still
        /// returned.
        /// </summary>
        public override bool OnUnregister(int connectionID, string str)
        {
            MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture, "BWHandlerStandAlone OnUnregister with connectionID: {0}", connectionID));

            DeviceData deviceData = m_IGetDevicesData.GetDeviceDataAtIndex(connectionID, true);
            if (null == deviceData)
            {
                return false;
            }

            if (deviceData.State == DeviceState.Registered)
            {
                deviceData.State = DeviceState.Inactive;

                //wake up timer mechanism still going to delete the registartion.
                m_ICortexHandlerStandAlone.HandleScannerAddedRemovedEvent(deviceData, connectionID, false, false);
            }

            return true;
        }

        /// <summary>
        /// Turns each MSF child of one feed node into an MsfInfo for feedNum, in document order.
        /// customerNumber is not used, and a feed with no MSF children yields an empty list.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<MsfInfo> HandleMSFListFromDeviceDealWithOneEntry(XmlNode feedNode, int customerNumber, int feedNum)
        {
            XmlNodeList msfNodes = feedNode.SelectNodes("MSF");
            List<MsfInfo> msfsInfo = new List<MsfInfo>();     

            foreach (XmlNode msfNode in msfNodes)
            {
                MsfInfo msfInfo = MsfInfo.FromMsfNode(feedNum, msfNode, m_Logger);
                msfsInfo.Add(msfInfo);

            } //~foreach (XmlNode msfNode in msfNodes)       
            return msfsInfo;
        }


        /// <summary>
        /// set from device
        /// </summary>
        /// <param name="connectionID"></param>
        /// <param name="xmlDoc"></param>
        /// <param name="buffer"></param>
        public virtual void SetMSFFromDevice(int connectionID, XmlDocument xmlDoc, byte[] buffer)
        {
            MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture, "SetMSFFromDevice with connectionID: {0}", connectionID));

            // Preset stays -1 when the report has no Preset element. SendAllActiveMSFsForFeed's
            // single-preset pass looks for exactly that value.
            int feedNumber = -1; 
            int presetNumber = -1;
            string msfName = string.Empty;

            // Reports for a connection that has no device data are dropped silently.
            DeviceData deviceData = m_IGetDevicesData.GetDeviceDataAtIndex(connectionID, true);
            if (null == deviceData)
            {
                //do nothing...
            }
            else
            {
                // FeedID/FeedNumber, MSFName and MsfID are required. If any of them is missing,
                // reading the first node's FirstChild raises an exception. The catch below logs
                // it, and nothing is cached or marked as synced.
                try
                {
                    XmlNodeList xmlElementList = xmlDoc.GetElementsByTagName("FeedID");
                    XmlElement feedIDElement = (XmlElement)xmlElementList[0];

                    // FeedNumber is looked up only inside the first FeedID element, so a
                    // FeedNumber anywhere else in the document is ignored.
                    xmlElementList = feedIDElement.GetElementsByTagName("FeedNumber");
                    feedNumber = Convert.ToInt32(xmlElementList[0].FirstChild.InnerText.Trim());

                    xmlElementList = xmlDoc.GetElementsByTagName("Preset");
                    if (null != xmlElementList && xmlElementList.Count > 0)
                    {
                        presetNumber = Convert.ToInt32(xmlElementList[0].FirstChild.InnerText.Trim());
                    }

                    xmlElementList = xmlDoc.GetElementsByTagName("MsgCategory");
                    string categoryStr = string.Empty;
                    if (null != xmlElementList && xmlElementList.Count > 0)
                    {
                        categoryStr = xmlElementList[0].FirstChild.InnerText;
                    }

                    // An absent, empty or unrecognised MsgCategory leaves the category as
                    // msfc_active. Enum.Parse is case-sensitive here, so a name that differs only
                    // in letter case also falls back to the default.
                    MU.enMsfCategory category = MU.enMsfCategory.msfc_active; // default
                    if (false == string.IsNullOrEmpty(categoryStr))
                    {
                        try
                        {
                            category = (MU.enMsfCategory)Enum.Parse(typeof(MU.enMsfCategory), categoryStr);
                        }
                        catch (ArgumentException)
                        {
                            //ignore , leave defaul value                                    
                        }
                    }


                    xmlElementList = xmlDoc.GetElementsByTagName("MSFName");
                    // The name arrives hex-encoded and is decoded as Unicode by MU.FromHexStr
                    // before it is cached.
                    string msfNameWithEnc = xmlElementList[0].FirstChild.InnerText.Trim();
                    msfName = MU.FromHexStr(msfNameWithEnc, MU.EncodingType.UNICODE);

                    xmlElementList = xmlDoc.GetElementsByTagName("MsfID");
                    // Unlike the other fields, MsfID is taken from the element's full InnerText
                    // without trimming. The same string is the key removed from MsfWaitingForSync.
                    string msfID = xmlElementList[0].InnerText;

                    // The cache entry keeps the whole report document and stores the raw received
                    // buffer as its ROI.
                    if (SaveMSFFromDevice(deviceData.customerNumber, feedNumber, category, presetNumber, msfName, msfID, xmlDoc, buffer) == 0)
                    {
                        // MsfWaitingForSync is locked on itself while the ID is removed. Once the
                        // last outstanding MSF has arrived, the device returns to Registered. The
                        // log line is written after every successful save, even when other MSFs
                        // are still pending.
                        lock (deviceData.MsfWaitingForSync)
                        {
                            deviceData.MsfWaitingForSync.Remove(msfID);                                               
                            if (deviceData.MsfWaitingForSync.Count == 0)
                            {
                                deviceData.State = DeviceState.Registered;                                                             
                            }

                            m_Logger.PrintString(this, string.Format("Customer {0} Registered, Msf sync with device Ok ", deviceData.customerNumber));
                        }
                    }

                }
                catch (Exception ex)
                {
                    m_Logger.PrintString(this, "exception occurred in SetMsf: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns 0 after storing or replacing the cache entry. Returns 17 when building the
        /// MSFInfoExtended throws, for example when roi is not a byte[] and the cast fails.
        /// </summary>
        protected virtual int SaveMSFFromDevice(int customerNumber, int feedNumber, MU.enMsfCategory category, int preset, string msfName, string msfID, XmlDocument xmlDoc, object roi)
        {
            // The check is case-insensitive, so "Gate" becomes "Gate.msf" while "Gate.MSF" is kept
            // as it is. Only the cached name changes, not the XML document.
            if (false == msfName.Trim().ToLower().EndsWith(".msf"))
            {
                msfName += ".msf";
            }

            MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture, "SaveMSFFromEdgeDevice. CustomerNumber: {0} msfName: {1}", customerNumber, msfName));
            
            try
            {
                MSFInfoExtended msfInfo = new MSFInfoExtended(customerNumber, feedNumber, category, preset, msfName, msfID, xmlDoc, (byte[])roi);
                // Assigning through the indexer replaces an existing equal entry instead of
                // throwing on a duplicate key.
                m_MSFReceivedCache[msfInfo] = msfInfo; 

                return 0;
            }
            catch (Exception)
            {

                return 17; //e_MSFInfoCreationFailed
            }                
        }


        /// <summary>
        /// Returns 30 when the customer has no connection and 0 otherwise. Whether the send itself
        /// succeeded is not reflected in the result.
        /// </summary>
        public int SendRemoveMsf(int customerNumber, int feedNumber, int presetNumber, string msfNameUnicode, string msfID)
        {
            int connectionID = NodeArrayUtilities.FindDeviceConnectionByType(m_IGetDevicesData, customerNumber);
            if (-1 == connectionID)
            {
                m_Logger.PrintString(this, string.Format("no connectionID for scanner {0}", connectionID));
                return 30;
            }

            //Prepare DeleteMsfMsg

            //<?xml version="1.0" encoding="utf-8"?>
            //<DeleteMsfMsg>
            //<CustomerNumber>1</CustomerNumber>
            //<FeedNumber>1</FeedNumber>
            //<Preset>1</Preset>
            //<MSFName>requestPicture.msf</MSFName> 
            //<MSFNameEncoded>3C3F786D6C2076657273696F6E3D22312E302220656E636F64696E673D227574662D36223F3E0A</MSFNameEncoded>
            //</DeleteMsfMsg>
            string xml;
            using (XmlBuilder xmlBuilder = new XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("DeleteMsfMsg");
                xmlBuilder.XML_LINE("CustomerNumber", customerNumber);
                xmlBuilder.XML_LINE("FeedNumber", feedNumber);                
                xmlBuilder.XML_LINE("Preset", presetNumber);

                // A missing ID is sent as MsfID 0.
                if (string.IsNullOrEmpty(msfID))
                {
                    xmlBuilder.XML_LINE("MsfID", "0");
                }
                else
                {
                    xmlBuilder.XML_LINE("MsfID", msfID);
                }

                // The name elements are written only when a name is given. MSFName carries the
                // ASCII form from MU.FromUnicodeToAscii, and MsfNamesEncoded carries the name
                // exactly as passed in.
                if (false == string.IsNullOrEmpty(msfNameUnicode))
                {
                    string escaped;
                    string msfName = MU.FromUnicodeToAscii(msfNameUnicode, out escaped);
                    xmlBuilder.XML_LINE("MSFName", msfName);
                    xmlBuilder.XML_LINE("MsfNamesEncoded", msfNameUnicode);
                }
                xmlBuilder.XML_END_TAG("DeleteMsfMsg");
                xml = xmlBuilder.ToXml();

            }//end using (XmlBuilder xmlBuilder = new XmlBuilder())

            m_Logger.PrintString(this, "sending remove active MSF to scanner");

            // The payload length is the XML string's character count, with a zero-length binary
            // part and no binary data.
            byte[] byteSend = MU.PrepareMessage(50, // e_MsgType_DeleteMsf
                                        (byte)MU.enRemoteCommands.rem_cmd_none, //not relevant for Server
                                        199,
                                        xml.Length, 0,
                                        xml,
                                        null);

            SendInformation(connectionID, byteSend);

            return 0; //no error
        }

        /// <summary>
        /// Adds or replaces an MSF on the scanner. If an equal entry is already cached, a delete is
        /// sent first; then the new document and ROI are sent. The cache is updated only when
        /// SendMsfToScanner returns 0.
        /// </summary>
        public int SetMSF(int customerNumber, int feedNumber, MU.enMsfCategory category, int presetNumber, string msfNameUnicode, string msfID, XmlDocument msfDoc, byte[] roi)
        {
            MSFInfoExtended msfInfo = new MSFInfoExtended(customerNumber, feedNumber, category, presetNumber, msfNameUnicode, msfID, msfDoc, roi);
            if (m_MSFReceivedCache.ContainsKey(msfInfo))
            {                
                SendRemoveMsf(customerNumber, feedNumber, presetNumber, msfNameUnicode, msfID);
            }

            // SendMsfToScanner fails only when no connection is found or sending throws. A nonzero
            // ISender result still yields 0 here.
            int ret = SendMsfToScanner(customerNumber, feedNumber, msfDoc, roi);
            if (ret == 0)
            {               
                m_MSFReceivedCache[msfInfo] = msfInfo;
            }
            return ret;
        }

        /// <summary>
        /// Returns 0 without sending anything when the MSF is not cached. Otherwise a delete
        /// carrying the cached preset and ID is sent, and the entry is removed only if that call
        /// returns 0. An entry therefore stays cached while its scanner has no connection.
        /// </summary>
        public int DeleteMSF(int customerNumber, int feedNumber, MU.enMsfCategory category, string msfNameUnicode)
        {
            MSFInfoExtended msfInfo = new MSFInfoExtended(customerNumber, feedNumber, category, msfNameUnicode);
            MSFInfoExtended msfInfoExist;

            if (!m_MSFReceivedCache.TryGetValue(msfInfo, out msfInfoExist))
            {
                return 0;
            }

            int ret = SendRemoveMsf(customerNumber, feedNumber, msfInfoExist.PresetNum, msfNameUnicode, msfInfoExist.MsfID);
            if (ret != 0)
            {
                return ret;
            }

            m_MSFReceivedCache.Remove(msfInfo);
            
            return ret;
        }

        /// <summary>
        /// Returns 48 when the old name is not cached. A rename is a delete of the old MSF followed
        /// by sending the same document under the new name. The old entry leaves the cache as soon
        /// as the delete call succeeds, so if the final send fails, the cache holds neither name.
        /// </summary>
        public int RenameMsf(int customerNumber, int feedNumber, MU.enMsfCategory category, string oldMsfNameUnicode, string newMsfNameUnicode)
        {
            MSFInfoExtended msfInfo = new MSFInfoExtended(customerNumber, feedNumber, category, oldMsfNameUnicode);
            MSFInfoExtended existMsfInfo;

            if (!m_MSFReceivedCache.TryGetValue(msfInfo, out existMsfInfo))
            {
                return 48;
            }

            int ret = SendRemoveMsf(customerNumber, feedNumber, existMsfInfo.PresetNum, oldMsfNameUnicode, existMsfInfo.MsfID);
            if (ret != 0)
            {
                return ret;
            }
            m_MSFReceivedCache.Remove(msfInfo);

            string escaped;
            string newMsfName = MU.FromUnicodeToAscii(newMsfNameUnicode, out escaped);
            XmlDocument newMsfDoc = existMsfInfo.MSF;
            if (null != newMsfDoc)
            {
                // Every MSFName under MSFMsg/MSF in the cached document is overwritten with the
                // ASCII form of the new name.
                XmlNodeList msfNames = newMsfDoc.SelectNodes("MSFMsg/MSF/MSFName");
                foreach (XmlNode msfName in msfNames)
                {
                    msfName.InnerText = newMsfName;                    
                }
            }

            // The new entry keeps the old one's scanner, feed, category, preset, ID and ROI; only
            // the name and document change.
            MSFInfoExtended newMsfInfo = new MSFInfoExtended(existMsfInfo.ScannerID, existMsfInfo.FeedID, existMsfInfo.Category,
                                                         existMsfInfo.PresetNum, newMsfNameUnicode, existMsfInfo.MsfID, newMsfDoc, existMsfInfo.IMS);
            ret = SendMsfToScanner(customerNumber, existMsfInfo.FeedID, existMsfInfo.MSF, existMsfInfo.IMS);
            if (ret == 0)
            {
                m_MSFReceivedCache[newMsfInfo] = newMsfInfo;
            }
            return ret;
        }

        /// <summary>
        /// Returns 30 when the customer has no connection or when sending throws, and 0 otherwise.
        /// Eagle_Infinity devices at version 2.3 or lower get the XML alone without the ROI. All
        /// other devices get the XML followed by the ROI bytes, so roi must not be null for them.
        /// </summary>
        public int SendMsfToScanner(int customerNumber, int feedNumber, XmlDocument xmlDoc, byte[] roi)
        {
            int connectionID = NodeArrayUtilities.FindDeviceConnectionByType(m_IGetDevicesData, customerNumber);

            if (-1 == connectionID)
            {
                return 30;
            }

            DeviceData deviceData = m_IGetDevicesData.GetDeviceDataAtIndex(connectionID, false);
            byte[] byteSend;

            if (deviceData.deviceTypeStr == MU.ManagerDeviceTypeNames[(int)MU.DeviceType.Eagle_Infinity] && deviceData.version<=2.3)
            {
                byteSend = MU.PrepareMessage(101, (byte)MU.RemoteAccessType.rat_none, 199,
                                                        xmlDoc.InnerXml.Length, 0, xmlDoc.InnerXml, null);
            }
            else
            {
                byteSend = MU.PrepareMessage(101, // e_MsgType_SetMSFMsg
                                            (byte)MU.RemoteAccessType.rat_none, //not relevant for Server
                                            199,
                                            xmlDoc.InnerXml.Length,
                                            roi.Length,
                                            xmlDoc.InnerXml,
                                            roi);
            }

            try
            {
                m_Logger.PrintString(this, string.Format(CultureInfo.InvariantCulture, "sending MSF to scanner connectionID {0}", connectionID));
                // The bool from SendInformation is ignored; only an exception turns into an error
                // code.
                SendInformation(connectionID, byteSend);
            }
            catch (Exception exc)
            {
                MU.OutputDebugString("SendMsfToScanner", exc);
                return 30;
            }

            return 0; //no error
        }

        /// <summary>
        /// retrive msf list
        /// </summary>
        /// <param name="scannerID"></param>
        /// <param name="feedNumber"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public string[] GetMSFList(int scannerID, int feedNumber, MU.enMsfCategory category)
        {
            // Scans every cached entry and collects the names that match scanner, feed and
            // category, in dictionary enumeration order. No match gives an empty array.
            MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture, "GetMSFList with scannerID: {0}", scannerID));
            List<string> msfList = new List<string>();

            foreach (MSFInfoExtended msfInfo in m_MSFReceivedCache.Values)  
            {
                  if (msfInfo.ScannerID == scannerID && msfInfo.FeedID == feedNumber && msfInfo.Category == category)
                  {
                      msfList.Add(msfInfo.Name);
                 }
            }
            return msfList.ToArray();
        }

        /// <summary>
        /// Returns 0 with the cached document's outer XML and ROI. Returns 7, with both outputs
        /// left null, when no entry matches scanner, feed, category and name.
        /// </summary>
        public virtual int GetMSF(int scannerID, int feedNumber, MU.enMsfCategory category, string name, out string msf, out byte[] ims)
        {
            MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture, "GetMSF with scannerID: {0}", scannerID));
            
            MSFInfoExtended msfCreds = new MSFInfoExtended(scannerID, feedNumber, category, name);
       
            msf = null;
            ims = null;

            MSFInfoExtended res;
            if (m_MSFReceivedCache.TryGetValue(msfCreds, out res))
            {
                msf = res.MSF.OuterXml;
                ims = res.IMS;
                return 0;
            }
            return 7;
        }

        /// <summary>
        /// Resets the presets of one feed. The target connection is the first Eagle device, falling
        /// back to an Eagle_Infinity one; customerNumber is only written into the message. Returns
        /// 5 when no such device exists, its version is below 3.0, or the feed has no presets.
        /// Otherwise it returns the raw ISender.Send result.
        /// </summary>
        public int SendMultiPresetReset(int customerNumber, int feedNumber)
        {
            int connectionID = NodeArrayUtilities.FindDeviceConnectionByType(m_IGetDevicesData, MU.ManagerDeviceTypeNames[(int)MU.DeviceType.Eagle]);
            if (-1 == connectionID)
            {
                connectionID = NodeArrayUtilities.FindDeviceConnectionByType(m_IGetDevicesData, MU.ManagerDeviceTypeNames[(int)MU.DeviceType.Eagle_Infinity]);
            }

            if (-1 == connectionID) //save bcause devices may disconnect and remove from list in any moment.
            {
                return 5;
            }

            DeviceData deviceData = m_IGetDevicesData.GetDeviceDataAtIndex(connectionID, false);
            if (deviceData == null || deviceData.version < 3.0)
            {
                return 5; /*csUnknownProtocol;*/
            }
            // feedNumber is 1-based: feed 1 reads feedsData[0] and feed 2 reads feedsData[1].
            int index = feedNumber - 1;
            if (deviceData.feedsData[index].NumberOfPresetsOnFeed == 0)
            {
                return 5; /*no presets */
            }
            string xml;
            using (XmlBuilder xmlBuilder = new XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("MultiPresetResetMsg");
                xmlBuilder.XML_LINE("CustomerNumber", customerNumber);
                xmlBuilder.XML_LINE("FeedNumber", feedNumber);
                xmlBuilder.XML_END_TAG("MultiPresetResetMsg");
                xml = xmlBuilder.ToXml();

            }//end using (XmlBuilder xmlBuilder = new XmlBuilder())

            byte[] byteSend = MU.PrepareMessage(75, /*e_MsgType_MultiPresetReset*/
                                                (byte)MU.enRemoteCommands.rem_cmd_none, //not relevant for Server
                                                199,
                                                xml.Length, 0,
                                                xml,
                                                null);

            // Sent directly through m_Sender rather than SendInformation, so the sender's own
            // result code is returned.
            return m_Sender.Send(byteSend);
        }

        /// <summary>
        /// Turns multi-preset mode on or off for one feed, choosing the device and returning 5
        /// under the same checks as SendMultiPresetReset. The send result is not checked, and 0 is
        /// returned. When enabling, every preset of the feed is then cleared and refilled from the
        /// cache.
        /// </summary>
        public int SendMultiPresetActivation(int customerNumber, int feedNumber, bool active)
        {
            int connectionID = NodeArrayUtilities.FindDeviceConnectionByType(m_IGetDevicesData, MU.ManagerDeviceTypeNames[(int)MU.DeviceType.Eagle]);
            if (-1 == connectionID)
            {
                connectionID = NodeArrayUtilities.FindDeviceConnectionByType(m_IGetDevicesData, MU.ManagerDeviceTypeNames[(int)MU.DeviceType.Eagle_Infinity]);
            }

            if (-1 == connectionID) //save bcause devices may disconnect and remove from list in any moment.
            {
                return 5;
            }

            //            <?xml version="1.0" encoding="utf-8"?>
            //<MultiPresetMsg >
            //<CustomerNumber>1018</CustomerNumber>
            //<FeedNumber>1</FeedNumber>
            // <Enabled>Yes</Enabled>
            //</MultiPresetMsg>

            DeviceData deviceData = m_IGetDevicesData.GetDeviceDataAtIndex(connectionID, false);
            if (deviceData == null || deviceData.version < 3.0)
            {
                return 5; /*csUnknownProtocol;*/
            }

            int index = feedNumber - 1;
            if (deviceData.feedsData[index].NumberOfPresetsOnFeed == 0)
            {
                return 5; /*no presets */
            }
            string xml;
            using (XmlBuilder xmlBuilder = new XmlBuilder())
            {

                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("MultiPresetMsg");
                xmlBuilder.XML_LINE("CustomerNumber", customerNumber);
                xmlBuilder.XML_LINE("FeedNumber", feedNumber);
                if (active)
                {
                    xmlBuilder.XML_LINE("Enabled", "Yes");
                }
                else
                {
                    xmlBuilder.XML_LINE("Enabled", "No");
                }

                xmlBuilder.XML_END_TAG("MultiPresetMsg");
                xml = xmlBuilder.ToXml();

            }//end using (XmlBuilder xmlBuilder = new XmlBuilder())

            byte[] byteSend = MU.PrepareMessage(74, /*e_MsgType_MultiPreset*/
                                                (byte)MU.enRemoteCommands.rem_cmd_none, //not relevant for Server
                                                199,
                                                xml.Length, 0,
                                                xml,
                                                null);

            m_Sender.Send(byteSend);

            if (active)
            {
                //sebd on feed active MSF s
                SendAllActiveMSFsForFeed(deviceData, feedNumber, active);
            }

            return 0;
        }

        /// <summary>
        /// With isMultiPreset true, the loop walks presets 0 to NumberOfPresetsOnFeed - 1; for 3
        /// presets it handles 0, 1 and 2. With false it starts at -1, handles that single value and
        /// returns, which covers entries cached without a Preset element. For each preset, all MSFs
        /// on the scanner are deleted before cached ones are resent.
        /// </summary>
        private void SendAllActiveMSFsForFeed(DeviceData deviceData, int feedNumber, bool isMultiPreset)
        {
            int firstPreset = -1;

            if (isMultiPreset)
            {
                firstPreset = 0;
            }

            for (int preset = firstPreset; preset < deviceData.feedsData[feedNumber - 1].NumberOfPresetsOnFeed; ++preset)
            {
                SendRemoveAllMsf(deviceData.customerNumber, feedNumber, preset);

                foreach (MSFInfoExtended msfInfo in m_MSFReceivedCache.Values)
                {
                    if (msfInfo.ScannerID == deviceData.customerNumber && msfInfo.FeedID == feedNumber && msfInfo.PresetNum == preset)
                    {
                        SendMsfToScanner(deviceData.customerNumber, feedNumber, msfInfo.MSF, msfInfo.IMS);
                        // Only one MSF per preset is resent; which one depends on the dictionary's
                        // enumeration order.
                        break;
                    }
                }

                if (firstPreset == -1)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the delete-all message for one preset before checking for a connection. Returns
        /// 30 when the customer has no connection, and otherwise the ISender.Send result.
        /// </summary>
        public int SendRemoveAllMsf(int scannerCustomerNumber, int feedNumber, int preset)
        {
            //Prepare DeleteAllMsfMsg

            //<?xml version="1.0" encoding="utf-8"?>
            //<DeleteAllMsfMsg>
            //<CustomerNumber>11</CustomerNumber> 
            //<FeedNumber>1</FeedNumber>
            //</DeleteAllMsfMsg>
            string xml;
            using (XmlBuilder xmlBuilder = new XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("DeleteAllMsfMsg");
                xmlBuilder.XML_LINE("CustomerNumber", scannerCustomerNumber);
                xmlBuilder.XML_LINE("FeedNumber", feedNumber);
                xmlBuilder.XML_LINE("Preset", preset);
                xmlBuilder.XML_END_TAG("DeleteAllMsfMsg");
                xml = xmlBuilder.ToXml();
            } //end using (XmlBuilder xmlBuilder = new XmlBuilder())

            int connectionID = NodeArrayUtilities.FindDeviceConnectionByType(m_IGetDevicesData, scannerCustomerNumber);
            if (-1 == connectionID)
            {
                return 30;
            }

            m_Logger.PrintString(this, "sending remove active MSF to scanner");

            byte[] byteSend = MU.PrepareMessage(83, // e_MsgType_DeleteAllMsf
                                        (byte)MU.enRemoteCommands.rem_cmd_none, //not relevant for Server
                                        199,
                                        xml.Length, 0,
                                        xml,
                                        null);

            return m_Sender.Send(byteSend);
        }
    }
}
