/*
 * Receives framed video messages from one connected TCP socket, decodes them and writes the
 * pictures into the shared VideoServer memory queue. MainService runs on the thread made by
 * InitThread. It reads a fixed-size message header, checks four sync bytes, reads the rest of the
 * message and passes it to ParseTcpMessages. That method reads customer, feed, size and format
 * from the leading XML and calls ExtractFrame. ExtractFrame keeps one MPEG-4 decoder, key-frame
 * flag and counter per feed number. It decodes or copies the payload, rebuilds the frame header
 * taken from the end of the message and queues the frame. StopThread and Dispose end the loop and
 * release the socket and decoders.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Threading;
using LorbeDex;
using System.Text;
using Mpeg4Tools;
using CortexAPILib;

namespace MvsIp
{
    public class VideoReceiver : IVideoReceiver, IDisposable
    {
        /// <summary>
        /// Header object filled from each message's trailing header bytes. It is created in
        /// MainService, so ExtractFrame relies on MainService having run first.
        /// </summary>
        private ManagedFrameHeader stFrameHeader;
        /// <summary>
        /// Byte size of the marshaled frame header, which every message carries as its last bytes.
        /// </summary>
        private int m_frameHeaderLength;
        private byte[] m_ReceivedFrameHeader;
        private int m_customerNumber;
        public int CustomerNumber
        {
            get { return m_customerNumber; }
            set { m_customerNumber = value; }
        }

        public Socket client;
        private byte[] ImageBuffer;
        private bool isAlive;
        public Thread t;
        private int m_restartVideo;
        public int RestartVideo
        {
            get { return m_restartVideo; }
            set { m_restartVideo = value; }
        }


        /// <summary>
        /// Per-feed decoder state, indexed directly by feed number. The arrays hold 65 slots, so
        /// feed numbers 0 to 64 are accepted and others throw, which ParseTcpMessages catches and
        /// logs.
        /// </summary>
        private mpeg4Dec[] decArr;
        private bool[] mp4DecHasKeyFrame;
        private bool[] mp4DFRSet;
        private int[] frameCounter;

        // my index
        private int MyIndex;

        /// <summary>
        /// Stores the remote endpoint text for logging when a socket is given. The header buffer is
        /// sized from the marshaled struct so one copy fills it exactly.
        /// </summary>
        public VideoReceiver(int ArrayIndex, ref Socket Sock)
        {
            if(Sock != null) clientIP = Sock.RemoteEndPoint.ToString();
            m_frameHeaderLength = Marshal.SizeOf(typeof(ManagedFrameHeader));
            m_ReceivedFrameHeader = new byte[m_frameHeaderLength];

            MyIndex = ArrayIndex;
            client = Sock;

            frameCounter = new int[65];
            decArr = new mpeg4Dec[65];
            mp4DecHasKeyFrame = new bool[65];
            mp4DFRSet = new bool[65];

            for (int i = 0; i < decArr.Length; ++i)
            {
                decArr[i] = null;
                mp4DFRSet[i] = false;
            }
            isAlive = true;
        }

        public bool IsAlive
        {
            get { return isAlive; }
        }

        string clientIP = string.Empty;
        /// <summary>
        /// Handles one complete message; only the analog video frame type is processed. The first
        /// xmlSize bytes are ASCII XML, and the rest is payload followed by the frame header.
        /// Missing tags keep the defaults of 320×240, Bpp 3 and feed -1. Any failure is caught and
        /// logged and the frame is dropped; examples are bad XML, a tag with no child, an
        /// unparsable number or an out-of-range feed.
        /// </summary>
        public void ParseTcpMessages(ref MU.CORTEX_MSG_TYPE cMsg,
            ref byte[] rdata,
            int BytesTotal,
            ref Socket MySocket)
        {
            int MsgLen = MU.GetMsgLength(cMsg);
            int nMsgType = MU.GetMsgType(cMsg);
            int xmlSize = MU.GetBinaryOffset(cMsg);

            int width = 320;
            int height = 240;
            int compression = 3;
            int feedNumber = -1;
            int customerNumber = -1;
            int layoutSize = 0;
            string xml = "";

            bool mp4 = false;

            if (nMsgType != (int)MU.MsgType.ET_MSG_2_PC_ANALOG_VIDEO_FRAME) return;

            try
            {
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, external references in the XML are not fetched.
                xDoc.XmlResolver = null;

                if (xmlSize > 0)
                {
                    string content;

                    try
                    {
                        byte[] ba = new byte[xmlSize];
                        Array.Copy(rdata, 0, ba, 0, xmlSize);
                        xml = Encoding.ASCII.GetString(ba);
                    }
                    catch (Exception ex)
                    {
                        MU.DebugOut("CortexAPI MVSIP - Excepion in load xml " + ex.Message, ex);
                    }

                    xDoc.LoadXml(xml);

                    XmlNodeList xList = xDoc.GetElementsByTagName("CustomerNumber");
                    if (xList.Count > 0)
                    {
                        content = xList[0].FirstChild.InnerText;
                        customerNumber = int.Parse(content);
                        // The receiver takes its CustomerNumber from the latest message that names
                        // one.
                        m_customerNumber = customerNumber;
                    }

                    xList = xDoc.GetElementsByTagName("FeedNumber");
                    if (xList.Count > 0)
                    {
                        content = xList[0].FirstChild.InnerText;
                        feedNumber = int.Parse(content);
                    }

                    xList = xDoc.GetElementsByTagName("Width");
                    if (xList.Count > 0)
                    {
                        content = xList[0].FirstChild.InnerText;
                        width = int.Parse(content);
                    }

                    xList = xDoc.GetElementsByTagName("Height");
                    if (xList.Count > 0)
                    {
                        content = xList[0].FirstChild.InnerText;
                        height = int.Parse(content);
                    }

                    xList = xDoc.GetElementsByTagName("LayoutSize");
                    if (xList.Count > 0)
                    {
                        content = xList[0].FirstChild.InnerText;
                        layoutSize = int.Parse(content);
                    }

                    xList = xDoc.GetElementsByTagName("VideoFormat");
                    if (xList.Count > 0)
                    {
                        content = xList[0].FirstChild.InnerText;
                        if (content == "MP4") 
                            mp4 = true;
                    }

                    // The decoder is created only for MP4 frames, and before dispatch so
                    // ExtractFrame can use it.
                    if (mp4)
                    {
                        EnsureDecoder(feedNumber);
                    }

                    // Dispatches on the name of the document's last child. Only JpegMsg carries a
                    // frame; other names are logged.
                    XmlNode xn = xDoc.LastChild;
                    string XmlName = xn.Name;
         
                    switch (XmlName)
                    {
                        case "JpegMsg":
                            ExtractFrame(rdata, BytesTotal, MsgLen, xmlSize, width, height, compression, feedNumber, customerNumber, layoutSize, mp4);
                            break;
                        default:
                            MU.OutputDebugString("CortexAPI MVSIP - Video client :: Unknown Msg!");
                            break;
                    }
                } 
                
            }
            catch (Exception ex)
            {
                MU.DebugOut("CortexAPI MVSIP - Exception: " + ex.Message, ex);
            }
        }

        private void EnsureDecoder(int FeedNumber)
        {
            if (disposed)
            {
                return;
            }

            if (decArr[FeedNumber] == null)
            {
                MU.OutputDebugString("CortexAPI mvsIP - init MP4 decoder");
                decArr[FeedNumber] = new mpeg4Dec();
                MU.OutputDebugString("DecoderCounter: Video Receiver");
                decArr[FeedNumber].Init();
                mp4DecHasKeyFrame[FeedNumber] = false;                
            }
        }

        /// <summary>
        /// Writes one frame to the queue slot for the customer and feed. In rdata come the XML,
        /// then the payload whose last LayoutSize bytes are layout data, then the frame header. For
        /// MP4 the payload is decoded into m_NewRdata and the layout bytes follow the picture;
        /// otherwise the payload is copied as is.
        /// </summary>
        private void ExtractFrame(byte[] rdata,
            int BytesTotal,
            int MsgLen,
            int XmlSize, int iWidth, int iHeight, int Bpp, int FeedNumber, int iCustomerNumber, int LayoutSize, bool mp4)
        {
            int iMemoryPosition = VideoServer.GetMemoryPosition(iCustomerNumber, FeedNumber);
            if (iMemoryPosition < 0) return;

            if (iMemoryPosition >= 0)
            {
                if (!VideoServer.MemQueueCreated[iMemoryPosition])
                {
                    VideoServer.MemQueueCreated[iMemoryPosition] = true;
                    VideoServer.m_MvsQueue.CreateQue(iMemoryPosition, (Bpp * iWidth * iHeight), iWidth, iHeight, Bpp);
                }

                // Payload length without the XML and the trailing header; offsetBefore is where
                // the layout block starts inside the payload.
                int frameSize = BytesTotal - XmlSize - m_frameHeaderLength;
                int offsetBefore = frameSize - LayoutSize;
                if (mp4)
                {
                    // Per feed, frames are dropped until one whose byte at XmlSize + 3 is not 182.
                    // That frame sets the key-frame flag for good.
                    if (!mp4DecHasKeyFrame[FeedNumber])
                    {
                        if (rdata[XmlSize+3] != 182)
                            mp4DecHasKeyFrame[FeedNumber] = true;
                        else
                            return;
                    }
                    // The decode buffer is shared by all feeds and only grows. It is reallocated
                    // when smaller than twice picture plus layout plus header; for 320×240×3 with
                    // no layout that is 2 × (230400 + header size) bytes.
                    if (m_NewRdata.Length < ((iWidth * iHeight * Bpp + LayoutSize + m_frameHeaderLength) * 2))
                    {
                        m_NewRdata = new byte[((iWidth * iHeight * Bpp + LayoutSize + m_frameHeaderLength) * 2)];
                    }
                    // The raw frame is recorded before decoding, so it is kept even if decoding
                    // fails.
                    RecordingFeed.Instance.AddFrame(iCustomerNumber, FeedNumber, rdata, XmlSize, MsgLen - XmlSize - 32, iHeight, iWidth, true);
                    int ret;
                    // After Dispose the decoders are gone, so ret is forced to -1 and the frame is
                    // dropped; the frame counter still advances.
                    if (!disposed)
                    {
                        ret = decArr[FeedNumber].decode(
                            rdata,
                            XmlSize,
                            iWidth,
                            iHeight,
                            ref m_NewRdata, 0);
                    }
                    else
                    {
                        ret = -1;
                    }
                    ++frameCounter[FeedNumber];
                    if (ret < 0 )
                    {
                        return;
                    }
                    // Places the layout bytes right after the decoded picture, at offset width ×
                    // height × Bpp.
                    Array.Copy(rdata, XmlSize + offsetBefore, m_NewRdata, iWidth * iHeight * Bpp, LayoutSize);
                }
                else
                {
                    // Non-MP4 frames get a fresh buffer of the full message size, and only the
                    // payload is copied to its start.
                    m_NewRdata = new byte[BytesTotal];
                    RecordingFeed.Instance.AddFrame(iCustomerNumber, FeedNumber, rdata, XmlSize, MsgLen - XmlSize - 32, iHeight, iWidth, false);
                    Array.Copy(rdata, XmlSize, m_NewRdata, 0, frameSize);
                }
                
                // The frame header is always taken from the last m_frameHeaderLength bytes of the
                // message.
                Array.Copy(rdata, BytesTotal - m_frameHeaderLength, m_ReceivedFrameHeader, 0, m_frameHeaderLength);

                unsafe
                {
                    fixed (byte* lpOut2 = &m_ReceivedFrameHeader[0])
                    {
                        IntPtr pOut2 = new IntPtr(lpOut2);
                        // Fills stFrameHeader from the pinned bytes. For MP4, format, Bpp and
                        // uLsize are overwritten to describe the decoded picture. The header is
                        // then written back so the pointer given to SetFrame1 sees the changes;
                        // that pointer is valid only inside the fixed block.
                        Marshal.PtrToStructure(pOut2, stFrameHeader);

                        if (mp4)
                        {
                            stFrameHeader.Format = 0;
                            stFrameHeader.Bpp = 3;
                            stFrameHeader.uLsize = stFrameHeader.LayoutSize + iWidth * iHeight * Bpp;
                        }
                      
                        Marshal.StructureToPtr(stFrameHeader, pOut2, false);

                        int dataSize = VideoServer.m_MvsQueue.SetFrame1(m_NewRdata, iMemoryPosition, pOut2.ToPointer());
                    }
                }
            }
        }

        /// <summary>
        /// Receive loop for the socket. Each pass either reads one whole message or counts an idle
        /// poll, then sleeps 10 ms. Any exception, including the five-second receive timeout,
        /// clears isAlive and ends the loop. Afterwards the socket is shut down, closed and set to
        /// null.
        /// </summary>
        public void MainService()
        {
            // Message headers are read into this 512-byte buffer, so the marshaled header size
            // must not exceed 512.
            byte[] header = new byte[512];
            ImageBuffer = new byte[100000];

            isAlive = true;
            int headerSize = Marshal.SizeOf(new MU.CORTEX_MSG_TYPE());
            stFrameHeader = new ManagedFrameHeader();
            stFrameHeader.FrameNumber = 0;

            client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 8192);
            client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, 1);
            client.ReceiveTimeout = 5000;

            MU.OutputDebugString("CortexAPI MVSIP - Video Receiver  :: Start");

            int nonDataIterations = 0;
            // Ends when StopThread clears isAlive or when CortexAPI.GotReset is set.
            while (isAlive && !CortexAPI.GotReset)
            {
                try
                {
                    if (client.Available > 0)
                    {
                        nonDataIterations = 0;
                        int bytesTotal = 0;
                        // Receive can return fewer bytes than asked, so this loops until the whole
                        // header is in. A zero-byte read means the peer closed and is raised as an
                        // error.
                        while (bytesTotal < headerSize && isAlive)
                        {
                            int numBytes = client.Receive(header, bytesTotal, headerSize - bytesTotal, SocketFlags.None);

                            if (numBytes == 0)
                            {
                                MU.WriteDebugString("VideoReceiver.MainService", "client.Receive returned " + numBytes.ToString() + " bytes", "CortexAPI", false, "", "CortexAPI");
                                throw new Exception("failed to receive video");
                            }
                            bytesTotal += numBytes;
                        }
                        if (bytesTotal == headerSize)
                        {
                            MU.CORTEX_MSG_TYPE cortexMsg = (MU.CORTEX_MSG_TYPE)BufferToStructure(header, typeof(MU.CORTEX_MSG_TYPE));

                            // The four sync bytes mark a message start. On a mismatch the stream
                            // is out of step and the resync branch below runs.
                            if (cortexMsg.K2_00_SyncByte0 == 0x02 && cortexMsg.K2_01_SyncByte1 == 0x07 &&
                                cortexMsg.K2_02_SyncByte2 == 0x01 && cortexMsg.K2_03_SyncByte3 == 0x01)
                            {
                                // The message length includes the header, which is already read,
                                // so only the remainder is received into dataBuf: XML, payload and
                                // frame header.
                                int bytesToProcess = MU.GetMsgLength(cortexMsg);
                                bytesToProcess -= headerSize;

                                // receive the xml + rest of the data
                                int total = 0;
                                byte[] dataBuf = new byte[bytesToProcess];
                                while (total < bytesToProcess)
                                {
                                    bytesTotal = client.Receive(dataBuf, total, bytesToProcess - total, SocketFlags.None);
                                    total += bytesTotal;

                                    if (!isAlive)
                                    {
                                        break;
                                    }

                                    if (bytesTotal == 0) throw new Exception("failed to receive video");
                                }

                                // If isAlive is cleared during the body receive, the outer loop
                                // ends at once instead of parsing a partial message.
                                if (!isAlive)
                                {
                                    MU.OutputDebugString("receive action terminated by the appliaction");
                                    break;
                                }

                                if (total == bytesToProcess)
                                    ParseTcpMessages(ref cortexMsg, ref dataBuf, bytesToProcess, ref client);
                            }
                            else
                            {
                                // Resync reads 1000-byte chunks and scans each for the sync
                                // pattern. The bound i + max(headerSize, 8) ≤ nBytes keeps the
                                // read at i + 7, and a full header, inside the chunk.
                                MU.OutputDebugString("CortexAPI MVSIP - Wrong header !");
                                bool restSynch = false;
                                int totalReceived = 0;
                                while (!restSynch && isAlive && !CortexAPI.GotReset && client.Connected)
                                {
                                    byte[] syncBuffer = new byte[1000];

                                    int nBytes = client.Receive(syncBuffer, 0, 1000, SocketFlags.None);
                                    if (nBytes == 0) throw new Exception("failed to receive video");

                                    totalReceived += nBytes;
                                    for (int i = 0; i + Math.Max(headerSize, 8) <= nBytes; ++i)
                                    {
                                        if (syncBuffer[i] == 0x02 && syncBuffer[i + 1] == 0x07 &&
                                            syncBuffer[i + 2] == 0x01 && syncBuffer[i + 3] == 0x01)
                                        {
                                            cortexMsg = (MU.CORTEX_MSG_TYPE)BufferToStructure(syncBuffer, i, typeof(MU.CORTEX_MSG_TYPE));
                                            int bytesToProcess = MU.GetMsgLength(cortexMsg);
                                            // Little-endian 32-bit value from the four bytes after
                                            // the sync bytes; bytes 0x10, 0x00, 0x00, 0x00 give
                                            // 16.
                                            int IsBlock = (syncBuffer[i + 7]) * 256 * 256 * 256 + (syncBuffer[i + 6]) * 256 * 256 + (syncBuffer[i + 5]) * 256 + (syncBuffer[i + 4]);
                                            MU.OutputDebugString("CortexAPI -  found Synch after " + (totalReceived - nBytes + i).ToString() + " next message should be " + IsBlock.ToString());
                                            totalReceived = 0;
                                            // Bytes after the match that are already in the chunk
                                            // count toward IsBlock. The rest is received and
                                            // discarded, then normal header reading resumes.
                                            nBytes -= i;
                                            syncBuffer = new byte[IsBlock];

                                            while (nBytes < IsBlock)
                                            {
                                                int got = client.Receive(syncBuffer, 0, IsBlock - nBytes, SocketFlags.None);
                                                if (got == 0) throw new Exception("failed to receive video");
                                                nBytes += got;
                                            }
                                            restSynch = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (bytesTotal == 0) isAlive = false;
                    }
                    else
                    {
                        // Counts polls with no data. At 10 ms per poll, 1000 polls is about ten
                        // seconds of silence, after which the socket is closed and the loop ends.
                        ++nonDataIterations;
                        if (nonDataIterations > 1000)
                        {
                            MU.DebugOut(String.Format("CortexAPI: VideoReceiver:  No data from customer {0}, ip {1}", m_customerNumber, clientIP));
                            if (client != null)
                            {
                                try
                                {
                                    client.Shutdown(SocketShutdown.Both);
                                }
                                catch
                                {
                                }
                                client.Close();
                            }
                            isAlive = false;
                            break;
                        }
                    }

                    Thread.Sleep(10);
                }
                catch (SocketException ex)
                {
                    MU.DebugOut("CortexAPI: VideoReceiver: Exception: " + ex.Message, ex);
                    isAlive = false;
                }
                catch (Exception ex)
                {
                    MU.DebugOut("CortexAPI: VideoReceiver: Exception: " + ex.Message, ex);
                    isAlive = false;
                }
                finally
                {
                }
            }
            // Shutdown can throw on a socket that is already closed; that is ignored so Close
            // still runs.
            if (client != null)
            {
                try
                {
                    client.Shutdown(SocketShutdown.Both);
                }
                catch
                {
                }
                client.Close();
            }
            client = null;
        }

        /// <summary>
        /// Stops the receive thread. It clears isAlive, waits one second for the loop to notice,
        /// interrupts the thread if it has not ended, and closes the socket. Exceptions are
        /// swallowed, and finally always leaves isAlive false and t null, so a later InitThread
        /// builds a new thread.
        /// </summary>
        public void StopThread()
        {
            try
            { 
                if ((t != null) && t.IsAlive)
                {
                    isAlive = false;

                    // wait for the receiving thread to die
                    if(!t.Join(1000))
                    {
                        t.Interrupt();
                    }
                    
                    if (client != null)
                    {
                        client.Shutdown(SocketShutdown.Both);
                        client.Close();
                        client = null;
                    }
                }
                else
                {
                    t = null;
                    if (client != null)
                    {
                        client.Shutdown(SocketShutdown.Both);
                        client.Close();
                        client = null;
                    }
                }

            }
            catch
            {
            }
            finally
            {
                isAlive = false;
                t = null;
            }
        }

        #region Buffer to structure functions

        /// <summary>
        /// Pins the buffer and marshals a structure from its start. It returns null on any failure,
        /// for example an empty buffer.
        /// </summary>
        public static object BufferToStructure(byte[] buffer, Type StructType)
        {
            try
            {
                unsafe
                {
                    fixed (byte* lpOut = &buffer[0])
                    {
                        IntPtr pOut = new IntPtr(lpOut);

                        object item = Marshal.PtrToStructure(pOut, StructType);

                        return item;
                    }
                }
            }
            catch (Exception ex)
            {
                MU.DebugOut("Exception: " + ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Same as above but from StartPos; the caller must leave at least the structure's size in
        /// bytes after StartPos.
        /// </summary>
        public static object BufferToStructure(byte[] buffer, int StartPos, Type StructType)
        {
            try
            {
                unsafe
                {
                    fixed (byte* lpOut = &buffer[StartPos])
                    {
                        IntPtr pOut = new IntPtr(lpOut);
                        object item = Marshal.PtrToStructure(pOut, StructType);
                        return item;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region IVideoReceiver Members


        /// <summary>
        /// The feed number is not used, because one thread reads every feed arriving on this
        /// socket. A thread is created only if none exists.
        /// </summary>
        public void InitThread(int feedNumber)
        {
            if (t == null)
            {
                t = new Thread(new ThreadStart(MainService));
            }
        }

        /// <summary>
        /// Starting the same thread twice throws, so a second call needs StopThread in between to
        /// clear t.
        /// </summary>
        public void StartThread(int feedNumber)
        {
            if (t == null)
            {
                InitThread(feedNumber);
            }

            if (t != null)
            {
                t.Start();
            }
        }

        public void StopThread(int feedNumber)
        {
            StopThread();
        }

        public void StopAll()
        {
            StopThread();
        }

        public void Interrupt()
        {
            if (t != null)
            {
                t.Interrupt();
            }
        }

        /// <summary>
        /// Only flags a restart; width and height come from each message's XML instead.
        /// </summary>
        public void InitFeed(int feedNumber, int width, int height)
        {
            RestartVideo = 10;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;
        private byte[] m_NewRdata = new byte[0];

        /// <summary>
        /// Disposes every decoder that was created and drops the array. The disposed flag then
        /// makes EnsureDecoder and ExtractFrame skip decoding.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    for (int i = 0; i < decArr.Length; ++i)
                    {
                        if (decArr[i] != null)
                        {
                            decArr[i].Dispose();
                            decArr[i] = null;
                        }
                    }
                    decArr = null;
                }
                disposed = true;
            }
        }

        #endregion
    }

    /// <summary>
    /// Plain record holding a customer number, feed number, IP address and memory positions.
    /// </summary>
    public class VideoReceiverTable
    {
        public int CustomerNumber;
        public int FeedNumber;
        public int[] iMemoryPosition;
        public string IpAddress;

        public VideoReceiverTable()
        {
            // 68 slots (64 + 4), each starting at -1, so a slot reads negative until it is
            // assigned.
            iMemoryPosition = new int[64 + 4];
            for (int i = 0; i < iMemoryPosition.Length; ++i) iMemoryPosition[i] = -1;
        }
    }
}
