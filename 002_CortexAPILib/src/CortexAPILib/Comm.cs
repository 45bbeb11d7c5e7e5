/*
 * Keeps one TCP client link to a manager endpoint. It works out the address, the port and a
 * customer number, connects asynchronously, writes framed messages, and sends each incoming
 * message to an events queue, an incoming queue or an event callback. Connect starts a
 * non-blocking BeginConnect; ConnectDone then hands the connected socket and this object to a
 * NodeClientService running on its own thread. OnDataIn and OnDisonnected are the entry points for
 * received messages and for a lost link. OnDisonnected closes and replaces the socket so a later
 * Connect can start over, and posts a comm-lost message. The customer number is static, so every
 * instance in the process uses the same one.
 */
#region REFERENCES

using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Threading;
using System;
using EdgeDeviceConnection;
using LorbeDex;
using MessageQueue;
using System.Globalization;
using Microsoft.Win32;
using System.Management;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;

#endregion

namespace CortexAPILib
{
    internal class Comm : ICommunicationProvider, ISender
    {
        /// <summary>
        /// Write-only; it sets the static number shared by all instances, so it also changes what
        /// later instances register and send.
        /// </summary>
        public int CustomerNumber
        {
            set
            {
                mCustomerNumber = value;
            }
        }

        /// <summary>
        /// Receives what OnDataIn sends to the incoming side: default types, acks with an AckMsg
        /// root or no root, and backup config reads. When it is null those messages are dropped.
        /// </summary>
        IEnqueuable<TCPMessage> mInMsgQ;
        /// <summary>
        /// Receives event-type messages and the comm-lost notice; when it is null they are dropped.
        /// </summary>
        IEnqueuable<TCPMessage> mEventsQ;

        CrtxApiEvents mCrtxApiEvents;

        /// <summary>
        /// Stays non-blocking after Connect. It is replaced with a new Socket whenever a link is
        /// torn down or a connect attempt fails to start, since a closed Socket cannot be reopened.
        /// </summary>
        Socket mSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        System.Net.Sockets.TcpClient mClient = new TcpClient();
        /// <summary>
        /// Built once in the constructor and passed to every BeginConnect.
        /// </summary>
        System.AsyncCallback mOnConnectDlgt;
        /// <summary>
        /// True while no BeginConnect is pending. Connect clears it and ConnectDone's finally sets
        /// it back, which stops overlapping attempts.
        /// </summary>
        bool m_bNoConnectionInProgress = true;
        IPEndPoint mManagerEndPoint;
        NodeClientService mClientComm;
        /// <summary>
        /// Static, with -1 meaning not yet chosen. The int constructor or the CustomerNumber setter
        /// can fill it, while GetCommRegParams only fills it while it is still -1.
        /// </summary>
        static int mCustomerNumber = -1;
        /// <summary>
        /// Static counter that gives each NodeClientService a new index across all instances: the
        /// first connection gets 0, the next 1.
        /// </summary>
        static int nodeCounter = 0;
        internal string mManagerIP;
        int mManagerPort;
        private int mConnectionID;
        /// <summary>
        /// Set when an incoming message parses and cleared by OnDisonnected; teardown runs only
        /// while it is true.
        /// </summary>
        bool mManagerOnLine;
        string mDeviceName;
        string mStrDevicetype;
        public MU.enDeviceType mEnDevicetype;
        Thread mCommThread;

        /// <summary>
        /// Only a positive number is stored. The field is static and GetCommRegParams keeps any
        /// value other than -1, so this number wins over the registry for instances created
        /// afterwards.
        /// </summary>
        internal Comm(int CustomNumberEx)
        {
            if (0 < CustomNumberEx)
                mCustomerNumber = CustomNumberEx;

        }

        /// <summary>
        /// An empty address and port -1 make GetCommRegParams fall back to the registry and to the
        /// device type port.
        /// </summary>
        internal Comm(CrtxApiEvents crtxApiEvents, IEnqueuable<TCPMessage> inQ, IEnqueuable<TCPMessage> eventsQ, string deviceName, MU.enDeviceType deviceType) : this(crtxApiEvents, inQ, eventsQ, deviceName, deviceType, string.Empty, -1)
        {
        }

        /// <summary>
        /// The device type must be stored before GetCommRegParams runs, because the port fallback
        /// reads mEnDevicetype. The endpoint is then parsed from the resolved address and kept for
        /// Connect.
        /// </summary>
        internal Comm(CrtxApiEvents crtxApiEvents, IEnqueuable<TCPMessage> inQ, IEnqueuable<TCPMessage> eventsQ, string deviceName, MU.enDeviceType deviceType, string remoteIPAddress, int port)
        {
            mStrDevicetype = deviceType.ToString();
            mEnDevicetype = deviceType;
            mDeviceName = deviceName;
            mEventsQ = eventsQ;
            mInMsgQ = inQ;
            mCrtxApiEvents = crtxApiEvents;
            mConnectionID = -1;
            mManagerOnLine = false;
            GetCommRegParams(remoteIPAddress, port);
            mManagerEndPoint = new IPEndPoint(IPAddress.Parse(mManagerIP), mManagerPort);
            mOnConnectDlgt = new System.AsyncCallback(ConnectDone);
        }

        #region Interface
        public string RemoteServerIP
        {
            get
            {
                return mManagerIP;
            }
        }

        public int RemoteIPPort
        {
            get
            {
                return mManagerPort;
            }
        }

        public void SetEnqueueIncomingMessage(IEnqueuable<TCPMessage> inQ)
        {
            // Passing null here stops such messages from being queued, because AddToIncomingQ
            // checks for null.
            mInMsgQ = inQ;
        }

        public void SetEnqueueEvent(IEnqueuable<TCPMessage> eventQ)
        {
            // Passing null stops events and the comm-lost notice from being queued.
            mEventsQ = eventQ;
        }

        public bool IsConnected
        {
            get
            {
                // Socket.Connected reports the state as of the last operation, so it can stay true
                // until a send or receive fails.
                return mSock.Connected;
            }
        }

        /// <summary>
        /// MSG_MANAGER_DATA_XML is repacked into a header document plus one byte array. Every other
        /// type is parsed as XML and routed by its type; any exception is logged and the message is
        /// dropped.
        /// </summary>
        public void OnDataIn(MU.CORTEX_MSG_TYPE hdr, int msgType, int seconderyMsgType, int senderCustomerNumber, string xmlMsg, byte[] BinData)
        {
            XmlDocument doc = new XmlDocument();
            if (msgType == (int)ENUM_MSG_TYPES.MSG_MANAGER_DATA_XML)
            {
                string xml = null;
                byte[] fullMsgData = null;
                // The header document gives the text length, the sender number, the secondary type
                // and the binary length, so a consumer can split fullMsgData.
                using (XmlBuilder xb = new XmlBuilder())
                {
                    xb.XML_DECLARATION();
                    xb.XML_BEGIN_TAG("DIRECT_MSG");
                    xb.XML_LINE("STRING_SIZE", xmlMsg.Length);
                    xb.XML_LINE("CustomerNumber", senderCustomerNumber);
                    xb.XML_LINE("MSG_TYPE", seconderyMsgType);
                    // A null binary part is treated as empty so that the length and the copy below
                    // still work.
                    if (null == BinData)
                    {
                        BinData = new byte[0];
                    }
                    xb.XML_LINE("BIN_SIZE", BinData.Length);
                    xb.XML_END_TAG("DIRECT_MSG");
                    xml = xb.ToXml();
                }
                doc.LoadXml(xml);
                // get the 2 components of the full msg into one array
                fullMsgData = new byte[xmlMsg.Length + BinData.Length];
                // For a 10-character ASCII message and 4 binary bytes, the array is 14 bytes and
                // the binary part starts at offset 10.
                byte[] xmlMsgBytes = System.Text.Encoding.ASCII.GetBytes(xmlMsg);
                Array.Copy(xmlMsgBytes, 0, fullMsgData, 0, xmlMsgBytes.Length);
                Array.Copy(BinData, 0, fullMsgData, xmlMsgBytes.Length, BinData.Length);
                // The secondary type goes in the message ID slot. This path skips the online flag
                // and the type switch.
                AddToEventsQ(msgType, seconderyMsgType, fullMsgData, doc);
                return;
            }
            else
            {
                int sessionID = -1;
                try
                {
                    // An empty message leaves doc with no root element; the ack case below treats
                    // that like an AckMsg.
                    if (!String.IsNullOrEmpty(xmlMsg))
                    {
                        doc.LoadXml(xmlMsg);
                    }
                    // Reached only after the XML has parsed; this flag is what lets OnDisonnected
                    // run its teardown later.
                    mManagerOnLine = true;
                    MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture,
                        "CortexAPI : Comm.cs OnDataIn Received Message a message of type {0}", msgType));
                    bool addToIncomingQ = false;
                    switch (msgType)
                    {
                        case (int)ENUM_MSG_TYPES.MSG_MANAGER_GENERAL_INFO:
                            //Raise the event
                            if (mCrtxApiEvents != null)
                            {
                                mCrtxApiEvents.OnGeneralInfoMessage(xmlMsg);
                            }
                            break;
                        //------------------------
                        // put these messages straight to the msgQ
                        case 0:
                        case 1:
                        case 2:
                        case 6:
                        case 32:
                        case 40:
                        case 45:
                        case 46:
                        case 47:
                        case 52:
                        case 67:
                        case 76:
                        case 77:
                        case 89:
                        case 91:
                        case 93:
                        case 97:
                        case 99:
                        case 101:
                        case 124:
                        case 128:
                            // These numeric types go only to the events queue, with message ID 0
                            // and the parsed document.
                            AddToEventsQ(msgType, 0, BinData, doc);
                            break;
                        case (int)ENUM_MSG_TYPES.MSG_MANAGER_BACKUP_READ_CFG_XML:
                            // Backup config reads go to both queues; the incoming copy also gets
                            // the SessionID lookup below.
                            AddToEventsQ(msgType, 0, BinData, doc);
                            addToIncomingQ = true;
                            break;
                        case (int)ENUM_MSG_TYPES.MSG_MANAGER_ACK_XML_CMDS:
                            // An ack whose root element has another name goes to events; an AckMsg
                            // root or an empty document goes to the incoming queue.
                            if (doc.DocumentElement != null && doc.DocumentElement.Name != "AckMsg")
                            {
                                AddToEventsQ(msgType, 0, BinData, doc);
                            }
                            else
                            {
                                addToIncomingQ = true;
                            }
                            break;
                        // Sends a status registration first, then pauses 50 ms before passing the
                        // message to the events queue.
                        case (int)ENUM_MSG_TYPES.MSG_CMU_SENDING_STATUS:
                            MU.OutputDebugString("CortexAPI : MSG_MANAGER_CONNECT received, sending status");
                            SendStatusMessage();
                            MU.OutputDebugString("CortexAPI : MSG_MANAGER_CONNECT received, status sent");
                            Thread.Sleep(50);
                            AddToEventsQ(msgType, 0, BinData, doc);
                            break;
                        default:
                            addToIncomingQ = true;
                            break;
                    }
                    if (addToIncomingQ)
                    {
                        // Takes the text of the first SessionID element's first child. With no
                        // such element the ID stays -1; non-numeric text throws, and the catch
                        // drops the message.
                        XmlNodeList lstSessionID = doc.GetElementsByTagName("SessionID");
                        if (lstSessionID.Count > 0)
                        {
                            sessionID = Convert.ToInt32(lstSessionID[0].FirstChild.InnerText);
                        }
                        AddToIncomingQ(msgType, sessionID, BinData, doc);
                    }
                }
                catch (Exception e)
                {
                    MU.OutputDebugString("CortexAPI : received message problem : ", e);
                }
            }
        }

        /// <summary>
        /// Wraps the parts in a TCPMessage, and does nothing when no events queue is set.
        /// </summary>
        private void AddToEventsQ(int msgType, int msgID, byte[] binData, XmlDocument xmlDoc)
        {
            if (mEventsQ != null)
            {
                mEventsQ.Enqueue(new TCPMessage(msgType, msgID, binData, xmlDoc));
            }
        }

        private void AddToIncomingQ(int msgType, int msgID, byte[] binData, XmlDocument xmlDoc)
        {
            if (mInMsgQ != null)
            {
                mInMsgQ.Enqueue(new TCPMessage(msgType, msgID, binData, xmlDoc));
            }
        }

        /// <summary>
        /// Can be reached from the service, from Send on a socket error and from Disconnect. The
        /// lock and the online check let only the first call after the link was marked online do
        /// the teardown, so repeated calls do nothing.
        /// </summary>
        public void OnDisonnected(int connectonID, string strDescription)
        {
            try
            {
                lock (this)
                {
                    if (!mManagerOnLine)
                        return;
                    mManagerOnLine = false;
                    try
                    {
                        // Shutdown or Close can throw on a socket that is already dead; that is
                        // logged and the teardown goes on.
                        mSock.Shutdown(SocketShutdown.Receive);
                        mSock.Close();
                    }
                    catch (Exception e)
                    {
                        MU.DebugOut("Comm.cs OnDisconnected shutdown socket", e);
                    }
                    // A fresh socket lets a later Connect start a new attempt.
                    mSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    if (mEventsQ != null)
                    {
                        // The description travels as UTF-16 bytes in the binary slot, with no XML
                        // document.
                        byte[] b = System.Text.Encoding.Unicode.GetBytes(strDescription);
                        AddToEventsQ((int)ENUM_MSG_TYPES.MSG_COMM_LOST, 0, b, null);
                    }
                    try
                    {
                        // Stops the service loop, then interrupts its thread in case it is
                        // sleeping, waiting or joining.
                        mClientComm.StopThread();
                        mCommThread.Interrupt();
                    }
                    catch (Exception e)
                    {
                        MU.DebugOut("Comm.cs OnDisconnected abort thread", e);
                    }
                }
            }
            catch (Exception e)
            {
                MU.DebugOut("Comm.cs OnDisconnected", e);
            }
        }

        #endregion

        /// <summary>
        /// Works out the address in this order: an explicit argument, then the registry Manager_IP
        /// value, then this host's own DNS entry, which is then written to the registry. A dotted
        /// IPv4 string is kept as it is; a name goes through GetIpByHostName.
        /// </summary>
        private void GetCommRegParams(string remoteIPAddress, int port)
        {
            object valueFromReistry;
            if (string.IsNullOrEmpty(remoteIPAddress))
            {
                if (!MU.GetValueFromMateRegistery("Manager_IP", out valueFromReistry))
                {
                    string hostName = Dns.GetHostName();
                    IPHostEntry ipHostEntry = Dns.GetHostEntry(hostName);
                    mManagerIP = "127.0.0.1";
                    if (0 != ipHostEntry.AddressList.Length)
                        mManagerIP = ipHostEntry.AddressList[Math.Min(1, ipHostEntry.AddressList.Length - 1)].ToString();
                    MU.SetValueInMateRegistery("Manager_IP", mManagerIP);
                    MU.OutputDebugString("CortexAPI : Couldn't find entry Manager_IP Using " + mManagerIP);
                }
                else
                {
                    if (ValidateIPAddress(valueFromReistry.ToString()))
                    {
                        mManagerIP = valueFromReistry.ToString();
                    }
                    else
                    {
                        mManagerIP = GetIpByHostName(valueFromReistry.ToString());
                    }
                    try
                    {
                        // Only checks that the address resolves; a failure is logged and the
                        // address is still used.
                        IPHostEntry test = Dns.GetHostEntry(mManagerIP);
                    }
                    catch (Exception ex)
                    {
                        MU.OutputDebugString("CortexAPI : GetCommRegParams exception " + ex.Message, ex);
                    }
                }

            }
            else
            {
                if (ValidateIPAddress(remoteIPAddress))
                {
                    mManagerIP = remoteIPAddress;
                }
                else
                {
                    mManagerIP = GetIpByHostName(remoteIPAddress);
                }
            }

            // Zero or a negative value means no port was given, so the device type's port is used.
            if (0 >= port)
            {
                mManagerPort = MU.GetDeviceTypePort(mEnDevicetype);
            }
            else
            {
                mManagerPort = port;
            }
			// The customer number is taken from the registry, or made up, only while the static
			// field is still -1, so a number set earlier in the process is kept.
			if (!MU.GetValueFromMateRegistery("CustomerNumber", out valueFromReistry))
            {
                if (mCustomerNumber == -1)
                {
                    // The random number is 0 to 9999, and it is saved to the registry so later
                    // runs reuse it.
                    Random rnd = new Random();
                    Int32 val = rnd.Next(0, 10000);
					MU.SetValueInMateRegistery("CustomerNumber", val);
                    mCustomerNumber = val;
                }
                MU.OutputDebugString("CortexAPI : missing customer number, using a random value " + mCustomerNumber.ToString());
            }
            else
            {
                if (mCustomerNumber == -1)
                    mCustomerNumber = Convert.ToInt32(valueFromReistry.ToString());
            }
        }

		/// <summary>
		/// Returns the first resolved address that passes ValidateIPAddress, which skips IPv6
		/// entries. A blank name, a host with no IPv4 address or a failed lookup all give
		/// 127.0.0.1.
		/// </summary>
		public static string GetIpByHostName(string hostName)
		{
			hostName = hostName.Trim();
			if (hostName == string.Empty)
				return "127.0.0.1";

			try
			{
				IPHostEntry hostEntry = Dns.GetHostEntry(hostName);
				foreach (IPAddress address in hostEntry.AddressList)
				{
					if (ValidateIPAddress(address.ToString()))
					{
						return address.ToString();
					}
				}
				return "127.0.0.1";
			}
			catch (Exception)
			{
				return "127.0.0.1";
			}
		}

		public static bool ValidateIPAddress(string ipAddress)
        {
            Regex r = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$");
            return (ipAddress != "" && r.IsMatch(ipAddress.Trim())) ? true : false;
        }

		/// <summary>
		/// BeginConnect callback, whose state object is the socket that was connecting. When
		/// CortexAPI.GotReset is set it returns before doing anything. If EndConnect fails it only
		/// logs, and the finally clears the in-progress state so Connect may try again.
		/// </summary>
		private void ConnectDone(IAsyncResult ar)
		{
			if (CortexAPI.GotReset)
			{
				return;
			}
			try
			{
			Socket workSocket = (Socket)ar.AsyncState;
			try
			{
				if (null != workSocket)
				{
				    workSocket.EndConnect(ar);
				}
			}
			catch (Exception e)
			{
				MU.OutputDebugString("comm.cs EndConnect exception", e);
				return; 
			}

			lock (this)
			{
				// Checks the mSock field, not the callback's socket; if a teardown swapped the
				// field in the meantime, no service is started.
				if (mSock.Connected)
				{
					// The service gets the socket by reference and this object, and MainService
					// runs on its own thread.
					mClientComm = new NodeClientService(nodeCounter++, ref mSock, 0, this);
					mCommThread = new Thread(mClientComm.MainService);
					mCommThread.Start();
					MU.OutputDebugString("CortexAPI : BeginConnect callback returned, connected");
				}
				else
				{
					MU.OutputDebugString("CortexAPI : BeginConnect callback returned with error");
				}
			}
			}// try
			finally
			{
				m_bNoConnectionInProgress = true;
			}
		}

        /// <returns>Return the error code</returns>
        public int Connect()
        {
            // Only starts the attempt. NO_ERROR means a connect is pending, already running or
            // already done; the outcome shows later through IsConnected or TryingConnect.
            try
            {
                lock (this)
                {
                    MU.OutputDebugString("CortexApi : Connect");
                    if (!m_bNoConnectionInProgress)
                        return (int)CONNECTION_ERROR_CODES.NO_ERROR;
                    if (mSock.Connected)
                    {
                        return (int)CONNECTION_ERROR_CODES.NO_ERROR; // no need to connect again, already connected
                    }
                    mManagerOnLine = false;
                    //
                    // we are going to try the non-blocking method
                    //
                    MU.OutputDebugString("CortexApi : Connect to server non-Blocking method");
                    // Non-blocking mode stays on after connecting, which is why Send retries on
                    // WouldBlock.
                    mSock.Blocking = false;
                    try
                    {
                        // Cleared before BeginConnect, so any Connect made before ConnectDone runs
                        // returns at once.
                        m_bNoConnectionInProgress = false;
                        MU.OutputDebugString("CortexApi : mSock.BeginConnect port:" + mManagerEndPoint.Port.ToString() + " IP:" + mManagerEndPoint.Address?.ToString());
                        // The socket is the state object that ConnectDone reads back.
                        mSock.BeginConnect(mManagerEndPoint, mOnConnectDlgt, mSock);
                    }
                    catch (Exception e)
                    {
                        MU.OutputDebugString("CortexApi : BeginConnect exception : " + e.Message + " use a new socket", e);
                        // A failed start closes and replaces the socket and reports
                        // SERVER_IS_NOT_LISTENING, which leaves the object ready for another
                        // Connect.
                        m_bNoConnectionInProgress = true;
                        try
                        {
                            mSock.Close();
                        }
                        catch (Exception exception)
                        {
                            MU.OutputDebugString("CortexApi : BeginConnect socket shutdown failed " + exception.Message, exception);
                        }
                        Socket newSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        mSock = newSock;
                        return (int)CONNECTION_ERROR_CODES.SERVER_IS_NOT_LISTENING; // if could not connect, that may indicate the server isn't up yet
                    }
                }
            }
            catch (Exception e)
            {
                MU.DebugOut("CortexAPI : begin connect exception :  " + e.Message);
            }
            // Exceptions that escape the inner catch are logged and also give NO_ERROR.
            return (int)CONNECTION_ERROR_CODES.NO_ERROR;
        }

        /// <summary>
        /// Returns false only when the socket is not connected or when building or sending throws.
        /// For two device type names the registration is built but not sent, and true is still
        /// returned; the result of Send is not checked.
        /// </summary>
        public bool SendStatusMessage()
        {
            try
            {
                if (!mSock.Connected)
                    return false;
                // Uses the shared customer number, the connection ID (-1 from the constructor) and
                // the local subnet, which may query WMI on first use.
                string strStatusMsg = CrtxApiXml.RegisterToManagerMessage(mCustomerNumber, mConnectionID, mDeviceName, mStrDevicetype, localSubnet());
                if (mStrDevicetype != "OCScanner"
                    && mStrDevicetype != "VideoSource")
                    Send(strStatusMsg);
                return true;
            }
            catch (Exception ex)
            {
                MU.DebugOut("SendStatusMessage error", ex);
                return false;
            }
        }

        internal void SendDisconnectMessageToServer()
        {
            // Builds a Disconnect element with SessionID 0 and sends it as text with no binary
            // part. The 100 ms pause comes before Disconnect stops the service and closes the
            // socket.
            byte[] buff = null;
            string strXmlXmd = string.Empty;
            using (XmlBuilder xb = new XmlBuilder())
            {
                xb.XML_BEGIN_TAG("Disconnect");
                xb.XML_LINE("SessionID", 0);
                xb.XML_END_TAG("Disconnect");
                strXmlXmd = xb.ToXml();
            }
            Send((int)ENUM_MSG_TYPES.MSG_MANAGER_DISCONNECT, strXmlXmd, ref buff);
            Thread.Sleep(100);
        }

        public int Disconnect()
        {
            // Returns NO_ERROR when no service was ever started or it is already stopping.
            // Otherwise it tells the server, stops the service and ends with OnDisonnected,
            // returning DISCONNECTED even if a step threw.
            try
            {
                if (null == mClientComm)
                    return (int)MDEC_Connection.NO_ERROR;
                if (mClientComm.ShutDownThread)
                    return (int)MDEC_Connection.NO_ERROR;

                int i = mClientComm.ClientIndex;
                SendDisconnectMessageToServer();

                mClientComm.StopThread();
                try
                {
                    mCommThread.Interrupt();
                }
                catch (Exception e)
                {
                    MU.DebugOut("Comm.cs Disconnect abort thread", e);
                }
                OnDisonnected(i, "Disconnecting");
            }
            catch (Exception e)
            {
                MU.DebugOut("Comm.cs Disconnect StopThread", e);
            }
            return (int)MDEC_Connection.DISCONNECTED;
        }

        public int Send(string xml)
        {
            // Text-only sends default to MSG_COMM_DO_NOT_DISCARD_IN_SAME_TIME.
            return Send((int)ENUM_MSG_TYPES.MSG_COMM_DO_NOT_DISCARD_IN_SAME_TIME, xml);
        }

        public int Send(int callType, string xml)
        {
            // Exceptions from the core send become -1.
            try
            {
                byte[] bin = null;
                return Send(callType, xml, ref bin);
            }
            catch (Exception e)
            {
                MU.DebugOut("Send received exception", e);
                return -1;
            }
        }

        public int Send(string xml, ref byte[] bin)
        {
            return Send((int)ENUM_MSG_TYPES.MSG_COMM_DO_NOT_DISCARD_IN_SAME_TIME, xml, ref bin);
        }

        public int Send(int callType, string xml, ref byte[] bin)
        {
            // Frames the message through MU.PrepareMessage and writes it in a loop. Returns 0 when
            // all bytes went out, NOT_CONNECTED, or WSASEND_ERROR after tearing the link down;
            // exceptions outside the loop are logged and also give 0.
            try
            {
                byte[] buff;

                // Without binary data the header is of text type and carries the customer number.
                // With binary data, the first binary byte is the header type and the customer
                // number is 0.
                if (null == bin)
                {
                    buff = MU.PrepareMessage(callType, (byte)MU.CORTEX_MSG_TYPE.HDR_TEXT, mCustomerNumber, xml.Length, 0, xml, bin);
                }
                else
                {
                    buff = MU.PrepareMessage(callType, bin[0], 0, xml.Length, bin.Length, xml, bin);
                }
                int bytesSent = 0;
                int msgLen = buff.Length;
                MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture, "About to send to: {0} calltype: {1} with following message:{2} and bin Length {3}", 
                    mSock.RemoteEndPoint, callType, xml, bin == null ? 0 : bin.Length));
                // Socket.Send may write only part of the buffer, so the offset grows by what was
                // sent. For 1000 bytes with 600 sent first, the next call sends the last 400 from
                // offset 600.
                while (bytesSent < msgLen)
                {
                    try
                    {
                        // The lock is taken for each chunk and the connection is checked again
                        // each time. A teardown between chunks swaps in an unconnected socket, so
                        // the send ends with NOT_CONNECTED.
                        lock (this)
                        {
                            if (!mSock.Connected)
                            {
                                return (int)MDEC_Connection.NOT_CONNECTED;
                            }
                            bytesSent += mSock.Send(buff, bytesSent, msgLen - bytesSent, SocketFlags.None);
                            if (msgLen < bytesSent)
                            {
                                return (int)MDEC_Connection.WSASEND_ERROR;
                            }
                        }
                    }
                    catch (SocketException sockEx)
                    {
                        // The socket is non-blocking, so a full send buffer raises WouldBlock; the
                        // loop waits 30 ms and retries from the same offset.
                        if (sockEx.SocketErrorCode == SocketError.WouldBlock)
                        {
                            Thread.Sleep(30); // nonBlocking
                            continue;
                        }
                        // Any other socket failure is treated as a lost link.
                        OnDisonnected(0, sockEx.Message);
                        return (int)MDEC_Connection.WSASEND_ERROR;
                    }
                    catch (Exception ex)
                    {
                        OnDisonnected(0, ex.Message);
                        return (int)MDEC_Connection.WSASEND_ERROR;
                    }
                }
            }
            catch (Exception e)
            {
                MU.DebugOut("Send callType received exception", e);
            }
            return 0;
        }

        public int Send(byte[] msg)
        {
            // Sends a buffer that is already framed, in one Socket.Send call under the lock. Any
            // SocketException, WouldBlock included, tears the link down; other exceptions reach
            // the caller.
            try
            {
                if (!mSock.Connected)
                {
                    return (int)MDEC_Connection.NOT_CONNECTED;
                }
                lock (this)
                {
                    if (msg.Length < mSock.Send(msg))
                    {
                        return (int)MDEC_Connection.WSASEND_ERROR;
                    }
                }
            }
            catch (SocketException sockEx)
            {
                OnDisonnected(0, sockEx.Message);
                return (int)MDEC_Connection.WSASEND_ERROR;
            }
            return (int)MDEC_Connection.NO_ERROR;
        }

        /// <summary>
        /// Prefers the address the socket is bound to, which exists once it has connected.
        /// Otherwise it uses the first address in this host's DNS entry, and an empty string if the
        /// lookup fails.
        /// </summary>
        public string localIP()
        {
            string localIP = "";
            try
            {
                //Get the local IP
                if (mSock.LocalEndPoint != null)
                {
                    return ((IPEndPoint)mSock.LocalEndPoint).Address.ToString();
                }

                IPAddress[] addr = Dns.GetHostAddresses(Dns.GetHostName());
                localIP = (Dns.GetHostAddresses(Dns.GetHostName()))[0].ToString();
            }
            catch
            {
            }
            return localIP;
        }

        public string localSubnet()
        {
            string localSubnet = "255.255.255.255";
            try
            {
                // Opens the first of two current-user subkeys as writable and falls back to the
                // second. If neither exists, GetValue throws and the outer catch returns the
                // default mask.
                RegistryKey serverKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\VCA", true);
                if (serverKey == null)
                {
                    serverKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\MATE", true);
                }

                object regVal = serverKey.GetValue("Local_Subnet");
                if (null != regVal)
                    return regVal.ToString();

                string local = localIP();

                ManagementClass mClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moCollection = mClass.GetInstances();
                try
                {
                    foreach (ManagementObject mObject in moCollection)
                    {
                        if ((bool)mObject["ipEnabled"] == false)
                            continue;
                        //Get IP address
                        String[] sIP_Addr = (String[])mObject["IPAddress"];
                        String[] sSubnet = (String[])mObject["IPSubnet"];
                        //Get subnet mask
                        for (int index = 0; index < sSubnet.Length; index++)
                        {
                            // IPAddress and IPSubnet are parallel arrays, so the same index pairs
                            // an address with its mask.
                            if (sSubnet[index] != null && sIP_Addr[index] != null)
                            {
                                if (sIP_Addr[index] == localIP())
                                {
                                    localSubnet = sSubnet[index];
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MU.OutputDebugString("CortexAPI : exception reading local subnet mask : "
                        + ex.Message, ex);
                    MU.DebugOut("CortexAPI Exception : " + ex.StackTrace);
                }
                try
                {
                    serverKey.SetValue("Local_Subnet", localSubnet);
                }
                catch (Exception ex)
                {
                    MU.DebugOut("CortexAPI Exception : " + ex.StackTrace);
                }
            }
            catch (Exception ex)
            {
                MU.DebugOut("CortexAPI Exception : " + ex.StackTrace);
            }
            return localSubnet;
        }

        private static bool isZeroSubnet(string p)
        {
            string[] bytes = p.Split(new char[] { '.' });
            foreach (string b in bytes)
            {
                if (int.Parse(b) != 255)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// This returns 5 if the name cannot be resolved. A host name is kept as its address, as
        /// GetCommRegParams does, because the endpoint needs a dotted IPv4 string.
        /// </summary>
        public int SetServerIP(string ip)
        {
            // Make sure the IP address is valid (ie. reachable)
            try
            {
                // The lookup is only a check; on failure nothing is changed.
                IPHostEntry hostEntry = Dns.GetHostEntry(ip);
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("CortexAPI : SetManagerIP resolve failed exception " + ex.Message, ex);
                return 5;
            }

            // Close the socket and setup everything to reconnect to the new server
            mManagerIP = ValidateIPAddress(ip) ? ip : GetIpByHostName(ip);
            // The port is kept; only the address changes.
            mManagerEndPoint = new IPEndPoint(IPAddress.Parse(mManagerIP), mManagerPort);

            // The field is switched to the new socket before the old one is closed, so mSock is
            // never left pointing at the closed socket.
            Socket oldSock = mSock;
            Socket newSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            mSock = newSock;
            oldSock.Close();

            // Connect's result is ignored and NO_ERROR is returned; the new link comes up
            // asynchronously.
            Connect();
            return (int)CONNECTION_ERROR_CODES.NO_ERROR;
        }

        public bool TryingConnect
        {
            get 
            {
                // True from just before BeginConnect until ConnectDone finishes.
                return !m_bNoConnectionInProgress;
            }
        }
    }
}
