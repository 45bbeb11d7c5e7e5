// Stand-in for the Cortex video-analytics manager that CortexAPI (002) connects to; it is not
// the manager itself. It listens on 127.0.0.1 at the port the client computes (registry
// Manager_Port, default 4806, plus the device type), frames each message as LorbeDex.MU does
// (32-byte header, then XML, then binary), opens every session with a status request, answers
// the client's StatusMsg with the login acknowledgement and answers each request, echoing its
// SessionID, from the state loaded from CortexManager.xml beside it (Handlers.cs).
// Lines typed on its standard input push unasked messages to the connected clients (Commands).
//
//   mono CortexManager.exe [device type name or number ...] [--port N] [--data file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using LorbeDex;

namespace CortexManager
{
    /// <summary>
    /// Message types on the wire, as the client's Comm.OnDataIn and CrtxApiEventsThread route them.
    /// </summary>
    static class Wire
    {
        public const int StatusRequest = MU.MSG_MANAGER_CONNECT;     // client answers with its StatusMsg
        public const int LoginAck = MU.MSG_STATUS;                   // raises OnConnect
        public const int Disconnect = MU.MSG_MANAGER_DISCONNECT;     // raises OnDisconnect with <Reason>
        public const int Reply = MU.MSG_ACK;                         // <AckMsg> replies, matched by SessionID
        public const int AckEvent = MU.MSG_ACK;                      // *ACK events whose root is not AckMsg
        public const int FeedAddRemoved = MU.MSG_FEED_ADD_REMOVE;
        public const int RelayChanged = MU.MSG_RELAY_CHANGED;
        public const int VideoSourceAdd = MU.MSG_SET_VIDEO_SOURCE;
        public const int VideoSourceRemove = MU.MSG_DELETE_VIDEO_SOURCE;
        public const int CommonViewer = MU.MSG_COMMON_VIEWER_SOURCE;
        public const int GeneralInfo = MU.MSG_GENERAL_INFO;
        public const int DirectMsg = MU.MSG_DIRECT_MSG;              // SendGeneralMessage, forwarded
    }

    class Message
    {
        public int Type, CustomerNumber, SeconderyType, TargetAddress;
        public string Xml;
        public byte[] Bin;
    }

    /// <summary>
    /// One connected client.
    /// </summary>
    class Session
    {
        readonly Socket mSock;
        readonly object mSendLock = new object();
        public int CustomerNumber = -1;
        public string DeviceName = "";
        public string DeviceType = "";
        public string UserName = "";
        public bool LoggedIn;
        public int StatusCount;
        public string Remote;

        public Session(Socket sock)
        {
            mSock = sock;
            Remote = sock.RemoteEndPoint.ToString();
        }

        public bool Connected { get { return mSock.Connected; } }

        public void Send(int msgType, XElement xml, byte[] bin = null)
        {
            SendText(msgType, xml.ToString(SaveOptions.DisableFormatting), bin, 0, 0);
        }

        public void SendText(int msgType, string text, byte[] bin, int senderCustomerNumber, int seconderyMsgType)
        {
            int binLen = bin == null ? 0 : bin.Length;
            byte[] buff = MU.PrepareMessage(msgType, (byte)0, senderCustomerNumber, text.Length, binLen, text, bin, 0, seconderyMsgType, 0);
            try
            {
                lock (mSendLock)
                {
                    mSock.Send(buff);
                }
                Program.Log("-> " + Remote + " type " + msgType + " " + (text.Length > 60 ? text.Substring(0, 60) + "..." : text) + (binLen > 0 ? " +" + binLen + " bytes" : ""));
            }
            catch (Exception e)
            {
                Program.Log("send to " + Remote + " failed: " + e.Message);
            }
        }

        /// <summary>
        /// Reads one framed message; false when the client has gone.
        /// </summary>
        public bool Receive(out Message m)
        {
            m = new Message();
            byte[] header = new byte[MU.HEADER_SIZE];
            if (!ReadFully(header))
                return false;
            if (!MU.IsMessageStart(header))
                throw new InvalidDataException("bad sync bytes");
            MU.CORTEX_MSG_TYPE hdr = (MU.CORTEX_MSG_TYPE)MU.BufferToStructure(header, typeof(MU.CORTEX_MSG_TYPE));
            byte[] rest = new byte[MU.GetMsgLength(hdr) - MU.HEADER_SIZE];
            if (!ReadFully(rest))
                return false;
            int xmlLen = Math.Min(MU.GetBinaryOffset(hdr), rest.Length);
            m.Type = MU.GetMsgType(hdr);
            m.CustomerNumber = MU.GetCustomerNumber(hdr);
            m.SeconderyType = MU.GetSeconderyMsgType(hdr);
            m.TargetAddress = MU.GetTargetAddress(hdr);
            m.Xml = Encoding.ASCII.GetString(rest, 0, xmlLen);
            m.Bin = new byte[rest.Length - xmlLen];
            Array.Copy(rest, xmlLen, m.Bin, 0, m.Bin.Length);
            return true;
        }

        bool ReadFully(byte[] buff)
        {
            int got = 0;
            while (got < buff.Length)
            {
                int n = mSock.Receive(buff, got, buff.Length - got, SocketFlags.None);
                if (n == 0)
                    return false;
                got += n;
            }
            return true;
        }

        public void Close()
        {
            try { mSock.Close(); } catch { }
        }
    }

    partial class Program
    {
        static readonly object sLogLock = new object();
        static readonly List<Session> sSessions = new List<Session>();

        public static void Log(string line)
        {
            lock (sLogLock)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
            }
        }

        /// <summary>
        /// Every session, for messages that go to all clients.
        /// </summary>
        public static Session[] Sessions
        {
            get { lock (sSessions) return sSessions.ToArray(); }
        }

        static int Main(string[] args)
        {
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CortexManager.xml");
            List<int> ports = new List<int>();
            List<string> types = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    dataFile = args[++i];
                else if (args[i] == "--port" && i + 1 < args.Length)
                    ports.Add(int.Parse(args[++i]));
                else
                    types.Add(args[i]);
            }
            if (ports.Count == 0 && types.Count == 0)
                types.Add(MU.enDeviceType.Viewer.ToString());
            foreach (string type in types)
            {
                // The same sum the client makes: MU.GetDeviceTypePort adds the type to Manager_Port.
                MU.enDeviceType deviceType = (MU.enDeviceType)Enum.Parse(typeof(MU.enDeviceType), type, true);
                ports.Add(MU.GetDeviceTypePort(deviceType));
            }

            State = XElement.Load(dataFile);
            Log("state loaded from " + dataFile + ": " + State.Element("Devices").Elements("Device").Count() + " devices, " + State.Element("Devices").Descendants("Feed").Count() + " feeds");

            foreach (int port in ports)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                Log("listening on 127.0.0.1:" + port);
                new Thread(() => Accept(listener)) { IsBackground = true }.Start();
            }

            // Commands from standard input; the manager ends at "quit" (or when killed). At the end
            // of its input (started in the background) it goes on serving.
            string line;
            while (true)
            {
                if ((line = Console.ReadLine()) == null)
                    Thread.Sleep(Timeout.Infinite);
                string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "quit")
                    break;
                Action<string> command;
                if (Commands.TryGetValue(words[0], out command))
                    command(words.Length > 1 ? words[1] : "");
                else
                    Log("commands: quit, " + string.Join(", ", Commands.Keys));
            }
            foreach (Session s in Sessions)
                s.Close();
            return 0;
        }

        static void Accept(TcpListener listener)
        {
            while (true)
            {
                Socket sock = listener.AcceptSocket();
                Session session = new Session(sock);
                lock (sSessions) sSessions.Add(session);
                Log("client " + session.Remote + " connected");
                new Thread(() => Serve(session)) { IsBackground = true }.Start();
            }
        }

        static void Serve(Session session)
        {
            try
            {
                // The status request opens the session; the client answers with its StatusMsg.
                session.Send(Wire.StatusRequest, new XElement("StatusRequestMsg", new XElement("SessionID", 0)));
                Message m;
                while (session.Receive(out m))
                {
                    if (m.Type == Wire.DirectMsg)
                    {
                        ForwardDirectMessage(session, m);
                        continue;
                    }
                    XElement request;
                    try
                    {
                        request = XElement.Parse(m.Xml);
                    }
                    catch (Exception e)
                    {
                        Log("<- " + session.Remote + " type " + m.Type + ": not XML (" + e.Message + ")");
                        continue;
                    }
                    Log("<- " + session.Remote + " type " + m.Type + " " + request.Name.LocalName + (m.Bin.Length > 0 ? " +" + m.Bin.Length + " bytes" : ""));
                    Handler handler;
                    lock (State)
                    {
                        if (Handlers.TryGetValue(request.Name.LocalName, out handler))
                            handler(session, request, m.Bin);
                        else
                            Reply(session, request, 2);
                    }
                }
            }
            catch (Exception e)
            {
                Log("client " + session.Remote + ": " + e.Message);
            }
            lock (sSessions) sSessions.Remove(session);
            session.Close();
            Log("client " + session.Remote + " gone");
        }

        /// <summary>
        /// SendGeneralMessage: a direct message for another client, passed on with the sender's
        /// customer number and its secondary type.
        /// </summary>
        static void ForwardDirectMessage(Session from, Message m)
        {
            // The destination customer number is in the header's target address.
            Log("<- " + from.Remote + " direct message type " + m.SeconderyType + " from " + m.CustomerNumber + " to " + m.TargetAddress);
            foreach (Session to in Sessions.Where(s => s.CustomerNumber == m.TargetAddress))
                to.SendText(Wire.DirectMsg, m.Xml, m.Bin, m.CustomerNumber, m.SeconderyType);
        }

        /// <summary>
        /// The reply every request gets: an AckMsg with the request's SessionID and a return code,
        /// then whatever the handler adds.
        /// </summary>
        public static void Reply(Session session, XElement request, int returnCode, params object[] content)
        {
            XElement ack = new XElement("AckMsg",
                new XElement("SessionID", (string)request.Element("SessionID") ?? "0"),
                new XElement("MessageType", request.Name.LocalName),
                new XElement("ReturnCode", returnCode),
                content);
            session.Send(Wire.Reply, ack);
        }

        public static void ReplyWithData(Session session, XElement request, int returnCode, byte[] bin)
        {
            XElement ack = new XElement("AckMsg",
                new XElement("SessionID", (string)request.Element("SessionID") ?? "0"),
                new XElement("MessageType", request.Name.LocalName),
                new XElement("ReturnCode", returnCode));
            session.Send(Wire.Reply, ack, bin);
        }

        /// <summary>
        /// An acknowledgement that comes back as an event, read by CortexAPI.OnMessageACK:
        /// MessageType names the kind (SetVideoSourceACK, CommonVideoSourceACK, CommonViewerACK...).
        /// </summary>
        public static void SendAckEvent(Session session, XElement request, string kind, params object[] content)
        {
            session.Send(Wire.AckEvent, new XElement("MessageAck",
                new XElement("MessageType", kind),
                new XElement("SessionID", (string)request.Element("SessionID") ?? "0"),
                content));
        }

        public static void Broadcast(int msgType, XElement xml)
        {
            foreach (Session s in Sessions)
                s.Send(msgType, xml);
        }
    }
}
