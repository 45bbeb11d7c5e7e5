/*
 * Serves one TCP connection of the protocol and turns its byte stream into messages. MainService
 * loops on the calling thread. It reads a fixed-size CORTEX_MSG_TYPE header, checks its four sync
 * bytes, then reads the rest of the message, whose length comes from the header. It passes header
 * and body to ParseTcpMessages, which splits the body into an ASCII XML string and an optional
 * binary tail for ICommunicationProvider.OnDataIn. Connection loss goes to OnDisonnected with this
 * client's array index, and the ShutDownThread flag, which StopThread also sets, ends the loop.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Xml.XPath;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CortexAPILib
{
    /// <summary>
    /// This class handles connected clients towards the cortex server
    /// </summary>
    class NodeClientService
    {
        /// <summary>
        /// The connected socket. It is put into blocking mode by the constructor and read only by
        /// MainService.
        /// </summary>
        public System.Net.Sockets.Socket client;
        private int TcpArrayIndex, TcpType;
        /// <summary>
        /// Set by MainService on connection loss and by StopThread; MainService tests it before
        /// every pass.
        /// </summary>
        public bool ShutDownThread;//是否已经关闭本线程
        private ICommunicationProvider mComm;

        /// <summary>
        /// The index given at construction; the same value is passed to every OnDisonnected call.
        /// </summary>
        public int ClientIndex
        {
            get { return TcpArrayIndex; }
        }
        /// <summary>
        /// Sock is passed by ref but never reassigned. Blocking mode makes each Receive in
        /// MainService wait for data instead of returning early.
        /// </summary>
        public NodeClientService(int arrayIndex, ref Socket Sock, int ClientType, ICommunicationProvider comm)
        {
            client = Sock;
            client.Blocking = true;
            TcpType = ClientType;
            TcpArrayIndex = arrayIndex;
            mComm = comm;
        }

        ~NodeClientService()
        {
        }

        /// <summary>
        /// Parses TCP data, converting it to the correct messages
        /// </summary>
        /// <param name="cMsg"></param>
        /// <param name="rdata"></param>
        /// <param name="BytesTotal"></param>
        /// <param name="MySocket"></param>
        public void ParseTcpMessages(ref LorbeDex.MU.CORTEX_MSG_TYPE cMsg, ref byte[] rdata, int BytesTotal, ref Socket MySocket)
        {
            // rdata holds the body without the header. Its first xmlStrLen bytes are the XML text,
            // and the bytes after them, up to MsgLen minus 32, are binary.
            int MsgLen, Type, xmlStrLen,extraField;
            int customerNumber = LorbeDex.MU.GetCustomerNumber(cMsg);
            MsgLen = LorbeDex.MU.GetMsgLength(cMsg);
            Type = LorbeDex.MU.GetMsgType(cMsg);
            xmlStrLen = LorbeDex.MU.GetBinaryOffset(cMsg);
            int seconderyType = LorbeDex.MU.GetSeconderyMsgType(cMsg);
            extraField = LorbeDex.MU.GetCustomerNumber(cMsg);
            byte[] binaryArr = null;

            // Lengths that are negative or reach past the buffer stop the message here, and it
            // never reaches OnDataIn.
            if (MsgLen < 0 || xmlStrLen < 0 || xmlStrLen > rdata.Length || (MsgLen - 32 > rdata.Length))
            {
                string str = string.Format(CultureInfo.InvariantCulture, 
                    "ParseTcpMessages Got MsgLen:{0} MsgXmlStringLength :{1} Size of buffer : {2} cMsg: {3}", MsgLen, xmlStrLen, rdata.Length, cMsg);
                LorbeDex.MU.WriteDebugString("ParseTcpMessages stand alone", str, "CortexServer", true, "Perhaps MU.GetBinaryOffset is wrong or cMsg doesn't belong to rData", "CortexServer.Log");
                LorbeDex.MU.OutputDebugString(str);
            }
            else
            {
                try
                {
                    binaryArr = new byte[(int)xmlStrLen];
                }
                catch (Exception exp)
                {
                    LorbeDex.MU.DebugOut("ParseTcpMessages: Error allocating new memory buffer", exp);
                }

                Array.Copy(rdata, 0, binaryArr, 0, xmlStrLen);
                // ASCII decoding turns every byte above 127 into '?', so only plain ASCII XML
                // survives unchanged.
                string str = System.Text.ASCIIEncoding.ASCII.GetString(binaryArr);

                byte[] EventImage = null;
                // Get AlarmEventMsg view binary data.不一定每次都存在
                if ((MsgLen - 32 - xmlStrLen) != 0)
                {
                    EventImage = new byte[(MsgLen - 32 - xmlStrLen)];
                    Array.Copy(rdata, xmlStrLen, EventImage, 0, (MsgLen - 32 - xmlStrLen));
                }

                //对单个客户端的消息入队列分发，每个客户端一个独立队列
                mComm.OnDataIn(cMsg, Type, seconderyType, customerNumber, str, EventImage);
            }
        }

        /// <summary>
        /// This is the main function. This function handles messages to and from the Cortex server
        /// </summary>
        public void MainService()
        {
            // rdata receives the header, so MsgNetSize must fit in its 512 bytes.
            byte[] rdata = new byte[512], tempdata = new byte[512];
            ShutDownThread = false;

            // The unmanaged size of the header struct, which is exactly how many bytes are read
            // before rdata is turned into cMsg.
            int MsgNetSize = Marshal.SizeOf(new LorbeDex.MU.CORTEX_MSG_TYPE());

            while (!ShutDownThread && !CortexAPI.GotReset)
            {
                try
                {
                    // Poll with SelectRead is also true when the peer has closed, so a closed
                    // connection still reaches Receive and shows up as a 0-byte read.
                    if (client.Available > 0 || client.Poll(0, SelectMode.SelectRead))
                    {
                        int tempSize = 0;
                        // Collects the header across as many Receive calls as needed. A 0-byte
                        // read flags the thread to end and tells the owner.
                        while (tempSize < MsgNetSize)
                        {
                            int paraSize = client.Receive(rdata, tempSize, MsgNetSize - tempSize, SocketFlags.None);
                            if (0 == paraSize)
                            {
                                ShutDownThread = true;
                                mComm.OnDisonnected(TcpArrayIndex, "CortexAPI - communication loss, receive returned with 0 bytes");
                                LorbeDex.MU.OutputDebugString("CortexAPI - communication loss, receive returned with 0 bytes");
                                break;
                            }
                            tempSize = tempSize + paraSize;
                        }

                        if (tempSize == MsgNetSize)
                        {
                            LorbeDex.MU.CORTEX_MSG_TYPE cMsg = (LorbeDex.MU.CORTEX_MSG_TYPE)LorbeDex.MU.BufferToStructure(rdata, typeof(LorbeDex.MU.CORTEX_MSG_TYPE));
                            // Only a header carrying sync bytes 2, 7, 1, 1 is used. Otherwise the
                            // following bytes are read as a new header.
                            if (cMsg.K2_00_SyncByte0 == 2 && cMsg.K2_01_SyncByte1 == 7 &&
                                cMsg.K2_02_SyncByte2 == 1 && cMsg.K2_03_SyncByte3 == 1)
                            {
                                int MsgLen = LorbeDex.MU.GetMsgLength(cMsg);
                                // Subtracting MsgNetSize leaves the body length still to read.
                                MsgLen = MsgLen - MsgNetSize;

                                int ii = 0;
                                if (MsgLen < 0)
                                {
                                    LorbeDex.MU.OutputDebugString("StandAlone ManagerClient received negative MsgLen");
                                    // continue goes straight back to the loop test, skipping the
                                    // connection check and the 10 ms sleep.
                                    continue;
                                }
                                // allocate space dynamically for rest of msg, growing towards MsgLen as data arrives
                                byte[] tRdata = new byte[Math.Min(MsgLen, Math.Max(client.ReceiveBufferSize, 1))];

                                // The buffer starts at the smaller of the body length and the
                                // socket's receive buffer size, and doubles whenever it fills,
                                // never beyond MsgLen. With MsgLen 200000 and a 65536-byte buffer
                                // it grows 65536, then 131072, then 200000. A body length of 0
                                // skips this loop and passes an empty buffer on.
                                while (ii < MsgLen)
                                {
                                    // read until entire message has arrived
                                    // read the rest of the message
                                    if (ii == tRdata.Length)
                                    {
                                        Array.Resize(ref tRdata, (int)Math.Min((long)MsgLen, (long)tRdata.Length * 2));
                                    }
                                    try
                                    {
                                        tempSize = client.Receive(tRdata, ii, tRdata.Length - ii, SocketFlags.None);
                                    }
                                    catch (System.Net.Sockets.SocketException se)
                                    {
                                        // this is a problem with alarms causing client to exit too early
                                        // so retry here
                                        if (se.SocketErrorCode == SocketError.WouldBlock)
                                        {
                                            // A WouldBlock error puts the socket back into
                                            // blocking mode and repeats the same Receive without
                                            // counting any bytes.
                                            client.Blocking = true;
                                            continue;
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                    ii = ii + tempSize;
                                    if (0 == tempSize)
                                    {
                                        ShutDownThread = true;
                                        mComm.OnDisonnected(TcpArrayIndex, "Comm problem :: receive returned with 0 bytes");
                                        LorbeDex.MU.OutputDebugString("CortexAPI - communication loss, receive returned with 0 bytes");
                                        break;
                                    }
                                }
                                // Only a complete body is parsed; a body cut short by a 0-byte
                                // read is dropped.
                                if (ii == MsgLen)
                                    ParseTcpMessages(ref cMsg, ref tRdata, MsgLen, ref client);
                            }
                            else
                                LorbeDex.MU.OutputDebugString("CortexAPI - bad sync in message from server");
                        }
                        else
                        {
                            if (0 == tempSize)
                            {
                                ShutDownThread = true;
                                mComm.OnDisonnected(TcpArrayIndex, "CortexAPI - communication loss, receive returned with 0 bytes");
                                LorbeDex.MU.OutputDebugString("CortexAPI - communication loss, receive returned with 0 bytes");
                            }
                        }
                    }

                    // Checked after every pass, even when nothing was read, so a dropped socket
                    // ends the loop without needing a 0-byte read.
                    if (!client.Connected)
                    {
                        mComm.OnDisonnected(TcpArrayIndex, "communication lost");
                        ShutDownThread = true;
                    }
                    // The 10 ms pause keeps the loop from spinning while no data is waiting.
                    Thread.Sleep(10);
                }
                catch (SocketException se1)
                {
                    // A socket error reports the loss and ends the loop at its next test, while
                    // any other exception returns at once.
                    mComm.OnDisonnected(TcpArrayIndex, se1.Message);
                    int errorVal = se1.ErrorCode;
                    ShutDownThread = true;
                    LorbeDex.MU.OutputDebugString("CortexAPI - communication loss " + se1.Message, se1);
                }
                catch (Exception exp)
                {
                    mComm.OnDisonnected(TcpArrayIndex, exp.Message);
                    ShutDownThread = true;
                    LorbeDex.MU.OutputDebugString("CortexAPI - communication loss " + exp.Message, exp);
                    return;
                }
            }
        }

        /// <summary>
        /// Stop the service thread from running
        /// </summary>
        public void StopThread()
        {
            // Only sets the flag. MainService sees it at its next loop test, so a Receive that is
            // already blocked keeps waiting until data arrives or the connection closes.
            ShutDownThread = true;
        }
    }
}
