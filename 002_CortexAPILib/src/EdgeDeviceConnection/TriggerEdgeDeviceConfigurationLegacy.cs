/*
 * Parses a device's XML configuration into a table of string values and picks a version-specific
 * configuration class to hold it. Create loads the reader into an XmlDocument once and builds an
 * identification from a few tags. It then compares the reported version ordinally against "4_3",
 * "4_2_2" and "4_2" to choose the class, and calls the virtual LoadFromXml on the chosen instance;
 * ReadXml refills an existing instance the same way. LoadFromXml clears m_ConfigurationAttributes
 * and fills it tag by tag, using an empty or "Device" tag prefix, older tag names as fallbacks and
 * fixed defaults where text is empty. The static strings are the attribute keys, which the
 * constructor lists in sorted order for GetSupportedKeys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using LorbeDex;


namespace EdgeDeviceConnection
{
    /// <summary>
    /// Holds a legacy edge device configuration as string values in the inherited
    /// m_ConfigurationAttributes table, keyed by the static strings below. The version classes
    /// chosen in Create are assigned to a variable of this type, so they derive from it and can
    /// override LoadFromXml and add to m_SupportedKeysVersion.
    /// </summary>
    public class TriggerEdgeDeviceConfigurationLegacy : EdgeDeviceConfiguration
    {
        /// <summary>
        /// The base constructor runs before this body, so any work it does sees only the empty list
        /// from the field initializer. The body then replaces that list with the keys this class
        /// reports.
        /// </summary>
        public TriggerEdgeDeviceConfigurationLegacy(IEdgeDeviceIdentification iEdgeDeviceConfiguration) : base(iEdgeDeviceConfiguration)
        {
            m_SupportedKeysVersion = new List<string>();
            m_SupportedKeysVersion.Add(DeviceType);
            m_SupportedKeysVersion.Add(VideoSource);
            m_SupportedKeysVersion.Add(VideoServerMatchEncoding);
            m_SupportedKeysVersion.Add(VideoServerMatchImageSize);
            m_SupportedKeysVersion.Add(VideoServerMatchBitRate);
            m_SupportedKeysVersion.Add(ImageSize);
            m_SupportedKeysVersion.Add(ImageQuality);         
            m_SupportedKeysVersion.Add(MPEG4Enabled);
            m_SupportedKeysVersion.Add(MPEG4AverageBR);
            m_SupportedKeysVersion.Add(MPEG4ConstantBR);
            m_SupportedKeysVersion.Add(MPEG4MaxBR);
            m_SupportedKeysVersion.Add(MPEG4MaxBR);
            m_SupportedKeysVersion.Add(MPEG4QIni);
            m_SupportedKeysVersion.Add(MPEG4QMax);
            m_SupportedKeysVersion.Add(MPEG4RCMode);
            m_SupportedKeysVersion.Add(MPEG4DivisorFrameRate);
            m_SupportedKeysVersion.Add(MPEG4Profile);                        
            m_SupportedKeysVersion.Add(RelayHandlingPolicy);
            m_SupportedKeysVersion.Add(RelayOutActivationTimeout);
            m_SupportedKeysVersion.Add(DestinationIP);
            m_SupportedKeysVersion.Add(IPAddress);
            m_SupportedKeysVersion.Add(SubnetMask);
            m_SupportedKeysVersion.Add(ManagerIPFromConfiguration);
            m_SupportedKeysVersion.Add(DisableCortexServer);
            m_SupportedKeysVersion.Add(CustomerName);
            m_SupportedKeysVersion.Add(CustomerNumber);
            m_SupportedKeysVersion.Add(FirmwareVersion);
            m_SupportedKeysVersion.Add(VideoStandard);
            m_SupportedKeysVersion.Add(MACAddress);
            m_SupportedKeysVersion.Add(DvrFirstCamera); 
            m_SupportedKeysVersion.Add(DvrIP);
            m_SupportedKeysVersion.Add(DvrAlarmPort);
            m_SupportedKeysVersion.Add(DvrAlarmEnabled); 
            m_SupportedKeysVersion.Add(MetadataServerIP);
            m_SupportedKeysVersion.Add(MetadataServerPort);
            m_SupportedKeysVersion.Add(DvrLiveVideoEnabled); 
            m_SupportedKeysVersion.Add(DvrLiveVideoPort);
            m_SupportedKeysVersion.Add(TcpMetaDataServerDisabled);
            m_SupportedKeysVersion.Add(AvcsIP);
            m_SupportedKeysVersion.Add(AvcsPort); 
            m_SupportedKeysVersion.Add(AvcsEnabled); 
            m_SupportedKeysVersion.Add(AvcQuality);                      
            m_SupportedKeysVersion.Add(RelayActivateHWSwitch);
            m_SupportedKeysVersion.Add(AudioIn1);
            m_SupportedKeysVersion.Add(AudioIn2); 
            m_SupportedKeysVersion.Add(AudioOut1);
            m_SupportedKeysVersion.Add(AudioOut2);
            m_SupportedKeysVersion.Add(AlertVideoLoss);
            m_SupportedKeysVersion.Add(GatewayIP); 
            m_SupportedKeysVersion.Add(DisableAlarmsToServer); 
            m_SupportedKeysVersion.Add(UpdateDatabaseInterval); 
            m_SupportedKeysVersion.Add(ImageSize);
            m_SupportedKeysVersion.Add(NetworkType);
            m_SupportedKeysVersion.Add(DhcpEnabled); 
            m_SupportedKeysVersion.Add(DeviceExplorerIPAddress);
            m_SupportedKeysVersion.Add(MetadataServerClientMode);
            m_SupportedKeysVersion.Add(LedsEnabled);
            m_SupportedKeysVersion.Add(ISenseSceneType);
            m_SupportedKeysVersion.Add(OEM);
            m_SupportedKeysVersion.Add(ErrorInfo);
            m_SupportedKeysVersion.Add(DisableAutoLearning); 
            m_SupportedKeysVersion.Add(EnableClassification); 
            m_SupportedKeysVersion.Add(ShowROI);
            m_SupportedKeysVersion.Add(ShowTracks);
            m_SupportedKeysVersion.Add(CameraNameSupport);
            m_SupportedKeysVersion.Add(CameraName1);
            m_SupportedKeysVersion.Add(CameraName2); 
            m_SupportedKeysVersion.Add(CameraName3);
            m_SupportedKeysVersion.Add(CameraName4);
            m_SupportedKeysVersion.Add(NoReferenceFound);
            m_SupportedKeysVersion.Add(VideoOutSource);
            m_SupportedKeysVersion.Add(VideoOutByPass);
            m_SupportedKeysVersion.Add(VideoOutMinimalStreaming); 
            m_SupportedKeysVersion.Add(VideoOutRescaleFactor);
            m_SupportedKeysVersion.Add(EnhancedQuality);
            m_SupportedKeysVersion.Add(DeInterlace);
            m_SupportedKeysVersion.Add(ExternalInterface);
            m_SupportedKeysVersion.Add(DvrVersion);
            // Sort uses the default culture-aware string comparer, so GetSupportedKeys returns
            // keys alphabetically rather than in the order they were added here.
            m_SupportedKeysVersion.Sort();
        }

        /// <summary>
        /// The version argument is ignored, so every version string gets the same list.
        /// ReadOnlyCollection wraps m_SupportedKeysVersion without copying it: callers cannot add
        /// or remove through it, but they see later changes made to the list by this class or a
        /// subclass.
        /// </summary>
        public override IList<string> GetSupportedKeys(string version)
        {
            return new System.Collections.ObjectModel.ReadOnlyCollection<string>(m_SupportedKeysVersion);
        }

        /// <summary>
        /// On an XmlException the exception is passed to MU.DebugOut and parsing carries on with
        /// whatever the document holds, so malformed input still yields an object. The document is
        /// read once and then reused both for the identification and for LoadFromXml.
        /// </summary>
        public static EdgeDeviceConfiguration Create(XmlReader reader) // Note: Could return a subclass
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(reader); // Load file was not working
            }
            catch (XmlException ex)
            {
                MU.DebugOut("ParseDeviceConfiguration received exception", ex);
            }            
            string inFaceType;
            // When the DeviceVersion lookup yields anything other than an empty string, tag names
            // are used bare ("Type", "IP"). An empty result prefixes every following name with
            // "Device", so the lookups ask for "DeviceType", "DeviceIP" and so on.
            if (MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, "DeviceVersion") != string.Empty)
            {
                inFaceType = string.Empty;
            }
            else
            {
                inFaceType = "Device"; // Yes, this is a bug And it too is supported
            }
            // Built from the CustomerName, Type, IP, MACAddress and FirmwareVersion tags, plus a
            // last value. That value is s_StandAlone when the DisableCortexServer text equals
            // "True" in any letter case ("TRUE" and "true" count, "1" does not), and the ManagerIP
            // text otherwise.
            IEdgeDeviceIdentification iEdgeDeviceConfiguration = new EdgeDeviceIdentification
            (
                MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CustomerName"), 
                MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "Type"), 
                MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "IP"), 
                MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "MACAddress"), 
                MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "FirmwareVersion"), 
                ( MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DisableCortexServer")).Equals("True", StringComparison.OrdinalIgnoreCase) ? s_StandAlone : MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "ManagerIP")
            );



            
            TriggerEdgeDeviceConfigurationLegacy result = null; // The new object to be returned

            // String.Compare(bound, Version) <= 0 holds when Version sorts at or after the bound
            // ordinally, character by character and not numerically. "4_3_1" starts with "4_3" and
            // is longer, so it gets Ver4_3. "4_2_5" fails the first test ('2' < '3') but passes
            // "4_2_2". "4_2_1" passes only "4_2". "4_1" and "10_0" ('1' sorts before '4') fall
            // through to legacy. The bounds are tested from highest down and the first match wins,
            // so their order matters. A null Version sorts before any string and also reaches the
            // last branch.
            if (String.Compare("4_3", iEdgeDeviceConfiguration.Version, StringComparison.OrdinalIgnoreCase) <= 0)
            {
                result = new TriggerEdgeDeviceConfigurationVer4_3(iEdgeDeviceConfiguration);
            }
            else if (String.Compare("4_2_2", iEdgeDeviceConfiguration.Version, StringComparison.OrdinalIgnoreCase) <= 0)
            {
                result = new TriggerEdgeDeviceConfigurationVer4_2_2(iEdgeDeviceConfiguration);
            }
            else if (String.Compare("4_2", iEdgeDeviceConfiguration.Version, StringComparison.OrdinalIgnoreCase) <= 0)
            {
                result = new TriggerEdgeDeviceConfigurationVer4_2(iEdgeDeviceConfiguration);
            }
            else
            {
                // An empty Version also lands here, because "4_2" sorts after the empty string.
                result = new TriggerEdgeDeviceConfigurationLegacy(iEdgeDeviceConfiguration);
            }
            // LoadFromXml is virtual, so the override of whichever class was chosen runs, and this
            // class's body runs where no override exists.
            result.LoadFromXml(xmlDoc); // Using XmlDocument rather than its XmlReader saves re-reading the file
            return result;
        }
        /// <summary>
        /// Refills this existing instance. Unlike Create, it neither rebuilds the identification
        /// nor changes the class, so the instance keeps its version type whatever version the new
        /// XML reports. XmlException handling is the same as in Create.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(reader);
            }
            catch (XmlException ex)
            {
                MU.DebugOut("ParseDeviceConfiguration received exception", ex);
            }
            LoadFromXml(xmlDoc);
        }

        /// <summary>
        /// Every read sits inside one try. An exception stops filling at that point: entries
        /// written before it stay, later keys are not written, and the exception goes to
        /// MU.DebugOut instead of the caller.
        /// </summary>
        protected virtual void LoadFromXml(XmlDocument xmlDoc)
        {
            string inFaceType = string.Empty;
            try
            {
                // Clearing first keeps values from an earlier load out of the table when this
                // document lacks their tags. A key left unwritten by an exception further down is
                // therefore absent rather than stale.
                m_ConfigurationAttributes.Clear();
                // The prefix is worked out again here because ReadXml reaches this method without
                // passing through Create. The rule is the same: non-empty DeviceVersion text means
                // bare tag names, and empty text means the "Device" prefix.
                if (MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, "DeviceVersion") != string.Empty)
                {
                    inFaceType = string.Empty;
                }
                else
                {
                    inFaceType = "Device"; // Yes, this is a bug And it too is supported
                }
                m_ConfigurationAttributes[DestinationIP] =                  MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DestIP");
                // Unlike the other entries, the type is not stored as raw tag text; it is passed
                // through EdgeDeviceIdentification.DeviceTypeToDisplayName first.
                m_ConfigurationAttributes[DeviceType] =                     EdgeDeviceIdentification.DeviceTypeToDisplayName(MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "Type"));
                m_ConfigurationAttributes[IPAddress] =                      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "IP");
                m_ConfigurationAttributes[SubnetMask] =                     MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "SubnetMask");
                m_ConfigurationAttributes[ManagerIPFromConfiguration] =     MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "ManagerIP");
                m_ConfigurationAttributes[DisableCortexServer] =            MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DisableCortexServer");
                m_ConfigurationAttributes[CustomerName] =                   MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CustomerName");
                m_ConfigurationAttributes[CustomerNumber] =                 MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CustomerNumber");
                m_ConfigurationAttributes[FirmwareVersion] =                MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "FirmwareVersion");
                m_ConfigurationAttributes[VideoStandard] =                  MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "VideoStandard");
                m_ConfigurationAttributes[ImageSize] =                      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "ImageSize");
                m_ConfigurationAttributes[MACAddress] =                     MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "MACAddress");
                m_ConfigurationAttributes[DvrFirstCamera] =                 MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DVR_FirstCamera");
                m_ConfigurationAttributes[DvrIP] =                          MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DVR_IP");
                m_ConfigurationAttributes[DvrVersion] =                     MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DVR_Type");
                // After this line DvrVersion holds either the DVR_Type text or "None", never an
                // empty value.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[DvrVersion])) m_ConfigurationAttributes[DvrVersion] = "None"; // Supporting call by reference routine

                m_ConfigurationAttributes[DvrAlarmPort] =                   MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DVR_Port");
                // Only the exact text "1" maps to "True"; anything else, including "true", "01" or
                // empty text, maps to "False", so this entry always holds one of those two words.
                if (MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DVR_Enabled").Equals("1"))
                {
                    m_ConfigurationAttributes[DvrAlarmEnabled] = "True";
                }
                else
                {
                    m_ConfigurationAttributes[DvrAlarmEnabled] = "False";
                }

                // Same rule as the alarm flag: exactly "1" gives "True", and anything else gives
                // "False".
                if (MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DVR_LiveVideoEnabled").Equals("1"))
                {
                    m_ConfigurationAttributes[DvrLiveVideoEnabled] = "True";
                }
                else
                {
                    m_ConfigurationAttributes[DvrLiveVideoEnabled] = "False";
                }

                m_ConfigurationAttributes[DvrLiveVideoPort] =               MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DVR_LiveVideoPort");
                m_ConfigurationAttributes[MetadataServerIP] =               MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "TCP_METADATA_Server_IP");
                // The longer TCP_METADATA_Server_* tag is preferred, and the shorter TCP_MS_* tag
                // is read only when the first text is empty. For example, empty
                // TCP_METADATA_Server_Port with TCP_MS_Port "5000" stores "5000". When both are
                // empty the entry holds the second lookup's result.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[MetadataServerIP]))
                  m_ConfigurationAttributes[MetadataServerIP] = MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "TCP_MS_IP"); // Backwards compatibility

                m_ConfigurationAttributes[MetadataServerPort] =             MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "TCP_METADATA_Server_Port");
                // Same fallback order as the metadata server IP: TCP_METADATA_Server_Port first,
                // then TCP_MS_Port.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[MetadataServerPort]))
                  m_ConfigurationAttributes[MetadataServerPort] = MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "TCP_MS_Port"); // Backwards compatibility

                m_ConfigurationAttributes[TcpMetaDataServerDisabled] =      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "TCP_METADATA_Server_Disabled");
                // Same fallback order: TCP_METADATA_Server_Disabled first, then TCP_MS_Disabled.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[TcpMetaDataServerDisabled]))
                  m_ConfigurationAttributes[TcpMetaDataServerDisabled] = MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "TCP_MS_Disabled"); // Backwards compatibility

                m_ConfigurationAttributes[AvcsIP] =                         MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AVCS_Server_IP");
                m_ConfigurationAttributes[AvcsPort] =                       MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AVCS_Server_Port");
                m_ConfigurationAttributes[AvcsEnabled] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AVCS_Server_Disabled");
                m_ConfigurationAttributes[AvcQuality] =                     MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AVCS_CQ");
                // An empty AVCS_CQ becomes "0", whereas AvcsIP and AvcsPort above have no default
                // and may stay empty.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[AvcQuality])) m_ConfigurationAttributes[AvcQuality] = "0"; // For consistency

                // The relay, hardware switch and video source entries keep the tag text as read,
                // with no default.
                m_ConfigurationAttributes[RelayHandlingPolicy] =            MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "RelayPolicy");
                m_ConfigurationAttributes[RelayOutActivationTimeout] =      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "RelayActivationTimeout");
                m_ConfigurationAttributes[RelayActivateHWSwitch] =          MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "ActivateHWSwitch");
                m_ConfigurationAttributes[VideoSource] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "VideoSource");
                m_ConfigurationAttributes[AudioIn1] =                       MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AI1");
                // Each empty audio or alert tag becomes "0", so these entries always hold text. A
                // present value such as "1" is kept as read, with no range check.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[AudioIn1]))
                        m_ConfigurationAttributes[AudioIn1] = "0"; // Supporting call by reference routine

                m_ConfigurationAttributes[AudioIn2] =                       MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AI2");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[AudioIn2]))
                    m_ConfigurationAttributes[AudioIn2] = "0"; // Supporting call by reference routine

                m_ConfigurationAttributes[AudioOut1] =                      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AO1");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[AudioOut1]))
                    m_ConfigurationAttributes[AudioOut1] = "0"; // Supporting call by reference routine

                m_ConfigurationAttributes[AudioOut2] =                      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AO2");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[AudioOut2]))
                    m_ConfigurationAttributes[AudioOut2] = "0"; // Supporting call by reference routine

                m_ConfigurationAttributes[AlertVideoLoss] =                 MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AVL");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[AlertVideoLoss]))
                    m_ConfigurationAttributes[AlertVideoLoss] = "0"; // Supporting call by reference routine

                // GatewayIP comes from the DG tag and has no default.
                m_ConfigurationAttributes[GatewayIP] =                      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DG");
                m_ConfigurationAttributes[DisableAlarmsToServer] =          MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DATS");
                // An empty DATS tag becomes "0".
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[DisableAlarmsToServer]))
                    m_ConfigurationAttributes[DisableAlarmsToServer] = "0"; // Supporting call by reference routine

                m_ConfigurationAttributes[UpdateDatabaseInterval] =         MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DBUpI");
                // This overwrites the ImageSize entry written from the ImageSize tag earlier, so
                // only the IS text survives, even when IS is empty and the ImageSize tag had text.
                m_ConfigurationAttributes[ImageSize] =                      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "IS");
                m_ConfigurationAttributes[ImageQuality] =                   MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "IQ");
                m_ConfigurationAttributes[NetworkType] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "NT");
                // NetworkType defaults to "LAN" when NT is empty.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[NetworkType]))
                    m_ConfigurationAttributes[NetworkType] = "LAN"; // Supporting call by reference routine

                m_ConfigurationAttributes[DhcpEnabled] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DHCP");
                // DhcpEnabled defaults to "0" when DHCP is empty; DE_IP below has no default.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[DhcpEnabled]))
                    m_ConfigurationAttributes[DhcpEnabled] = "0"; // Supporting call by reference routine

                m_ConfigurationAttributes[DeviceExplorerIPAddress] =        MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DE_IP");
                m_ConfigurationAttributes[MetadataServerClientMode] =       MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "TCP_METADATA_Server_mode");
                // Three steps in order: TCP_METADATA_Server_mode, then TCP_MSM, then "1". Both
                // tags empty gives "1"; only TCP_MSM holding "0" gives "0".
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[MetadataServerClientMode]))
                    m_ConfigurationAttributes[MetadataServerClientMode] = MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "TCP_MSM"); // Backwards compatibility

                if (String.IsNullOrEmpty(m_ConfigurationAttributes[MetadataServerClientMode]))
                    m_ConfigurationAttributes[MetadataServerClientMode] = "1"; // Supporting call by reference routine
                
                m_ConfigurationAttributes[LedsEnabled] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "LED_status");
                // The literal "LedsEnabled" equals the value of the LedsEnabled key, so this
                // checks the entry just written. An empty LED_status becomes "1".
                if (String.IsNullOrEmpty(m_ConfigurationAttributes["LedsEnabled"]))
                    m_ConfigurationAttributes[LedsEnabled] = "1"; // Supporting call by reference routine

                m_ConfigurationAttributes[MPEG4Enabled] =                   MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "MP4_EN");
                // An empty MP4_EN becomes "0", and an empty Profile below also becomes "0". AVG_BR
                // and CNS_BR stay as read.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[MPEG4Enabled]))
                    m_ConfigurationAttributes[MPEG4Enabled] = "0"; // Supporting call by reference routine

                m_ConfigurationAttributes[MPEG4Profile] =                   MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "Profile");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[MPEG4Profile]))
                    m_ConfigurationAttributes[MPEG4Profile] = "0"; // Baseline

                m_ConfigurationAttributes[MPEG4AverageBR] =                 MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "AVG_BR");
                m_ConfigurationAttributes[MPEG4ConstantBR] =                MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CNS_BR");
                m_ConfigurationAttributes[MPEG4DivisorFrameRate] =          MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DFR");
                // "2" is used only when DFR is empty; any present DFR text is stored unchanged.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[MPEG4DivisorFrameRate]))
                    m_ConfigurationAttributes[MPEG4DivisorFrameRate] = "2";
                        /* In RTP mode, the Divisor Frame Rate should be computed as follows:
                         When resolution is QCIF, J1=2 fps
                         When resolution is CIF, J1=4 fps
                         Divisor Frame Rate = source frame rate / J1 */

                m_ConfigurationAttributes[MPEG4MaxBR] =                     MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "MAX_BR");
                // An empty IF tag becomes "50".
                m_ConfigurationAttributes[MPEG4InterFrames] =               MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "IF");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[MPEG4InterFrames]))
                    m_ConfigurationAttributes[MPEG4InterFrames] = "50"; // Supporting call by reference routine

                m_ConfigurationAttributes[MPEG4QIni] =                      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "Q_INI");
                // The literal "MPEG4QIni" equals the value of the MPEG4QIni key, so this checks
                // the entry just written. An empty Q_INI becomes "5", while Q_MAX below has no
                // default.
                if (String.IsNullOrEmpty(m_ConfigurationAttributes["MPEG4QIni"]))
                    m_ConfigurationAttributes[MPEG4QIni] = "5"; // Supporting call by reference routine

                m_ConfigurationAttributes[MPEG4QMax] =                      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "Q_MAX");
                m_ConfigurationAttributes[MPEG4RCMode] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "RC");
                // Unlike the numeric defaults around it, the RC default is the word text "Constant
                // Quality".
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[MPEG4RCMode]))
                    m_ConfigurationAttributes[MPEG4RCMode] = "Constant Quality"; // Supporting call by reference routine

                // Scene type, OEM and error info keep the ST, OEM and ERR text as read, with no
                // default.
                m_ConfigurationAttributes[ISenseSceneType] =                MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "ST");
                m_ConfigurationAttributes[OEM] =                            MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "OEM");
                m_ConfigurationAttributes[ErrorInfo] =                      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "ERR");
                m_ConfigurationAttributes[DisableAutoLearning] =            MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DAL");
                // An empty DAL becomes "1".
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[DisableAutoLearning]))
                    m_ConfigurationAttributes[DisableAutoLearning] = "1"; // Supporting call by reference routine

                // The ShowROI and ShowTracks entries written here are replaced further down, so
                // their "1" defaults do not reach the final table.
                m_ConfigurationAttributes[ShowROI] =                        MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "SROI");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[ShowROI]))
                    m_ConfigurationAttributes[ShowROI] = "1"; // Supporting call by reference routine

                m_ConfigurationAttributes[ShowTracks] =                     MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "STR");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[ShowTracks]))
                    m_ConfigurationAttributes[ShowTracks] = "1"; // Supporting call by reference routine

                m_ConfigurationAttributes[EnableClassification] =           MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CLF");
                // An empty CLF becomes "0".
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[EnableClassification]))
                    m_ConfigurationAttributes[EnableClassification] = "0"; // Supporting call by reference routine

                // ShowROI is read again from SROI, now with default "0", so an empty SROI ends as
                // "0" rather than the "1" set above.
                m_ConfigurationAttributes[ShowROI] =                        MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "SROI");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[ShowROI]))
                    m_ConfigurationAttributes[ShowROI] = "0"; // Supporting call by reference routine

                // ShowTracks is replaced with the STRK text, defaulting to "0", so the STR text
                // read above does not survive.
                m_ConfigurationAttributes[ShowTracks] =                     MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "STRK");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[ShowTracks]))
                    m_ConfigurationAttributes[ShowTracks] = "0"; // Supporting call by reference routine

                // External interface
                XmlNode externalInterfaceNode = xmlDoc.SelectSingleNode("Device/ExternalInterface");
                // The XPath "Device/ExternalInterface" is evaluated from the document node. It
                // matches only when the root element is named Device, whatever tag prefix the
                // other lookups use, and it takes the first such child.
                if (externalInterfaceNode == null)
                {
                    m_ConfigurationAttributes[ExternalInterface] = String.Empty; // Empty solution: Don't process 
                }
                else
                {
                    // OuterXml holds the element's own start and end tags together with its
                    // children, so the entry keeps the whole fragment as one string.
                    m_ConfigurationAttributes[ExternalInterface] = externalInterfaceNode.OuterXml;
                }

                // Camera Names
                m_ConfigurationAttributes[CameraNameSupport] =              MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CameraNameSupport");
                // Any non-empty text, even "0" or "False", becomes "True". Empty text stays empty
                // rather than becoming "False".
                if (!String.IsNullOrEmpty(m_ConfigurationAttributes[CameraNameSupport])) m_ConfigurationAttributes[CameraNameSupport] = "True";
                // Camera names are stored as read, with no default, so a missing name leaves its
                // entry empty.
                m_ConfigurationAttributes[CameraName1] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CameraName1");
                m_ConfigurationAttributes[CameraName2] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CameraName2");
                m_ConfigurationAttributes[CameraName3] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CameraName3");
                m_ConfigurationAttributes[CameraName4] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "CameraName4");

                // No reference found
                m_ConfigurationAttributes[NoReferenceFound] =               MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "NoRefFoundDisabled");
                // NoReferenceFound comes from the NoRefFoundDisabled tag, and empty text becomes
                // "False".
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[NoReferenceFound]))
                    m_ConfigurationAttributes[NoReferenceFound] = "False"; // Enabled

                // Video Out
                m_ConfigurationAttributes[VideoOutSource] =                 MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "VideoOutSource");
                // An empty VideoOutSource becomes "None".
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[VideoOutSource]))
                    m_ConfigurationAttributes[VideoOutSource] = "None";

                m_ConfigurationAttributes[VideoOutByPass] =                 MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "VideoOutByPass");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[VideoOutByPass]))
                    m_ConfigurationAttributes[VideoOutByPass] = "False"; // Not bypassed

                m_ConfigurationAttributes[VideoOutMinimalStreaming] =       MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "VideoOutMinimalStreaming");
                if (String.IsNullOrEmpty(m_ConfigurationAttributes[VideoOutMinimalStreaming]))
                    m_ConfigurationAttributes[VideoOutMinimalStreaming] = "False"; // Don't use minimal streaming

                // Unlike the other VideoOut entries, the rescale factor has no default and may
                // stay empty.
                m_ConfigurationAttributes[VideoOutRescaleFactor] =          MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "VideoOutRescaleFactor");

                // Enhanced targeting
                m_ConfigurationAttributes[EnhancedQuality] =                MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "EnhancedQuality");

                // video server match
                m_ConfigurationAttributes[VideoServerMatchEncoding] =       MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "VS_MatchEnc");
                // The video server match entries are stored as read, with no defaults.
                m_ConfigurationAttributes[VideoServerMatchImageSize] =      MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "VS_MatchImSz");
                m_ConfigurationAttributes[VideoServerMatchBitRate] =        MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "VS_MatchBR");
                
                // Deinterlace
                m_ConfigurationAttributes[DeInterlace] =                    MU.NormalizeGetInnerTextFirstNodeByTagName(xmlDoc, inFaceType + "DeInterlace");
            }
            catch (Exception ex)
            {
                // Every exception type is caught here, so a failing lookup cannot escape
                // LoadFromXml, Create or ReadXml; callers get a partly filled table instead.
                MU.DebugOut("ParseXML received an exception", ex);
            }

        }

        /// <summary>
        /// Protected, so a version class can add to or change the list, and GetSupportedKeys
        /// exposes the live list through its read-only wrapper.
        /// </summary>
        protected List<string> m_SupportedKeysVersion = new List<string>();

        #region Public static members

        /// <summary>
        /// Legacy attributes
        /// No longer considered valid
        /// </summary>
        public static readonly string DeviceType = "DeviceType";
        /// <summary>
        /// Each string is a key into m_ConfigurationAttributes and an entry in the supported key
        /// list. LoadFromXml maps each one to a device tag with a different spelling, such as DvrIP
        /// from "DVR_IP" or GatewayIP from "DG".
        /// </summary>
        public static readonly string VideoSource = "VideoSource";
        public static readonly string VideoServerMatchEncoding = "VideoServerMatchEncoding";
        public static readonly string VideoServerMatchImageSize = "VideoServerMatchImageSize";
        public static readonly string VideoServerMatchBitRate = "VideoServerMatchBitRate";
        /// <summary>
        /// Written twice by LoadFromXml, once from the ImageSize tag and then from IS, and the IS
        /// value remains.
        /// </summary>
        public static readonly string ImageSize = "ImageSize";
        public static readonly string ImageQuality = "ImageQuality";
        public static readonly string MPEG4Enabled = "MPEG4Enabled";
        public static readonly string MPEG4AverageBR = "MPEG4AverageBR";
        public static readonly string MPEG4ConstantBR = "MPEG4ConstantBR";
        public static readonly string MPEG4MaxBR = "MPEG4MaxBR";
        public static readonly string MPEG4InterFrames = "MPEG4InterFrames";
        public static readonly string MPEG4QIni = "MPEG4QIni";
        public static readonly string MPEG4QMax = "MPEG4QMax";
        public static readonly string MPEG4RCMode = "MPEG4RCMode";
        public static readonly string MPEG4DivisorFrameRate = "MPEG4DivisorFrameRate";
        public static readonly string MPEG4Profile = "MPEG4Profile";
        public static readonly string RelayHandlingPolicy = "RelayHandlingPolicy";
        public static readonly string RelayOutActivationTimeout = "RelayOutActivationTimeout";
        public static readonly string DestinationIP = "DestinationIP";
        public static readonly string IPAddress = "IPAddress";
        public static readonly string SubnetMask = "SubnetMask";
        /// <summary>
        /// The key text is "ManagerIP", not the field's name. The entry holds the raw ManagerIP tag
        /// text even when DisableCortexServer makes the identification use s_StandAlone.
        /// </summary>
        public static readonly string ManagerIPFromConfiguration = "ManagerIP";
        public static readonly string DisableCortexServer = "DisableCortexServer";
        public static readonly string CustomerName = "CustomerName";
        public static readonly string CustomerNumber = "CustomerNumber";
        public static readonly string FirmwareVersion = "FirmwareVersion";
        public static readonly string VideoStandard = "VideoStandard";
        public static readonly string MACAddress = "MACAddress"; // Note: Not used in, but available for use in triggering
        public static readonly string DvrFirstCamera = "DvrFirstCamera";
        public static readonly string DvrIP = "DvrIP";
        public static readonly string DvrAlarmPort = "DvrAlarmPort";
        public static readonly string DvrAlarmEnabled = "DvrAlarmEnabled";
        public static readonly string MetadataServerIP = "MetadataServerIP"; // Tcp and AvCs not listed under one key
        public static readonly string MetadataServerPort = "MetadataServerPort";
        public static readonly string DvrLiveVideoEnabled = "DvrLiveVideoEnabled";
        public static readonly string DvrLiveVideoPort = "DvrLiveVideoPort";
        /// <summary>
        /// Filled from TCP_METADATA_Server_Disabled, or from TCP_MS_Disabled when the first is
        /// empty.
        /// </summary>
        public static readonly string TcpMetaDataServerDisabled = "TcpMetaDataServerDisabled";
        public static readonly string AvcsIP = "AvcsIP";
        public static readonly string AvcsPort = "AvcsPort";
        public static readonly string AvcsEnabled = "AvcsEnabled";
        public static readonly string AvcQuality = "AvcQuality";
        public static readonly string RelayActivateHWSwitch = "RelayActivateHWSwitch";
        public static readonly string AudioIn1 = "AudioIn1";
        public static readonly string AudioIn2 = "AudioIn2";
        public static readonly string AudioOut1 = "AudioOut1";
        public static readonly string AudioOut2 = "AudioOut2";
        public static readonly string AlertVideoLoss = "AlertVideoLoss";
        public static readonly string GatewayIP = "GatewayIP";
        public static readonly string DisableAlarmsToServer = "DisableAlarmsToServer";
        public static readonly string UpdateDatabaseInterval = "UpdateDatabaseInterval";
        public static readonly string NetworkType = "NetworkType";
        public static readonly string DhcpEnabled = "DhcpEnabled";
        public static readonly string DeviceExplorerIPAddress = "DeviceExplorerIPAddress";
        /// <summary>
        /// Holds the TCP_METADATA_Server_mode text, then the TCP_MSM text, and "1" when both are
        /// empty.
        /// </summary>
        public static readonly string MetadataServerClientMode = "MetadataServerClientMode";
        public static readonly string LedsEnabled = "LedsEnabled";
        public static readonly string ISenseSceneType = "ISenseSceneType";
        public static readonly string OEM = "OEM";
        public static readonly string ErrorInfo = "ErrorInfo";
        public static readonly string DisableAutoLearning = "DisableAutoLearning";
        public static readonly string EnableClassification = "EnableClassification";
        public static readonly string ShowROI = "ShowROI";
        public static readonly string ShowTracks = "ShowTracks";
        /// <summary>
        /// After loading this holds "True" or an empty string.
        /// </summary>
        public static readonly string CameraNameSupport = "CameraNameSupport";
        public static readonly string CameraName1 = "CameraName1";
        public static readonly string CameraName2 = "CameraName2";
        public static readonly string CameraName3 = "CameraName3";
        public static readonly string CameraName4 = "CameraName4";
        public static readonly string NoReferenceFound = "NoReferenceFound";
        public static readonly string VideoOutSource = "VideoOutSource";
        public static readonly string VideoOutByPass = "VideoOutByPass";
        public static readonly string VideoOutMinimalStreaming = "VideoOutMinimalStreaming";
        public static readonly string VideoOutRescaleFactor = "VideoOutRescaleFactor";
        public static readonly string EnhancedQuality = "EnhancedQuality";
        public static readonly string DeInterlace = "DeInterlace";
        public static readonly string ExternalInterface = "ExternalInterface";

        /// <summary>
        /// Filled from the DVR_Type tag, and set to "None" when that text is empty.
        /// </summary>
        public static readonly string DvrVersion = "DvrVersion";

        #endregion
    }
}
