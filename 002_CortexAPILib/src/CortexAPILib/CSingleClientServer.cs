/*
 * Accepts one TCP connection at a time on a fixed address and port, and passes the incoming byte
 * stream to a delegate in fixed-size blocks. ThreadMain runs the loop. It polls the listener and
 * rejects any peer whose address differs from m_ClientIP. It then reads blocks until the
 * connection ends, a receive fails or CortexAPI.GotReset is set, and goes back to waiting for the
 * next peer. SetClientIP, SendData and Stop are called from other threads and act on the same
 * m_Sock field that ThreadMain uses. SetClientIP must name the expected peer before any connection
 * can be kept, because the starting value never matches an address.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using LorbeDex;


namespace CortexAPILib
{
    /// <summary>
    /// Summary description for CSingleClientServer.
    /// </summary>
    class CSingleClientServer : MyThread.CThread
    {
        /// <summary>
        /// Bound in the constructor, but it only starts accepting when ThreadMain calls Start, and
        /// ThreadMain stops it on every exit.
        /// </summary>
        private TcpListener m_ServerSock;
        /// <summary>
        /// The accepted peer socket, or null while none is kept. ThreadMain sets it, and
        /// ThreadMain, SetClientIP and Stop all clear it.
        /// </summary>
        private Socket m_Sock;
        private string m_ListenerIP;
        private int m_ListenerPort;
        /// <summary>
        /// The address a peer must come from. "notConnected" is a marker that no endpoint address
        /// equals, so every connection is refused until SetClientIP supplies a real address.
        /// </summary>
        private string m_ClientIP;
        /// <summary>
        /// Size of each block passed to the data delegate. With 0 the fill loop never runs, so
        /// every block reads as empty and the connection is closed as a disconnect.
        /// </summary>
        public int m_receiveBufferSize;
        private DataReceivedDlgt m_DataReceivedDlgt;
        private CommDisconnectedDlgt m_CommDisconnectedDlgt;
// this member is needed in order that
// upon occational audio connection disconnection, reception 
// of data will be tried untill sucess
// without this member data, false alarm DSPError will appear, 
// otherwise.
        private bool mFirstRecieve;

        /// <summary>
        /// IPAddress.Parse throws FormatException for a malformed IP string, so a bad address fails
        /// here rather than later in ThreadMain.
        /// </summary>
        public CSingleClientServer(string IP, int port, int receiveBufferSize, DataReceivedDlgt dataReceivedDlgt, CommDisconnectedDlgt commDisconnectDlgt)
        {
            mRunning            = false;
            m_ListenerIP        = IP;
            m_ListenerPort      = port;
            System.Net.IPAddress ipAdd	       = System.Net.IPAddress.Parse(m_ListenerIP);
            System.Net.IPEndPoint tempLocaEp;
            tempLocaEp	       = new System.Net.IPEndPoint(ipAdd, m_ListenerPort);

            m_ServerSock        = new TcpListener(tempLocaEp);
            m_Sock              = null;
            m_receiveBufferSize = receiveBufferSize;
            m_DataReceivedDlgt  = dataReceivedDlgt;
            m_CommDisconnectedDlgt = commDisconnectDlgt;
            m_ClientIP          = "notConnected";
        }

        public void  SetClientIP(string clientIP)
        {
            try
            {
                m_ClientIP = clientIP;
                if (m_Sock == null)
                    return;
                if (m_Sock.Connected)
                {
                    string[] split = m_Sock.RemoteEndPoint.ToString().Split(new Char[] { ':' }, 2);
                    string IP      = split[0];
                    if (m_ClientIP != IP)
                    {
                        m_Sock.Shutdown(SocketShutdown.Both);
                        m_Sock.Close();
                        m_Sock = null;
                        MU.OutputDebugString("CortexAPI - audio Connection rejected. session opened for a different IP");
                    }
                }
            }
            catch (Exception exp)
            {
                MU.OutputDebugString("CortexAPI - Single client server SetClientIP exception - " + exp.Message, exp);
            }
        }

        protected override void ThreadMain()
        {
            try
            {
            m_ServerSock.Start();
            int recbufsize;
            int offset = 0;
            byte[] recbuf = null;

            // Each pass either accepts and serves one connection until it ends, or sleeps 50 ms
            // when nothing is pending, so the thread never blocks inside AcceptSocket.
            while (!CortexAPI.GotReset)
            {
                try
                {
                    if (m_ServerSock.Pending())
                    {
                        mFirstRecieve = true;
                        m_Sock = m_ServerSock.AcceptSocket();
                        MU.OutputDebugString("CortexAPI - audio Connection accepted");
                        string[] split = m_Sock.RemoteEndPoint.ToString().Split(new Char[] { ':' }, 2);
                        string IP      = split[0];
                        // The peer is accepted before it is checked, so a connection from the
                        // wrong address is closed right after accept and the loop goes back to
                        // polling.
                        if (m_ClientIP != IP)
                        {
                            m_Sock.Shutdown(SocketShutdown.Both);
                            m_Sock.Close();
                            m_Sock = null;
                            MU.OutputDebugString("CortexAPI - audio Connection rejected. session allready opened for a different IP");
                            continue;
                        }
                        recbufsize = m_receiveBufferSize;
                        // recbuf is allocated once per connection and overwritten by every block,
                        // so a handler that keeps data after the delegate returns has to copy it.
                        recbuf = new byte[m_receiveBufferSize];
                        byte[] temp = new byte[m_receiveBufferSize];
                        while (!CortexAPI.GotReset && m_Sock.Connected)
                        {
                            if (temp.Length != recbufsize)
                            {
                                temp = new byte[recbufsize];
                            }
                            offset = 0;
                            // Fills exactly recbufsize bytes, since one Receive may return fewer.
                            // With 1024 wanted, reads of 600 and then 424 bring offset to 1024. A
                            // 0-byte read stops the block early and leaves a short count in
                            // offset.
                            while (offset < recbufsize)
                            {
                                // Reads into temp at index 0 and then copies to recbuf at offset,
                                // asking only for the bytes still missing so a block never
                                // overruns recbuf.
                                int recSize = m_Sock.Receive(temp, 0, recbufsize - offset, SocketFlags.None);
                                if (0 >= recSize)
                                    break;
                                Buffer.BlockCopy(temp, 0, recbuf, offset, recSize);
                                offset += recSize;
                            }
                            // Not a single byte in this block means the peer closed; the socket is
                            // closed and the disconnect delegate receives the listener port.
                            if (offset == 0)
                            {
                                if (m_Sock != null)
                                {
                                    m_Sock.Shutdown(SocketShutdown.Both);
                                    m_Sock.Close();
                                    m_Sock = null;
                                    MU.OutputDebugString("CortexAPI : audio Connection terminated : 0 bytes received");
                                    m_CommDisconnectedDlgt(m_ListenerPort);
                                }
                            }
                            else
                            {
                                if (m_DataReceivedDlgt != null)
                                {
                                    if (mFirstRecieve)
                                    { 
                                        mFirstRecieve = false;
                                    }
                                    // offset is the count of valid bytes. It equals recbufsize
                                    // except for a last short block read just before the peer
                                    // closed.
                                    m_DataReceivedDlgt(recbuf, offset);//开始处理音频数据
                                }
                                // From the first delivered block on, any Receive that waits longer
                                // than 3000 ms throws, which leads to the catch below closing the
                                // connection.
                                m_Sock.ReceiveTimeout = 3000;
                            }
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                }
                catch (Exception exp)
                {
                    // Any failure while serving a peer ends the current connection here, including
                    // the receive timeout, and the outer loop then polls for a new peer.
                    MU.DebugOut("CortexAPI - audio Connection Exception " + exp.Message,exp);
                    try
                    {
                        // To fix matters cut the socket and accept a new one if there is an exception
                        if (m_Sock != null)
                        {
                            m_Sock.Shutdown(SocketShutdown.Both);
                            m_Sock.Close();
                            m_Sock = null;
                            // To fix an occational lost of an 2 audio packet after 
                            // shutdown and connection.
                            // It causes false alerm occational 'DSP error' the first time after
                            // opening the audio.
                            if (m_DataReceivedDlgt != null && recbuf != null && offset > 0)
                            {
                                m_DataReceivedDlgt(recbuf, offset);
                            }
                        }
                    }
                    catch (Exception exp2)
                    {
                        MU.OutputDebugString("CortexAPI - ThreadMain exception - " + exp2.Message,exp2);
                    }
                }
            }
            }
            catch(Exception exp)
            {
                MU.WriteDebugString(exp.StackTrace,"ValmeNex server exception " + exp.Message,"CortexAPI",false,"","CortexAPI");
            }
            finally
            {
                // Runs on any exit from the thread body, so the port is released both when
                // CortexAPI.GotReset ends the loop and when an error escapes it.
                m_ServerSock.Stop();
            }
        }

        /// <summary>
        /// Sends on the current peer socket. With no peer the data is dropped, and send errors are
        /// caught, so the caller gets no sign of failure.
        /// </summary>
        internal void SendData(byte[] data)
        {
            try
            {
                if (m_Sock == null)
                    return;
                if (m_Sock.Connected)
                {
                    m_Sock.Send(data);
                }
            }
            catch (Exception exp)
            {
                MU.OutputDebugString("CortexAPI - Single client server send failed - " + exp.Message,exp);
            }
        }

        /// <summary>
        /// Resets the expected address, so a reconnect is refused until SetClientIP is called
        /// again, and closes the current peer. A Receive blocked in ThreadMain then fails, and the
        /// thread returns to polling; the listener and thread keep running.
        /// </summary>
        internal void Stop()
        {
            try
            {
                m_ClientIP = "notConnected";
                if (m_Sock != null)
                {
                    m_Sock.Shutdown(SocketShutdown.Both);
                    m_Sock.Close();
                    m_Sock = null;
                }
            }
            catch (Exception exp)
            {
                MU.OutputDebugString("CortexAPI - Single client server stop failed",exp);
            }
        }

        /// <summary>
        /// The handler receives the shared block buffer and the number of valid bytes in it.
        /// </summary>
        internal delegate void DataReceivedDlgt(byte[] data, int size);
        /// <summary>
        /// Called with the listener port, not with the peer's address.
        /// </summary>
        internal delegate void CommDisconnectedDlgt(int Port);
    }
}
