/*
 * Defines three configuration classes for trigger edge devices, each deriving from the one before:
 * Ver4_2 from TriggerEdgeDeviceConfigurationLegacy, Ver4_2_2 from Ver4_2, and Ver4_3 from
 * Ver4_2_2. Each constructor runs its base first and then adds its own attribute names to
 * m_SupportedKeysVersion, so a Ver4_3 instance holds the keys of every level. Each LoadFromXml
 * override likewise calls its base before reading its own values. Single values go into
 * m_ConfigurationAttributes, while repeated elements become arrays of SimplePropertyBag: video
 * feeds in Ver4_2 and metadata sender channels in Ver4_3. An exception inside one level's reading
 * is logged and ends only that level's reading.
 */
namespace EdgeDeviceConnection
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using LorbeDex;

    /// @cond SHOW_PRIVATE_CLASS
    /// <summary>
    /// Trigger device configuration
    /// </summary>
    public class TriggerEdgeDeviceConfigurationVer4_2 : TriggerEdgeDeviceConfigurationLegacy
    {
        /// <summary>
        /// Ntp attribute
        /// </summary>
        public static readonly string UseSNTPServer = "UseSNTPServer";

        /// <summary>
        /// Ntp attribute
        /// </summary>
        public static readonly string SNTPTimeInterval = "SNTPTimeInterval";
        /// <summary>
        /// Ntp attribute
        /// </summary>
        public static readonly string UTCTimeDiff = "UTCTimeDiff";
        /// <summary>
        /// Trigger local device NtpServerIP attribute
        /// </summary>
        public static readonly string NTPServerIP = "NTPServerIP";

        /// <summary>
        /// Video source attribute
        /// </summary>
        public static readonly string FeedID = "FeedID";
        /// <summary>
        /// Video source attribute
        /// </summary>
        public static readonly string UseVideoOverIP = "UseVideoOverIP";
        /// <summary>
        /// Video source attribute
        /// </summary>
        public static readonly string URL = "URL";

        /// <summary>
        /// Content watcher attribute CWSendZeroCounters
        /// </summary>
        public static readonly string CWSendZeroCounters = "CWSendZeroCounters";
        /// <summary>
        /// Content watcher attribute CWMaxNumOfEntries
        /// </summary>
        public static readonly string CWMaxNumOfEntries = "CWMaxNumOfEntries";
        /// <summary>
        /// Content watcher attribute CWTransmitRate
        /// </summary>
        public static readonly string CWTransmitRate = "CWTransmitRate";
        /// <summary>
        /// Content watcher attribute CWBackUpRate
        /// </summary>
        public static readonly string CWBackUpRate = "CWBackUpRate";
        /// <summary>
        /// Content watcher attribute CWEntryTimePeriod
        /// </summary>
        public static readonly string CWEntryTimePeriod = "CWEntryTimePeriod";

        /// <summary>
        /// LoadFromXml replaces this with a new array each time; it starts empty so FeedPropertyBag
        /// can be read before any load.
        /// </summary>
        private IPropertyBag[] m_feedsPropetyBag = new IPropertyBag[0];

        /// <summary>
        /// Initializes a new instance of the TriggerEdgeDeviceConfigurationVer4_2 class with edge device
        /// entities
        /// </summary>
        /// <param name="iEdgeDeviceConfiguration">edge device configuration</param>
        public TriggerEdgeDeviceConfigurationVer4_2(IEdgeDeviceIdentification iEdgeDeviceConfiguration)
            : base(iEdgeDeviceConfiguration)
        {
            // The four Ntp keys are read from XML tags with different names; for example,
            // UseSNTPServer is read from UseSNTP.
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.UseSNTPServer);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.SNTPTimeInterval);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.UTCTimeDiff);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.NTPServerIP);
            // MaxWaitForRtcpSync is a supported key, but its value is stored only in each feed's
            // property bag, as are FeedID, UseVideoOverIP and URL below.
            m_SupportedKeysVersion.Add("MaxWaitForRtcpSync");

            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.FeedID);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.UseVideoOverIP);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.URL);

            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.CWSendZeroCounters);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.CWMaxNumOfEntries);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.CWTransmitRate);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.CWBackUpRate);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2.CWEntryTimePeriod);

            // Sorts this level's keys together with those inherited from the base; keys added by
            // derived constructors are appended after this sort.
            m_SupportedKeysVersion.Sort();
        }

        /// <summary>
        /// Gets read only feed list
        /// </summary>
        public IList<IPropertyBag> FeedPropertyBag
        {
            get
            {
                // Wraps the current array without copying it. Callers cannot add or replace
                // entries, but they get the live bag objects. A collection obtained before a
                // reload keeps showing the old array, because LoadFromXml assigns a new one.
                return new ReadOnlyCollection<IPropertyBag>(m_feedsPropetyBag);
            }
        }

        /// <summary>
        /// Load ConfigurationAttributes from XML xpath
        /// </summary>
        /// <param name="xmlDoc">Xml document</param>
        protected override void LoadFromXml(XmlDocument xmlDoc)
        {
            // Base values are loaded first, and the values read below are added on top of them.
            base.LoadFromXml(xmlDoc);

            string prefix = string.Empty;

            try
            {
                // Chooses the tag prefix. When the DeviceVersion lookup returns non-empty text,
                // tags are read as named; otherwise each tag gets the prefix Device, so UseSNTP
                // becomes DeviceUseSNTP.
                if (MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, "DeviceVersion") != string.Empty)
                {
                    prefix = string.Empty;
                }
                else
                {
                    prefix = "Device";
                }
                
                // Ntp
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2.UseSNTPServer] =
                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + "UseSNTP");

                // These tags are spelled differently from their keys: SntpTimeInterval, UtcTimeDif
                // and NtpServerIP.
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2.SNTPTimeInterval] =
                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + "SntpTimeInterval");
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2.UTCTimeDiff] =
                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + "UtcTimeDif");
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2.NTPServerIP] =
                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + "NtpServerIP");

                // Video feed (multiple)
                XmlNodeList nodeList = xmlDoc.SelectNodes("Device/Feed");

                // Zero matching nodes gives an empty array, so reloading a document without
                // feeds does not keep the feeds from an earlier load.
                m_feedsPropetyBag = new IPropertyBag[nodeList.Count];

                // The path Device/Feed is relative to the document node, so feeds are found only
                // when the root element is named Device, whatever the prefix. Each Feed element
                // becomes one bag, in document order.
                for (int i = 0; i < nodeList.Count; i++)
                {
                    // Each bag takes the child elements ID, UseVideoOverIP, URL and
                    // MaxWaitForRtcpSync, stored under the keys FeedID, UseVideoOverIP, URL and
                    // MaxWaitForRtcpSync.
                    m_feedsPropetyBag[i] = new SimplePropertyBag();
                    m_feedsPropetyBag[i][TriggerEdgeDeviceConfigurationVer4_2.FeedID] =
                        LorbeDex.MU.NormalizeXmlNodeInnerText(nodeList[i].SelectSingleNode("ID"));
                    m_feedsPropetyBag[i][TriggerEdgeDeviceConfigurationVer4_2.UseVideoOverIP] =
                        LorbeDex.MU.NormalizeXmlNodeInnerText(nodeList[i].SelectSingleNode("UseVideoOverIP"));
                    m_feedsPropetyBag[i][TriggerEdgeDeviceConfigurationVer4_2.URL] =
                        LorbeDex.MU.NormalizeXmlNodeInnerText(nodeList[i].SelectSingleNode("URL"));
                    m_feedsPropetyBag[i]["MaxWaitForRtcpSync"] =
                        LorbeDex.MU.NormalizeXmlNodeInnerText(nodeList[i].SelectSingleNode("MaxWaitForRtcpSync"));
                }

                // Content watcher
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2.CWSendZeroCounters] =
                    LorbeDex.MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + TriggerEdgeDeviceConfigurationVer4_2.CWSendZeroCounters);
                // Content watcher keys double as their tag names, with the same prefix rule; for
                // example, CWMaxNumOfEntries or DeviceCWMaxNumOfEntries.
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2.CWMaxNumOfEntries] =
                    LorbeDex.MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + TriggerEdgeDeviceConfigurationVer4_2.CWMaxNumOfEntries);
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2.CWTransmitRate] =
                    LorbeDex.MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + TriggerEdgeDeviceConfigurationVer4_2.CWTransmitRate);
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2.CWBackUpRate] =
                    LorbeDex.MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + TriggerEdgeDeviceConfigurationVer4_2.CWBackUpRate);
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2.CWEntryTimePeriod] =
                    LorbeDex.MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + TriggerEdgeDeviceConfigurationVer4_2.CWEntryTimePeriod); 
            }
            catch (Exception ex)
            {
                // After an exception, attributes already assigned in this method keep their new
                // values; those not reached keep whatever the dictionary held before.
                MU.DebugOut("ParseXML received an exception", ex);
            }  
        }
    }

    /// <summary>
    /// Trigger device configuration
    /// </summary>
    public class TriggerEdgeDeviceConfigurationVer4_2_2 : TriggerEdgeDeviceConfigurationVer4_2
    {
        /// <summary>
        /// Content watcher
        /// </summary>
        public static readonly string MetadataServerWaitAcks = "CWExpectForAck";

        /// <summary>
        /// Initializes a new instance of the TriggerEdgeDeviceConfigurationVer4_2_2 class with edge device
        /// entities
        /// </summary>
        /// <param name="iEdgeDeviceConfiguration">edge device configuration</param>
        public TriggerEdgeDeviceConfigurationVer4_2_2(IEdgeDeviceIdentification iEdgeDeviceConfiguration)
            : base(iEdgeDeviceConfiguration)
        {
            // The field is named MetadataServerWaitAcks, but the stored key and the tag name are
            // both the string CWExpectForAck.
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_2_2.MetadataServerWaitAcks);
        }

        /// <summary>
        /// Load ConfigurationAttributes from XML xpath
        /// </summary>
        /// <param name="xmlDoc">Xml document</param>
        protected override void LoadFromXml(XmlDocument xmlDoc)
        {
            // Runs the whole Ver4_2 load, feeds included, before reading this level's single
            // value.
            base.LoadFromXml(xmlDoc);

            string prefix = string.Empty;

            try
            {
                // Same prefix rule as Ver4_2, so the tag read is either CWExpectForAck or
                // DeviceCWExpectForAck.
                if (MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, "DeviceVersion") != string.Empty)
                {
                    prefix = string.Empty;
                }
                else
                {
                    prefix = "Device";
                }

                // Content watcher
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_2_2.MetadataServerWaitAcks] =
                    LorbeDex.MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, prefix + TriggerEdgeDeviceConfigurationVer4_2_2.MetadataServerWaitAcks);
            }
            catch (Exception ex)
            {
                // A failure here loses only CWExpectForAck, because the base values are already
                // stored.
                MU.DebugOut("ParseXML received an exception", ex);
            }
        }
    }

    /// <summary>
    /// Trigger device configuration
    /// </summary>
    public class TriggerEdgeDeviceConfigurationVer4_3 : TriggerEdgeDeviceConfigurationVer4_2_2
    {
        /// <summary>
        /// Meta data tx attribute
        /// </summary>
        public static readonly string MetaDataSenderIP = "MetaDataSenderIP";
        /// <summary>
        /// Meta data tx attribute
        /// </summary>
        public static readonly string MetaDataSenderPort = "MetaDataSenderPort";
        /// <summary>
        /// Meta data tx attribute
        /// </summary>
        public static readonly string MetaDataSenderIsEnabled = "MetaDataSenderIsEnabled";
        /// <summary>
        /// Meta data rx attribute
        /// </summary>
        public static readonly string MetaDataSenderIsServer = "MetaDataSenderIsServer";
        /// <summary>
        /// Meta data rx attribute
        /// </summary>
        public static readonly string MetaDataMaxNumberConnections = "MetaDataMaxNumberConnections";
        /// <summary>
        /// Meta data rx attribute
        /// </summary>
        public static readonly string MetaDataReceiverPort = "MetaDataReceiverPort";
        /// <summary>
        /// Meta data rx attribute
        /// </summary>
        public static readonly string MetaDataReceiverIsEnabled = "MetaDataReceiverIsEnabled";
        /// <summary>
        /// Time alarms attribute
        /// </summary>
        public static readonly string PeriodicAlarm = "PeriodicAlarm";
        /// <summary>
        /// Ttl attribute
        /// </summary>
        public static readonly string TTLPulsePeriod = "TTLPulsePeriod";
        /// <summary>
        /// RTCP attribute
        /// </summary>
        public static readonly string VS_RTCP = "VS_RTCP";
        /// <summary>
        /// Logging attribute
        /// </summary>
        public static readonly string DebugLogIpAddress = "DebugLogIpAddress";

        /// <summary>
        /// Meta data tx channels
        /// </summary>
        private IPropertyBag[] m_MetaDataPropetyBag = new IPropertyBag[0];

        /// <summary>
        /// Initializes a new instance of the TriggerEdgeDeviceConfigurationVer4_3 class with edge device
        /// entities
        /// </summary>
        /// <param name="iEdgeDeviceConfiguration">edge device configuration</param>
        public TriggerEdgeDeviceConfigurationVer4_3(IEdgeDeviceIdentification iEdgeDeviceConfiguration)
            : base(iEdgeDeviceConfiguration)
        {
            // Registers the receiver and server-mode keys. The sender IP, port and enabled keys
            // are not registered here; they appear only in the per-channel bags.
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_3.MetaDataSenderIsServer);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_3.MetaDataMaxNumberConnections);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_3.MetaDataReceiverPort);
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_3.MetaDataReceiverIsEnabled);
            
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_3.TTLPulsePeriod);
         
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_3.VS_RTCP);
            
            m_SupportedKeysVersion.Add(TriggerEdgeDeviceConfigurationVer4_3.DebugLogIpAddress);
        }

        /// <summary>
        /// Gets read only MetaDataPropertyBag
        /// </summary>
        public IList<IPropertyBag> MetaDataPropertyBag
        {
            get
            {
                // Same wrapping as FeedPropertyBag: nothing is copied, and a reload assigns a new
                // array.
                return new ReadOnlyCollection<IPropertyBag>(m_MetaDataPropetyBag);
            }
        }

        /// <summary>
        /// Load ConfigurationAttributes from XML xpath
        /// </summary>
        /// <param name="xmlDoc">Xml document</param>
        protected override void LoadFromXml(XmlDocument xmlDoc)
        {
            // Loads the Legacy, Ver4_2 and Ver4_2_2 values first.
            base.LoadFromXml(xmlDoc);

            string prefix = string.Empty;

            try
            {
                if (MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, "DeviceVersion") != string.Empty)
                {
                    prefix = string.Empty;
                }
                else
                {
                    prefix = "Device";
                }
                
                // Time
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_3.PeriodicAlarm] =
                    MU.GetInnerTextUsingXPath(xmlDoc, "*/Periodic");

                // MetaDataSender 
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_3.MetaDataSenderIsServer] =
                    MU.GetInnerTextUsingXPath(xmlDoc, "/*/MetaDataTrx/isServer");
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_3.MetaDataMaxNumberConnections] =
                    MU.GetInnerTextUsingXPath(xmlDoc, "/*/MetaDataTrx/NumOfChannels");
             
                // Meta data tx (multiple)
                XmlNodeList nodeList = xmlDoc.SelectNodes("Device/MetaDataTrx/Channel");

                // Gives an empty channel array when the document has no channels, just as with
                // feeds.
                m_MetaDataPropetyBag = new IPropertyBag[nodeList.Count];

                // Channels, unlike the single values, are selected by the relative path
                // Device/MetaDataTrx/Channel, so they are found only under a root named Device.
                // Each Channel element becomes one bag holding IP, Port and isEnabled.
                for (int i = 0; i < nodeList.Count; i++)
                {
                    m_MetaDataPropetyBag[i] = new SimplePropertyBag();

                    m_MetaDataPropetyBag[i][TriggerEdgeDeviceConfigurationVer4_3.MetaDataSenderIP] =
                        LorbeDex.MU.NormalizeXmlNodeInnerText(nodeList[i].SelectSingleNode("IP"));
                    m_MetaDataPropetyBag[i][TriggerEdgeDeviceConfigurationVer4_3.MetaDataSenderPort] =
                        LorbeDex.MU.NormalizeXmlNodeInnerText(nodeList[i].SelectSingleNode("Port"));
                    m_MetaDataPropetyBag[i][TriggerEdgeDeviceConfigurationVer4_3.MetaDataSenderIsEnabled] =
                        LorbeDex.MU.NormalizeXmlNodeInnerText(nodeList[i].SelectSingleNode("isEnabled"));    
                }

                // Meta data rx
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_3.MetaDataReceiverPort] =
                    MU.GetInnerTextUsingXPath(xmlDoc, "/*/MetaDataRcv/Port");
                // The receiver port and enabled flag come from MetaDataRcv, which is a separate
                // element from MetaDataTrx.
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_3.MetaDataReceiverIsEnabled] =
                    MU.GetInnerTextUsingXPath(xmlDoc, "/*/MetaDataRcv/isEnabled");

                // Legacy Ttl configuration. 
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_3.TTLPulsePeriod] =
                    MU.GetInnerTextUsingXPath(xmlDoc, "/*/TTLPulsePeriod");

                // VS_RTCP and DebugLogIpAddress are read from direct children of the root that
                // carry the same names.
                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_3.VS_RTCP] =
                    MU.GetInnerTextUsingXPath(xmlDoc, "/*/VS_RTCP");

                m_ConfigurationAttributes[TriggerEdgeDeviceConfigurationVer4_3.DebugLogIpAddress] =
                    MU.GetInnerTextUsingXPath(xmlDoc, "/*/DebugLogIpAddress"); 
            }
            catch (Exception ex)
            {
                // As in the base levels, an exception keeps the values already assigned here and
                // skips the rest.
                MU.DebugOut("ParseXML received an exception", ex);
            }
        }
    }
    /// @endcond SHOW_PRIVATE_CLASS
}
