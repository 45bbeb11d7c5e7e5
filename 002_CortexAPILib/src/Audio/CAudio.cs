/*
 * Plays and captures 16-bit PCM audio through DirectSound for callers that work in 8-bit samples.
 * For one-shot playback, FillWaveStreamFromRaw builds a WAV image in memory and PlayStraem plays
 * it. For streaming, InitSecBuffer creates a fixed-size looping buffer and AddDataToPlayBuffer
 * writes packets at a circular write cursor. CheckPlayStatus, on each call, stops and clears that
 * buffer once the play cursor has caught up with the write cursor. Capture uses a two-half capture
 * buffer whose halves signal one shared event; a background thread wakes on it, and ProcessCapture
 * hands each completed block to the caller's delegate until StopGettingRawFromMic clears the
 * capturing flag. 8-bit data is widened by placing each byte in the high byte of a 16-bit sample,
 * and narrowed back by keeping only that high byte.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;
using LorbeDex;
using CortexAPILib;

namespace Audio
{
	internal class CAudio
	{
        public delegate void CaptureEventDelegate(byte[] data);
 		Device m_Device;
        /// <summary>
        /// The single playback buffer, replaced by PlayStraem or InitSecBuffer; it stays null until
        /// one of them succeeds, which InBufferPlaying and AddDataToPlayBuffer require.
        /// </summary>
        SecondaryBuffer m_SeconderyBuffer=null;
        CaptureBuffer m_CaptureBuffer;
        bool m_bCapturing;
        int m_CaptureBufferSize;
        /// <summary>
        /// Offset in the circular capture buffer where the next unread block starts; it wraps at
        /// m_CaptureBufferSize.
        /// </summary>
        int m_NextCaptureOffset;
        // At the end of each capture we write half of the buffer data to the file
        System.Threading.AutoResetEvent m_NotificationEvent;
        /// <summary>
        /// One tenth of a second of 16-bit capture data in bytes, equal to half the capture buffer;
        /// every read is rounded down to a multiple of it.
        /// </summary>
        int m_NotifySize;
        CaptureEventDelegate m_CaptureDlg;  //The delegate for sending the captured buffer of data up to the caller
        System.Threading.Thread m_WaitThread;
        long m_last_played_buff_size = 0;
        /// <summary>
        /// Set by InitSecBuffer for 8-bit requests, so AddDataToPlayBuffer widens each packet
        /// before writing it.
        /// </summary>
        bool m_expandData;
        /// <summary>
        /// Byte size of the looping buffer, used as the modulus for the write cursor and for
        /// play-position wraparound.
        /// </summary>
        int m_SecBufferSize;

        /// <summary>
        /// Write cursor in the looping buffer, in bytes after any 8-to-16 widening.
        /// </summary>
        private int m_currentLocation = 0;
        DateTime mStartPlayTime;
        /// <summary>
        /// Call counter for CheckPlayStatus; a play-rate sample is taken when it reaches 20000, so
        /// starting at 100 puts the first sample after 19900 calls.
        /// </summary>
        int mCounter = 100;
        /// <summary>
        /// Total bytes reported through AddLocation since the last ResetLocation.
        /// </summary>
        long mWriteLocation;
        DateTime StartPlay = DateTime.Now;
        int TempPlayPosition = 0;
        /// <summary>
        /// Running sum and count of play-rate samples, both zeroed when CheckPlayStatus stops
        /// playback.
        /// </summary>
        long AvgSpsPlay = 0;
        int SpsPlayCnt = 0;

        bool m_lowerSampleRate;
        /// <summary>
        /// Run length of quiet input bytes after which From8to16 outputs silence; InitSecBuffer
        /// sets it to samplesPerSec * 2, two seconds of single-channel 8-bit input.
        /// </summary>
        int twoSec = 16000;
        /// <summary>
        /// Current run of quiet bytes, carried across From8to16 calls so a run can span packets.
        /// </summary>
        int zeroCounter = 0;

        /// <summary>
        /// Only the default DirectSound device is created here; no playback or capture buffer
        /// exists until InitSecBuffer, PlayStraem or StartGetRawFromMic runs.
        /// </summary>
        public CAudio(Control owner)
        {
            m_SeconderyBuffer=null;
            m_CaptureBuffer= null; 
            m_Device = new Device();
            m_bCapturing = false;
            m_CaptureDlg = null;
            m_WaitThread = null;
        }

        public bool InBufferPlaying()
        {
            return m_SeconderyBuffer.Status.Playing;
        }

        /// <summary>
        /// Plays a complete WAV stream with its header once from the start, then blocks the calling
        /// thread for TimeInMilli; the new buffer replaces any looping buffer from InitSecBuffer.
        /// </summary>
        internal void PlayStraem(Stream wavStream, int TimeInMilli)
        {
            BufferDescription bufferDescription = new BufferDescription();
            bufferDescription.GlobalFocus = true;
            wavStream.Seek(0, SeekOrigin.Begin);
            SecondaryBuffer tempBuffer = new SecondaryBuffer(wavStream, bufferDescription, m_Device);
            m_SeconderyBuffer = tempBuffer;
            m_SeconderyBuffer.Play(0, BufferPlayFlags.Default);
            System.Threading.Thread.Sleep(TimeInMilli);
            m_last_played_buff_size = wavStream.Length;
        }

        /// <summary>
        /// Stops playback but leaves the play position and write cursor unchanged, unlike the
        /// parameterless overload.
        /// </summary>
        internal void StopPlayStraem(Stream stream)
        {
            if (m_SeconderyBuffer != null)
                m_SeconderyBuffer.Stop();
        }

        /// <summary>
        /// Rewinding both the play position and the write cursor to 0 makes the next
        /// AddDataToPlayBuffer write at the buffer start, where playback restarts.
        /// </summary>
        internal void StopPlayStraem()
        {
            if (m_SeconderyBuffer != null)
            {
                m_SeconderyBuffer.Stop();
                m_SeconderyBuffer.SetCurrentPosition( 0 );
                m_currentLocation = 0;
            }
        }

        //wav header is 44 bytes than raw data follows
        internal void FillWaveStreamFromRaw(MemoryStream ms, int samplesPerSec, short bitsPerSample, short channels, byte[] raw)
        {
            // 8-bit input is widened first, so the header describes 16-bit data: 8000 Hz mono with
            // 1000 raw bytes gives 2000 data bytes, RIFF size 2036, byte rate 16000 and block
            // align 2.
            byte[] rawSend = raw;

            //if its 8 only, very situational (corctex capture only)            
            if (bitsPerSample == 8)
            {
                bitsPerSample = 16;
                rawSend = From8to16(raw);
            }

            using (BinaryWriter writer = new BinaryWriter(ms))
            {

                // RIFF header
                byte[] tempBuff = System.Text.Encoding.ASCII.GetBytes("RIFF");
                writer.Write(tempBuff, 0, 4);
                // 36 covers "WAVE" (4), the fmt chunk header and body (8 + 16) and the data chunk
                // header (8).
                writer.Write(36 + rawSend.Length); // Size of the file - 8 first bytes

                tempBuff = System.Text.Encoding.ASCII.GetBytes("WAVEfmt ");
                writer.Write(tempBuff, 0, 8);
                writer.Write(16); // size of fmt chunk, 16 without compression
                writer.Write((Int16)1); // FormatTag, 1=PCM. For fmt chunk
                writer.Write(channels); //Channels, 1 or 2 
                writer.Write(samplesPerSec); // SamplesPerSec, 11025 or 22050
                writer.Write(channels * samplesPerSec * bitsPerSample / 8); // AverageBytesPerSecond
                writer.Write((Int16)(channels * (bitsPerSample / 8))); //BlockAlign
                writer.Write(bitsPerSample); // BitsPerSample 

                // data chunk
                tempBuff = System.Text.Encoding.ASCII.GetBytes("data");
                writer.Write(tempBuff, 0, 4);
                writer.Write(rawSend.Length);
                writer.Write(rawSend);
            }
        }

        //if 8bit we will extend data in play method to 16 bit
        internal void InitSecBuffer(int samplesPerSec, short bitsPerSample, short channels, int secBufferSize)
        {
            // Builds the looping buffer as 16-bit PCM; any exception is passed to
            // MU.OutputDebugString and swallowed, leaving the earlier buffer in place.
            // secBufferSize counts bytes after widening.
            try
            {
                // Describe the format of the WAV file.
                m_expandData = false;
                // An 8-bit request declares a 16-bit format and restarts silence detection; for
                // 8000 Hz, twoSec becomes 16000.
                if (bitsPerSample == 8)
                {
                    m_expandData = true;
                    bitsPerSample = 16;
                    twoSec = samplesPerSec*2;
                    zeroCounter = 0;
                }
                WaveFormat PcmFormat = new WaveFormat();
                PcmFormat.SamplesPerSecond = samplesPerSec;
                PcmFormat.BitsPerSample = bitsPerSample;
                PcmFormat.Channels = channels;
                PcmFormat.BlockAlign = (short)(channels * bitsPerSample / 8);
                PcmFormat.AverageBytesPerSecond = PcmFormat.SamplesPerSecond * channels * bitsPerSample / 8;
                PcmFormat.FormatTag = WaveFormatTag.Pcm;

                // Configure a buffer for secondary mode playback.
                BufferDescription Bufdesc = new BufferDescription();
                Bufdesc.GlobalFocus = true;
                Bufdesc.BufferBytes = secBufferSize;
                m_SecBufferSize = secBufferSize;
                Bufdesc.Format = PcmFormat;

                m_SeconderyBuffer = new SecondaryBuffer(Bufdesc, m_Device);
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("InitSecBuffer Exception: " + ex.Message, ex);
            }
        }


        /// <summary>
        /// Compares the hardware play cursor with the write cursor. When they are within 100 bytes
        /// of each other, playback has used up all written data, so the buffer is stopped, zeroed
        /// and rewound, and the rate averages are reset.
        /// </summary>
        internal void CheckPlayStatus()
        {            
            try
            {
                int pos1 = m_SeconderyBuffer.PlayPosition;
                int pos2 = m_currentLocation;

                DateTime endPlayTime = DateTime.Now;
                TimeSpan dur = endPlayTime - mStartPlayTime;
                double bytesPerSecRecord = ((mWriteLocation) * 1000) / dur.TotalMilliseconds;
                
                if ((null == m_SeconderyBuffer) || (!m_SeconderyBuffer.Status.Playing))
                {
                    return;
                }
                int diff = 0;
                if (pos1 > pos2)
                {
                    diff = m_SecBufferSize + pos2 - pos1;
                }
                else
                {
                    diff = pos2 - pos1;
                }

                // Every 20000 calls, this measures the bytes played since the last sample and adds
                // the buffer size if the cursor wrapped: buffer 32000, previous 30000, now 2000
                // gives -28000 + 32000 = 4000 bytes.
                if (mCounter == 20000)
                {
                    mCounter = 0;
                    int n = (m_SeconderyBuffer.PlayPosition - TempPlayPosition);

                    if (n < 0) n = n + m_SecBufferSize;
                    TimeSpan d = System.DateTime.Now - StartPlay;
                    double bytesPerSec = (n * 1000) / d.TotalMilliseconds;

                    SpsPlayCnt++;
                    AvgSpsPlay += (long)bytesPerSec;
                    double AvgBytePerSec = AvgSpsPlay / SpsPlayCnt;
                    StartPlay = System.DateTime.Now;
                    TempPlayPosition = m_SeconderyBuffer.PlayPosition;
                }

                mCounter++;

                diff = pos2 - pos1;
                // Example: write cursor 5000 and play cursor 4950 give a difference of 50, which
                // stops playback.
                if (Math.Abs(diff) < 100)
                {
                    MU.OutputDebugString("CortexAPI - CheckPlayStatus - m_SeconderyBuffer stop. WritePos=" + pos2.ToString() +
                        " PlayPos=" +  pos1.ToString());
                    m_SeconderyBuffer.Stop();

                    // Zeroing the whole buffer means a later looping restart plays silence, not
                    // old audio, in the parts not yet rewritten.
                    byte[] buff = new byte[m_SecBufferSize];
                    m_SeconderyBuffer.Write(0, buff, LockFlag.None);
                    m_currentLocation = 0;
                    m_SeconderyBuffer.SetCurrentPosition(0);
                    SpsPlayCnt = 0;
                    AvgSpsPlay = 0;
                }
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("CortexAPI - CheckPlayStatus Exception: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds each packet's length to the running write total and timestamps the first packet;
        /// CheckPlayStatus divides that total by the elapsed time. ResetLocation zeroes the total
        /// but keeps the timestamp.
        /// </summary>
        internal void AddLocation(int length, bool firstPacket)
        {
            try
            {
                mWriteLocation += length;
                if (firstPacket)
                {
                    mStartPlayTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("AddLocation Exception: " + ex.Message, ex);
            }
        }

        internal void ResetLocation()
        {
            mWriteLocation = 0;
        }

        /// <summary>
        /// Writes at the write cursor and advances it modulo the buffer size: buffer 16000, cursor
        /// 15000 and 2000 bytes after widening leave the cursor at 1000. Exceptions are passed to
        /// MU.OutputDebugString and swallowed.
        /// </summary>
        internal void AddDataToPlayBuffer(byte[] data)
        {
            try
            {
                if (m_expandData)
                {
                    byte[] data16 = From8to16(data);
                    data = data16;
                }

                m_SeconderyBuffer.Write(m_currentLocation, data, LockFlag.None);
                m_currentLocation = (m_currentLocation + data.Length) % m_SecBufferSize;

                // When stopped, whether before the first packet or after CheckPlayStatus or
                // StopPlayStraem reset the cursor, playback is rewound to 0 and started in looping
                // mode.
                if (!m_SeconderyBuffer.Status.Playing)
                {
                    MU.OutputDebugString("CortexAPI - AddDataToPlay - m_SeconderyBuffer start playing"); 
                    m_SeconderyBuffer.SetCurrentPosition(0);
                    m_SeconderyBuffer.Play(0, BufferPlayFlags.Looping);
                }
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - AddDataToPlay exception: " + e.Message, e);
            }
        }

        /// <summary>
        /// Capture always runs at 16 bits. For 8-bit 8000 Hz mono, that is 16000 bytes per second,
        /// a 1600-byte notify size (100 ms) and a 3200-byte buffer.
        /// </summary>
        internal void StartGetRawFromMic(short bitsPerSample, int samplesPerSecond, 
            short channels, CaptureEventDelegate captureDlg)
        {
            try
            {
                // 8-bit capture is recorded as 16-bit and narrowed in ProcessCapture; the flag
                // belongs to this instance and is set again on every start.
                m_lowerSampleRate = false;
                if (bitsPerSample == 8)
                {
                    bitsPerSample = 16;
                    m_lowerSampleRate = true;
                }

                // An empty GUID selects the default capture device.
                Guid deviceGuid = Guid.Empty;
                Capture capture = new Capture(deviceGuid);

                // Configure the CaptureBufferDescription.
                CaptureBufferDescription captureDescription = new CaptureBufferDescription();
                WaveFormat waveFormat = new WaveFormat();
                waveFormat.BitsPerSample = bitsPerSample;
                waveFormat.BlockAlign = (short)((channels * bitsPerSample) / 8);
                waveFormat.Channels = channels;
                waveFormat.FormatTag = WaveFormatTag.Pcm;
                waveFormat.SamplesPerSecond = samplesPerSecond;	
                waveFormat.AverageBytesPerSecond = (int)(samplesPerSecond * channels * (bitsPerSample / 8));
                m_NotifySize = waveFormat.AverageBytesPerSecond / 10;
                m_CaptureBufferSize = m_NotifySize * 2;
                captureDescription.BufferBytes = m_CaptureBufferSize;
                captureDescription.Format = waveFormat;
                captureDescription.WaveMapped = true;


                // Configure the capture buffer
                m_CaptureBuffer = new CaptureBuffer(captureDescription, capture);
                m_NextCaptureOffset = 0;

                m_CaptureDlg = captureDlg;

                // Mark that we're capturing so that looping can occur
                m_bCapturing = true;

                BufferPositionNotify[] positionNotify = new BufferPositionNotify[2];

                m_NotificationEvent = new System.Threading.AutoResetEvent(false);
                // Create a notification events, for when the buffer hits the halfway mark, and for when it hits the end of the buffer

                for (int i = 0; i < 2; ++i)
                {
                    // Offsets are the last byte of each half; with a 3200-byte buffer these are
                    // 1599 and 3199.
                    positionNotify[i].Offset = (m_CaptureBufferSize / 2) * (i + 1) - 1;
                    // Both positions signal the same AutoResetEvent, so the wait thread cannot
                    // tell which half filled; ProcessCapture reads the capture position instead.
                    positionNotify[i].EventNotifyHandle = m_NotificationEvent.SafeWaitHandle.DangerousGetHandle();
                }

                Notify notify = new Notify(m_CaptureBuffer);
                notify.SetNotificationPositions(positionNotify);

                // Create a thread to monitor the notification events
                m_WaitThread = new System.Threading.Thread(WaitThread);
                m_WaitThread.Start();

                // Start the buffer capturing
                m_CaptureBuffer.Start(true);
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("StartGetRawFromMic Exception: " + ex.Message, ex);
            }
        }


        // Stop the capture and clean up.
        internal void StopGettingRawFromMic()
        {
            // Clearing m_bCapturing ends the WaitThread loop at its next wake-up. If the thread is
            // still alive after the pause, it is interrupted, and the reference is dropped either
            // way.
            try
            {
                m_bCapturing = false;
                System.Threading.Thread.Sleep(1500); //wait 1.5 sec for debug statement in Work dialog
                if (m_WaitThread != null)
                {
                    if (m_WaitThread.IsAlive)
                    {
                        m_WaitThread.Interrupt();
                    }
                }
                m_WaitThread = null;
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("StopGettingRawFromMic Exception: " + ex.Message, ex);
            }
        }

        // The wait thread. It basically waits for the capture to reach a notification position, and then it saves the captured audio.
        private void WaitThread()
        {
            // Loops until capturing is cleared or CortexAPI.GotReset is set; a failing
            // ProcessCapture does not end the loop. Afterwards the capture buffer is stopped and
            // released, so a new StartGetRawFromMic must create another.
            try
            {
                while (m_bCapturing && !CortexAPI.GotReset)
                {
                    // Wait for a notification
                    m_NotificationEvent.WaitOne(-1, true);

                    try
                    {
                        ProcessCapture();
                    }
                    catch (System.Exception)
                    {
                    }
                }

                if (m_CaptureBuffer != null)
                {
                    m_CaptureBuffer.Stop();
                    m_CaptureBuffer = null;
                }
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("WaitThread Exception: " + ex.Message, ex);
            }
        }

        private void ProcessCapture()
        {
            // The lock serializes reads of the capture buffer and the caller's delegate, which
            // runs on the wait thread.
            try
            {
                lock (this)
                {
                    byte[] dataRead = null;
                    int readPos, capturePos;

                    // Get the current capture position
                    m_CaptureBuffer.GetCurrentPosition(out capturePos, out readPos);
                    // readPos marks how far data is ready. With buffer 3200, offset 1600 and
                    // readPos 100, lockSize is -1500 + 3200 = 1700, rounded down to 1600; less
                    // than one block rounds to 0 and waits for the next notification.
                    int lockSize = readPos - m_NextCaptureOffset;
                    if (lockSize < 0)
                        lockSize += m_CaptureBufferSize;

                    // Block align lock size so that we are always write on a boundary
                    lockSize -= (lockSize % m_NotifySize);
                    if (lockSize == 0)
                        return;

                    // Read the captured audio
                    dataRead = (byte[])m_CaptureBuffer.Read(m_NextCaptureOffset, typeof(byte), LockFlag.None, lockSize);

                    m_NextCaptureOffset += dataRead.Length;
                    m_NextCaptureOffset %= m_CaptureBufferSize; // Circular buffer

                    byte[] curDataRead = dataRead;

                    //CORTEX8KHZ - from 16bit to 8bit and back is taken care by GUI, only setting flag on cortex                    
                    if (m_lowerSampleRate)
                        curDataRead = From16to8(dataRead);

                    m_CaptureDlg(curDataRead);
                }
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("ProcessCapture Exception: " + ex.Message, ex);
            }
        }

        //Cortex uses 8bits 8k voice, so each byte becomes the high byte of a 16 bit sample
        private byte[] From8to16(byte[] inBuff)
        {
            // Low bytes at even indices stay 0. Bytes 0–7 and 248–255 are small amplitudes around
            // zero once placed in a signed sample. When such bytes run for twoSec in a row (the
            // 16000th onward for 16000), output is zero until a louder byte arrives.
            byte[] outBuff = null;
            try
            {
                outBuff = new byte[inBuff.Length * 2];
                for (int i = 0; i < inBuff.Length; i++)
                {
                    if ((inBuff[i] < 8) || (inBuff[i] > 247))
                    {
                        zeroCounter++;
                    }
                    else
                    {
                        zeroCounter = 0;
                    }

                    if (zeroCounter < twoSec)
                        outBuff[i * 2 + 1] = inBuff[i];
                    else
                        outBuff[i * 2 + 1] = 0;
                }
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("From8to16 Exception: " + ex.Message, ex);
            }

            return outBuff;
        }

        private byte[] From16to8(byte[] inBuff)
        {
            // Keeps the odd-index bytes, the high bytes of little-endian 16-bit samples, so 3200
            // input bytes give 1600; an odd trailing byte is dropped.
            byte[] outBuff = null;
            try
            {
                outBuff = new byte[inBuff.Length / 2];

                if (inBuff.Length == 0) return outBuff;

                for (int i = 0; i < inBuff.Length / 2; i++)
                {
                    outBuff[i] = inBuff[2 * i + 1];
                }
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("From16to8 Exception: " + ex.Message, ex);
            }

            return outBuff;
        }
    }
}
