/*
 * Turns status and MSF-list XML from connected edge devices into the shared DeviceData record for
 * each connection, and reports what changed through the logger and the Cortex handler. OnStatus is
 * the entry point. It looks the device up by connection ID, reads the header fields and checks the
 * license. On a status received while the device is in Connected state, it rebuilds the feed,
 * audio, relay and alarm arrays. Every status then runs update passes that compare new values
 * against those arrays. Subclasses supply licensing, policy-manager hooks, MSF consistency checks,
 * per-feed MSF selection and the transport. Devices that support MSF upload are asked for their
 * MSF list; HandleMSFListFromDevice then requests each MSF the subclass selects and tracks it in
 * MsfWaitingForSync, or marks the device Registered when nothing needs fetching.
 */
namespace EdgeDeviceConnection {
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Xml;

  using CortexAPILib;
  using CortexAPILib.CrtxApiTypes;
  using LorbeDex;

  /// <summary>
  /// Concrete handlers fill in the abstract hooks; every virtual step of OnStatus can also be
  /// overridden, but the call order inside OnStatus stays fixed.
  /// </summary>
  public abstract class BWHandlerBase {
    /// <summary>
    /// Fallback frame width used when a status has no device-level VideoSizeX; UpdateFeedStatus
    /// passes it on to any feed that has no VideoSizeX of its own.
    /// </summary>
    private static readonly int s_DefaultX = 352;

    /// <summary>
    /// Fallback frame height, used the same way as s_DefaultX for VideoSizeY.
    /// </summary>
    private static readonly int s_DefaultY = 240;

    /// <summary>
    /// Version assumed when VersionNumber is missing or fails to parse; ParsingPresetFeed compares
    /// deviceData.version against thresholds, so this value decides the preset defaults for such
    /// devices.
    /// </summary>
    private static readonly double s_BaseVersion = 2.4;

    /// <summary>
    /// The three collaborators are set only in the constructor and no method checks them for null.
    /// </summary>
    private ILogger m_Logger = null;

    private IGetDevicesData m_IGetDevicesData = null;

    private ICortexHandler m_ICortexHandler = null;

    public BWHandlerBase(ILogger logger, IGetDevicesData iGetDevicesData,
        ICortexHandler iCortexHandler) {
      MU.OutputDebugString("BWHandlerBase Constructor");
      m_Logger = logger;
      m_IGetDevicesData = iGetDevicesData;
      m_ICortexHandler = iCortexHandler;
    }

    /// <summary>
    /// Returning false makes OnStatus return ecLicensing before the feed, audio, relay and alarm
    /// arrays are rebuilt, though ParseOnStatusXml has already written the capability flags into
    /// deviceData.
    /// </summary>
    protected abstract bool LicenseChecking(int connectionID,
        string deviceType, int customerNumber);

    /// <summary>
    /// Called only after the feed count is known to be positive, and before the feedsData array is
    /// recreated.
    /// </summary>
    protected abstract void PolicyManagerHandleDevice(int customerNumber,
        int connectionID, int numberOfFeeds);

    /// <summary>
    /// The feed argument is the zero-based position of the Feed element in the status, which is
    /// also the index into deviceData.feedsData.
    /// </summary>
    protected abstract void PolicyManagerUpdateFeedData(int customerNumber,
        int connectionID, int feed);

    /// <summary>
    /// Called for every feed on every status, but only when the device did not report MSF list
    /// support.
    /// </summary>
    protected abstract void CheckMSFConsistency(int ConnectionID, int feed,
        XmlElement xmlel);

    /// <summary>
    /// No caller in this class looks at the returned flag, so a failed send goes unnoticed here.
    /// </summary>
    protected abstract bool SendInformation(int connectionID, byte[] byteMsg);

    /// <summary>
    /// Each MsfInfo returned becomes one GetMSFMsg request; if no feed yields any entry,
    /// HandleMSFListFromDevice marks the device Registered.
    /// </summary>
    protected abstract IEnumerable<MsfInfo> HandleMSFListFromDeviceDealWithOneEntry(
        XmlNode feedNode, int customerNumber, int feedNum);

    public abstract bool OnUnregister(int connectionID, string str);

    /// <summary>
    /// Sends the local wall-clock time, split into second, minute, hour, day, month and year
    /// elements. OnStatus calls this after its main processing when the status carried
    /// RequestTimeStamp equal to 1.
    /// </summary>
    protected virtual void SendTimeStamp(int connectionID) {
      // The time is read once, so all six fields describe the same instant; reading DateTime.Now
      // per field could mix values across a minute or day boundary.
      DateTime dtCurrentTime = DateTime.Now;

      string strXml;
      using (XmlBuilder xml = new XmlBuilder()) {
        xml.XML_DECLARATION();
        xml.XML_BEGIN_TAG("TimeStamp");
        xml.XML_LINE("Sec", dtCurrentTime.Second.ToString());
        xml.XML_LINE("Min", dtCurrentTime.Minute.ToString());
        xml.XML_LINE("Hour", dtCurrentTime.Hour.ToString());
        xml.XML_LINE("Day", dtCurrentTime.Date.Day.ToString());
        xml.XML_LINE("Month", dtCurrentTime.Date.Month.ToString());
        xml.XML_LINE("Year", dtCurrentTime.Date.Year.ToString());
        xml.XML_END_TAG("TimeStamp");
        strXml = xml.ToXml();
      }

      // The argument order matches the other two PrepareMessage calls in this class; only the
      // command and the third argument differ.
      byte[] byteMsg = MU.PrepareMessage(
          (int)MU.enDevicesCommands.dc_TimeStampRequest, (byte)MU.enDataType.dtParameter, 199,
          strXml.Length, 0, strXml, null);

      this.SendInformation(connectionID, byteMsg);
    }

    /// <summary>
    /// Requests the device's MSF list for its customer number and then empties MsfWaitingForSync.
    /// HandleConnectedDevice calls it twice in a row.
    /// </summary>
    protected virtual void SendMSFListRequest(
        DeviceData deviceData, int connectionID) {
      MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture,
                                         "SendMSFListRequest with connectionID {0}", connectionID));
      string strXml;
      using (XmlBuilder xml = new XmlBuilder()) {
        xml.XML_BEGIN_TAG("GetDeviceMSFListMsg");
        xml.XML_LINE("SessionID", 0);
        xml.XML_BEGIN_TAG("FeedID");
        xml.XML_LINE("CustomerNumber", deviceData.customerNumber);
        xml.XML_LINE("FeedNumber", "-1");
        xml.XML_END_TAG("FeedID");
        xml.XML_LINE("MsgCategory", "All");
        xml.XML_END_TAG("GetDeviceMSFListMsg");
        strXml = xml.ToXml();
      }

      m_Logger.PrintString(this, string.Format(
                                   "SendMSFListRequest, sending request for MSF list to device {0}",
                                   deviceData.customerNumber));

      byte[] byteMsg = MU.PrepareMessage(
          (int)MU.enDevicesCommands.dc_GetMSFListMsg, (byte)MU.enDataType.dtParameter,
          deviceData.customerNumber,
          strXml.Length, 0, strXml, null);

      SendInformation(connectionID, byteMsg);

      // The list is cleared after the send, so IDs left over from an earlier sync do not remain.
      // The lock is needed because HandleMSFListFromDevice and SendOneMSFRequestToDevice touch the
      // same list.
      lock (deviceData.MsfWaitingForSync) {
        deviceData.MsfWaitingForSync.Clear();
      }
    }

    /// <summary>
    /// Reads the device-level header of a status. Type, customer number, default video size, the
    /// timestamp request and MSF list support go to the out parameters. Zoom, multi-MSF,
    /// alarm-dependency and side-view flags and the version go straight into deviceData. Every out
    /// parameter is assigned on each path that returns normally.
    /// </summary>
    protected virtual void ParseOnStatusXml(
        DeviceData deviceData, XmlDocument xmlDoc,
        out string deviceType, out string deviceSubType,
        out int customerNumber, out int defaultVideoX, out int defaultVideoY,
        out bool reqTimeStamp, out bool isMsfUploadSupport) {
      XmlNodeList xmlNodesList = xmlDoc.GetElementsByTagName("DeviceType");
      // DeviceType and CustomerNumber are required: if either element is missing, indexing the
      // empty list yields null and the dereference throws. OnStatus catches that, logs it and
      // still returns ecOK.
      deviceType = xmlNodesList[0].FirstChild.Value.Trim();

      xmlNodesList = xmlDoc.GetElementsByTagName("SubDeviceType");
      // A missing SubDeviceType becomes the literal "None" rather than an empty string.
      if (xmlNodesList.Count > 0) {
        deviceSubType = xmlNodesList[0].FirstChild.Value.Trim();
      }
      else {
        deviceSubType = "None";
      }

      xmlNodesList = xmlDoc.GetElementsByTagName("CustomerNumber");
      // Convert.ToInt32 throws on non-numeric text, with the same outcome as a missing element.
      customerNumber = Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());

      xmlNodesList = xmlDoc.GetElementsByTagName("VideoSizeX");
      defaultVideoX = (xmlNodesList.Count == 0)
                      ? BWHandlerBase.s_DefaultX
                      : Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());

      xmlNodesList = xmlDoc.GetElementsByTagName("VideoSizeY");
      defaultVideoY = (xmlNodesList.Count == 0)
                      ? BWHandlerBase.s_DefaultY
                      : Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());

      xmlNodesList = xmlDoc.GetElementsByTagName("RequestTimeStamp");
      // Only the integer 1 requests a timestamp: "2" gives false and non-numeric text such as
      // "yes" throws.
      reqTimeStamp = (xmlNodesList.Count == 0)
                     ? false
                     : Convert.ToInt32(xmlNodesList[0].FirstChild.InnerText.Trim()) == 1;

      xmlNodesList = xmlDoc.GetElementsByTagName("ZoomSupport");
      // ZoomSupport and MultiMSFSupported are written only when present, so a status that omits
      // them keeps the earlier values. The alarm flags below are instead reset to false whenever
      // their tag is absent.
      if (xmlNodesList.Count != 0) {
        deviceData.zoomEnabled = (xmlNodesList[0].FirstChild.Value.Trim().ToUpper()
                                  == "Yes".ToUpper());
      }

      xmlNodesList = xmlDoc.GetElementsByTagName("MultiMSFSupported");
      if (xmlNodesList.Count != 0) {
        deviceData.isMultipeMsf =
            (xmlNodesList[0].FirstChild.Value.Trim().ToUpper() == "Yes".ToUpper());
      }

      xmlNodesList = xmlDoc.GetElementsByTagName("AlarmDependencySupport");
      // Any value other than "Yes", compared without regard to case, and also a missing element,
      // sets the flag false, so each status fully overwrites it.
      if (xmlNodesList.Count > 0
          && string.Equals(xmlNodesList[0].InnerText.Trim(), "Yes", StringComparison.OrdinalIgnoreCase)) {
        deviceData.DependencySupport = true;
      }
      else {
        deviceData.DependencySupport = false;
      }
      xmlNodesList = xmlDoc.GetElementsByTagName("AlarmDependencySupportV2");
      if (xmlNodesList.Count > 0
          && string.Equals(xmlNodesList[0].InnerText.Trim(), "Yes", StringComparison.OrdinalIgnoreCase))  {
        deviceData.DependencySupportV2 = true;
      }
      else {
        deviceData.DependencySupportV2 = false;
      }
      xmlNodesList = xmlDoc.GetElementsByTagName("AlarmPeopleCountingSideViewSupport");
      if (xmlNodesList.Count > 0
          && string.Equals(xmlNodesList[0].InnerText.Trim(), "Yes", StringComparison.OrdinalIgnoreCase)) {
        deviceData.PeopleCountingSideViewSupport = true;
      }
      else  {
        deviceData.PeopleCountingSideViewSupport = false;
      }

      xmlNodesList = xmlDoc.GetElementsByTagName("MSFListSupport");
      // The comparison ignores case, so uppercasing "Yes" changes nothing; for example "yes",
      // "YES" and "Yes" all set isMsfUploadSupport.
      if (xmlNodesList.Count > 0
          && string.Equals(xmlNodesList[0].InnerText.Trim(), "Yes".ToUpper(), StringComparison.OrdinalIgnoreCase)) {
        isMsfUploadSupport = true;
      }
      else  {
        isMsfUploadSupport = false;
      }

      // The version is parsed last, so a failure in any earlier field leaves deviceData.version at
      // its previous value.
      ParseVersionNumber(deviceData, xmlDoc);
    }

    /// <summary>
    /// Processes one status message. It can return ecNoSuchDevice, ecLicensing or ecNoDeviceFeeds.
    /// Any exception after the device lookup is caught and logged, and the result is still ecOK.
    /// The steps run in this order: header, license, array rebuild if Connected, RTSP flag, audio
    /// channels, relays, feeds, the MSF request if still Connected, and first-connection
    /// bookkeeping. The timestamp is sent last.
    /// </summary>
    public virtual int OnStatus(int connectionID, XmlDocument xmlDoc) {
      MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture,
                                         "BWHandler OnStatus with connectionID {0}", connectionID));
      int customerNumber = -1;
      int numOfRelays = 0;
      string deviceType = string.Empty;

      string deviceSubType = string.Empty;
      bool isMSFUploadSupport = false;
      bool forceTimeStamp = false;
      bool isRtspEnabled = false;
      bool isRelayActive = false;

      bool isRegistered = false;
      int defaultVideoX = 0;
      int defaultVideoY = 0;

      DeviceData deviceData = m_IGetDevicesData.GetDeviceDataAtIndex(connectionID, true);
      if (deviceData == null) {
        return (int)MU.enErrorCode.ecNoSuchDevice;
      }

      try {
        ParseOnStatusXml(deviceData, xmlDoc, out deviceType, out deviceSubType,
                         out customerNumber, out defaultVideoX, out defaultVideoY,
                         out forceTimeStamp, out isMSFUploadSupport);

        if (!LicenseChecking(connectionID, deviceType, customerNumber)) {
          return (int)MU.enErrorCode.ecLicensing;
        }

        // Only a status arriving in Connected state rebuilds feedsData, the audio arrays,
        // relayData and supportedAlarms, and isRegistered is set only on this path. Later statuses
        // reuse those arrays and report differences against them.
        if (deviceData.State == DeviceState.Connected) {
          // A false result means the device reported no feeds and ParseStatusMessageFeedStatus has
          // already stopped its service.
          if (!ParseStatusMessageFeedStatus(deviceData, connectionID, xmlDoc, customerNumber)) {
            return (int)MU.enErrorCode.ecNoDeviceFeeds;
          }

          ParseStatusMessageAudio(deviceData, xmlDoc);

          numOfRelays = ParseStatusMessageRelay(deviceData, xmlDoc, out isRelayActive);
          ParseStatusMessageSupportedAlarms(deviceData, xmlDoc);
          RemoveInvalidEntries(connectionID);
          isRegistered = true;
        }
        else {
          // Feeding back the stored relay count and active flag means OnActiveOrChangedRelay sees
          // no change in the active flag, yet it still updates the individual relay statuses.
          numOfRelays = deviceData.numberOfRelays;
          isRelayActive = deviceData.relayActive;
        }

        // The RTSP flag is read only for the two device types checked here; every other type
        // leaves isRtspEnabled false, and UpdateFeedStatus copies that onto every feed.
        string dt = deviceData.deviceTypeStr;
        if (dt.Equals(MU.ManagerDeviceTypeNames[(int)MU.enDevicesType.dt_Pelco], StringComparison.OrdinalIgnoreCase)
            || dt.Equals(MU.ManagerDeviceTypeNames[(int)MU.enDevicesType.dt_PelcoRTSP], StringComparison.OrdinalIgnoreCase)) {
          XmlNodeList rtspSupportedFlagNode = xmlDoc.GetElementsByTagName("RTSPSupported");
          if (rtspSupportedFlagNode.Count > 0) {
            isRtspEnabled = string.Equals((rtspSupportedFlagNode[0].InnerText.Trim()), "Yes",
                                          StringComparison.OrdinalIgnoreCase);
          }
        }

        // Runs on every status, but it only changes channels when the speaker or mic counts set by
        // ParseStatusMessageAudio are positive.
        OnUpdateAudioChannelData(deviceData, xmlDoc, customerNumber);

        OnActiveOrChangedRelay(
            deviceData, connectionID, xmlDoc, numOfRelays, isRelayActive);

        this.UpdateFeedStatus(deviceData, connectionID, xmlDoc, customerNumber, isMSFUploadSupport,
                              isRtspEnabled,
                              defaultVideoX, defaultVideoY);

        // The state is checked again after the update passes, because UpdateFeedStatus and its
        // hooks run in between.
        if (deviceData.State == DeviceState.Connected) {
          HandleConnectedDevice(deviceData, connectionID, isMSFUploadSupport);
        }

        // True only when the Connected branch above completed, so the first-connection bookkeeping
        // runs at most once per rebuild.
        if (isRegistered) {
          HandleNewConnection(deviceData, connectionID);
        }
      }
      catch (Exception e) {
        // Any exception skips the remaining steps for this status, yet the method still reports
        // ecOK.
        m_Logger.PrintString(this, string.Format(CultureInfo.InvariantCulture,
                                                 "BWScanner status error in {0} : {1}", e.Message,
                                                 e.StackTrace));
      }

      // This sits outside the try block, so a failure after RequestTimeStamp was parsed still
      // sends the timestamp. The early returns for licensing and feed count skip it.
      if (forceTimeStamp) {
        SendTimeStamp(connectionID);
      }

      return (int)MU.enErrorCode.ecOK;
    }

    /// <summary>
    /// Turns an underscore-separated version into a double built from the first two parts. For
    /// example "4_3" gives 4.3, and "4_3_7" also gives 4.3. "4" has too few parts and "a_b" does
    /// not parse, so both return defaultValue. "4_10" becomes "4.10", which is 4.1.
    /// </summary>
    public static double GetVersion(string version, double defaultValue) {
      if (string.IsNullOrEmpty(version)) {
        return defaultValue;
      }

      string[] parts = version.Split('_');
      if (parts.Length < 2) {
        return defaultValue;
      }

      string doubleValue = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", parts[0],
                                         parts[1]);

      double d;
      if (!(double.TryParse(doubleValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d))) {
        return defaultValue;
      }

      return d;
    }

    /// <summary>
    /// With no VersionNumber element the version becomes s_BaseVersion; an unparsable value falls
    /// back to the same base through GetVersion.
    /// </summary>
    protected virtual void ParseVersionNumber(DeviceData deviceData, XmlDocument xmlDoc) {
      XmlNodeList xmlNodesList = xmlDoc.GetElementsByTagName("VersionNumber");
      if (xmlNodesList.Count == 0) {
        deviceData.version = BWHandlerBase.s_BaseVersion;
      }
      else {
        deviceData.version = GetVersion(
            xmlNodesList[0].InnerText.Trim(), BWHandlerBase.s_BaseVersion);
      }
    }

    /// <summary>
    /// Allocates the per-feed and IO-feed arrays from NumberOfFeeds and NumberOfIO, which both
    /// default to 0 when absent, then fills the IO statuses. It returns false and stops the device
    /// service when there are no feeds.
    /// </summary>
    protected virtual bool ParseStatusMessageFeedStatus(DeviceData deviceData,
        int connectionID, XmlDocument xmlDoc, int customerNumber) {
      XmlNodeList xmlNodesList = xmlDoc.GetElementsByTagName("NumberOfFeeds");
      int numberOfFeeds = 0;
      int numberOfIOFeeds = 0;

      if (xmlNodesList.Count != 0) {
        numberOfFeeds = Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());
      }

      xmlNodesList = xmlDoc.GetElementsByTagName("NumberOfIO");
      if (xmlNodesList.Count != 0) {
        numberOfIOFeeds = Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());
      }

      deviceData.numberOfFeeds = numberOfFeeds;

      // The count is stored before this check, so a rejected device is left with numberOfFeeds at
      // 0 or negative and its old feedsData untouched.
      if (numberOfFeeds <= 0) {
        m_Logger.PrintString(this, "scanner has no feeds, sacnner connection rejected");
        deviceData.StopService("Rejected");
        return false;
      }

      PolicyManagerHandleDevice(customerNumber, connectionID, numberOfFeeds);

      // The array is replaced, not resized, so every feed starts from these markers and FeedData's
      // defaults. The first UpdateFeedStatus pass therefore reports as changes any nickname or
      // size that differs from those defaults.
      deviceData.feedsData = new FeedData[numberOfFeeds];
      for (int i = 0; i < numberOfFeeds; i++) {
        deviceData.feedsData[i] = new FeedData();
        deviceData.feedsData[i].status = enFeedStatus.Unknown;
        // 255 is the same marker UpdateFeedStatus writes for any feed whose CameraType is not
        // IDVR.
        deviceData.feedsData[i].feedType = 255;
        deviceData.feedsData[i].systemIP = string.Empty;
        deviceData.feedsData[i].systemChannelNumber = 0;
        deviceData.feedsData[i].fCifSupport = false;
        deviceData.feedsData[i].isMsfConsistent = true;
      }

      deviceData.numberOfIOFeeds = numberOfIOFeeds;
      // New IO entries start false; only IOFeed elements with a valid IONumber change them.
      deviceData.IOFeedsStatus = new bool[numberOfIOFeeds];
      xmlNodesList = xmlDoc.GetElementsByTagName("IOFeed");
      for (int i = 0; i < xmlNodesList.Count; i++) {
        // IONumber is one-based. For example, with NumberOfIO 2, IONumber 1 writes index 0 and
        // IONumber 3 is skipped. A missing IONumber or Status child throws and ends the whole
        // OnStatus pass.
        XmlNodeList xmlIONodesList = ((XmlElement)xmlNodesList[i]).GetElementsByTagName("IONumber");
        int ioNumber = Convert.ToInt32(xmlIONodesList[0].FirstChild.InnerText);
        if (ioNumber < 1 || ioNumber > deviceData.IOFeedsStatus.Length) {
          continue;
        }

        xmlIONodesList = ((XmlElement)xmlNodesList[i]).GetElementsByTagName("Status");
        // 0 means inactive and any other integer means active.
        if (Convert.ToInt32(xmlIONodesList[0].FirstChild.InnerText) == 0) {
          deviceData.IOFeedsStatus[ioNumber - 1] = false;
        }
        else {
          deviceData.IOFeedsStatus[ioNumber - 1] = true;
        }
      }

      return true;
    }

    /// <summary>
    /// Called only on the Connected path, after feeds, audio, relays and alarms have been rebuilt.
    /// </summary>
    private void RemoveInvalidEntries(int connectionID) {
      NodeArrayUtilities.RemoveInvalidEntries(m_IGetDevicesData, connectionID);
    }
    /// <summary>
    /// Applies the speaker and mic channel elements to the matching arrays. A direction's elements
    /// are ignored unless that direction has a positive channel count from an earlier
    /// ParseStatusMessageAudio.
    /// </summary>
    protected virtual void OnUpdateAudioChannelData(DeviceData deviceData,
                                                    XmlDocument xmlDoc,
                                                    int customerNumber) {
      XmlNodeList audioChanIdNode;
      XmlElement el;

      if (deviceData.numberOfAudioSpeakers > 0) {
        audioChanIdNode = xmlDoc.GetElementsByTagName("AudioDeviceSpeakerChannel");
        foreach (XmlNode node in audioChanIdNode) {
          el = (XmlElement)node;
          UpdateChanData(ref deviceData.audioSpeakerChanData,
                         el,
                         customerNumber,
                         MU.enChannelType.speaker.ToString());
        }
      }
      if (deviceData.numberOfAudioMics > 0) {
        audioChanIdNode = xmlDoc.GetElementsByTagName("AudioDeviceMicChannel");
        foreach (XmlNode node in audioChanIdNode) {
          el = (XmlElement)node;
          UpdateChanData(ref deviceData.audioMicChanData,
                         el,
                         customerNumber,
                         MU.enChannelType.microphone.ToString());
        }
      }
    }

    /// <summary>
    /// Updates one audio channel from its element. The channel number is one-based, and a null
    /// array or out-of-range number is ignored. Status and nickname are compared separately, and
    /// one SendAudioChannelChanged carries both current values if either changed.
    /// </summary>
    protected virtual void UpdateChanData(
        ref AudioChanData[] audioChanData,
        XmlElement el,
        int customerNumber,
        string direction) {
      bool broadcastOut = false;
      XmlNodeList audioChanNode = el.GetElementsByTagName("AudioChannelNumber");

      int chanNum = Convert.ToInt32(audioChanNode[0].InnerText);
      if (audioChanData == null || chanNum < 1 || chanNum > audioChanData.Length) {
        return;
      }

      string nickname = string.Empty;

      audioChanNode = el.GetElementsByTagName("AudioChannelStatus");
      // Enum.Parse ignores case here but throws on a name that is not in enFeedStatus, which
      // abandons the rest of OnStatus for this status.
      enFeedStatus status =
          (enFeedStatus)Enum.Parse(typeof(enFeedStatus), audioChanNode[0].InnerText, true);

      // New channels start as Unknown, so the first status that reports any other value for a
      // channel triggers a broadcast.
      if (audioChanData[chanNum-1].status != status) {
        m_Logger.PrintString(this, "audio channel " + chanNum +
                             " was " + audioChanData[chanNum-1].status +
                             " now " + status);
        audioChanData[chanNum-1].status = status;
        broadcastOut = true;
      }

      audioChanNode = el.GetElementsByTagName("AudioChannelNickname");
      // AudioChannelNickname is required; a channel element without it throws after the status
      // change has already been stored.
      nickname = audioChanNode[0].InnerText;

      if (audioChanData[chanNum-1].nickname != nickname) {
        m_Logger.PrintString(this, "audio channel " + chanNum + " nickname was " +
                                   audioChanData[chanNum-1].nickname +
                                   " now " + nickname);
        audioChanData[chanNum-1].nickname = nickname;
        broadcastOut = true;
      }

      if (broadcastOut) {
        m_ICortexHandler.SendAudioChannelChanged(customerNumber, chanNum, status, nickname,
                                                 direction);
      }
    }

    /// <summary>
    /// Replaces supportedAlarms with the Type values under the first SupportedAlarms element, or
    /// with an empty array when there is none, so it is never left null by this method.
    /// </summary>
    protected virtual void ParseStatusMessageSupportedAlarms(
      DeviceData deviceData, XmlDocument xmlDoc) {
      XmlNodeList xmlNodesList = xmlDoc.GetElementsByTagName("SupportedAlarms");
      if (xmlNodesList.Count != 0) {
        XmlNodeList xmlAlarmsList = ((XmlElement)xmlNodesList[0]).GetElementsByTagName("Type");
        deviceData.supportedAlarms = new string[xmlAlarmsList.Count];
        for (int i = 0; i < xmlAlarmsList.Count; i++) {
          deviceData.supportedAlarms[i] = xmlAlarmsList[i].FirstChild.InnerText.Trim();
        }
      }
      else {
        deviceData.supportedAlarms = new string[0];
        m_Logger.PrintString(this, string.Format(CultureInfo.InvariantCulture,
                                                 "no supported alarms for client {0} on first status",
                                                 deviceData.name));
      }

      // AlarmsPerMSF is written only when ConcurrentAlarmsPerMSF is present; otherwise it keeps
      // its earlier value.
      xmlNodesList = xmlDoc.GetElementsByTagName("ConcurrentAlarmsPerMSF");
      if (xmlNodesList.Count != 0) {
        deviceData.AlarmsPerMSF =
            Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());
      }
    }
    
    /// <summary>
    /// Reads whether relays are active and how many there are, stores both on deviceData, and
    /// recreates relayData with every entry unknown. It returns the relay count.
    /// </summary>
    protected virtual int ParseStatusMessageRelay(
        DeviceData deviceData, XmlDocument xmlDoc, out bool isRelayActive) {
      XmlNodeList relayActiveNodes = xmlDoc.GetElementsByTagName("RelayActive");
      isRelayActive = false;
      int numOfRelays = 0;
      if (relayActiveNodes.Count != 0) {
        if (String.Equals(
            relayActiveNodes[0].FirstChild.InnerText.Trim(), "Yes", StringComparison.OrdinalIgnoreCase)) {
          isRelayActive = true;
        }
      }

      // if there are relay(s) supported read the number of relays too
      if (isRelayActive) {
        // NumOfRelays is read only when RelayActive is "Yes", so an inactive device reports 0
        // relays even if the tag is present.
        relayActiveNodes = xmlDoc.GetElementsByTagName("NumOfRelays");
        if (relayActiveNodes.Count > 0) {
          numOfRelays = Convert.ToInt32(relayActiveNodes[0].InnerText.Trim());
        }
      }

      // Assuming a maximum of 4 relays per device
      deviceData.relayData = new RelayData[4];

      deviceData.numberOfRelays = numOfRelays;
      deviceData.relayActive = isRelayActive;

      // Entries are numbered 1 to 4 with unknown status, so the first RelayOut seen for each relay
      // always differs and raises HandleRelayChanged.
      for (int i = 0; i < deviceData.relayData.Length; i++) {
        deviceData.relayData[i] = new RelayData();
        deviceData.relayData[i].relayNumber = i + 1;
        deviceData.relayData[i].status = enRelayStatus.unknown;
      }
      return numOfRelays;
    }

    /// <summary>
    /// Does nothing unless an Audio element exists. The sample and channel-count tags are then
    /// looked up across the whole document, not only under that Audio element.
    /// </summary>
    protected virtual void ParseStatusMessageAudio(DeviceData deviceData, XmlDocument xmlDoc) {
      XmlNodeList audioDeviceNodes = xmlDoc.GetElementsByTagName("Audio");
      if (audioDeviceNodes.Count == 0) {
        return;
      }

      audioDeviceNodes = xmlDoc.GetElementsByTagName("BitsPerSample");

      if (audioDeviceNodes.Count != 0) {
        deviceData.audioBPS =
            Convert.ToInt32(audioDeviceNodes[0].FirstChild.Value.Trim());
      }

      audioDeviceNodes = xmlDoc.GetElementsByTagName("SamplesPerSecond");

      if (audioDeviceNodes.Count != 0) {
        deviceData.audioSPS =
            Convert.ToInt32(audioDeviceNodes[0].FirstChild.Value.Trim());
      }

      audioDeviceNodes = xmlDoc.GetElementsByTagName("NumberOfAudioSpeakerChannels");

      if (audioDeviceNodes.Count != 0) {
        deviceData.numberOfAudioSpeakers =
            Convert.ToInt32(audioDeviceNodes[0].FirstChild.Value.Trim());
        // Channels start with an empty nickname and Unknown status, so an empty reported nickname
        // does not count as a change in UpdateChanData, but any known status does.
        deviceData.audioSpeakerChanData =
            new AudioChanData[deviceData.numberOfAudioSpeakers];
        for (int i = 0; i < deviceData.numberOfAudioSpeakers; i++) {
          deviceData.audioSpeakerChanData[i] = new AudioChanData();
          deviceData.audioSpeakerChanData[i].chanNumber = i + 1;
          deviceData.audioSpeakerChanData[i].nickname = string.Empty;
          deviceData.audioSpeakerChanData[i].status = enFeedStatus.Unknown;
        }
      }

      audioDeviceNodes = xmlDoc.GetElementsByTagName("NumberOfAudioMicChannels");

      if (audioDeviceNodes.Count != 0) {
        deviceData.numberOfAudioMics =
            Convert.ToInt32(audioDeviceNodes[0].FirstChild.Value.Trim());
        deviceData.audioMicChanData =
            new AudioChanData[deviceData.numberOfAudioMics];
        for (int i = 0; i < deviceData.numberOfAudioMics; i++) {
          deviceData.audioMicChanData[i] = new AudioChanData();
          deviceData.audioMicChanData[i].chanNumber = i + 1;
          deviceData.audioMicChanData[i].nickname = string.Empty;
          deviceData.audioMicChanData[i].status = enFeedStatus.Unknown;
        }
      }
    }

    /// <summary>
    /// Handles the device's MSF list reply. It asks the subclass which MSFs each feed needs and
    /// requests each one. The device becomes Registered when the reply lists no feeds or no MSF
    /// needs fetching.
    /// </summary>
    public virtual void HandleMSFListFromDevice(int connectionID, XmlDocument xmlDoc) {
      MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture,
                                         "HandleMSFListFromDevice with connectionID {0}",
                                         connectionID));
      bool isEmpty = true;
      DeviceData deviceData = m_IGetDevicesData.GetDeviceDataAtIndex(
                                  connectionID, true);
      if (deviceData == null) {
        return;
      }

      int customerNumber = deviceData.customerNumber;

      XmlNodeList xmlNodesList = xmlDoc.GetElementsByTagName("FeedNumber");

      m_Logger.PrintString(this,
                           "HandleMSFListFromDevice, Parsing MSF list from device and comparing to backup MSFs");

      // No FeedNumber anywhere in the reply is treated as an empty list, and the device registers
      // at once.
      if (xmlNodesList.Count == 0) {
        m_Logger.PrintString(this, "HandleMSFListFromDevice, msf list is empty");
        m_Logger.PrintString(this, string.Format("Customer {0} Registered, No Msf diff with device",
                                                 deviceData.customerNumber));

        deviceData.State = DeviceState.Registered;
      }
      else {
        // feeds may call each other while processing this call
        lock (deviceData.MsfWaitingForSync) {
          // Cleared before the loop, so afterwards the list holds only the IDs requested in this
          // pass.
          deviceData.MsfWaitingForSync.Clear();
        }

        XmlNodeList feedNodes = xmlDoc.GetElementsByTagName("Feed");

        foreach (XmlNode feedIDNode in feedNodes) {
          int feedNum = -1;

          // Each feed is parsed inside its own try block, so one bad feed is logged with feedNum
          // still -1 if its number was never read, and the other feeds carry on.
          try {
            XmlNode feedNumberNode = feedIDNode.SelectSingleNode("FeedID");
            if (feedNumberNode == null) {
              // Feed elements without a FeedID child are skipped without any log entry.
              continue;
            }
            XmlNode feedID = feedNumberNode.SelectSingleNode("FeedNumber");
            // A missing FeedNumber under FeedID, or non-numeric text, throws here and is caught
            // below.
            feedNum = Int32.Parse(feedID.InnerText);

            IEnumerable<CortexAPILib.CrtxApiTypes.MsfInfo> toBeUpdated = HandleMSFListFromDeviceDealWithOneEntry(feedIDNode, customerNumber, feedNum);

            foreach (MsfInfo msfI in toBeUpdated) {
              // isEmpty flips only when at least one request is sent. Each request also moves the
              // device to SyncMsf.
              isEmpty = false;
              SendOneMSFRequestToDevice(deviceData, connectionID, customerNumber, msfI);
            }
          }
          catch (Exception) {
            m_Logger.PrintString(this, string.Format(
                                   "HandleMSFListFromDevice error parsing on feed {0}/{1}",
                                   customerNumber, feedNum));
          }
        }

        // When requests went out, the state is left at SyncMsf as set by SendOneMSFRequestToDevice
        // rather than Registered.
        if (isEmpty) {
          m_Logger.PrintString(this,
                               string.Format("Customer {0} Registered, No Msf diff with device",
                                             deviceData.customerNumber));


          deviceData.State = DeviceState.Registered;
        }
      }
    }

    /// <summary>
    /// Applies a change in the active flag and per-relay on/off statuses. It raises
    /// HandleRelayChanged for each relay that changed and one scanner event when the active flag
    /// flipped.
    /// </summary>
    protected virtual void OnActiveOrChangedRelay(DeviceData deviceData,
        int connectionID, XmlDocument xmlDoc,
        int numOfRelays, bool relayActive) {
      bool changed = false;
      // The relay count is updated only together with a flip of the active flag.
      if (deviceData.relayActive != relayActive) {
        changed = true;
        deviceData.relayActive = relayActive;
        deviceData.numberOfRelays = numOfRelays;
        // UI will be updated from CortexApi
      }

      if (relayActive) {
        // go through the node and update the statuses
        XmlNodeList relayOutNodes = xmlDoc.GetElementsByTagName("RelayOut");

        // At most min(numOfRelays, RelayOut count) elements are read, in document order. For
        // example, with numOfRelays 2 and three RelayOut elements, only the first two are used,
        // whatever their Number values are.
        for (int i = 0; i < Math.Min(numOfRelays, relayOutNodes.Count); i++) {
          XmlElement el = (XmlElement)relayOutNodes[i];
          XmlNodeList num = el.GetElementsByTagName("Number");

          int relayNo = Convert.ToInt32(num[0].InnerText.Trim());
          // Relay numbers are one-based and bounded by relayData.Length, which
          // ParseStatusMessageRelay fixes at 4.
          if (deviceData.relayData == null || relayNo < 1 || relayNo > deviceData.relayData.Length) {
            continue;
          }
          // UI will be updated from CortexApi
          XmlNodeList relayStatus = el.GetElementsByTagName("RelayStatus");

          deviceData.relayData[relayNo - 1].relayNumber = relayNo;
          enRelayStatus status = enRelayStatus.off;
          // Any text other than "on", compared without regard to case, is taken as off.
          if (String.Equals(relayStatus[0].InnerText, enRelayStatus.on.ToString(),
              StringComparison.OrdinalIgnoreCase)) {
            status = enRelayStatus.on;
          }

          if (deviceData.relayData[relayNo - 1].status != status) {
            deviceData.relayData[relayNo - 1].status = status;
            m_ICortexHandler.HandleRelayChanged(deviceData, connectionID, relayNo, status);
          }
        }
      }

      if (changed) { // tell the world about us - inform csi bridge (which alerts CCM)
        m_ICortexHandler.HandleScannerAddedRemovedEvent(deviceData, connectionID, true, false);
      }
    }

    // parsing presets 
    public static bool ParsingPresetFeed(XmlElement xmlElement,
                                         DeviceData deviceData,
                                         FeedData feedData,
                                         string changedDescription) {
      // Sets a feed's preset count from its device type and version, then lets
      // NumberOfSceneSwitchSupported override it, and reads the multi-preset flag and current
      // preset scene. It returns true only when the tag-driven count, the multi-preset flag or the
      // current preset differs from the stored value. A change made by the type and version
      // defaults alone does not set the result.
      bool hasChanged = false;
      //set default values for ND2 and E2 devices
      //Note: tag NumberOfSceneSwitchSupported set to 0 on ND2 and E2 devices if preset feature is disable for
      // First Cortex 4.2(MST 6.2) release supported versions at the point ND2 and E2 release (MST 6.1) only NumberOfPresets was 
      //hard-coded
      if (deviceData.deviceTypeStr.Equals(MU.ManagerDeviceTypeNames[(int)MU.enDevicesType.dt_Pelco], //E2
                                 StringComparison.OrdinalIgnoreCase) ||
          deviceData.deviceTypeStr.Equals(MU.ManagerDeviceTypeNames[(int)MU.enDevicesType.dt_PelcoRTSP], //ND2
                                 StringComparison.OrdinalIgnoreCase))
      {
        //MST 6.2 first beta release version 
        if (deviceData.version < 4.3)
        {
          // For example, version 4.2 gives 0 presets and version 4.3 or above gives 4.
          feedData.NumberOfPresetsOnFeed = 0;
        }
        else
        {
          //MST 6.2 first beta release version or higher versions, tag NumberOfSceneSwitchSupported is optional
          //tag NumberOfSceneSwitchSupported is in the device response by default 
          //tag NumberOfSceneSwitchSupported can be disable if ND2/E2 device doesn't support "try a preset" 
          //set default presets to 4.
          feedData.NumberOfPresetsOnFeed = 4;
        }
      }
      else if (deviceData.deviceTypeStr.Equals(MU.ManagerDeviceTypeNames[(int)MU.enDevicesType.dt_PTZ],
                                     StringComparison.OrdinalIgnoreCase))
      {
        //MST 6.1 release 
        if (deviceData.version < 3)
        {
          // The threshold for this type is 3: version 2.4, the base default, gives 0. Other device
          // types keep whatever count the feed already had.
          feedData.NumberOfPresetsOnFeed = 0;
        }else{
          //MST 6.2 release or higher versions  
          //Note: tag NumberOfSceneSwitchSupported set to 4 on Orbit
          //      tag NumberOfSceneSwitchSupported is not in the response response on Orbit if preset feature is off
          feedData.NumberOfPresetsOnFeed = 4;
        }
      }

      XmlNodeList xmlNodesList = xmlElement.GetElementsByTagName("NumberOfSceneSwitchSupported");
      
      if (xmlNodesList.Count > 0)
      {
        Int32 numberOfPresetsFeed = 4;
        // TryParse sets the value to 0 on failure, but the stored count is then left unchanged, so
        // a non-numeric tag has no effect.
        if ( Int32.TryParse(xmlNodesList[0].InnerText,out numberOfPresetsFeed))
        {
          if(feedData.NumberOfPresetsOnFeed != numberOfPresetsFeed)
          {
            hasChanged = true;
            feedData.NumberOfPresetsOnFeed = numberOfPresetsFeed;
          }
        }
      }

      bool multiPresetEnabled = false;
      xmlNodesList = xmlElement.GetElementsByTagName("MultiPresetEnabled");

      //E2=> multipreset Structure    multipresetEnabled  CurrentPreset
      //Multipreset ondelete          None                Disabled
      //Multipreset on Disabled       None                Disabled
      //MultipreparationState         None                Disabled
      //Multipreset ready to start    None                Disabled
      //Multipreset Ready             Yes                 UnSet
      //Multipreset running           Yes                 UnSet

      if (xmlNodesList.Count != 0)
      {
        string multiPresetEnabledResponse = (xmlNodesList[0].FirstChild.InnerText.Trim());
        // A missing MultiPresetEnabled tag, or any value other than "yes" compared without regard
        // to case, counts as off, so omitting the tag switches a stored on state off.
        if (multiPresetEnabledResponse.ToLower().Trim() == "Yes".ToLower()) 
        {
          multiPresetEnabled = true;
        }
      }

      if (multiPresetEnabled != feedData.multipresetEnabled)
      {
        feedData.multipresetEnabled = multiPresetEnabled;
        hasChanged = true;
        if (multiPresetEnabled) {
          changedDescription += "Multiple preset was off now on ";
        }
        else
        {
          changedDescription += "Multiple preset was on now off ";
        }
      }
      // Null means the status carried no current preset scene; non-numeric text, such as a scene
      // in transition, is stored as -1.
      int? CurrentPresetOnStatusMessage = null;  
      xmlNodesList = xmlElement.GetElementsByTagName("CurrentPresetSceneNumber");
      if (xmlNodesList.Count != 0)
      {
        int strSceneNubmer = 0 ;
        if(!Int32.TryParse(xmlNodesList[0].InnerText,out strSceneNubmer))
        {
          strSceneNubmer = -1;//Unset Current Preset, e.g.MultiSceneTrasactionStarting

        }
        CurrentPresetOnStatusMessage = strSceneNubmer;
      }
      // The comparison is on nullable values: null against null is equal, while null against a
      // stored scene counts as a change and clears it.
      if (feedData.CurrentPresetOnStatusMessage != CurrentPresetOnStatusMessage)
      {
        hasChanged = true;
        feedData.CurrentPresetOnStatusMessage = CurrentPresetOnStatusMessage;
      }

      return hasChanged;
    }

    /// <summary>
    /// Applies each Feed element to feedsData by position, up to the shorter of the two. FeedNumber
    /// is stored but is not used as the index. It logs, notifies the policy manager and raises
    /// HandleFeedAddedRemovedEvent for each feed with a tracked change. feedsData must already have
    /// been allocated by ParseStatusMessageFeedStatus.
    /// </summary>
    protected virtual void UpdateFeedStatus(DeviceData deviceData, int connectionID,
        XmlDocument xmlDoc,
        int customerNumber, bool isMsfUploadSupport, bool isRtspEnabled,
        int defaultVideoX, int defaultVideoY) {
      XmlNodeList feedsData = xmlDoc.GetElementsByTagName("Feed");
      bool changed;
      // UI will be updated from CortexApi
      string changedDescription;
      XmlElement feedElement;
      XmlNodeList xmlNodesList;
      string rtspFeedUrl;
      for (int i = 0; i < feedsData.Count && i < deviceData.feedsData.Length; i++) {
        if (!isMsfUploadSupport) // make sure our MSF data is identical to the data in a 4.x scanner
        {
          CheckMSFConsistency(connectionID, i, (XmlElement)feedsData[i]);
        }
        changed = false;
        feedElement = (XmlElement)feedsData[i];
        // Text is appended to changedDescription only when a tracked field differs, and the result
        // is logged only if the feed changed.
        changedDescription = "device " + customerNumber;

        xmlNodesList = feedElement.GetElementsByTagName("FeedNumber");
        deviceData.feedsData[i].feedNumber =
            Convert.ToInt32(xmlNodesList[0].FirstChild.InnerText.Trim());
        changedDescription += " feed " + deviceData.feedsData[i].feedNumber;

        int parseSizeTo;

        xmlNodesList = feedElement.GetElementsByTagName("FeedNickname");
        // A missing nickname resets the stored one to empty without marking the feed as changed.
        if (xmlNodesList.Count == 0) {
          deviceData.feedsData[i].nickname = string.Empty;
        }
        else {
          string newNickName = xmlNodesList[0].InnerText.Trim();
          if (newNickName != deviceData.feedsData[i].nickname) {
            changed = true;
            changedDescription += " nickName was " + deviceData.feedsData[i].nickname +
                                  " now " + newNickName;
            deviceData.feedsData[i].nickname = newNickName;
          }
        }

        // Falls back to the device-level size, which itself falls back to 352x240.
        parseSizeTo = defaultVideoX;
        xmlNodesList = feedElement.GetElementsByTagName("VideoSizeX");
        if (xmlNodesList.Count != 0) {
          parseSizeTo = Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());
        }

        if (deviceData.feedsData[i].imageSizeX != parseSizeTo) {
          changed = true;
          changedDescription += " Xsize was " + deviceData.feedsData[i].imageSizeX +
                                " now " + parseSizeTo;
          deviceData.feedsData[i].imageSizeX = parseSizeTo;
        }

        parseSizeTo = defaultVideoY;
        xmlNodesList = feedElement.GetElementsByTagName("VideoSizeY");
        if (xmlNodesList.Count != 0) {
          parseSizeTo = Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());
        }

        if (deviceData.feedsData[i].imageSizeY != parseSizeTo) {
          changed = true;
          changedDescription += " Ysize was " + deviceData.feedsData[i].imageSizeY +
                                " now " + parseSizeTo;
          deviceData.feedsData[i].imageSizeY = parseSizeTo;
        }

        // Brightness, contrast and color are overwritten on every status, defaulting to 0, and are
        // never counted as changes.
        xmlNodesList = feedElement.GetElementsByTagName("Brightness");
        if (xmlNodesList.Count != 0) {
          deviceData.feedsData[i].brightness =
              Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());
        }
        else {
          deviceData.feedsData[i].brightness = 0;
        }

        xmlNodesList = feedElement.GetElementsByTagName("Contrast");
        if (xmlNodesList.Count != 0) {
          deviceData.feedsData[i].contrast =
              Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());
        }
        else {
          deviceData.feedsData[i].contrast = 0;
        }

        xmlNodesList = feedElement.GetElementsByTagName("Color");
        if (xmlNodesList.Count != 0) {
          deviceData.feedsData[i].color = Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());
        }
        else {
          deviceData.feedsData[i].color = 0;
        }

        if (BWHandlerBase.ParsingPresetFeed((XmlElement)feedsData[i], deviceData, deviceData.feedsData[i], changedDescription))
        {
          changed = true;
        }

        // The RTSP flag and URL are refreshed on every status but not tracked as changes.
        deviceData.feedsData[i].IsRTSPEnabled = isRtspEnabled;

        rtspFeedUrl = string.Empty;
        xmlNodesList = feedElement.GetElementsByTagName("FeedVideoURL");
        if (xmlNodesList.Count > 0) {
          rtspFeedUrl = xmlNodesList[0].InnerText;
        }
        deviceData.feedsData[i].rtspFeedUrl = rtspFeedUrl;
        bool val = false;
        xmlNodesList = feedElement.GetElementsByTagName("FCIF_SUPPORT");
        if (xmlNodesList.Count > 0) {
          // Unlike the other Yes/No flags, this match is case-sensitive: "yes" leaves 4CIF support
          // off.
          if (xmlNodesList[0].InnerText == "Yes") {
            val = true;
          }
        }
        if (deviceData.feedsData[i].fCifSupport != val) {
          changedDescription += " 4Cif support was " +
                                deviceData.feedsData[i].fCifSupport +
                                " now " + val;
          changed = true;
          deviceData.feedsData[i].fCifSupport = val;
        }

        xmlNodesList = feedElement.GetElementsByTagName("CameraType");
        // The type is reset to 255 on every status. An IDVR feed sets 2 and must also carry
        // VideoSourceIP and VideoSourceChannelNumber, or the pass throws.
        deviceData.feedsData[i].feedType = 255;
        if (xmlNodesList.Count != 0) {
          if (xmlNodesList[0].FirstChild.Value.Trim() == "IDVR") {
            deviceData.feedsData[i].feedType = 2;

            xmlNodesList = feedElement.GetElementsByTagName("VideoSourceIP");
            string val2 = xmlNodesList[0].FirstChild.Value.Trim();
            if (deviceData.feedsData[i].systemIP != val2) {
              changedDescription += " systemIP was " + deviceData.feedsData[i].systemIP +
                                    " now " + val2;
              changed = true;
              deviceData.feedsData[i].systemIP = val2;
            }
            xmlNodesList = feedElement.GetElementsByTagName("VideoSourceChannelNumber");
            int parseNumTo = Convert.ToInt32(xmlNodesList[0].FirstChild.Value.Trim());

            if (deviceData.feedsData[i].systemChannelNumber != parseNumTo) {
              changedDescription += " systemChannelNumber was " +
                                    deviceData.feedsData[i].systemChannelNumber +
                                    " now " + parseNumTo;
              changed = true;
              deviceData.feedsData[i].systemChannelNumber = parseNumTo;
            }
          }
        }

        enFeedStatus status = enFeedStatus.Unknown;
        xmlNodesList = feedElement.GetElementsByTagName("Status");
        // Every feed must have a Status element, or the dereference throws. An unrecognised name
        // falls back to Unknown instead of throwing.
        string val3 = xmlNodesList[0].FirstChild.Value.Trim();
        try {
          status = (enFeedStatus)Enum.Parse(typeof(enFeedStatus), val3, true);
        }
        catch {
          status = enFeedStatus.Unknown;
        }

        if (status != deviceData.feedsData[i].status) {
          // Only transitions into or out of Disconnected or PresetMismatch are reported; a move
          // between other statuses is stored silently.
          if (status == enFeedStatus.Disconnected ||
              status == enFeedStatus.PresetMismatch ||
              deviceData.feedsData[i].status == enFeedStatus.Disconnected ||
              deviceData.feedsData[i].status == enFeedStatus.PresetMismatch) {
            changedDescription += " FeedStatus was " + deviceData.feedsData[i].status +
                                  " now " + status.ToString();
            changed = true;
          }

          deviceData.feedsData[i].status = status;
        }

        // Defaults to on; only the text "No", compared without regard to case, turns it off.
        bool act4Sys = true;
        xmlNodesList = feedElement.GetElementsByTagName("Relay4System");
        if (xmlNodesList.Count != 0) {
          string lockOnTrackingText = xmlNodesList[0].FirstChild.InnerText.Trim();
          if (lockOnTrackingText.ToLower().Trim() == "No".ToLower())
            act4Sys = false;
        }

        if (act4Sys != deviceData.feedsData[i].activateRelay4System) {
          deviceData.feedsData[i].activateRelay4System = act4Sys;
          changed = true;

          if (act4Sys) {
            changedDescription += "activateRelay4System was off now on ";
          }
          else {
            changedDescription += "activateRelay4System was on now off ";
          }
        }

        // The policy manager is not told about changes to a feed whose new status is Disconnected,
        // but the feed event below is still raised for it.
        if (changed && (status != enFeedStatus.Disconnected)) {
          PolicyManagerUpdateFeedData(customerNumber, connectionID, i);
        }

        if (changed) {
          m_Logger.PrintString(this, changedDescription);
          changedDescription = string.Empty;

          m_ICortexHandler.HandleFeedAddedRemovedEvent(deviceData, deviceData.feedsData[i]);
        }
      }
    }

    /// <summary>
    /// Only for devices reporting MSF list support: it sets FirstStatus and sends the list request
    /// twice, each after a one-second pause. That blocks the calling thread, and with it OnStatus,
    /// for about two seconds.
    /// </summary>
    protected virtual void HandleConnectedDevice(
        DeviceData deviceData, int connectionID, bool isMsfUploadSupport) {
      if (isMsfUploadSupport) {
        m_Logger.PrintString(this,
                             "OnStatus, first status from device indicates Ver4 or greater device. Query MSFs from device");
        deviceData.State = DeviceState.FirstStatus;

        System.Threading.Thread.Sleep(1000);

        SendMSFListRequest(deviceData, connectionID);

        System.Threading.Thread.Sleep(1000);

        SendMSFListRequest(deviceData, connectionID);
      }
    }
    protected virtual void HandleNewConnection(
        DeviceData deviceData, int connectionID) {
          // The flag is set the first time and left unchanged afterwards, so the debug line is
          // written once per connection.
          if (deviceData.disconnectMesageSent) {}
          else {
            deviceData.disconnectMesageSent = true;
            MU.OutputDebugString("ScannerAddedRemoved - disconnectMesageSent set to true for " +
                                 connectionID);
          }
    }
    /// <summary>
    /// Requests one MSF, named by category, hex name, feed and preset. It then moves the device to
    /// SyncMsf and records the MSF ID in MsfWaitingForSync under the same lock used by the other
    /// two users of that list.
    /// </summary>
    protected virtual void SendOneMSFRequestToDevice(DeviceData deviceData,
        int connectionID, int customerNumber, MsfInfo msfI) {
      MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture,
                                         "SendOneMSFRequestToDevice {0}", connectionID));
      string strXml;
      using (XmlBuilder xml = new XmlBuilder()) {
        xml.XML_DECLARATION();
        xml.XML_BEGIN_TAG("GetMSFMsg");
        xml.XML_LINE("SessionID", 0);
        xml.XML_LINE("MsgCategory", msfI.CategoryStr);
        xml.XML_LINE("MSFName", msfI.NameHex);
        xml.XML_BEGIN_TAG("FeedID");
        xml.XML_LINE("CustomerNumber", customerNumber);
        xml.XML_LINE("FeedNumber", msfI.FeedNumber);
        xml.XML_LINE("Preset", msfI.Preset);
        xml.XML_END_TAG("FeedID");
        xml.XML_END_TAG("GetMSFMsg");
        strXml = xml.ToXml();
      }

      m_Logger.PrintString(this, string.Format(
                             "HandleMSFListFromDevice, MSF {0}  ID {1} doesn't match"
                             + " any MSF on Manager files. Sending request for MSF from device {2}",
                             msfI.Name, msfI.ID, customerNumber));

      byte[] byteMsg = MU.PrepareMessage(
          (int)MU.enDevicesCommands.dc_GetMSFMsg, (byte)MU.enDataType.dtParameter,
          customerNumber,
          strXml.Length, 0, strXml, null);

      SendInformation(connectionID, byteMsg);

      // The state and the pending list are updated whatever SendInformation returns.
      deviceData.State = DeviceState.SyncMsf;
      lock (deviceData.MsfWaitingForSync) {
        deviceData.MsfWaitingForSync.Add(msfI.ID);
      }
    }
  }
}
