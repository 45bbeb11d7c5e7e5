/*
 * Pulls live video for one device over RTSP through the native RtspClient library and pushes each
 * frame into the shared VideoServer memory queue. RTSPSource keeps one FeedInfo per feed number,
 * and GetFeed creates each one when it is first needed. InitFeed stops any running session, sets
 * the frame size and starts a thread that runs BackThreadFunction. That thread calls the native
 * Run with FrameArrived as the frame callback. FrameArrived copies each native buffer and hands it
 * through ProcessFrame to ExtractFrame, which decodes MPEG-4 and queues the picture with a
 * filled-in header. StopThread ends a session by passing the native handle held in
 * CallingParameters to Stop.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using LorbeDex;

namespace MvsIp
{
    public class RTSPSource : IVideoReceiver, IDisposable
    {
        #region FeedInfo class

        /// <summary>
        /// Per-feed state: stream URL, frame size, decoder, key-frame flag and the native session
        /// handle. The decoder is guarded by m_decoderSync so Dispose cannot release it while a
        /// frame callback is decoding.
        /// </summary>
        public class FeedInfo : IDisposable
        {
            protected FeedInfo()
            {
                // The delegate is created once and kept in a field, so the same instance stays
                // reachable for as long as native code may call it back.
                m_FrameArrivedFunc = new FrameArrivedFunc(FrameArrived);
            }

            public FeedInfo(int feedNumber, int customerNumber, string sourceIP, string feedUrl)
                : this()
            {
                m_feedNumber = feedNumber;
                m_customerNumber = customerNumber;

                // Without a supplied URL the host-based format is used, with a camera index one
                // below the feed number, so feed 1 requests cam=0.
                if (string.IsNullOrEmpty(feedUrl))
                {
                    m_feedUrl = string.Format(RTSPSource.RequestFormat, sourceIP, m_feedNumber - 1);
                }
                else
                {
                    m_feedUrl = feedUrl;

                }
            }

            public int BPP
            {
                get { return m_bpp; }
                set { m_bpp = value; }
            }

            public bool HasKeyFrame
            {
                get { return m_hasKeyFrame; }
                set { m_hasKeyFrame = value; }
            }

            public int Width
            {
                get { return m_frameWidth; }
                set { m_frameWidth = value; }
            }

            public int Height
            {
                get { return m_frameHeight; }
                set { m_frameHeight = value; }
            }

            public int Number
            {
                get { return m_feedNumber; }
            }

            /// <summary>
            /// Returns null for a thread that was started and has since finished, so callers treat
            /// a dead thread like no thread. An unstarted thread is still returned so it can be
            /// started.
            /// </summary>
            public Thread FeedThread
            {
                get
                {
                    if ((m_VideoThread == null) ||
                        ((m_VideoThread.ThreadState != ThreadState.Unstarted) && !m_VideoThread.IsAlive))
                    {
                        return null;
                    }

                    return m_VideoThread;
                }

                set { m_VideoThread = value; }
            }

            /// <summary>
            /// Native callback for every received frame. It reads the parameter block the pointer
            /// refers to and drops frames under 10 bytes. It copies the frame bytes into a managed
            /// array so they outlive the callback, then processes them. Any exception is logged
            /// rather than thrown back into native code, and after Dispose the callback returns at
            /// once.
            /// </summary>
            protected void FrameArrived(IntPtr fParam)
            {
                if (m_disposed)
                {
                    return;
                }

                try
                {
                    FrameArrivalCallBackParam frameArrivalCallBackParam =(FrameArrivalCallBackParam)Marshal.PtrToStructure(fParam, typeof(FrameArrivalCallBackParam));
                    if (frameArrivalCallBackParam.FrameSize < 10)
                    {
                        return;
                    }
                    byte[] frame = new byte[frameArrivalCallBackParam.FrameSize];
                    Marshal.Copy(frameArrivalCallBackParam.FrameData, frame, 0, frame.Length);
                    ProcessFrame(frame, frameArrivalCallBackParam.FrameSize);
                }
                catch (Exception ex)
                {
                    MU.OutputDebugString(String.Format("CortexAPI - RTSP - Frame is not processed. Reason : '{0}'", ex.Message), ex);
                }
            }

            /// <summary>
            /// Thread body for one streaming session. It resets the frame header and refuses to
            /// start if a session handle is already set. It then calls the native Run with a
            /// one-byte pinned buffer. Run receives CallingParameters by reference, which is how
            /// StopThread later finds the handle to pass to Stop.
            /// </summary>
            public void BackThreadFunction(object feed)
            {
                m_frameHeader = new ManagedFrameHeader();
                m_frameHeader.FrameNumber = 0;

                #region Send Cortex Request

                if (CallingParameters != IntPtr.Zero)
                {
                    return;
                }

                try
                {
                    int bufferSize = 1;
                    unsafe
                    {
                        MU.OutputDebugString(String.Format("CortexAPI - RTSP - Send start live video request to device: '{0}': feed '{1}'", m_customerNumber, Number));
                        fixed (byte* lpOut = new byte[bufferSize])
                        {
                            IntPtr pOut = new IntPtr(lpOut);
                            RTSPSource.Run(m_feedUrl, pOut, bufferSize, ref CallingParameters, m_FrameArrivedFunc, 0);
                        }
                    }
                }
                finally
                {
                    // Cleared in finally whether Run returns or throws, so a later
                    // BackThreadFunction may start and StopThread no longer calls Stop on this
                    // session.
                    CallingParameters = IntPtr.Zero;
                }
                MU.OutputDebugString(String.Format("CortexAPI - RTSP - Send end live video request streaming to device: '{0}': feed '{1}'", m_customerNumber, Number));

                #endregion
            }

            /// <summary>
            /// Double-checked creation: the unlocked test skips the lock on the common path, and
            /// the second test inside the lock stops two threads from both creating a decoder. A
            /// new decoder also clears HasKeyFrame, so the feed waits for a key frame again.
            /// </summary>
            public void EnsureDecoder()
            {
                if (m_decoder == null)
                {
                    lock (m_decoderSync)
                    {
                        if (m_decoder == null)
                        {
                            MU.OutputDebugString("CortexAPI mvsIP - init MP4 decoder");
                            m_decoder = new Mpeg4Tools.mpeg4Dec();
                            m_decoder.Init();
                            m_hasKeyFrame = false;
                        }
                    }
                }
            }

            /// <summary>
            /// Decodes one frame and writes it to the memory queue slot for this customer and feed.
            /// When called from ProcessFrame, xmlSize and layoutSize are 0 and m_frameHeaderLength
            /// is 0. So frameSize equals bytesTotal and the whole array is the compressed frame.
            /// Frames with no memory position are dropped.
            /// </summary>
            private void ExtractFrame(byte[] rdata, int bytesTotal, int msgLen, int xmlSize, int customerNumber, int layoutSize)
            {
                bool mp4 = true;

                int iMemoryPosition = VideoServer.GetMemoryPosition(customerNumber, m_feedNumber);
                if (iMemoryPosition < 0)
                {
                    return;
                }

                if (iMemoryPosition >= 0)
                {
                    // The queue slot is created once per memory position and sized width × height
                    // × bpp; at 320×240 with 3 bytes per pixel that is 230400 bytes. The flag
                    // lives in VideoServer, so every source writing to the slot shares it.
                    if (!VideoServer.MemQueueCreated[iMemoryPosition])
                    {
                        VideoServer.MemQueueCreated[iMemoryPosition] = true;
                        VideoServer.m_MvsQueue.CreateQue(iMemoryPosition, m_bpp * m_frameWidth * m_frameHeight, m_frameWidth, m_frameHeight, m_bpp);
                    }

                    int frameSize = bytesTotal - xmlSize - m_frameHeaderLength;
                    int offsetBefore = frameSize - layoutSize;
                    byte[] mem;
                    if (mp4)
                    {
                        // Until a key frame has been seen, a frame whose byte at offset xmlSize +
                        // 3 equals 182 is logged as an inter frame and dropped. Any other value is
                        // logged as the first key frame and opens the feed.
                        if (!m_hasKeyFrame)
                        {
                            if (rdata[xmlSize + 3] != 182)
                            {
                                MU.OutputDebugString(
                                    String.Format("Firts key frame from {0} feed {1} memposition {2}",
                                                  customerNumber, m_feedNumber, iMemoryPosition));
                                HasKeyFrame = true;
                            }
                            else
                            {
                                MU.OutputDebugString(
                                    String.Format("Inter frame from {0} feed {1} memposition {2}",
                                                  customerNumber, m_feedNumber, iMemoryPosition));
                                return;
                            }
                        }

                        // The output buffer is twice the picture plus layout plus header:
                        // 320×240×3 with no layout and no header gives 460800 bytes. The raw frame
                        // is recorded before decoding, whether or not decoding succeeds.
                        mem = new byte[((m_frameWidth * m_frameHeight * m_bpp) + layoutSize + m_frameHeaderLength) * 2];
                        RecordingFeed.Instance.AddFrame(customerNumber, m_feedNumber, rdata, xmlSize, msgLen - xmlSize - m_frameHeaderLength, m_frameHeight, m_frameWidth, true);
                        int ret = -1;
                        // Decoding runs under the decoder lock so Dispose cannot release the
                        // decoder mid-call. If the decoder is already gone, ret stays -1 and the
                        // frame is dropped, though the counter still advances.
                        lock (m_decoderSync)
                        {
                            if (m_decoder != null)
                            {
                                ret = m_decoder.decode(
                                    rdata,
                                    xmlSize,
                                    m_frameWidth,
                                    m_frameHeight,
                                    ref mem, 0);
                            }
                        }
                        ++m_frameCounter;

                        if (ret < 0)
                        {
                            return;
                        }
                        // The layout bytes, which are the last layoutSize bytes of the payload,
                        // are placed directly after the decoded picture.
                        Array.Copy(rdata, xmlSize + offsetBefore, mem, m_frameWidth * m_frameHeight * m_bpp, layoutSize);
                    }
                    else
                    {
                        mem = new byte[bytesTotal];
                        RecordingFeed.Instance.AddFrame(customerNumber, m_feedNumber, rdata, xmlSize, msgLen - xmlSize - 32, m_frameHeight, m_frameWidth, false);
                        Array.Copy(rdata, xmlSize, mem, 0, frameSize);
                    }

                    // With no header in the stream, o2 stays zero-filled and the header fields are
                    // set from this feed's own state below.
                    byte[] o2 = new byte[Marshal.SizeOf(typeof(ManagedFrameHeader))];

                    if (m_frameHeaderLength != 0)
                    {
                        // Copy the Header from the end of the stream
                        Array.Copy(rdata, bytesTotal - m_frameHeaderLength, o2, 0, m_frameHeaderLength);
                    }

                    unsafe
                    {
                        fixed (byte* lpOut2 = &o2[0])
                        {
                            IntPtr pOut2 = new IntPtr(lpOut2);
                            // Reads the bytes into the existing m_frameHeader object, overrides
                            // fields and writes it back into the pinned buffer. The pointer passed
                            // to SetFrame1 is used only while o2 is still fixed.
                            Marshal.PtrToStructure(pOut2, m_frameHeader);

                            if (m_frameHeaderLength == 0)
                            {
                                m_frameHeader.LayoutSize = 0;
                                m_frameHeader.FileNameSize = 0;
                                m_frameHeader.FrameNumber = m_frameCounter;
                                m_frameHeader.nHeight = m_frameHeight;
                                m_frameHeader.nWidth = m_frameWidth;
                                m_frameHeader.XmlSize = xmlSize;
                            }

                            if (mp4)
                            {
                                m_frameHeader.Format = 0;
                                m_frameHeader.Bpp = 3;
                                // uLsize is the layout size plus the decoded picture size. With no
                                // header in the stream LayoutSize is 0, so 320×240×3 gives 230400.
                                m_frameHeader.uLsize = m_frameHeader.LayoutSize + m_frameWidth * m_frameHeight * m_bpp;
                                m_frameHeader.PresetNumber = -1;
                            }

                            Marshal.StructureToPtr(m_frameHeader, pOut2, false);
                            int dataSize = VideoServer.m_MvsQueue.SetFrame1(
                                mem,
                                iMemoryPosition,
                                pOut2.ToPointer());
                        }
                    }
                }
            }

            /// <summary>
            /// Creates the decoder on the first frame, then passes the whole buffer as payload with
            /// no XML and no layout.
            /// </summary>
            private void ProcessFrame(byte[] frameSource, uint frameSize)
            {
                EnsureDecoder();

                ExtractFrame(frameSource, (int)frameSize, (int)frameSize, 0, m_customerNumber, 0);
            }

            public bool IsAlive
            {
                get
                {
                    // Reads the thread field once into a local, so the null test and IsAlive check
                    // the same object even if FeedThread is replaced meanwhile.
                    Thread t = m_VideoThread;
                    bool isAlive = (t != null) && t.IsAlive;
                    return isAlive;
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Disposes the decoder under its lock so no decode is running at the time. m_disposed
            /// is set even when disposing is false, and later frame callbacks return immediately.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!m_disposed)
                {
                    if (disposing)
                    {
                        if (m_decoder != null)
                        {
                            lock(m_decoderSync)
                            {
                                if (m_decoder != null)
                                {
                                    m_decoder.Dispose();
                                    m_decoder = null;
                                }
                            }
                        }
                    }
                    m_disposed = true;
                }
            }

            #endregion

            private int m_customerNumber;
            private string m_feedUrl = String.Empty;
            private Thread m_VideoThread;
            private int m_feedNumber;

            private int m_frameHeaderLength = 0;

            private Mpeg4Tools.mpeg4Dec m_decoder;
            private object m_decoderSync = new object();
            private byte[] m_NewRdata = new byte[0];
            private int m_frameCounter;
            private bool m_hasKeyFrame;

            private int m_frameWidth = 0;
            private int m_frameHeight = 0;
            private int m_bpp = 3;

            private bool m_disposed = false;

            private FrameArrivedFunc m_FrameArrivedFunc;
            private ManagedFrameHeader m_frameHeader;
            /// <summary>
            /// Native session handle written by Run through its ref argument; IntPtr.Zero means no
            /// session is running.
            /// </summary>
            public IntPtr CallingParameters;
        }

        #endregion

        public RTSPSource(int customerNumber)
        {
            m_customerNumber = customerNumber;
        }

        /// <summary>
        /// Native entry points. Run receives the stream URL, the output buffer, the frame callback
        /// and the handle slot; Stop takes the handle that Run produced.
        /// </summary>
        [DllImport("RtspClient")]
        public static extern void Run(string url, IntPtr buffer, int bufferSize, ref IntPtr paramas, FrameArrivedFunc framesCallback, int rtcpTimeOut);

        [DllImport("RtspClient")]
        public static extern void Stop(IntPtr parameters);

        [DllImport("RtspClient")]
        public static extern bool GetCodecName(IntPtr parameters,[Out] StringBuilder codecName, int bufferSize);



        private const string RequestFormat = "rtsp://{0}/cam={1}/";


        private int m_customerNumber;
        private int m_restartVideo = 0;

        /// <summary>
        /// Feeds keyed by feed number; GetFeed adds entries on demand.
        /// </summary>
        private IDictionary<int, FeedInfo> m_feeds = new Dictionary<int, FeedInfo>();

        #region IVideoReceiver Members

        public int CustomerNumber
        {
            get{ return m_customerNumber;}
        }

        public int RestartVideo
        {
            get { return m_restartVideo; }
            set { m_restartVideo = value; }
        }

        /// <summary>
        /// True while any feed thread is running, and false when there are no feeds.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                bool hasLiveFeed = false;
                foreach (FeedInfo feedInfo in m_feeds.Values)
                {
                    if (feedInfo.IsAlive)
                    {
                        hasLiveFeed = true;
                        break;
                    }
                }
                return hasLiveFeed;
            }
        }

        /// <summary>
        /// Prepares a thread for the feed. A thread that has started is given one second to end,
        /// and if it is still running the method returns and keeps it. Otherwise a new unstarted
        /// thread running BackThreadFunction replaces a missing or finished one.
        /// </summary>
        public void InitThread(int feedNumber)
        {
            FeedInfo feedInfo = this.GetFeed(feedNumber);
            Thread feedThread = feedInfo.FeedThread;
            if ((feedThread != null) && (feedThread.ThreadState != ThreadState.Unstarted))
            {
                if (!feedThread.Join(1000))
                {
                    return;
                }
            }
            feedThread = feedInfo.FeedThread;
            if ((feedThread == null) || !feedThread.IsAlive)
            {
                feedInfo.FeedThread = new Thread(new ParameterizedThreadStart(feedInfo.BackThreadFunction));
            }
        }

        /// <summary>
        /// Starts the feed thread only if it is still unstarted, so calling this on a running feed
        /// does nothing.
        /// </summary>
        public void StartThread(int feedNumber)
        {
            InitThread(feedNumber);
            FeedInfo feedInfo = this.GetFeed(feedNumber);
            Thread feedThread = feedInfo.FeedThread;
            if ((feedThread != null) && (feedThread.ThreadState == ThreadState.Unstarted))
            {
                feedThread.Start(feedNumber);
            }
        }

        /// <summary>
        /// Asks the native session to stop but does not wait for the thread. With no handle set,
        /// nothing is sent, and unknown feed numbers are only logged.
        /// </summary>
        public void StopThread(int feedNumber)
        {
            FeedInfo feedInfo;
            if (!m_feeds.TryGetValue(feedNumber, out feedInfo))
            {
                MU.OutputDebugString(string.Format("CortexAPI - RTSP - exception. Feed '{1}' on device '{0}' not found", m_customerNumber, feedNumber));
                return;
            }
            if (feedInfo != null)
            {
                MU.OutputDebugString(string.Format("CortexAPI - RTSP - Send stop live video request to device: '{0}': feed '{1}'", m_customerNumber, feedNumber));
                IntPtr ptr = feedInfo.CallingParameters;
                if (ptr != IntPtr.Zero)
                {
                    Stop(ptr);
                }
            }
        }

        public void StopAll()
        {
            foreach (FeedInfo feed in m_feeds.Values)
            {
                StopThread(feed.Number);
            }
        }

        /// <summary>
        /// Interrupts every feed thread and forgets all feeds, so the next GetFeed creates fresh
        /// FeedInfo objects with no decoder.
        /// </summary>
        public void Interrupt()
        {
            foreach (FeedInfo feed in m_feeds.Values)
            {
                if (feed.FeedThread != null)
                {
                    feed.FeedThread.Interrupt();
                }
            }
            m_feeds.Clear();
        }

        /// <summary>
        /// Restarts a feed at a new size. A running feed is stopped and then polled up to 100 times
        /// at 10 ms, about one second. If it is still alive, the call gives up and leaves it
        /// untouched. Otherwise the size and key-frame flag are reset before a new thread starts.
        /// </summary>
        public void InitFeed(int feedNumber, int width, int height)
        {
            FeedInfo feedInfo = GetFeed(feedNumber);
            if (feedInfo.IsAlive)
            {
                StopThread(feedNumber);
                int counter = 0;
                while (feedInfo.IsAlive && (counter++ < 100))
                {
                    Thread.Sleep(10);
                }
            }

            if (feedInfo.IsAlive)
            {
                return;
            }

            feedInfo.Width = width;
            feedInfo.Height = height;
            feedInfo.HasKeyFrame = false;

            InitThread(feedNumber);
            RestartVideo = 10;
            StartThread(feedNumber);
        }

        #endregion

        /// <summary>
        /// Creates and stores a FeedInfo for a missing or null entry, so callers always get a
        /// non-null feed.
        /// </summary>
        private FeedInfo GetFeed(int feedNumber)
        {
            FeedInfo feedInfo;
            if (!m_feeds.TryGetValue(feedNumber, out feedInfo) || feedInfo == null)
            {
                feedInfo = CreateFeedInfo(feedNumber);
                m_feeds[feedNumber] = feedInfo;
            }
            return feedInfo;
        }

        /// <summary>
        /// Virtual so a subclass can choose the stream URL. This default passes an empty URL, which
        /// makes FeedInfo build one from SourceIP.
        /// </summary>
        protected virtual FeedInfo CreateFeedInfo(int feedNumber)
        {
            FeedInfo feedInfo = new FeedInfo(feedNumber, this.m_customerNumber, this.sourceIP, string.Empty);
            return feedInfo;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops each feed's native session, disposes its decoder and then empties the dictionary;
        /// a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    foreach (FeedInfo feed in m_feeds.Values)
                    {
                        if (feed != null)
                        {
                            StopThread(feed.Number);
                            feed.Dispose();
                        }
                    }
                    m_feeds.Clear();
                }
                disposed = true;
            }
        }

        #endregion

        private string sourceIP;
        private bool disposed = false;

        public string SourceIP
        {
            get
            {
                return sourceIP;
            }

            set
            {
                sourceIP = value;
            }
        }
    }

    /// <summary>
    /// Source whose feeds all use one user-supplied URL instead of the host-based format.
    /// </summary>
    public class RTSPSourceSingleFeed : RTSPSource
    {
        public RTSPSourceSingleFeed(int customerNumber, string userDefinedFeedURL)
            : base(customerNumber)
        {
            // Trims spaces and newlines from both ends; a null URL throws here.
            m_UserDefinedFeedURL = userDefinedFeedURL.Trim(trimCharacters);
        }

        public string UserDefinedURL
        {
            get
            {
                return m_UserDefinedFeedURL;
            }
        }

        /// <summary>
        /// Falls back to the host-based URL when the trimmed URL is empty; otherwise every feed
        /// number gets the same URL.
        /// </summary>
        protected override FeedInfo CreateFeedInfo(int feedNumber)
        {
            if (string.IsNullOrEmpty(UserDefinedURL))
            {
                return base.CreateFeedInfo(feedNumber);
            }
            return new FeedInfo(feedNumber, CustomerNumber, string.Empty, m_UserDefinedFeedURL);
        }

        private string m_UserDefinedFeedURL;
        private char[] trimCharacters = new char[] { '\n', ' ' };
    }
}
