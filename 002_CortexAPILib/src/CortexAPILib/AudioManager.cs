/*
 * Bridges network audio and the local sound device, one remote device per direction. The
 * constructor starts two single-client servers. Packets arriving on the microphone port go through
 * PlayData into a synchronized queue, and a background thread drains that queue into the CAudio
 * play buffer. Packets arriving on the speaker port are dropped by foo. StartSession with Send
 * starts microphone capture, and sendAudio cuts each captured buffer into packets and sends them
 * through the speaker server. The latest StartSession call in either direction sets the sample
 * format used by both capture and playback, and Stop ends each direction on its own.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using LorbeDex;

namespace CortexAPILib
{
    using System.Collections;
    using Audio;

    internal class AudioManager
	{
        #region Members
        private bool enabled;
        private CAudio mAudio = null;
        private CSingleClientServer mSpeakerServer;
        private CSingleClientServer mMicrophoneServer;
        private BackgroundWorker backgroundWorkerPlayData;
        /// <summary>
        /// Receive buffer size passed to the microphone server; the speaker server is created with
        /// 1024 instead.
        /// </summary>
        private int mRecieveBufferSize = 480;
        private int mMicrophoneChannel = -1;
        private int mSpeakerChannel = -1;
        private byte[] mPlayBuff;
        private int mPlayIndex;
        private int mPlayDataIndex;
        private string mLocalIP;
        private string mSpeakerIP;
        private string mMicrophoneIP;
        public bool mReceive = false;
        public bool mSending = false;
        /// <summary>
        /// Sample format defaults, used until StartSession replaces them. PlayStreamThread reads
        /// them once when the thread starts, so a later change only reaches the next playback
        /// thread.
        /// </summary>
        private int mBps = 8;
        private int mSps = 20000;
        private int mChannels = 1;
        private int state = 0;	//0: starting,1: running -> normal playing
        /// <summary>
        /// CommDisconnected sets this to 1 for the microphone port, and playing a packet sets it
        /// back to 0; while it is 1, playback waits for a deeper queue.
        /// </summary>
        public int mDisconnected = 0;
        private int mDisconnectionTime = 0;
        private System.DateTime mDisconnectTime = DateTime.Now;
        /// <summary>
        /// True until the first packet after construction or after a disconnection; passed to
        /// CAudio.AddLocation together with that packet.
        /// </summary>
        private bool FirstPacket = true;
        private Thread mPlayDataThread = null;
        /// <summary>
        /// Created on the first received packet with an initial capacity of 1000 and wrapped by
        /// Queue.Synchronized, because PlayData enqueues while the playback thread dequeues.
        /// </summary>
        private Queue PlayDataQueue = null;
        private bool mContinueSession = false; // flag the stream player thread to continue running or quit
        #endregion

        /// <summary>
        /// When owner is null, or constructing CAudio throws, enabled becomes false and no server
        /// is created. StartSession and Stop then return ERROR_AUDIO_NOT_INITIALIZED.
        /// </summary>
        internal AudioManager(Control owner, string localIP)
        {
            enabled = true;
            try
            {
                if (owner == null)
                {
                    MU.OutputDebugString("CortexAPI - audio not initialized");
                    enabled = false;
                    return;
                }

                mAudio = new CAudio(owner);
            }

            catch (Exception ex)
            {
                MU.OutputDebugString("CortexAPI - audio faied to initialize Audio module - " + ex.Message, ex);
                enabled = false;
            }

            if (enabled)
            {
                mLocalIP = localIP;
                mPlayBuff = new byte[10 * 1024];
                mPlayIndex = 0;
                mPlayDataIndex = 0;

                // The speaker server is only used for sending; anything arriving on it goes to foo
                // and is discarded. Both servers report a dropped connection to CommDisconnected
                // with their port.
                mSpeakerServer = new CSingleClientServer(localIP, MU.AUDIO_SPEAKER_PORT, 1024,
                                    new CSingleClientServer.DataReceivedDlgt(foo), new CSingleClientServer.CommDisconnectedDlgt(CommDisconnected));
                mSpeakerServer.Start();

                mMicrophoneServer = new CSingleClientServer(localIP, MU.AUDIO_MIC_PORT, mRecieveBufferSize,
                                    new CSingleClientServer.DataReceivedDlgt(PlayData), new CSingleClientServer.CommDisconnectedDlgt(CommDisconnected));
                mMicrophoneServer.Start();
            }
        }

        #region Session management

        /// <summary>
        /// Records the remote IP and sample format for one direction and returns an error code as
        /// an int. A repeat request from the same IP is accepted and overwrites the format. A
        /// request from another IP while that direction is open returns
        /// ERROR_AUDIO_SEND_ALREADY_OPEN, in either direction. Any other direction value, or an
        /// exception, returns NO_ERROR.
        /// </summary>
        internal int StartSession(string remoteIP, MU.enChannelType direction, int bps, int sps, int chans)
        {
            try
            {
                if (!enabled) return (int)MU.enCortexAPI_ErrorTypes.ERROR_AUDIO_NOT_INITIALIZED;
                if (direction == MU.enChannelType.Receive)
                {
                    if (mReceive && mMicrophoneIP != remoteIP)
                    {
                        MU.OutputDebugString("received a request for an audio session when there is an open session for another device");
                        return (int)MU.enCortexAPI_ErrorTypes.ERROR_AUDIO_SEND_ALREADY_OPEN;
                    }
                    // Receive only arms the microphone server; the playback thread is started
                    // later, by the first packet that reaches PlayData.
                    mReceive = true;
                    mMicrophoneIP = remoteIP;
                    mMicrophoneServer.SetClientIP(remoteIP);
                    mBps = bps;
                    mSps = sps;
                    mChannels = chans;
                    return (int)MU.enCortexAPI_ErrorTypes.NO_ERROR;

                }

                if (direction == MU.enChannelType.Send)
                {
                    if (mSending && mSpeakerIP != remoteIP)
                    {
                        MU.OutputDebugString("received a request for an audio session when there is an open session for another device");
                        return (int)MU.enCortexAPI_ErrorTypes.ERROR_AUDIO_SEND_ALREADY_OPEN;
                    }
                    mSending = true;
                    mSpeakerIP = remoteIP;
                    mBps = bps;
                    mSps = sps;
                    mChannels = chans;
                    mSpeakerServer.SetClientIP(remoteIP);
                    // Every accepted Send request, including a repeat from the same IP, calls
                    // StartSending again with the current format.
                    StartSending();
                    return (int)MU.enCortexAPI_ErrorTypes.NO_ERROR;
                }

            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - AudioManager.StartSession remoteIP = " + remoteIP + " direction = " + direction.ToString() + " exception " + e.Message, e);
            }
            return (int)MU.enCortexAPI_ErrorTypes.NO_ERROR;
        }

        #endregion

        #region Send Audio

        protected void StartSending()
        {
            try
            {
                mSending = true;
                // Starts CAudio capture with the current format and registers sendAudio as the
                // callback for each captured buffer; a failure here is only logged.
                mAudio.StartGetRawFromMic((short)mBps, (int)mSps, (short)mChannels, new CAudio.CaptureEventDelegate(sendAudio));
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("CortexAPI - StartSending exception - " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Splits one captured buffer into packets of at most 1152 bytes, in order. For example,
        /// 3000 bytes go out as 1152, 1152 and 696. A buffer of 1152 bytes or less goes as a single
        /// packet, and an empty buffer sends nothing.
        /// </summary>
        protected void sendAudio(byte[] buff)
        {
            try
            {
                int maxPayLoadLength = Math.Min(buff.Length, 1152);

                byte[] sendBuff = new byte[maxPayLoadLength];
                int currentPosition = 0;
                int currentPacketLength = 0;
                while (currentPosition < buff.Length)
                {
                    currentPacketLength = Math.Min((buff.Length - currentPosition), maxPayLoadLength);
                    // The packet array is reused while chunks are full size and reallocated only
                    // for a shorter final chunk, because SendData is given the whole array.
                    if (currentPacketLength != sendBuff.Length)
                    {
                        sendBuff = new byte[currentPacketLength];
                    }
                    Array.Copy(buff, currentPosition, sendBuff, 0, currentPacketLength);
                    currentPosition += currentPacketLength;
                    // A failed send drops only that packet; the loop carries on with the rest of
                    // the buffer.
                    try
                    {
                        mSpeakerServer.SendData(sendBuff);
                    }

                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("CortexAPI - sendAudio exception - " + ex.Message, ex);
            }
        }




        #endregion
        #region Receive Audio
        
        /// <summary>
        /// Runs until Stop clears mContinueSession. It first sets up the CAudio secondary buffer,
        /// then polls the queue, sleeping 5 ms whenever no packet is taken.
        /// </summary>
        private void PlayStreamThread()
        {
            try
            {
                // With the defaults 20000, 8 and 1, the size is 6 * 20000 * 8 * 1 / 8 = 120000.
                mAudio.InitSecBuffer(mSps, (short)mBps, (short)mChannels, 6 * mSps * mBps * mChannels / 8);
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("PlayStreamThread Exception: " + ex.Message, ex);
            }
            
            while (mContinueSession)
            {
                mAudio.CheckPlayStatus();
                try
                {
                    byte[] data = null;
                    int minQueueSize = 0;

                    // if this port is good then we don't want to delay
                    if (mDisconnected == 1)
                    {
                        // if the port is bad delay playback to compensate for bursty transmission
                        minQueueSize = 16;
                    }
                    else if (!mAudio.InBufferPlaying())
                    {
                        minQueueSize = 5; // if there is no transmission problem then delay until we have a short seconds worth of playback
                    }

                    // A packet is dequeued only when the queue holds more packets than the
                    // threshold. After a microphone disconnection that means at least 17, when
                    // CAudio reports it is not playing at least 6, and otherwise at least 1.
                    if (PlayDataQueue.Count > minQueueSize)
                        data = (byte[])PlayDataQueue.Dequeue();

                    if (data == null)
                    {
                        Thread.Sleep(5);
                    }
                    else
                    {
                        // Playing a packet clears the disconnection flag, so the deeper threshold
                        // lasts only until the stream resumes.
                        mDisconnected = 0;
                        state = 1;
                        mAudio.AddDataToPlayBuffer(data);
                    }
                    
                }
                catch (Exception ex)
                {
                    MU.OutputDebugString("CortexAPI - PlayStreamThread exception " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// A drop on either port resets location tracking and marks the next packet as the first;
        /// only the microphone port raises mDisconnected for the playback thread.
        /// </summary>
        protected void CommDisconnected(int Port)
        {
            try
            {
                FirstPacket = true;
                mAudio.ResetLocation();
                mDisconnectTime = DateTime.Now;
                if (Port == MU.AUDIO_MIC_PORT)
                    mDisconnected = 1;
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("CommDisconnected Exception: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Handles each packet from the microphone server. It copies just the first size bytes of
        /// data and queues that copy for the playback thread.
        /// </summary>
        protected void PlayData(byte[] data, int size)
        {
            try
            {
                byte[] audio = new byte[size];
                Array.Copy(data, audio, size);

                // start play stream thread if not started
                if (mPlayDataThread == null || !mPlayDataThread.IsAlive) 
                {
                    // Starts a new playback thread when none exists or the previous one has ended
                    // after Stop. It is a background thread, so it does not keep the process
                    // alive.
                    mContinueSession = true;
                    mPlayDataThread = new Thread(PlayStreamThread);
                    mPlayDataThread.IsBackground = true;
                    mPlayDataThread.Start();
                }

                // create buffers if not allocated
                if (PlayDataQueue == null)
                    PlayDataQueue = Queue.Synchronized(new Queue(1000));

                
                PlayDataQueue.Enqueue(audio);                
                // Each queued packet's length is also reported to CAudio, with FirstPacket true
                // only for the first packet after construction or a disconnection.
                mAudio.AddLocation(audio.Length, FirstPacket);
                FirstPacket = false;
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("CortexAPI - PlayData exception - " + ex.Message, ex);
            }
        }

        //ignore data coming in on this port
        protected void foo(byte[] data, int size)
        {

        }

        #endregion

        #region Stop Sessions

        /// <summary>
        /// Stops one direction and returns NO_ERROR even when a step throws. Receive clears
        /// mContinueSession so the playback thread leaves its loop; packets still queued stay in
        /// PlayDataQueue.
        /// </summary>
        internal int Stop(MU.enChannelType direction)
        {
            try
            {
                if (!enabled) return (int)MU.enCortexAPI_ErrorTypes.ERROR_AUDIO_NOT_INITIALIZED;
                if (direction == MU.enChannelType.Receive)
                {
                    mReceive = false;
                    mMicrophoneServer.Stop();
                    mContinueSession = false;
                    mAudio.StopPlayStraem(); 
                }
                if (direction == MU.enChannelType.Send)
                {
                    mSending = false;
                    mAudio.StopGettingRawFromMic();
                    mSpeakerServer.Stop();
                }
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - AudioStop exception " + e.Message, e);
            }

            return (int)MU.enCortexAPI_ErrorTypes.NO_ERROR;
        }

        #endregion
    }
}
