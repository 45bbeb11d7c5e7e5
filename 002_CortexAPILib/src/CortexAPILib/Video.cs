/*
 * Plays live video into per-channel sessions held in a 200-slot array indexed by channel.
 * AddSession fills a slot and marks it active, while StopSession clears only the active flag.
 * ThreadMain, which overrides CThread's, polls every mMinPlayingSleep ms and opens each active
 * slot's queue in mMvsQueue to read a frame. A new frame from a non-jitter slot is drawn into its
 * control or raised through OnFrameReady, and one from a jitter slot is copied into its
 * VideoJitterBuffer; inactive slots get their queue closed. ThreadMain2, started by the
 * constructor, takes one buffered frame per active slot per pass and delivers it the same way.
 * Both loops end once CortexAPI.GotReset is true.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using ManagedCqueue;
using MyThread;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LorbeDex;
using System.Threading;

namespace CortexAPILib
{
    internal class CrtxApiVideoThread : CThread, IVideoThread
    {
        // minimum duration of sleep
        public static int mMinPlayingSleep = 125;

        // Message Q from Image Lib (used to transfer message between MVS and the GUI
        private CMqueue mMvsQueue;

        /// <summary>
        /// A value type: slots are changed through mPlayingVideoTable[channel].field, while a copy
        /// taken into a local, as in GetAllActiveChannels, does not write back.
        /// </summary>
        public struct VideoSession
        {
            public Control ctl;
            public int scannerCustNumber;
            public int feedNumber;
            public int channel;
            /// <summary>
            /// -1 until the first successful read records a number; that first frame only primes
            /// the slot and is not shown.
            /// </summary>
            public int lastFrame;
            /// <summary>
            /// Set to 50 when the session is added and to 0 on each frame the main loop accepts.
            /// </summary>
            public int counter;
            /// <summary>
            /// Channel number passed to OnFrameReady; ThreadMain2 subtracts 16 from it for slots 79
            /// to 95.
            /// </summary>
            public int activeChannel;
            public bool active;
            public VideoJitterBuffer videoBuff;
            public bool isJitterBuffer;
            public int dfr;//  delay frame report
            public int maxdfr;//  max frame report
        } // VideoSession

        // details of the different playing video sessions
        private VideoSession[] mPlayingVideoTable;
        /// <summary>
        /// Receiver of OnFrameReady for slots that have no control; replaced by SetCrtxApiEvents.
        /// </summary>
        private CrtxApiEvents mEvents = null;

        /// <summary>
        /// Marks every slot inactive, so neither loop reads or delivers frames for a slot before
        /// AddSession fills it.
        /// </summary>
        private void InitPlayingVideoTable()
        {
            for (int i = this.mPlayingVideoTable.GetUpperBound(0); i >= this.mPlayingVideoTable.GetLowerBound(0); i--)
                this.mPlayingVideoTable[i].active = false;
        }

        public CrtxApiVideoThread(CrtxApiEvents events)
        {
            this.mMvsQueue = new CMqueue();
            // Channels given to AddSession must be 0 to 199; any other index except -1 throws
            // inside AddSession and is only logged.
            this.mPlayingVideoTable = new VideoSession[200];
            this.InitPlayingVideoTable();
            this.mEvents = events;
            // The table exists before the second thread starts, which matters because ThreadMain2
            // reads it on its first pass.
            this.mThreadStart2 = new System.Threading.ThreadStart(ThreadMain2);
            this.mThread2 = new System.Threading.Thread(mThreadStart2);
            this.mThread2.Start();
            // Set after Start; kill uses it to decide whether to interrupt and join the second
            // thread.
            this.mRunning2 = true;
        }

        public void SetCrtxApiEvents(CrtxApiEvents crtxApiEvents)
        {
            this.mEvents = crtxApiEvents;
        }

        // -----------------------------------------------------------------------
        // add a new playing video session
        public void AddSession(Control ctl, int scannerCustNumber, int feedNumber, int channel, bool isJitterBuffer)
        {
            try
            {
                 if (!isJitterBuffer)
                     MU.OutputDebugString("CortexAPI video  - starting a video session without a jitter buffer");
                 else
                     MU.OutputDebugString("CortexAPI video  - starting a video session with a jitter buffer");

                 // A channel of -1 adds nothing.
                 if (channel == -1)
                     return ;

                    this.mPlayingVideoTable[channel].channel = channel;
                    this.mPlayingVideoTable[channel].ctl = ctl;
                    this.mPlayingVideoTable[channel].feedNumber = feedNumber;
                    this.mPlayingVideoTable[channel].scannerCustNumber = scannerCustNumber;
                    this.mPlayingVideoTable[channel].lastFrame = -1;
                    this.mPlayingVideoTable[channel].counter = 50;
                    this.mPlayingVideoTable[channel].activeChannel = channel;
                    this.mPlayingVideoTable[channel].isJitterBuffer = isJitterBuffer;
                    // A new buffer per session drops frames left by an earlier session on this
                    // channel; it is assigned before active turns true.
                    this.mPlayingVideoTable[channel].videoBuff = new VideoJitterBuffer();
                    this.mPlayingVideoTable[channel].active = true;
                    this.mPlayingVideoTable[channel].dfr = 0;
                    this.mPlayingVideoTable[channel].maxdfr = 25;

            }
            catch (Exception e)
            {
                // An out-of-range channel fails on the first table write above, so it ends here
                // with the table unchanged.
                LorbeDex.MU.OutputDebugString("Video AddSession exception - " + e.Message, e);
            }
        }  // AddSession

        /// <summary>
        /// Both arrays have one entry per slot, 200 in all, and only the entries up to the returned
        /// count are filled. Example: active slots 3 and 7 give a return of 2, with their scanner
        /// and feed numbers at index 0 and 1.
        /// </summary>
        public int GetAllActiveChannels(out int[] scanners, out int[] feeds)
        {
            int upper_bound = mPlayingVideoTable.GetUpperBound(0);
            int size = mPlayingVideoTable.GetLength(0);

            scanners = new int[size];
            feeds = new int[size];

            int nActiveChannels = 0;
            // GetSessionChannel takes the same lock; AddSession, StopSession and the two loops
            // write the table without it.
            lock (mPlayingVideoTable.SyncRoot)
            {
                for(int i = mPlayingVideoTable.GetLowerBound(0);i <= upper_bound;++i)
                {
                    VideoSession session = mPlayingVideoTable[i];
                    if (session.active)
                    {
                        scanners[nActiveChannels] = session.scannerCustNumber;
                        feeds[nActiveChannels] = session.feedNumber;
                        nActiveChannels++;
                    }
                }
            }

            return nActiveChannels;
        }

        // -----------------------------------------------------------------------
        // called by the Crtx Api when a video session has been stopped
        public bool StopSession(int customerNumber, int feedNumber)
        {
            try
            {
                // Only an active slot with this customer and feed matches; the lowest index
                // wins.
                int channel = this.GetSessionChannel(customerNumber, feedNumber);

                if (channel < 0)
                {
                    LorbeDex.MU.OutputDebugString("CortexAPI - stop video session request for none existing video session");
                    return false;
                }

                // Clears the flag only; ThreadMain closes the channel's queue on its next pass,
                // and the slot's buffer and control stay until a new AddSession.
                return this.StopSession(channel);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - exception in video StopSession " + e.Message, e);
            }
            return false;
        }

        /// <summary>
        /// Returns false when the slot is already inactive, so a second stop reports failure; a
        /// channel outside 0 to 199 throws to the caller.
        /// </summary>
        public bool StopSession(int channel)
        {
            if (mPlayingVideoTable[channel].active)
            {
                mPlayingVideoTable[channel].active = false;
                return true;
            }

            LorbeDex.MU.OutputDebugString("CortexAPI - stop video session request for none existing video session");
            return  false;
        }

        /// <summary>
        /// Scans from the lowest slot and returns the stored channel field of the first active
        /// match, or -1.
        /// </summary>
        private int GetSessionChannel(int customerNumber, int feedNumber)
        {
            int channel = -1;

            lock (this.mPlayingVideoTable.SyncRoot)
            {
                for (int channelIndex = this.mPlayingVideoTable.GetLowerBound(0); channelIndex <= this.mPlayingVideoTable.GetUpperBound(0); channelIndex++)
                {
                    VideoSession session;
                    session = ((VideoSession)(this.mPlayingVideoTable[channelIndex]));

                    if (session.active && session.scannerCustNumber == customerNumber)
                    {
                        if (session.feedNumber == feedNumber)
                        {
                            channel = session.channel;
                            break;
                        }
                    }
                }
            }
            return channel;
        }

        /// <summary>
        /// unsafe is needed for the fixed pointer passed to GetFrame1.
        /// </summary>
        unsafe protected override void ThreadMain()
        {
            try
            {
                // Passed by ref to OpenQue for each channel, so whatever it writes carries over to
                // later channels and passes.
                int width = 320;
                int height = 240;
                int bpp = 3;

                int lret;

                ManagedFrameHeader header;
                header = new ManagedFrameHeader();
                header.FrameNumber = -7;
                // One buffer is reused for every channel and frame, so an event handler that keeps
                // this array sees it overwritten by later reads.
                byte[] frame = new byte[31104000];

                // CortexAPI.GotReset is the only exit condition of this loop.
                while (!CortexAPI.GotReset)
                {
                    System.Threading.Thread.Sleep(mMinPlayingSleep); // 80==12.5frames/sec   100==10frames/sec    125==8 frames/sec  250==4 frames/sec  500==2 frames/sec

                    try
                    {
                        for (int channel = this.mPlayingVideoTable.GetUpperBound(0); channel >= this.mPlayingVideoTable.GetLowerBound(0); channel--)
                        {
                            // An inactive slot has its queue closed on every pass, so a stop takes
                            // effect on the next pass.
                            if (!this.mPlayingVideoTable[channel].active)
                                mMvsQueue.CloseQue(channel);
                            else
                            {
                                lret = mMvsQueue.OpenQue(channel, ref width, ref height, ref bpp);

                                header.Bpp = (byte)bpp;
                                header.nHeight = height;
                                header.nWidth = width;

                                // Only a zero result from OpenQue leads to a read.
                                if (lret == 0)
                                {
                                    header.uLsize = frame.Length;
                                    int size = Marshal.SizeOf(header);
                                    // A fresh zeroed buffer of header size is pinned with fixed so
                                    // GetFrame1 gets a pointer that will not move; PtrToStructure
                                    // then refills header from it.
                                    byte[] temp = new byte[size];
                                    fixed (byte* b = &temp[0])
                                    {
                                        IntPtr p = new IntPtr(b);

                                        // read the video frame
                                        lret = mMvsQueue.GetFrame1(frame, channel, (void*)p, false);
                                        Marshal.PtrToStructure(p, header);
                                    }
                                    // update user with a new frame
                                    if ((lret == 0) &&
                                        (this.mPlayingVideoTable[channel].lastFrame != header.FrameNumber) &&
                                        (this.mPlayingVideoTable[channel].lastFrame != -1))
                                    {
                                        this.mPlayingVideoTable[channel].counter = 0;

                                        if (!this.mPlayingVideoTable[channel].isJitterBuffer)
                                        {
                                            // With a control, the frame is drawn through its
                                            // window handle; without one, it goes to OnFrameReady
                                            // with the slot's activeChannel.
                                            if (mPlayingVideoTable[channel].ctl != null)
                                            {
                                                ImageDll.ArrayToWindow(this.mPlayingVideoTable[channel].ctl.Handle, frame);
                                            }
                                            else
                                            {
                                                mEvents.OnFrameReady(mPlayingVideoTable[channel].activeChannel, false, frame, header);
                                            }
                                            this.mPlayingVideoTable[channel].lastFrame = header.FrameNumber;
                                        }
                                        else
                                        {
                                            // Buffered frames are shown later by ThreadMain2, not
                                            // here.
                                            this.mPlayingVideoTable[channel].videoBuff.enquque(header, frame);
                                            this.mPlayingVideoTable[channel].lastFrame = header.FrameNumber;
                                        }
                                    }
                                    if (this.mPlayingVideoTable[channel].lastFrame == -1)
                                    {
                                        this.mPlayingVideoTable[channel].lastFrame = header.FrameNumber;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception ends the current pass over the channels; the loop retries
                        // all of them after the next sleep.
                        System.Diagnostics.Debug.WriteLine("CortexAPI: Video.cs: Line278  Error:" + e.Message + e.StackTrace);
                        string s = "CortexAPI: Video.cs: " + e.Message;
                        MU.OutputDebugString(s, e);
                    }
                }

            }
            catch (Exception e)
            {
                // Reaching this outer handler ends the thread for good.
                System.Diagnostics.Debug.WriteLine("ThreadMain() Line286" + e.Message + e.StackTrace);
                MU.WriteDebugString(e.StackTrace, e.Message, "CortexAPI", false, "in video handling", "CortexAPI");

            }
        }

        /// <summary>
        /// Delivers at most one buffered frame per active slot per pass, lowest slot first. Slots
        /// without a jitter buffer have an empty buffer and are passed over.
        /// </summary>
        protected void ThreadMain2()
        {
            try
            {
                ManagedFrameHeader header = new ManagedFrameHeader();
                header.FrameNumber = -7;
                ManagedFrameHeader theHeader;
                // Frames longer than this buffer are cut to its length when copied.
                byte[] data = new byte[5000000];

                byte[] theData;

                while (!CortexAPI.GotReset)
                {
                    int channel = -1;
                    int sret = -1;
                    // minimum duration of sleep
                    System.Threading.Thread.Sleep(mMinPlayingSleep); // 80==12.5frames/sec   100==10frames/sec    125==8 frames/sec  250==4 frames/sec  500==2 frames/sec

                    try
                    {
                        for (channel = mPlayingVideoTable.GetLowerBound(0); channel <= mPlayingVideoTable.GetUpperBound(0); ++channel)
                        {
                            if (!mPlayingVideoTable[channel].active)
                            {
                                continue;
                            }
                            // dequeue gives -1 when empty and otherwise the count left, so any
                            // value of 0 or more means a frame was taken.
                            sret = mPlayingVideoTable[channel].videoBuff.dequeue(out theHeader, out theData);
                            if (sret >= 0)
                            {
                                // video is ready to be displyed
                                Array.Copy(theData, data, Math.Min(theData.Length, data.Length));
                                // data and header are reused across channels, so handlers see them
                                // change on the next delivery.
                                header.Copy(theHeader);

                                theHeader = null;
                                theData = null;
                                // update user with a new frame
                                 if (mPlayingVideoTable[channel].ctl != null)
                                {
                                    ImageDll.ArrayToWindow(mPlayingVideoTable[channel].ctl.Handle, data);
                                }
                                else
                                {
                                    // Slots 79 to 95 report activeChannel minus 16, so a slot
                                    // added on channel 80 is reported as 64; all other slots
                                    // report activeChannel unchanged.
                                    if (channel >= 79 && channel <= 95)
                                    {
                                        mEvents.OnFrameReady(mPlayingVideoTable[channel].activeChannel - 16, false, data, header);
                                    }
                                    else
                                    {
                                        mEvents.OnFrameReady(mPlayingVideoTable[channel].activeChannel, false, data, header);
                                    }
                                }

                            }
                        }
                    }
                    catch (Exception e)
                    {
                        string s = "CortexAPI: Video.cs: " + e.Message;
                        MU.OutputDebugString(s, e);
                    }
                }

            }
            catch (Exception e)
            {
                MU.WriteDebugString(e.StackTrace, e.Message, "CortexAPI", false, "in video handling", "CortexAPI");

            }
        }

        // signal to stop the thread and wait till it dies
        public new int kill()
        {
            // Declared with new, so a call through a CThread reference runs only the base kill and
            // leaves the second thread running.
            base.kill();
            if (mRunning2)
            {
                mRunning2 = false;
                // The loop does not read mRunning2. When the thread is in or next enters Sleep,
                // Interrupt raises ThreadInterruptedException there, and the outer catch turns it
                // into thread exit so that Join can return.
                mThread2.Interrupt();
                mThread2.Join();
            }

            return 0;
        }

        private System.Threading.ThreadStart mThreadStart2;
        private System.Threading.Thread mThread2;
        private bool mRunning2 = false;
    }

    /// <summary>
    /// Bounded queue of copied frames between ThreadMain, which enqueues, and ThreadMain2, which
    /// dequeues. Each call on the synchronized wrapper is locked, but a Count check and the
    /// following Dequeue are separate calls.
    /// </summary>
    internal class VideoJitterBuffer
    {
        private System.Collections.Queue mQueue;
        public int QLength { get { return this.mQueue.Count; } }

        /// <summary>
        /// Read on each enqueue as the bound and used once, in the constructor, as the initial
        /// capacity.
        /// </summary>
        public int mQueueSize = 10;

        internal VideoJitterBuffer()
        {
            // the syncronized command causes the function to be synchronized
            this.mQueue = System.Collections.Queue.Synchronized(new System.Collections.Queue(this.mQueueSize));
        }

        // enqueue the video frame
        // make sure that the Q size is not exceeded
        internal void enquque(ManagedFrameHeader header, byte[] data)
        {
            // Drops the oldest frames until there is room; with 10 queued, a new frame drops one
            // and 10 remain.
            while (this.mQueue.Count >= this.mQueueSize)
            {
                this.mQueue.Dequeue();
                MU.OutputDebugString("CortexAPI video Q Full");
            }

            // The stored frame holds its own copy of the data, so the caller may overwrite its
            // buffer right after.
            CJitterBufferFrame frame = new CJitterBufferFrame(header, data, header.uLsize);

            this.mQueue.Enqueue(frame);

        }

        /// <summary>
        /// Example: with 3 queued, a call returns the oldest frame and the value 2.
        /// </summary>
        internal int dequeue(out ManagedFrameHeader header, out byte[] data)
        {
            header = null;
            data = null;
            if (this.mQueue.Count == 0)
                return (-1);

            object o = this.mQueue.Dequeue();
            CJitterBufferFrame b = (CJitterBufferFrame)o;

            header = b.mHeader;
            data = b.mData;
            return this.mQueue.Count;
        }

        /// <summary>
        /// Reads the oldest header without removing it; returns 0, or -1 when empty.
        /// </summary>
        internal int peek(out ManagedFrameHeader header)
        {
            header = null;
            if (this.mQueue.Count == 0)
                return (-1);

            object o = this.mQueue.Peek();
            CJitterBufferFrame b = (CJitterBufferFrame)o;

            header = b.mHeader;
            return 0;
            }

        // this class saves the video frame
        private class CJitterBufferFrame
        {
            internal ManagedFrameHeader mHeader;
            internal byte[] mData;

            internal CJitterBufferFrame(ManagedFrameHeader header ,byte[] data,int size)
            {
                mHeader = new ManagedFrameHeader(header);
                // Allocates size bytes, taken from header.uLsize, and copies no more than data
                // holds; with size 1000 and 800 bytes of data, the last 200 stay zero.
                this.mData = new byte[size];
                 Array.Copy(data,this.mData,Math.Min(size,data.Length));
            }
        }
    }
}
