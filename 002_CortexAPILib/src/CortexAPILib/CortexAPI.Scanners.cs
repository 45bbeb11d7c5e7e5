/*
 * Builds XML requests for feed and scanner queries and for alarm reports. Each request is sent
 * through HandleCall under a session ID from AddCallToPrimaryThread, and the XML replies are
 * parsed into arrays of CrtxApiTypes feed and scanner descriptors. The network methods return an
 * integer status and stop early with HandleCall's code when it is not CrtxApiErrors.Success. The
 * two scanner-detail parsers also record each scanner's WAN flag in the shared
 * customerNumber2IsWan map. GetFileList and its recursive helper getlist walk a folder found
 * through a registry value and return JSON that maps relative DLL paths to file versions, using
 * the static filesinfo, fileInfo and directorys collections, which GetFileList resets on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Xml;
using LorbeDex;
using System.Diagnostics;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace CortexAPILib
{
#region CortexAPI

    public partial class CortexAPI
	{
		#region GetFeedsList

		/// <summary>
		/// Asks for the feeds of one customer number and fills feedsList with one FeedDesc per Feed
		/// element in the reply. There is no try block here, so a Convert or Enum.Parse failure on
		/// a bad tag value propagates to the caller. A reply with no Feed elements gives an empty
		/// array, not null.
		/// </summary>
		public int GetOCFeedsList(int customerNumber, out CrtxApiTypes.FeedDesc[] feedsList)
		{
			MU.OutputDebugString("CortexAPI - GetFeedsList for " + customerNumber.ToString());
			// Cleared first so that every early error return leaves the caller with null rather
			// than a stale array.
			feedsList = null;

			// The same session ID is written into the request body and passed to HandleCall, so
			// the two must stay in step.
			int sessionID = AddCallToPrimaryThread(4); //below is for init of connection which doens't exist yet

			string command;
			// The request is an XML declaration followed by a GetOCFeedsMsg element that wraps
			// SessionID and CustomerNumber. The builder is disposed only after ToXml has produced
			// the string.
			using (XmlBuilder Xml = new XmlBuilder())
			{
				Xml.XML_DECLARATION();
				Xml.XML_BEGIN_TAG(CrtxApiCommands.GetOCFeedsMsg);
				Xml.XML_LINE(CrtxApiTags.SessionID, sessionID.ToString());
				Xml.XML_LINE(CrtxApiTags.CustomerNumber, customerNumber.ToString());
				Xml.XML_END_TAG(CrtxApiCommands.GetOCFeedsMsg);
				command = Xml.ToXml();
			}

			string msgContent = null;
			byte[] img = null;
			// No image is attached to this request; on success msgContent holds the reply XML.
			int err = HandleCall(sessionID, command, null, out msgContent, out img);
			if (err != CrtxApiErrors.Success) return err;


			//handle response
			XmlDocument responseDoc = new XmlDocument();
			responseDoc.LoadXml(msgContent);
			// GetElementsByTagName matches Feed elements at any depth of the reply, not only the
			// root's direct children.
			XmlNodeList feedsNl = responseDoc.GetElementsByTagName("Feed");

			// An empty feed list counts as success, with a zero-length array instead of null.
			if (feedsNl.Count == 0)
			{
				feedsList = new CrtxApiTypes.FeedDesc[0];
				return CrtxApiErrors.Success;
			}

			feedsList = new CrtxApiTypes.FeedDesc[feedsNl.Count];
			for (int i = 0; i < feedsNl.Count; i++)
			{
				XmlNode feedXmlNode = feedsNl[i];
				string tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.FeedNumber);
				int feedNumber = Convert.ToInt32(tmpStr);
				// The customer number is copied from the argument, not read from the reply, so
				// every entry carries the number that was asked for.
				feedsList[i].ScannerCustomerNumber = customerNumber;
				feedsList[i].ScannerFeedNumber = feedNumber;
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.FeedStatus);
				string enValue = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.FeedStatus);
				try
				{
					// Parsing ignores case. Any value that names no enFeedStatus member, including
					// a missing one, makes Enum.Parse throw, and the catch stores NOT_INITIALIZED
					// instead; for example "xyz" becomes NOT_INITIALIZED.
					feedsList[i].FeedStatus = (int)Enum.Parse(typeof(CrtxApiTypes.enFeedStatus), enValue, true);
				}
				catch
				{
					feedsList[i].FeedStatus = (int)CrtxApiTypes.enFeedStatus.NOT_INITIALIZED;
				}
				feedsList[i].ScannerName = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.DeviceName);
				feedsList[i].ScannerType = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.DeviceType);
				feedsList[i].NickName = CrtxApiXml.GetTagValue(feedXmlNode, "FeedNickname");
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.CameraType);
				// CameraType is narrowed with Convert.ToByte, so a value above 255, for example
				// "300", throws an OverflowException that is not caught here.
				feedsList[i].FeedType = Convert.ToByte(tmpStr);
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.VideoSizeX);
				feedsList[i].imageSizeX = Convert.ToInt32(tmpStr);
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.VideoSizeY);
				feedsList[i].imageSizeY = Convert.ToInt32(tmpStr);
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.Brightness);
				// Brightness, color and contrast are assigned only when a value comes back, so a
				// null leaves the field at whatever the array slot already held.
				if (tmpStr != null)
					feedsList[i].brightness = Convert.ToInt32(tmpStr);
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.Color);
				if (tmpStr != null)
					feedsList[i].color = Convert.ToInt32(tmpStr);
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.Contrast);
				if (tmpStr != null)
					feedsList[i].contrast = Convert.ToInt32(tmpStr);
				feedsList[i].isMultiPreset = false;	//backward compatibility, older scanners don't support multi preset
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.MultiPresetEnabled);
				if (tmpStr != null)
				{
					// Only "Yes", in any case, turns multi preset on; any other value keeps the
					// false default.
					if (tmpStr.Equals("Yes", StringComparison.OrdinalIgnoreCase))
					{
						feedsList[i].isMultiPreset = true;
					}
				}
				// This flag defaults to true, the opposite of the flags around it; only an
				// explicit "No", in any case, clears it.
				feedsList[i].isActivateRelayForSystemEvents = true;	//backward compatibility, older scanners don't support multi preset
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.Relay4System);
				if (tmpStr != null)
				{
					if (tmpStr.Equals("No", StringComparison.OrdinalIgnoreCase))
					{
						feedsList[i].isActivateRelayForSystemEvents = false;
					}
				}
				feedsList[i].fCifSupport = false;	//backward compatibility, older scanners don't support FCIF
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.FCIF_SUPPORT);
				if (tmpStr != null)
				{
					// As with multi preset, FCIF support is on only for a case-insensitive "Yes".
					if (tmpStr.Equals("Yes", StringComparison.OrdinalIgnoreCase))
					{
						feedsList[i].fCifSupport = true;
					}
				}
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.Permition);
				// An empty permission value maps to Setup. Any other value goes through a
				// case-sensitive Enum.Parse, which throws for a name that is not an
				// enPermissionType member.
				if ("" == tmpStr) // for backward compatibility
					feedsList[i].permissionType = CrtxApiTypes.enPermissionType.Setup;
				else
					feedsList[i].permissionType = (CrtxApiTypes.enPermissionType)
						Enum.Parse(typeof(CrtxApiTypes.enPermissionType), tmpStr);
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.VideoSourceIP);
				feedsList[i].SystemIP = tmpStr;
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.VideoSourceChannelNumber);
				feedsList[i].SystemChanNumber = Convert.ToInt32(tmpStr);
				tmpStr = CrtxApiXml.GetTagValue(feedXmlNode, CrtxApiTags.NumberOfSceneSwitchSupported);
				int numberOfPresetsOnfeed = 0;
				// TryParse is used so that a missing or non-numeric preset count leaves
				// NumberOfPresetsOnFeed untouched instead of throwing.
				if (Int32.TryParse(tmpStr, out numberOfPresetsOnfeed))
				{
					feedsList[i].NumberOfPresetsOnFeed = numberOfPresetsOnfeed;
				}
				MU.OutputDebugString("CortexAPI - feedsList feed)" + feedsList[i].ScannerFeedNumber.ToString()
					+ " status:" + feedsList[i].FeedStatus.ToString()
					+ " systemIP:" + feedsList[i].SystemIP
					+ " SystemChanNumber:" + feedsList[i].SystemChanNumber.ToString());
			}
			return CrtxApiErrors.Success;
		}

		/// <summary>
		/// Stamps a SessionID element into the caller's alarm document, which is modified in place,
		/// and sends its InnerXml together with img. Only the status matters: the reply text and
		/// image are discarded. Any exception, including a document that has no AlarmEventStartMsg
		/// element (so index 0 yields null), is caught and returned as
		/// MU.API_ERR_OPPERATION_FAILED.
		/// </summary>
		public int SendServerReport(XmlDocument newxmlDoc, byte[] img)
		{
			try
			{
				int sessionID = AddCallToPrimaryThread(124); // interface is async, response is async
	
				string response;
				byte[] responseImg = null;

				XmlNodeList AlarmStartEevntList = newxmlDoc.GetElementsByTagName("AlarmEventStartMsg");
				XmlElement sessionNode = newxmlDoc.CreateElement(CrtxApiTags.SessionID);
				sessionNode.InnerText = sessionID.ToString();
				// InsertAfter the first child makes SessionID the second child. If the element has
				// no children, FirstChild is null and XmlNode.InsertAfter puts the node at the
				// start.
				AlarmStartEevntList[0].InsertAfter(sessionNode, AlarmStartEevntList[0].FirstChild);

				// The serialized document already contains the new SessionID, so it matches the
				// sessionID passed alongside.
				int err = HandleCall(sessionID, newxmlDoc.InnerXml, img, out response, out responseImg);
				if (err != CrtxApiErrors.Success) return err;

			}
			catch (Exception e)
			{
				MU.OutputDebugString("CortexAPI - SendServerReport exception - " + e.Message + "\n", e);
				return MU.API_ERR_OPPERATION_FAILED;
			}

			return CrtxApiErrors.Success;
		}


		/// <summary>
		/// Works like SendServerReport with call code 127, but it also accepts documents whose
		/// alarm element has another name. The session ID is inserted into the first
		/// AlarmEventStartMsg element, or else into the first element named like the root.
		/// </summary>
		public int SendOCScannerOCAlarm(XmlDocument newxmlDoc, byte[] img)
		{
			try
			{
				int sessionID = AddCallToPrimaryThread(127);

				string response;
				byte[] responseImg = null;

				XmlNodeList OCAlarmList = newxmlDoc.GetElementsByTagName("AlarmEventStartMsg");
				// When no AlarmEventStartMsg exists, the search uses the root's local name
				// instead. In document order the first match is the root itself whenever its
				// qualified name equals that local name.
				if (OCAlarmList.Count == 0)
				{
					string name = newxmlDoc.DocumentElement.LocalName;
					OCAlarmList = newxmlDoc.GetElementsByTagName(name);
				}
				XmlElement sessionNode = newxmlDoc.CreateElement(CrtxApiTags.SessionID);
				sessionNode.InnerText = sessionID.ToString();
				OCAlarmList[0].InsertAfter(sessionNode, OCAlarmList[0].FirstChild);

				int err = HandleCall(sessionID, newxmlDoc.InnerXml, img, out response, out responseImg);
				if (err != CrtxApiErrors.Success) return err;

			}
			catch (Exception e)
			{
				MU.OutputDebugString("CortexAPI - SendServerReport exception - " + e.Message + "\n", e);
				return MU.API_ERR_OPPERATION_FAILED;
			}

			return CrtxApiErrors.Success;
		}

		/// <summary>
		/// Same send path as SendOCScannerOCAlarm, with the same call code 127, but the session ID
		/// goes into the first FaceSpotMsg element of the document.
		/// </summary>
		public int SendOCScannerOCFaceAlarm(XmlDocument newxmlDoc, byte[] img)
		{
			try
			{
				int sessionID = AddCallToPrimaryThread(127);

				string response;
				byte[] responseImg = null;

				// The face alarm document must hold a FaceSpotMsg element with at least one child.
				// A failure here is logged and returns MU.API_ERR_OPPERATION_FAILED.
				XmlNodeList AlarmStartEevntList = newxmlDoc.GetElementsByTagName("FaceSpotMsg");
				XmlElement sessionNode = newxmlDoc.CreateElement(CrtxApiTags.SessionID);
				sessionNode.InnerText = sessionID.ToString();
				// If FaceSpotMsg is absent, index 0 gives null and the call throws, which the
				// catch below turns into the failure code.
				AlarmStartEevntList[0].InsertAfter(sessionNode, AlarmStartEevntList[0].FirstChild);

				int err = HandleCall(sessionID, newxmlDoc.InnerXml, img, out response, out responseImg);
				if (err != CrtxApiErrors.Success) return err;

			}
			catch (Exception e)
			{
				MU.OutputDebugString("CortexAPI - SendServerReport exception - " + e.Message + "\n", e);
				return MU.API_ERR_OPPERATION_FAILED;
			}

			return CrtxApiErrors.Success;
		}


		#endregion


		#region GetScannersList

		/// <summary>
		/// Passing -1 leaves CustomerNumber out of the request, so no scanner filter is sent.
		/// </summary>
		public int GetScannersList(out CrtxApiTypes.ScannerDesc[] scannersList)
		{
			return GetScannerDetails(out scannersList, -1);
		}

		/// <summary>
		/// Requests scanner descriptions, optionally for one customer number, and parses every
		/// Scanner element into scannersList. It returns CantConnectToServer before taking a
		/// session when mComm is not connected. It returns ConnectedScannerNotFound when the reply
		/// has no Scanner elements, and MU.API_ERR_WRONG_XML_FORMAT when parsing throws.
		/// </summary>
		public int GetScannerDetails(out CrtxApiTypes.ScannerDesc[] scannersList, int scannerID)
		{
			scannersList = null;
			if (!mComm.IsConnected)
			{
				return CrtxApiErrors.CantConnectToServer;
			}
			// The start time is used twice: to log the elapsed time after HandleCall and again
			// after all scanners are parsed.
			DateTime dtBefore = DateTime.Now;
			MU.OutputDebugString(String.Format("CortexAPI - GetScannerDetails:{0}\n",dtBefore));
			int sessionID = AddCallToPrimaryThread(44); //below is for init of connection which doens't exist yet

			string command;
			using (XmlBuilder Xml = new XmlBuilder())
			{
				Xml.XML_DECLARATION();
				Xml.XML_BEGIN_TAG(CrtxApiCommands.GetScannersMsg);
				// The value -1 is the "no filter" sentinel; any other value, including 0, adds a
				// CustomerNumber line.
				if (scannerID != -1)
				{
					Xml.XML_LINE(CrtxApiTags.CustomerNumber, scannerID);
				}
				Xml.XML_LINE(CrtxApiTags.SessionID, sessionID.ToString());
				Xml.XML_END_TAG(CrtxApiCommands.GetScannersMsg);
				command = Xml.ToXml();
			}

			string msgContent = null;
			byte[] img = null;
			int err = HandleCall(sessionID, command, null, out msgContent, out img);
			MU.OutputDebugString(String.Format("CortexAPI - GetScannerDetails2:{0}\n",DateTime.Now - dtBefore));
			if (err != CrtxApiErrors.Success) return err;


			//handle response
			XmlDocument responseDoc = new XmlDocument();
			// Parse errors are logged and the call returns MU.API_ERR_WRONG_XML_FORMAT.
			try
			{
				responseDoc.LoadXml(msgContent);
				XmlNodeList scannersNl = responseDoc.GetElementsByTagName("Scanner");


				// Unlike GetOCFeedsList, an empty answer is an error here, and scannersList stays
				// null.
				if (scannersNl.Count == 0)
				{
					MU.OutputDebugString("CortexAPI - GetScannerDetails: no connected scanners");
					return CrtxApiErrors.ConnectedScannerNotFound;
				}


				// iScannersCnt is both the write index and the count. It is incremented in both
				// branches, so each Scanner node fills exactly one slot and the array is never
				// left with gaps.
				int iScannersCnt = 0;

				scannersList = new CrtxApiTypes.ScannerDesc[scannersNl.Count];
				foreach (XmlNode scannerXmlNode in scannersNl)
				{
					scannersList[iScannersCnt] = new CrtxApiTypes.ScannerDesc();
					string tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.CustomerNumber);
					scannersList[iScannersCnt].ScannerID = Convert.ToInt32(tmpStr);
					scannersList[iScannersCnt].ScannerName = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.DeviceName);
					tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.Enabled);
					// A disabled scanner keeps only its ID, name and active = false; none of the
					// capability fields below are read for it.
					if (tmpStr.Equals("No", StringComparison.OrdinalIgnoreCase))
					{
						scannersList[iScannersCnt].active = false;
						iScannersCnt++;
					}
					else
					{
						scannersList[iScannersCnt].active = true;
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.ZoomSupport);
						if (tmpStr.Equals("Yes", StringComparison.OrdinalIgnoreCase))
						{
							scannersList[iScannersCnt].IsZoomSupported = true;
							MU.OutputDebugString("CortexAPI - GetScannerDetails: ScannerID:" + 
								scannersList[iScannersCnt].ScannerID.ToString() + ": IsZoomSupported = true, tmpStr = " + tmpStr);
						}
						else
						{
							scannersList[iScannersCnt].IsZoomSupported = false;
							MU.OutputDebugString("CortexAPI - GetScannerDetails: ScannerID:" +
								scannersList[iScannersCnt].ScannerID.ToString() + ": IsZoomSupported = false, tmpStr = " + tmpStr);
						}
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.NumberOfFeeds);
						scannersList[iScannersCnt].numberOfFeeds = Convert.ToInt32(tmpStr);
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.TotalFeeds);
						// TotalFeeds is assigned only when non-empty; otherwise the field keeps
						// its default from the new ScannerDesc.
						if (tmpStr != "")
						{
							scannersList[iScannersCnt].totalFeeds = Convert.ToInt32(tmpStr);
						}
						scannersList[iScannersCnt].AlarmsPerMSF = CrtxApiXml.GetTagValueInt(scannerXmlNode, "ConcurrentAlarmsPerMSF");
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.NumberOfIO);
						if (tmpStr != "")
						{
							scannersList[iScannersCnt].numberOfIOFeeds = Convert.ToInt32(tmpStr);
						}
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.NumberOfAudioMicChannels);
						if (tmpStr == "")
						{
							scannersList[iScannersCnt].numberOfAudioChannelsMic = 0;
						}
						else
						{
							scannersList[iScannersCnt].numberOfAudioChannelsMic = Convert.ToInt32(tmpStr);
						}

						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.NumberOfAudioSpeakerChannels);
						if (tmpStr == "")
						{
							scannersList[iScannersCnt].numberOfAudioChannelsSpeaker = 0;
						}
						else
						{
							scannersList[iScannersCnt].numberOfAudioChannelsSpeaker = Convert.ToInt32(tmpStr);
						}

						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.MultiMSFSupported);
						// Version is parsed with the current culture's number format, and anything
						// unparsable becomes 0; for example "abc" gives 0.
						if (!Double.TryParse(CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.Version), out scannersList[iScannersCnt].version))
						{
							scannersList[iScannersCnt].version = 0;
						}
						// This tests the MultiMSFSupported value read before the version parse;
						// tmpStr was not overwritten in between.
						scannersList[iScannersCnt].IsMultipleMsf = tmpStr.Equals("Yes", StringComparison.OrdinalIgnoreCase) ? true : false;//0 or 1
						scannersList[iScannersCnt].ScannerType = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.DeviceType);
						scannersList[iScannersCnt].DeviceSubType = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.SubDeviceType);
						scannersList[iScannersCnt].IP = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.IP);
						// WAN and SameSubnet are derived from the scanner IP together with mComm's
						// local IP and subnet.
						scannersList[iScannersCnt].WAN = MU.IsWan(scannersList[iScannersCnt].IP);
						scannersList[iScannersCnt].SameSubnet = MU.IsSameSubnet(scannersList[iScannersCnt].IP, mComm.localIP(), mComm.localSubnet());
						// An upsert keyed by ScannerID: each new query overwrites the stored WAN
						// flag, so the map always reflects the most recent reply for that scanner.
						if (customerNumber2IsWan.ContainsKey(scannersList[iScannersCnt].ScannerID))
						{
							customerNumber2IsWan[scannersList[iScannersCnt].ScannerID] = scannersList[iScannersCnt].WAN;
						}
						else
						{
							customerNumber2IsWan.Add(scannersList[iScannersCnt].ScannerID, scannersList[iScannersCnt].WAN);
						}
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, "NumOfRelays");
						if (tmpStr == "")
							scannersList[iScannersCnt].numberOfRelays = 0;
						else
							scannersList[iScannersCnt].numberOfRelays = Convert.ToInt32(tmpStr);
						// relayActive is true only for a case-insensitive "Yes"; any other value
						// gives false.
						if (CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.RelayActive).Equals("Yes", StringComparison.OrdinalIgnoreCase))
							scannersList[iScannersCnt].relayActive = true;
						else
							scannersList[iScannersCnt].relayActive = false;
						MU.OutputDebugString("CortexAPI - GetScannerDetails scanner " + iScannersCnt.ToString()
							+ ") name:" + scannersList[iScannersCnt].ScannerName
							+ " type:" + scannersList[iScannersCnt].ScannerType + " numberOfFeeds:" + scannersList[iScannersCnt].numberOfFeeds.ToString());

						// Only the first SupportedAlarms element under this scanner is used. Each
						// Type element beneath it contributes its first child's InnerText, so a
						// Type with no child throws and fails the whole call.
						XmlNodeList supportedAlarmsNl = ((XmlElement)scannerXmlNode).GetElementsByTagName(CrtxApiTags.SupportedAlarms);
						if (supportedAlarmsNl.Count > 0)
						{
							XmlNodeList supportedAlarmsSubNl = ((XmlElement)supportedAlarmsNl[0]).GetElementsByTagName(CrtxApiTags.Type);
							scannersList[iScannersCnt].supportedAlarms = new string[supportedAlarmsSubNl.Count];
							for (int j = 0; j < supportedAlarmsSubNl.Count; j++)
							{
								XmlNode supportedAlarmsXmlNode = supportedAlarmsSubNl[j];
								scannersList[iScannersCnt].supportedAlarms[j] = supportedAlarmsXmlNode.FirstChild.InnerText;
							}
						}
						else
						{
							MU.OutputDebugString("CortexAPI - Missing supported alarms");
							// A missing alarm list gives an empty array, so callers can iterate
							// supportedAlarms without a null check.
							scannersList[iScannersCnt].supportedAlarms = new string[0];
						}


						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.AlarmDependencySupport);
						// The value is trimmed and compared without regard to case, so " yes "
						// counts as true; null or empty gives false.
						if (!string.IsNullOrEmpty(tmpStr) && tmpStr.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase))
							scannersList[iScannersCnt].dependencySupport = true;
						else
							scannersList[iScannersCnt].dependencySupport = false;

						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.AlarmDependencySupportV2);
						if (!string.IsNullOrEmpty(tmpStr) && tmpStr.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase))
						{
							scannersList[iScannersCnt].dependencySupportV2 = true;
						}
						else
						{
							scannersList[iScannersCnt].dependencySupportV2 = false;
						}

						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.AlarmPeopleCountingSideViewSupport);
						if (!string.IsNullOrEmpty(tmpStr) && tmpStr.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase))
						{
							scannersList[iScannersCnt].peopleCountingSideViewSupport = true;
						}
						else
						{
							scannersList[iScannersCnt].peopleCountingSideViewSupport = false;
						}

						iScannersCnt++;


					}
				}
				MU.OutputDebugString(String.Format("CortexAPI - GetScannerDetails3:{0}\n", DateTime.Now - dtBefore));
				string s = "CortexAPI - GetScannerDetails " + iScannersCnt.ToString() + " scanners";
				MU.OutputDebugString(s);


			}
			catch (Exception e)
			{
				// scannersList may already be partly filled when this is reached, but the error
				// code tells the caller not to use it.
				MU.OutputDebugString("CortexAPI - GetScannerDetails exception - " + e.Message + "\n", e);
				return MU.API_ERR_WRONG_XML_FORMAT;
			}

			return CrtxApiErrors.Success;
		}


        /// <summary>
        /// Returns JSON that maps each DLL's path, relative to a root folder, to its file version.
        /// The root comes from the WorkingDirectory value under a current-user registry key. It
        /// returns an empty string when the key is missing, and a JSON object with a msg field when
        /// any exception escapes the top-level scan.
        /// </summary>
        public static string GetFileList()
        {
            // These static collections are recreated on every call, and getlist appends to them,
            // so they hold only the latest scan.
            filesinfo = new List<string>();
            fileInfo = new Dictionary<string, string>();
            directorys = new List<string>();
            var s = "";
            try
            {
                string reg = @"Software\VCA";
                RegistryKey rsg = Registry.CurrentUser.OpenSubKey(reg);
                if (rsg != null)
                {
                    List<FileInfo> fileInfolist = new List<FileInfo>();
                    string path = rsg.GetValue("WorkingDirectory").ToString();
                    string[] strs = path.Split('\\');
                    string newPath = "";
                    string bindir = "";
                    // Rebuilds the path one component at a time and stops after the first
                    // component equal to the key name in all-lowercase or all-uppercase. With key
                    // name K, "C:\Apps\K\bin" becomes "C:\Apps\K\". When no component matches, the
                    // whole path is kept with a trailing backslash.
                    foreach (var item in strs)
                    {
                        if (string.IsNullOrEmpty(bindir))
                        {
                            newPath += item + "\\";
                            bindir = item;
                        }
                        else
                        {
                            if (bindir == "vca" || bindir=="VCA")
                            {
                                break;
                            }
                            else if (!string.IsNullOrEmpty(bindir)&&(bindir!="vca"|| bindir != "VCA"))
                            {
                                newPath += item + "\\";
                                bindir = item;
                            }
                        }
                    }
                    DirectoryInfo dir = new DirectoryInfo(newPath);
                    FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();

                    foreach (FileSystemInfo f in fileinfo)
                    {
						// The attribute test is exact equality, so a folder that also carries
						// another attribute, such as hidden, goes to the else branch and is not
						// descended into.
						if (f.Attributes == FileAttributes.Directory)
						{
							directorys.Add(f.FullName);
							getlist(f.FullName, newPath);
						}
						else
						{
							filesinfo.Add(f.FullName);
							// Only an all-lowercase or all-uppercase extension is matched; "x.Dll"
							// is skipped.
							if (f.FullName.EndsWith(".dll") || f.FullName.EndsWith(".DLL"))
							{
								FileVersionInfo ss = FileVersionInfo.GetVersionInfo(f.FullName);
								// The key is the full path with the root prefix removed by
								// Replace. The value is the file version, or a fixed placeholder
								// string when GetVersionInfo returns null. Add throws on a
								// duplicate key.
								fileInfo.Add(f.FullName.Replace(newPath.ToString(), ""), ss == null ? "版本错误" : ss.FileVersion);
							}
						}
                    }
                    // The output is a single JSON object whose names are relative paths and whose
                    // values are version strings.
                    s = JsonConvert.SerializeObject(fileInfo);
                }
            }
            catch (Exception e)
            {
                s = "{ \"msg\":\"" + e.Message + "\" }";
            }
            return s;
        }

        /// <summary>
        /// Recursive helper for GetFileList. It applies the same directory and DLL rules and makes
        /// keys relative to oldFile, the original root, so nested DLLs get paths such as
        /// "sub\x.dll". Any exception is swallowed, which silently skips the rest of that folder; a
        /// null version is stored as null here rather than as the placeholder.
        /// </summary>
        private static void getlist(string path, string oldFile)
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(path);
                FileSystemInfo[] fileinfo = directory.GetFileSystemInfos();
                foreach (FileSystemInfo f in fileinfo)
                {
                    if (f.Attributes == FileAttributes.Directory)
                    {
                        directorys.Add(f.FullName);
                        getlist(f.FullName, oldFile);
                    }
                    else
                    {
                        filesinfo.Add(f.FullName);
                        if (f.FullName.EndsWith(".dll") || f.FullName.EndsWith(".DLL"))
                        {
                            FileVersionInfo ss = FileVersionInfo.GetVersionInfo(f.FullName);
                            fileInfo.Add(f.FullName.Replace(oldFile.ToString(), ""), ss == null ? null : ss.FileVersion);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same -1 "no filter" convention as GetScannersList, routed to the OC variant of the
        /// parser.
        /// </summary>
        public int GetOCScannersList(out CrtxApiTypes.ScannerDesc[] scannersList)
		{
			return GetOCScannerDetails(out scannersList, -1);
		}

		/// <summary>
		/// Parses the same GetScannersMsg reply as GetScannerDetails, with the same error codes and
		/// the same customerNumber2IsWan updates. It differs in that it does not log elapsed times
		/// and does not read TotalFeeds, so that field keeps its default.
		/// </summary>
		public int GetOCScannerDetails(out CrtxApiTypes.ScannerDesc[] scannersList, int scannerID)
		{
			scannersList = null;
			if (!mComm.IsConnected)
			{
				return CrtxApiErrors.CantConnectToServer;
			}

			MU.OutputDebugString("CortexAPI - GetScannerDetails\n");
			int sessionID = AddCallToPrimaryThread(44); //below is for init of connection which doens't exist yet

			string command;
			using (XmlBuilder Xml = new XmlBuilder())
			{
				Xml.XML_DECLARATION();
				Xml.XML_BEGIN_TAG(CrtxApiCommands.GetScannersMsg);
				if (scannerID != -1)
				{
					Xml.XML_LINE(CrtxApiTags.CustomerNumber, scannerID);
				}
				Xml.XML_LINE(CrtxApiTags.SessionID, sessionID.ToString());
				Xml.XML_END_TAG(CrtxApiCommands.GetScannersMsg);
				command = Xml.ToXml();
			}

			string msgContent = null;
			byte[] img = null;
			int err = HandleCall(sessionID, command, null, out msgContent, out img);
			if (err != CrtxApiErrors.Success) return err;


			//handle response
			XmlDocument responseDoc = new XmlDocument();
			// Exceptions are logged and the call returns MU.API_ERR_WRONG_XML_FORMAT.
			try
			{
				responseDoc.LoadXml(msgContent);
				XmlNodeList scannersNl = responseDoc.GetElementsByTagName("Scanner");


				if (scannersNl.Count == 0)
				{
					MU.OutputDebugString("CortexAPI - GetScannerDetails: no connected scanners");
					return CrtxApiErrors.ConnectedScannerNotFound;
				}


				int iScannersCnt = 0;

				// The array is sized to the number of Scanner nodes, and the counter below fills
				// one slot per node, whether enabled or not.
				scannersList = new CrtxApiTypes.ScannerDesc[scannersNl.Count];
				foreach (XmlNode scannerXmlNode in scannersNl)
				{
					scannersList[iScannersCnt] = new CrtxApiTypes.ScannerDesc();
					string tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.CustomerNumber);
					scannersList[iScannersCnt].ScannerID = Convert.ToInt32(tmpStr);
					scannersList[iScannersCnt].ScannerName = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.DeviceName);
					tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.Enabled);
					if (tmpStr.Equals("No", StringComparison.OrdinalIgnoreCase))
					{
						scannersList[iScannersCnt].active = false;
						iScannersCnt++;
					}
					else
					{
						scannersList[iScannersCnt].active = true;
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.ZoomSupport);
						if (tmpStr.Equals("Yes", StringComparison.OrdinalIgnoreCase))
						{
							scannersList[iScannersCnt].IsZoomSupported = true;
							MU.OutputDebugString("CortexAPI - GetScannerDetails: ScannerID:" +
								scannersList[iScannersCnt].ScannerID.ToString() + ": IsZoomSupported = true, tmpStr = " + tmpStr);
						}
						else
						{
							scannersList[iScannersCnt].IsZoomSupported = false;
							MU.OutputDebugString("CortexAPI - GetScannerDetails: ScannerID:" +
								scannersList[iScannersCnt].ScannerID.ToString() + ": IsZoomSupported = false, tmpStr = " + tmpStr);

      }
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.NumberOfFeeds);
						scannersList[iScannersCnt].numberOfFeeds = Convert.ToInt32(tmpStr);
						scannersList[iScannersCnt].AlarmsPerMSF = CrtxApiXml.GetTagValueInt(scannerXmlNode, "ConcurrentAlarmsPerMSF");
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.NumberOfIO);
						if (tmpStr != "")
						{
							scannersList[iScannersCnt].numberOfIOFeeds = Convert.ToInt32(tmpStr);
						}
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.NumberOfAudioMicChannels);
						if (tmpStr == "")
						{
							scannersList[iScannersCnt].numberOfAudioChannelsMic = 0;
						}
						else
						{
							scannersList[iScannersCnt].numberOfAudioChannelsMic = Convert.ToInt32(tmpStr);
						}

						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.NumberOfAudioSpeakerChannels);
						if (tmpStr == "")
						{
							scannersList[iScannersCnt].numberOfAudioChannelsSpeaker = 0;
						}
						else
						{
							scannersList[iScannersCnt].numberOfAudioChannelsSpeaker = Convert.ToInt32(tmpStr);
						}

						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.MultiMSFSupported);
						// The version rule is the same as in GetScannerDetails: current-culture
						// parse, with 0 on failure.
						if (!Double.TryParse(CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.Version), out scannersList[iScannersCnt].version))
						{
							scannersList[iScannersCnt].version = 0;
						}
						scannersList[iScannersCnt].IsMultipleMsf = tmpStr.Equals("Yes", StringComparison.OrdinalIgnoreCase) ? true : false;//0 or 1
						scannersList[iScannersCnt].ScannerType = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.DeviceType);
						scannersList[iScannersCnt].DeviceSubType = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.SubDeviceType);
						scannersList[iScannersCnt].IP = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.IP);
						scannersList[iScannersCnt].WAN = MU.IsWan(scannersList[iScannersCnt].IP);
						scannersList[iScannersCnt].SameSubnet = MU.IsSameSubnet(scannersList[iScannersCnt].IP, mComm.localIP(), mComm.localSubnet());
						if (customerNumber2IsWan.ContainsKey(scannersList[iScannersCnt].ScannerID))
						{
							customerNumber2IsWan[scannersList[iScannersCnt].ScannerID] = scannersList[iScannersCnt].WAN;
						}
						else
						{
							customerNumber2IsWan.Add(scannersList[iScannersCnt].ScannerID, scannersList[iScannersCnt].WAN);
						}
						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, "NumOfRelays");
						if (tmpStr == "")
							scannersList[iScannersCnt].numberOfRelays = 0;
						else
							scannersList[iScannersCnt].numberOfRelays = Convert.ToInt32(tmpStr);
						if (CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.RelayActive).Equals("Yes", StringComparison.OrdinalIgnoreCase))
							scannersList[iScannersCnt].relayActive = true;
						else
							scannersList[iScannersCnt].relayActive = false;
						MU.OutputDebugString("CortexAPI - GetScannerDetails scanner " + iScannersCnt.ToString()
							+ ") name:" + scannersList[iScannersCnt].ScannerName
							+ " type:" + scannersList[iScannersCnt].ScannerType + " numberOfFeeds:" + scannersList[iScannersCnt].numberOfFeeds.ToString());

						XmlNodeList supportedAlarmsNl = ((XmlElement)scannerXmlNode).GetElementsByTagName(CrtxApiTags.SupportedAlarms);
						if (supportedAlarmsNl.Count > 0)
						{
							XmlNodeList supportedAlarmsSubNl = ((XmlElement)supportedAlarmsNl[0]).GetElementsByTagName(CrtxApiTags.Type);
							scannersList[iScannersCnt].supportedAlarms = new string[supportedAlarmsSubNl.Count];
							for (int j = 0; j < supportedAlarmsSubNl.Count; j++)
							{
								XmlNode supportedAlarmsXmlNode = supportedAlarmsSubNl[j];
								scannersList[iScannersCnt].supportedAlarms[j] = supportedAlarmsXmlNode.FirstChild.InnerText;
							}
						}
						else
						{
							MU.OutputDebugString("CortexAPI - Missing supported alarms");
							scannersList[iScannersCnt].supportedAlarms = new string[0];
						}


						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.AlarmDependencySupport);
						if (!string.IsNullOrEmpty(tmpStr) && tmpStr.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase))
							scannersList[iScannersCnt].dependencySupport = true;
						else
							scannersList[iScannersCnt].dependencySupport = false;

						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.AlarmDependencySupportV2);
						if (!string.IsNullOrEmpty(tmpStr) && tmpStr.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase))
						{
							scannersList[iScannersCnt].dependencySupportV2 = true;
						}
						else
						{
							scannersList[iScannersCnt].dependencySupportV2 = false;
						}

						tmpStr = CrtxApiXml.GetTagValue(scannerXmlNode, CrtxApiTags.AlarmPeopleCountingSideViewSupport);
						if (!string.IsNullOrEmpty(tmpStr) && tmpStr.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase))
						{
							scannersList[iScannersCnt].peopleCountingSideViewSupport = true;
						}
						else
						{
							scannersList[iScannersCnt].peopleCountingSideViewSupport = false;
						}

						iScannersCnt++;


					}
				}
				string s = "CortexAPI - GetScannerDetails " + iScannersCnt.ToString() + " scanners";
				MU.OutputDebugString(s);


			}
			catch (Exception e)
			{
				MU.OutputDebugString("CortexAPI - GetScannerDetails exception - " + e.Message + "\n", e);
				return MU.API_ERR_WRONG_XML_FORMAT;
			}

			return CrtxApiErrors.Success;
		}

		/// <summary>
		/// 获取 NVR 或 DVR 设备信息
		/// </summary>
		/// <param name="reservedString">结果输出</param>
		/// <param name="ip">DVR/NVR的IP地址</param>
		/// <param name="scannerID">系统二维码</param>
		/// <returns></returns>
		public String GetVrpDeviceByIP(out String reservedString,String ip, int scannerID)
		{
			// Returns "" when not connected, when HandleCall fails, or when the reply has no
			// ScannerChangedMsg element; reservedString stays null in those cases. On success the
			// return value and reservedString are the same trimmed text.
			reservedString = null;
			if (!mComm.IsConnected)
			{
				return "";
			}

			MU.OutputDebugString("CortexAPI - GetScannerDetails\n");
			int sessionID = AddCallToPrimaryThread(44); //below is for init of connection which doens't exist yet

			string command;
			using (XmlBuilder Xml = new XmlBuilder())
			{
				Xml.XML_DECLARATION();
				Xml.XML_BEGIN_TAG(CrtxApiCommands.GetScannersMsg);
				if (scannerID != -1)
				{
					Xml.XML_LINE(CrtxApiTags.CustomerNumber, scannerID);
				}
				Xml.XML_LINE(CrtxApiTags.SessionID, sessionID.ToString());
				// Unlike the scanner-list requests, this one also carries an IP line, and the IP
				// string is sent exactly as the caller gave it.
				Xml.XML_LINE(CrtxApiTags.IP, ip);

				Xml.XML_END_TAG(CrtxApiCommands.GetScannersMsg);
				command = Xml.ToXml();
			}

			string msgContent = null;
			byte[] img = null;
			int err = HandleCall(sessionID, command, null, out msgContent, out img);
			if (err != CrtxApiErrors.Success) return "";


			//handle response
			XmlDocument responseDoc = new XmlDocument();
			try
			{
				responseDoc.LoadXml(msgContent);
				XmlNodeList scannersNl = responseDoc.GetElementsByTagName("ScannerChangedMsg");
				if (scannersNl.Count == 0)
				{
					MU.OutputDebugString("CortexAPI - GetScannerDetails: no connected scanners");
					return "";
				}
				// Only the first ScannerChangedMsg is read, and its first child must be a
				// text-like node. An element child has a null Value, so Trim throws and the empty
				// catch leaves reservedString null.
				reservedString = scannersNl[0].FirstChild.Value.Trim();
			}
			catch
			{
			}

			// After a swallowed parse exception this returns null, not "", so callers must handle
			// both empty results.
			return reservedString;
		}
		#endregion
	}

	#endregion
}
