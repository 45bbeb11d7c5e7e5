// Stand-in for the Managed DirectX sound device: a secondary (playback) buffer. Playing moves the
// play cursor round the buffer in real time, and the bytes it passes are appended, as they are in
// the buffer (raw PCM of the buffer's format), to the file that the environment variable
// DIRECTSOUND_PLAY_FILE names when playing starts; without it they are played to nowhere.
using System;
using System.IO;
using System.Text;

namespace Microsoft.DirectX.DirectSound
{
    public class SecondaryBuffer
    {
        private readonly object m_Sync = new object();
        private readonly byte[] m_Data;
        private readonly RealTimeCursor m_Cursor;
        private FileStream m_PlayFile;

        public SecondaryBuffer(BufferDescription description, Device device)
            : this(new byte[description.BufferBytes], description.Format)
        {
        }

        /// <summary>Loads a PCM WAV stream (RIFF, "fmt " and "data" chunks) into a buffer of its size.</summary>
        public SecondaryBuffer(Stream source, BufferDescription description, Device device)
            : this(ReadWave(source, out WaveFormat format), format)
        {
        }

        private SecondaryBuffer(byte[] data, WaveFormat format)
        {
            m_Data = data;
            m_Cursor = new RealTimeCursor(m_Sync, data.Length, format, PlayStretch, ClosePlayFile);
        }

        public BufferStatus Status
        {
            get
            {
                lock (m_Sync)
                {
                    m_Cursor.Advance();
                    return new BufferStatus { Playing = m_Cursor.Running, Looping = m_Cursor.Running && m_Cursor.Looping };
                }
            }
        }

        public int PlayPosition
        {
            get
            {
                lock (m_Sync)
                {
                    m_Cursor.Advance();
                    return m_Cursor.Position;
                }
            }
        }

        public void Play(int priority, BufferPlayFlags flags)
        {
            lock (m_Sync)
            {
                if (!m_Cursor.Running)
                {
                    string path = Environment.GetEnvironmentVariable("DIRECTSOUND_PLAY_FILE");
                    if (!string.IsNullOrEmpty(path))
                        m_PlayFile = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
                m_Cursor.Start((flags & BufferPlayFlags.Looping) != 0);
            }
        }

        public void Stop()
        {
            m_Cursor.Stop();
        }

        public void SetCurrentPosition(int newPosition)
        {
            lock (m_Sync)
            {
                m_Cursor.Advance();
                m_Cursor.Position = m_Data.Length > 0 ? newPosition % m_Data.Length : 0;
            }
        }

        /// <summary>
        /// Copies data into the buffer from offset on, going on at the start past its end. Data
        /// longer than the buffer is refused, as the device refuses to lock more than it has.
        /// </summary>
        public void Write(int offset, byte[] data, LockFlag flag)
        {
            if (data.Length > m_Data.Length || offset < 0 || offset >= m_Data.Length)
                throw new ArgumentException("The data does not fit the buffer.");
            lock (m_Sync)
            {
                m_Cursor.Advance();
                int first = Math.Min(data.Length, m_Data.Length - offset);
                Array.Copy(data, 0, m_Data, offset, first);
                Array.Copy(data, first, m_Data, 0, data.Length - first);
            }
        }

        private void PlayStretch(int offset, int count)
        {
            if (m_PlayFile == null)
                return;
            m_PlayFile.Write(m_Data, offset, count);
            m_PlayFile.Flush();
        }

        private void ClosePlayFile()
        {
            if (m_PlayFile != null)
            {
                m_PlayFile.Close();
                m_PlayFile = null;
            }
        }

        private static byte[] ReadWave(Stream source, out WaveFormat format)
        {
            format = new WaveFormat();
            byte[] data = null;
            BinaryReader reader = new BinaryReader(source);
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                throw new ArgumentException("The stream is not a WAV stream.");
            reader.ReadInt32();
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                throw new ArgumentException("The stream is not a WAV stream.");
            while (data == null && source.Position + 8 <= source.Length)
            {
                string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int size = reader.ReadInt32();
                if (chunk == "fmt ")
                {
                    format.FormatTag = (WaveFormatTag)reader.ReadInt16();
                    format.Channels = reader.ReadInt16();
                    format.SamplesPerSecond = reader.ReadInt32();
                    format.AverageBytesPerSecond = reader.ReadInt32();
                    format.BlockAlign = reader.ReadInt16();
                    format.BitsPerSample = reader.ReadInt16();
                    reader.ReadBytes(size - 16);
                }
                else if (chunk == "data")
                    data = reader.ReadBytes(size);
                else
                    reader.ReadBytes(size + (size & 1));
            }
            if (data == null)
                throw new ArgumentException("The WAV stream has no data chunk.");
            return data;
        }
    }
}
