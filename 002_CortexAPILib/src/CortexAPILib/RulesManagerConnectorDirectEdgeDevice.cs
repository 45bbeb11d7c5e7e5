/*
 * Connects a rules manager straight to edge devices through its own CortexAPI instance and keeps
 * one DeviceData slot per connection ID in a shared list. XML messages from devices arrive through
 * OnXMLMessageFromDevice, which the constructor registers. Status messages fill or refresh a slot
 * through UpdateNonRegisteredNode and then go to the BW handler and then the MVSIP handler; MSF
 * messages go to the BW handler; every message stamps the slot's last-heard time. The BW handler
 * and the connection monitor are given this object so they can read, and through
 * StopServiceAtConnectionID clear, the same slots. Start must run before any traffic flows, and
 * Stop ends the monitor and CortexAPI.
 */
namespace CortexAPILib
{
	using CortexAPILib;
	using EdgeDeviceConnection;
	using LorbeDex;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using System.Threading;
	using System.Xml;

	public class RulesManagerConnectorDirectEdgeDevice : IRulesManagerConnector, EdgeDeviceConnection.IGetDeviceAtIndex, EdgeDeviceConnection.IGetDevicesData, EdgeDeviceConnection.IStopDeviceDataAtIndex
	{
		/// <summary>
		/// The same logger instance goes to the Cortex, MVSIP and BW handlers, to the monitor
		/// thread and to every DeviceData created here.
		/// </summary>
		private ILogger m_Logger = new MU.Logger();
		/// <summary>
		/// This start value and the size below are passed unchanged to MvsIp.VideoServer.Initialize
		/// in Start.
		/// </summary>
		private int m_RangeMemoryStart = 0x80;
		private int m_RangeMemorySize = 4;
		/// <summary>
		/// Slot list indexed directly by connection ID; a null entry is a free or removed
		/// connection, and entries are nulled rather than removed so the IDs of other slots never
		/// shift.
		/// </summary>
		private List<EdgeDeviceConnection.DeviceData> m_NodeArray = new List<EdgeDeviceConnection.DeviceData>();
		/// <summary>
		/// Window used when a second connection reports a customer number that is already in use:
		/// an older slot heard from within it is treated as live.
		/// </summary>
		private TimeSpan m_TwentySeconds = new TimeSpan(0, 0, 20);
		private CortexAPI m_CortexAPI;
		private EdgeDeviceConnection.BWHandlerStandAlone m_BWHandlerStandAlone;
		private EdgeDeviceConnection.ISender m_Sender;
		private EdgeDeviceConnection.ICortexHandlerStandAlone m_ICortexHandlerStandAlone;
		private EdgeDeviceConnection.MVSIPStandAloneHandler m_mvsipStandAloneHandler;
		private ConnectionMonitorStandAlone m_MonitorThread;
		/// <summary>
		/// 0x2710 is 10000 ms, the longest time GetMsfList waits for slot 0 to register.
		/// </summary>
		private readonly int GetMSFListMaxTimeOutMiliSeconds = 0x2710;
		/// <summary>
		/// Polling step for that wait, so the loop runs at most 10000 / 200 = 50 times.
		/// </summary>
		private readonly int GetMSFBusyWaitIncrementMiliSeconds = 200;

		/// <summary>
		/// CortexAPI has to exist first because its Events feed the Cortex handler and the XML
		/// callback, and its Sender feeds the BW handler; the monitor receives this object both to
		/// look up devices and to stop them.
		/// </summary>
		internal RulesManagerConnectorDirectEdgeDevice(CortexAPILib.ICommunicationProvider iCommunicationProvider, IVideoThread iVideoThread)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice()");
			m_CortexAPI = new CortexAPI("Rules Manager", MU.enDeviceType.MATE, null, false, iVideoThread, iCommunicationProvider);
			m_ICortexHandlerStandAlone = new CortexHandlerStandAlone(m_Logger, m_CortexAPI.Events);
			m_mvsipStandAloneHandler = new MVSIPStandAloneHandler(m_Logger);
			m_CortexAPI.Events.RegisterOnXMLMessageFromDevice(new CrtxApiTypes.delegateOnXMLMessageFromDevice(OnXMLMessageFromDevice), true);
			m_Sender = m_CortexAPI.Sender;
			m_BWHandlerStandAlone = new BWHandlerStandAlone(m_Logger, m_Sender, this, m_ICortexHandlerStandAlone);
			m_MonitorThread = new ConnectionMonitorStandAlone(m_Logger, this, this);
		}

		/// <summary>
		/// With checkConnectionID true an out-of-range ID yields null; with false the ID indexes
		/// DevicesData directly, so an out-of-range ID throws ArgumentOutOfRangeException from the
		/// collection.
		/// </summary>
		public DeviceData GetDeviceDataAtIndex(int connectionID, bool checkConnectionID)
		{
			if (checkConnectionID)
			{
				return this.VerifyConnectionID(connectionID);
			}
			return this.DevicesData[connectionID];
		}

		/// <summary>
		/// Each read wraps the live list in a new ReadOnlyCollection, so callers see later slot
		/// changes but cannot add or replace slots themselves.
		/// </summary>
		public IList<DeviceData> DevicesData
		{
			get
			{
				return new ReadOnlyCollection<DeviceData>(this.m_NodeArray);
			}
		}

		/// <summary>
		/// Returns null for a negative ID or one at or past the list count (for example ID 3 when
		/// there are 3 slots); an in-range empty slot is logged and its null is returned as well.
		/// </summary>
		private DeviceData VerifyConnectionID(int connectionID)
		{
			if ((connectionID < 0) || (connectionID >= this.DevicesData.Count))
			{
				MU.OutputDebugString("Received an error connectionID");
				return null;
			}
			if (this.DevicesData[connectionID] == null)
			{
				MU.OutputDebugString("NodeArray[connectionID] = null");
			}
			return this.DevicesData[connectionID];
		}

		/// <summary>
		/// Returns true when the slot exists and, unless it was already Registered, its identity
		/// fields were filled from the XML; a Registered slot returns true without reading the
		/// document. The State is not raised to Registered here.
		/// </summary>
		public virtual bool UpdateNonRegisteredNode(int connectionID, XmlDocument xmlDoc)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: UpdateNonRegisteredNode");
			if (connectionID < 0)
			{
				return false;
			}
			DeviceData item = this.VerifyConnectionID(connectionID);
			if (item == null)
			{
				item = new DeviceData(this.m_Logger, this.m_ICortexHandlerStandAlone, connectionID);
				// Padding example: with 2 slots and connectionID 4 the loop adds nulls at 2, 3 and
				// 4, then slot 4 receives the new item.
				lock (((ICollection)this.m_NodeArray).SyncRoot)
				{
					item.State = CrtxApiTypes.DeviceState.Connected;
					while (connectionID >= this.m_NodeArray.Count)
					{
						this.m_NodeArray.Add(null);
					}
					this.m_NodeArray[connectionID] = item;
				}
			}
			if (item.State != CrtxApiTypes.DeviceState.Registered)
			{
				XmlNodeList elementsByTagName = xmlDoc.GetElementsByTagName("DeviceType");
				if (elementsByTagName.Count <= 0)
				{
					this.m_Logger.PrintString(this, " MISSING XML_DEVICE_TYPE " + connectionID.ToString());
					return false;
				}
				// DeviceType and DeviceName are required; their first child's text is trimmed and
				// a missing element makes the whole call return false.
				string str = elementsByTagName[0].FirstChild.Value.Trim();
				elementsByTagName = xmlDoc.GetElementsByTagName("DeviceName");
				if (elementsByTagName.Count <= 0)
				{
					this.m_Logger.PrintString(this, " MISSING XML_DEVICE_NAME " + connectionID.ToString());
					return false;
				}
				string str2 = elementsByTagName[0].FirstChild.Value.Trim();
				elementsByTagName = xmlDoc.GetElementsByTagName("SubDeviceType");
				// SubDeviceType is optional and defaults to "None".
				string str3 = (elementsByTagName.Count <= 0) ? "None" : elementsByTagName[0].FirstChild.Value.Trim();
				elementsByTagName = xmlDoc.GetElementsByTagName("CustomerNumber");
				if (elementsByTagName.Count <= 0)
				{
					this.m_Logger.PrintString(this, " MISSING XML_CUSTOMER_NUMBER " + connectionID.ToString());
					return false;
				}
				// Convert.ToInt32 throws FormatException if the CustomerNumber text is not
				// numeric, and that exception is not caught here.
				int customerNumber = Convert.ToInt32(elementsByTagName[0].FirstChild.Value.Trim());
				// A result of -1 or this same ID means there is no other slot to reconcile.
				int connection = NodeArrayUtilities.FindDeadOrAlive(this, (int)customerNumber, str);
				if ((connection != connectionID) && (connection != -1))
				{
					// If the other slot is not NotRegistered and was heard from less than 20 s
					// ago, the newcomer loses: it gets a disconnect message, its service is
					// stopped and its slot cleared. Otherwise the older slot is treated as stale;
					// for example, one last heard 25 s ago is disconnected and dropped, and the
					// new connection continues.
					if ((this.DevicesData[connection].State != CrtxApiTypes.DeviceState.NotRegistered) && ((DateTime.UtcNow - this.DevicesData[connection].lastTimeStamp) < this.m_TwentySeconds))
					{
						this.m_Logger.PrintString(this, "duplicated customer number for " + str + " name " + str2);
						NodeArrayUtilities.SendDisconnectMessage(this.m_Sender, connectionID, 2);
						this.DevicesData[connectionID].StopService("Duplicated customer number");
						this.m_NodeArray[connectionID] = null;
						return false;
					}
					this.m_Logger.PrintString(this, "new connection for " + str + " name " + str2 + " killing old connection");
					NodeArrayUtilities.SendDisconnectMessage(this.m_Sender, connection, 2);
					// Short pause between sending the disconnect message and stopping the old
					// slot's service.
					Thread.Sleep(100);
					// The new slot keeps the old slot's disconnect-sent flag unless the old slot
					// was Registered, in which case the flag starts false.
					item.disconnectMesageSent = (this.DevicesData[connection].State == CrtxApiTypes.DeviceState.Registered) ? false : this.DevicesData[connection].disconnectMesageSent;
					this.DevicesData[connection].StopService("Duplicated customer number");
					this.m_NodeArray[connection] = null;
				}
				item.name = str2;
				item.customerNumber = customerNumber;
				item.deviceTypeStr = str;
				item.deviceSubTypeStr = str3;
				// The device type text is matched against entries of MU.ManagerDeviceTypeNames and
				// two literal names to choose the identifier set; text that matches none makes the
				// call return false with deviceType left unset.
				MU.enDeviceTypeID[] identifiers = null;
				if (str == MU.ManagerDeviceTypeNames[4])
				{
					identifiers = new MU.enDeviceTypeID[] { MU.enDeviceTypeID.MateDefender, MU.enDeviceTypeID.LinkagesManager };
				}
				else if ((str == MU.ManagerDeviceTypeNames[0]) || (str == MU.ManagerDeviceTypeNames[1]))
				{
					identifiers = new MU.enDeviceTypeID[] { MU.enDeviceTypeID.MateDefender };
				}
				else if (str == MU.ManagerDeviceTypeNames[9])
				{
					identifiers = new MU.enDeviceTypeID[] { MU.enDeviceTypeID.MateDefender, MU.enDeviceTypeID.LinkagesManager };
				}
				else if (((str == MU.ManagerDeviceTypeNames[2]) || (str == MU.ManagerDeviceTypeNames[3])) || ((str == MU.ManagerDeviceTypeNames[7]) || (str == MU.ManagerDeviceTypeNames[10])) || (str == MU.ManagerDeviceTypeNames[8]))
				{
					identifiers = new MU.enDeviceTypeID[] { MU.enDeviceTypeID.MateV2Defender };
				}
				else if (str == MU.ManagerDeviceTypeNames[5])
				{
					identifiers = new MU.enDeviceTypeID[] { MU.enDeviceTypeID.LinkagesManager };
				}
				else if (str == "VideoSource")
				{
					identifiers = new MU.enDeviceTypeID[] { MU.enDeviceTypeID.VideoSourceionNVT };
				}
				else if (str == "MateOutput")
				{
					identifiers = new MU.enDeviceTypeID[] { MU.enDeviceTypeID.Defender };
				}
				if (identifiers == null)
				{
					this.m_Logger.PrintString(this, " can not identify the device type");
					return false;
				}
				item.deviceType = identifiers;
			}
			return true;
		}

		/// <summary>
		/// Dispatches on the root element's local name; any other root is ignored but still
		/// refreshes the timestamp. If handling cleared the slot, the refresh finds null and does
		/// nothing.
		/// </summary>
		public void OnXMLMessageFromDevice(int connectionID, XmlDocument xmlDoc, byte[] buff)
		{
			switch (xmlDoc.DocumentElement.LocalName)
			{
				case "StatusMsg":
					this.OnStatusMessage(connectionID, xmlDoc);
					break;

				case "DeviceMSFListMsg":
					this.m_BWHandlerStandAlone.HandleMSFListFromDevice(connectionID, xmlDoc);
					break;

				case "MSFMsg":
					this.m_BWHandlerStandAlone.SetMSFFromDevice(connectionID, xmlDoc, buff);
					break;
			}
			this.UpdateLastStatusTime(connectionID);
		}

		/// <summary>
		/// Callers outside this class, such as the monitor, can use this to mark a connection as
		/// alive; unknown or empty IDs are skipped.
		/// </summary>
		public void UpdateLastStatusTime(int connectionID)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: UpdateLastStatusTime");
			DeviceData item = this.VerifyConnectionID(connectionID);
			if (item != null)
			{
				this.m_NodeArray[connectionID].lastTimeStamp = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Only a node that passed UpdateNonRegisteredNode reaches the handlers; a nonzero result
		/// from the BW handler drops the connection, so the MVSIP handler sees only status messages
		/// the BW handler accepted.
		/// </summary>
		public void OnStatusMessage(int connectionID, XmlDocument xmlDoc)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: OnStatusMessage");
			if (this.UpdateNonRegisteredNode(connectionID, xmlDoc))
			{
				if (this.m_BWHandlerStandAlone.OnStatus(connectionID, xmlDoc) != 0)
				{
					this.StopServiceAtConnectionID(connectionID, true);
				}
				else
				{
					this.m_mvsipStandAloneHandler.OnStatus(connectionID, xmlDoc);
				}
			}
		}

		/// <summary>
		/// Both handlers are told about the unregister before the slot is nulled under a lock, and
		/// the transport disconnect comes last; an ID that VerifyConnectionID rejects does nothing.
		/// </summary>
		public void StopServiceAtConnectionID(int connectionID, bool verifyConnectionID)
		{
			if (this.VerifyConnectionID(connectionID) != null)
			{
				this.m_Logger.PrintString(this, string.Format(CultureInfo.InvariantCulture, "Received a request to remove device data in connection {0}", new object[] { connectionID }));
				this.m_mvsipStandAloneHandler.OnUnregistr(connectionID, string.Empty);
				this.m_BWHandlerStandAlone.OnUnregister(connectionID, string.Empty);
				lock (this.m_NodeArray)
				{
					this.m_NodeArray[connectionID] = null;
				}
				this.m_CortexAPI.DisconnectCommunication(connectionID, "TimeOut. Try Reconnecting");
			}
		}

		/// <summary>
		/// The video server is initialized before the monitor thread and CortexAPI start; the
		/// return value is CortexAPI's start result.
		/// </summary>
		public int Start()
		{
			MvsIp.VideoServer.Initialize(this.m_RangeMemoryStart, this.m_RangeMemorySize);
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: Start");
			this.m_MonitorThread.Start();
			return this.m_CortexAPI.CortexApiStart(true);
		}

		/// <summary>
		/// The monitor is killed before CortexAPI stops; the return value is CortexAPI's stop
		/// result.
		/// </summary>
		public int Stop()
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: Stop");
			this.m_MonitorThread.kill();
			return this.m_CortexAPI.CrtxApiStop();
		}

		public CrtxApiEvents Events
		{
			get
			{
				return this.m_CortexAPI.Events;
			}
		}

		/// <summary>
		/// Works only with the device in slot 0. If that slot is empty the call returns 10 with an
		/// empty list at once; if it is present but not Registered, the call waits up to 10000 ms
		/// and then asks the BW handler anyway, returning 0.
		/// </summary>
		public int GetMsfList(int scannerID, int feedID, MU.enMsfCategory category, out string[] msfList)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: GetMsfList");
			// The DeviceData reference is read once, so the wait loop watches that object's State.
			var deviceData = VerifyConnectionID(0);
			var elapsedMiliSeconds = 0;

			//it can take a while until about 10 seconds to establish connection
			//so we need to wait here until it is establish
			//checking every 200 miliseconds and timeing out after 10 seconds
			while (deviceData != null && deviceData.State != CrtxApiTypes.DeviceState.Registered &&
				elapsedMiliSeconds < GetMSFListMaxTimeOutMiliSeconds)
			{
				elapsedMiliSeconds += GetMSFBusyWaitIncrementMiliSeconds;
				Thread.Sleep(GetMSFBusyWaitIncrementMiliSeconds);
			}

			if (deviceData == null)
			{
				MU.OutputDebugString("GetMSFList exiting as deviceData is Null");
				msfList = new string[0];
				return 10;
			}

			if (!(deviceData.State == CrtxApiTypes.DeviceState.Registered))
			{
				MU.OutputDebugString(String.Format(CultureInfo.InvariantCulture,
					"State is not registered for scannerID: {0} feedID:{1} timeout:{2}. Might be returning partial MSF results",
					scannerID, feedID, elapsedMiliSeconds));
			}
			
			msfList = this.m_BWHandlerStandAlone.GetMSFList(scannerID, feedID, category);
			
			return 0;
		}

		/// <summary>
		/// The device is found by customer number; a missing device (-1 is rejected by
		/// VerifyConnectionID) or one with no feeds gives an empty array. Both paths return 0, so
		/// callers tell the cases apart by the array length.
		/// </summary>
		public int GetFeedsList(int customerNumber, out CrtxApiTypes.FeedDesc[] feedsList)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: GetFeedsList");
			int connectionID = NodeArrayUtilities.FindDeviceConnectionByType(this, customerNumber);
			DeviceData item = this.VerifyConnectionID(connectionID);
			if ((item == null) || (item.feedsData.Length == 0))
			{
				feedsList = new CrtxApiTypes.FeedDesc[0];
				return 0;
			}
			feedsList = new CrtxApiTypes.FeedDesc[item.feedsData.Length];
			for (int i = 0; i < item.feedsData.Length; i++)
			{
				feedsList[i] = CortexHandlerStandAlone.GetFeedDescFromFeedData(item, item.feedsData[i]);
			}
			return 0;
		}

		/// <summary>
		/// Only slot 0 is reported, so the list holds zero or one scanner and the result is always
		/// 0.
		/// </summary>
		public int GetScannersList(out CrtxApiTypes.ScannerDesc[] scannersList)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: GetScannersList");
			DeviceData item = this.VerifyConnectionID(0);
			if (item == null)
			{
				scannersList = new CrtxApiTypes.ScannerDesc[0];
			}
			else
			{
				scannersList = new CrtxApiTypes.ScannerDesc[] { CortexHandlerStandAlone.GetScannerDescFromDeviceData(item) };
			}
			return 0;
		}

		/// <summary>
		/// The map operations below have no effect here and all return 0.
		/// </summary>
		public int GetMapsList(out string[] mapsNames)
		{
			mapsNames = new string[0];
			MU.OutputDebugString("GetMapsList no MAPs");
			return 0;
		}

		/// <summary>
		/// The image comes back null and the XML text empty.
		/// </summary>
		public int GetMap(string mapName, out byte[] jpg, out string xmlString)
		{
			jpg = null;
			xmlString = string.Empty;
			return 0;
		}

		public int DeleteMap(string mapName)
		{
			return 0;
		}

		public int SetMap(string mapName, byte[] jpg, string xmlString)
		{
			return 0;
		}

		public int GetMSF(int scannerID, int feedID, MU.enMsfCategory category, string name, out string msf, out byte[] ims)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: GetMSF");
			return this.m_BWHandlerStandAlone.GetMSF(scannerID, feedID, category, name, out msf, out ims);
		}

		/// <summary>
		/// An inactive MSF is refused with INACTIVE_SCENE before any parsing, so every later path
		/// runs with active true. Only XmlException is caught; a missing FeedID, FeedNumber,
		/// CustomerNumber or MSFName element leads to an exception that reaches the caller.
		/// </summary>
		public int SetMSF(string msfBuff, byte[] ims, int imsSize, bool active)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: SetMSF");
			if (!active)
			{
				return (int)CrtxApiTypes.CortexApiErrors.INACTIVE_SCENE;
			}
			XmlDocument document = new XmlDocument();
			document.PreserveWhitespace = true;
			try
			{
				document.LoadXml(msfBuff);
			}
			catch (XmlException exception)
			{
				MU.OutputDebugString("CortexAPI - SetMSF - illegal MSF, wrong XML format", exception);
				return (int)CrtxApiTypes.CortexApiErrors.ILLEGAL_MSF_BUFFER_XML;
			}
			XmlNodeList elementsByTagName = document.GetElementsByTagName("FeedID");
			// FeedNumber and CustomerNumber are read from inside the first FeedID element, and the
			// customer number is used as the scanner ID.
			XmlElement element = (XmlElement)elementsByTagName[0];
			elementsByTagName = element.GetElementsByTagName("FeedNumber");
			int feedID = Convert.ToInt32(elementsByTagName[0].FirstChild.InnerText.Trim());
			elementsByTagName = element.GetElementsByTagName("CustomerNumber");
			int scannerId = Convert.ToInt32(elementsByTagName[0].FirstChild.InnerText.Trim());
			elementsByTagName = document.GetElementsByTagName("Preset");
			// Without a Preset element, or with a negative one, the category stays REQUIRED with
			// presetId -1; for example, Preset 2 gives SinglePreset with presetId 2.
			int presetId = -1;
			MU.enMsfCategory category = MU.enMsfCategory.REQUIRED;
			if (elementsByTagName.Count > 0)
			{
				presetId = Convert.ToInt32(elementsByTagName[0].FirstChild.InnerText.Trim());
				if (presetId > -1)
				{
					category = MU.enMsfCategory.SinglePreset;
				}
			}
			elementsByTagName = document.GetElementsByTagName("MSFName");
			string str = elementsByTagName[0].FirstChild.InnerText.Trim();
			string onlyAsciiChars = "";
			string name = MU.FromAsciiToUnicode(str, out onlyAsciiChars);
			// The ID is the MU.GetMacAddress text followed by DateTime.Now in the current
			// culture's format. It overwrites an existing MsfID or is inserted as a new MsfID
			// right after the first child of MSFMsg.
			string uniqueIdStr = MU.GetMacAddress() + DateTime.Now.ToString();
			elementsByTagName = document.GetElementsByTagName("MsfID");
			if (elementsByTagName.Count > 0)
			{
				elementsByTagName[0].InnerText = uniqueIdStr;
			}
			else
			{
				elementsByTagName = document.GetElementsByTagName("MSFMsg");
				XmlElement newChild = document.CreateElement("MsfID");
				newChild.InnerText = uniqueIdStr;
				elementsByTagName[0].InsertAfter(newChild, elementsByTagName[0].FirstChild);
			}
			// Because inactive input returned earlier, Enabled is always written as "Yes". A newly
			// inserted Enabled also goes right after the first child, so it lands ahead of a newly
			// inserted MsfID.
			string str4 = "No";
			if (active)
			{
				str4 = "Yes";
			}
			elementsByTagName = document.GetElementsByTagName("Enabled");
			if (elementsByTagName.Count <= 0)
			{
				elementsByTagName = document.GetElementsByTagName("MSFMsg");
				XmlElement element4 = document.CreateElement("Enabled");
				element4.InnerText = str4;
				elementsByTagName[0].InsertAfter(element4, elementsByTagName[0].FirstChild);
			}
			else
			{
				elementsByTagName[0].InnerText = str4;
			}
			return this.m_BWHandlerStandAlone.SetMSF(scannerId, feedID, category, presetId, name, uniqueIdStr, document, ims);
		}

		/// <summary>
		/// Deactivation here is the same as deletion.
		/// </summary>
		public int DeactivateMSF(int scannerID, int feedID, MU.enMsfCategory category, string msfName)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: DeactivateMSF");
			return this.DeleteMSF(scannerID, feedID, category, msfName);
		}

		/// <summary>
		/// A null name or a -1 ID is rejected. The ".msf" suffix is added when the trimmed,
		/// lower-cased converted name lacks it, so "Door" becomes "Door.msf" and "Door.MSF" stays
		/// as it is.
		/// </summary>
		public int DeleteMSF(int scannerID, int feedID, MU.enMsfCategory category, string name)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: DeleteMSF");
			if ((name == null) || (feedID == -1) || (scannerID == -1))
			{
				return (int)CrtxApiTypes.CortexApiErrors.INVALID_PARAMETERS;
			}
			string onlyAsciiChars = "";
			string str2 = MU.FromAsciiToUnicode(name, out onlyAsciiChars);
			if (!str2.Trim().ToLower().EndsWith(".msf"))
			{
				str2 = str2 + ".msf";
			}
			return this.m_BWHandlerStandAlone.DeleteMSF(scannerID, feedID, category, str2);
		}

		/// <summary>
		/// Only the new name gets the ".msf" suffix; the old name is converted and passed on as
		/// given.
		/// </summary>
		public int RenameMSF(int scannerID, int feedID, MU.enMsfCategory category, string oldNameInAscii, string newNameInAscii)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: RenameMSF");
			string onlyAsciiChars = "";
			string str2 = MU.FromAsciiToUnicode(newNameInAscii, out onlyAsciiChars);
			if (!str2.Trim().ToLower().EndsWith(".msf"))
			{
				str2 = str2 + ".msf";
			}
			string str3 = MU.FromAsciiToUnicode(oldNameInAscii, out onlyAsciiChars);
			this.m_Logger.PrintString(this, string.Format(CultureInfo.InvariantCulture, "RenameMSF Called. OldName: {0}, NewName: {1}", new object[] { str3, str2 }));
			return this.m_BWHandlerStandAlone.RenameMsf(scannerID, feedID, category, str3, str2);
		}

		public int MultiPresetReset(int customerNumber, int feedNumber)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: MultiPresetReset");
			return this.m_BWHandlerStandAlone.SendMultiPresetReset(customerNumber, feedNumber);
		}

		public int MultiPresetActivation(int customerNumber, int feedNumber, bool active)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: MultiPresetActivation");
			return this.m_BWHandlerStandAlone.SendMultiPresetActivation(customerNumber, feedNumber, active);
		}

		/// <summary>
		/// Needs a MateDefender connection whose version is at least 3.0. Feed numbers are 1-based,
		/// so on success feed 1 records the flag in feedsData[0].
		/// </summary>
		public int SetActivateRelayForSystemEvents(int customerNumber, int feedNumber, bool activateRelayForSystemEvents)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: SetActivateRelayForSystemEvents");
			int index = NodeArrayUtilities.FindDeviceConnectionByType(this, customerNumber, MU.enDeviceTypeID.MateDefender);
			if (index == -1)
			{
				return (int)CrtxApiTypes.CortexApiErrors.DEVICE_NOT_FOUND;
			}
			DeviceData deviceDataAtIndex = this.GetDeviceDataAtIndex(index, false);
			if (deviceDataAtIndex == null)
			{
				return (int)CrtxApiTypes.CortexApiErrors.DEVICE_NOT_FOUND;
			}
			if (deviceDataAtIndex.version < 3.0)
			{
				return (int)CrtxApiTypes.CortexApiErrors.UNSUPPORTED;
			}
			int num = this.m_CortexAPI.SetActivateRelayForSystemEvents(customerNumber, feedNumber, activateRelayForSystemEvents);
			if (num == 0)
			{
				deviceDataAtIndex.feedsData[feedNumber - 1].activateRelay4System = activateRelayForSystemEvents;
			}
			return num;
		}

		/// <summary>
		/// channel stays 0 and CONNECTION_BROKEN is returned when no verified device is found. The
		/// address used is the sender's RemoteServerIP when the sender is an
		/// ICommunicationProvider, otherwise the server IP, and it also decides the WAN flag passed
		/// to the video thread.
		/// </summary>
		public int StartLiveVideo(int customerNumber, int feedNumber, out int channel)
		{
			int deviceConnection = EdgeDeviceConnection.NodeArrayUtilities.FindDeviceConnectionByType(this, customerNumber);
			DeviceData deviceDataAtIndex = this.GetDeviceDataAtIndex(deviceConnection, true);
			channel = 0;
			if (deviceDataAtIndex == null)
			{
				return (int)CrtxApiTypes.CortexApiErrors.CONNECTION_BROKEN;
			}
			string localIpAddress = string.Empty;
			ICommunicationProvider communicationProvider = this.m_Sender as ICommunicationProvider;
			if (communicationProvider != null)
			{
				localIpAddress = communicationProvider.RemoteServerIP;
			}
			else
			{
				localIpAddress = this.GetServerIP();
			}

			bool isWan = MU.IsWan(localIpAddress);
			// For feeds without RTSP, a live-video request goes to the device and the call waits
			// 2000 ms before the video server starts receiving; RTSP feeds pass their URL to the
			// video server instead.
			if (!deviceDataAtIndex.feedsData[feedNumber - 1].IsRTSPEnabled)
			{
				this.m_Sender.Send(0x20, MVSIPStandAloneHandler.GetLiveVideoReqMessage(customerNumber, feedNumber, communicationProvider.localIP(), 0, deviceDataAtIndex.feedsData[feedNumber - 1].fCifSupport, 1));
				Thread.Sleep(0x7d0);
			}
			channel = MvsIp.VideoServer.OnStartStopReceivingVideo(customerNumber, feedNumber, true, deviceDataAtIndex.feedsData[feedNumber - 1].imageSizeX, deviceDataAtIndex.feedsData[feedNumber - 1].imageSizeY,
				deviceDataAtIndex.feedsData[feedNumber - 1].IsRTSPEnabled, localIpAddress, deviceDataAtIndex.feedsData[feedNumber - 1].rtspFeedUrl);
			this.m_CortexAPI.VideoThread.AddSession(null, customerNumber, feedNumber, channel, isWan);
			return (int)CrtxApiTypes.CortexApiErrors.NONE;
		}

		/// <summary>
		/// Undoes StartLiveVideo in reverse order: the video thread session stops first, then a
		/// non-RTSP feed gets the stop request and a 2000 ms wait, and the video server is told to
		/// stop last. This path always uses GetServerIP for the address.
		/// </summary>
		public int StopLiveVideo(int customerNumber, int feedNumber)
		{
			int deviceConnection = EdgeDeviceConnection.NodeArrayUtilities.FindDeviceConnectionByType(this, customerNumber);
			DeviceData deviceDataAtIndex = this.GetDeviceDataAtIndex(deviceConnection, true);
			if (deviceDataAtIndex == null)
			{
				return (int)CrtxApiTypes.CortexApiErrors.CONNECTION_BROKEN;
			}
			this.m_CortexAPI.VideoThread.StopSession(customerNumber, feedNumber);
			string localIpAddress = this.GetServerIP();
			if (!deviceDataAtIndex.feedsData[feedNumber - 1].IsRTSPEnabled)
			{
				ICommunicationProvider communicationProvider = this.m_Sender as ICommunicationProvider;
				this.m_Sender.Send(0x2e, MVSIPStandAloneHandler.HandleStopLiveVideoReq(customerNumber, feedNumber, communicationProvider.localIP()));
				Thread.Sleep(0x7d0);
			}
			MvsIp.VideoServer.OnStartStopReceivingVideo(customerNumber, feedNumber, false, deviceDataAtIndex.feedsData[feedNumber - 1].imageSizeX, deviceDataAtIndex.feedsData[feedNumber - 1].imageSizeY,
				deviceDataAtIndex.feedsData[feedNumber - 1].IsRTSPEnabled, localIpAddress, deviceDataAtIndex.feedsData[feedNumber - 1].rtspFeedUrl);
			return (int)CrtxApiTypes.CortexApiErrors.NONE;
		}

		/// <summary>
		/// No credentials are checked; every login returns 0.
		/// </summary>
		public int UserLogin(string username, string password)
		{
			return 0;
		}

		/// <summary>
		/// Only the device lookup is checked. The property's enum name becomes the XML element
		/// name, so the message body holds CustomerNumber, FeedNumber and an element such as
		/// &lt;PropertyName&gt;value&lt;/PropertyName&gt;; the length passed to PrepareMessage is
		/// the string's character count, and the result comes from the sender.
		/// </summary>
		public int SetFeedProperty(int customerNumber, int feedNumber, MU.enFeedProperty property, int propertyValue)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: SetFeedProperty");
			int index = NodeArrayUtilities.FindDeviceConnectionByType(this, customerNumber, MU.enDeviceTypeID.MateDefender);
			if (index == -1)
			{
				return (int)CrtxApiTypes.CortexApiErrors.DEVICE_NOT_FOUND;
			}
			string s;
			using (XmlBuilder builder = new XmlBuilder())
			{
				builder.XML_DECLARATION();
				builder.XML_BEGIN_TAG("SetFeedPropertyMsg");
				builder.XML_LINE("CustomerNumber", customerNumber);
				builder.XML_LINE("FeedNumber", feedNumber);
				builder.XML_LINE(property.ToString(), propertyValue);
				builder.XML_END_TAG("SetFeedPropertyMsg");
				s = builder.ToXml();
			}
			byte[] sendBuff = MU.PrepareMessage(0x39, 0, 0xc7, s.Length, 0, s, null);
			return this.m_Sender.Send(sendBuff);
		}

		/// <summary>
		/// Null parts are replaced with empty ones so the lengths passed to PrepareMessage are 0
		/// rather than failing.
		/// </summary>
		public int SendGeneralMessage(int destCustomerNumber, int destType, int seconderyMsgType, string stringMsg, byte[] binMsg)
		{
			MU.OutputDebugString("RulesManagerConnectorDirectEdgeDevice: SendGeneralMessage");
			if (stringMsg == null)
			{
				stringMsg = string.Empty;
			}
			if (binMsg == null)
			{
				binMsg = new byte[0];
			}
			byte[] buffer = MU.PrepareMessage(0x46, 0, -1, stringMsg.Length, binMsg.Length, stringMsg, binMsg, destCustomerNumber, seconderyMsgType, destType);
			return this.m_Sender.Send(buffer);
		}

		/// <summary>
		/// Server address get and set pass straight through to CortexAPI.
		/// </summary>
		public string GetServerIP()
		{
			return this.m_CortexAPI.GetServerIP();
		}

		public string SetServerIP(string strIP)
		{
			return this.m_CortexAPI.SetServerIP(strIP);
		}

		/// <summary>
		/// Always true, which marks this connector as the stand-alone kind.
		/// </summary>
		public bool IsStandAloneRulesManager()
		{
			return true;
		}

		/// <summary>
		/// Pause and resume pass straight through to CortexAPI with the caller's timeout.
		/// </summary>
		public string PauseVideoPlayback(int customerNumber, int feedNumber, int timeOutMillionSecond)
		{
			return this.m_CortexAPI.PauseVideoPlayback(customerNumber, feedNumber, timeOutMillionSecond);
		}

		public string ResumeVideoPlayback(int customerNumber, int feedNumber, int timeOutMillionSecond)
		{
			return this.m_CortexAPI.ResumeVideoPlayback(customerNumber, feedNumber, timeOutMillionSecond);
		}
	}
}
