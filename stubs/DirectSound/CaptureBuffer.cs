// Stand-in for the Managed DirectX sound device: a capture buffer. Capturing moves the capture
// cursor round the buffer in real time and fills the bytes it passes from the file that the
// environment variable DIRECTSOUND_CAPTURE_FILE names when capturing starts (raw PCM of the
// buffer's format; silence without it and after its end), and signals the notification events of
// the positions it passes, as the device does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.DirectX.DirectSound
{
    public class CaptureBuffer
    {
        private readonly object m_Sync = new object();
        private readonly byte[] m_Data;
        private readonly RealTimeCursor m_Cursor;
        private readonly List<KeyValuePair<int, EventWaitHandle>> m_Notifications = new List<KeyValuePair<int, EventWaitHandle>>();
        private FileStream m_CaptureFile;

        public CaptureBuffer(CaptureBufferDescription description, Capture capture)
        {
            m_Data = new byte[description.BufferBytes];
            m_Cursor = new RealTimeCursor(m_Sync, m_Data.Length, description.Format, CaptureStretch, CloseCaptureFile);
        }

        public void Start(bool looping)
        {
            lock (m_Sync)
            {
                if (!m_Cursor.Running)
                {
                    string path = Environment.GetEnvironmentVariable("DIRECTSOUND_CAPTURE_FILE");
                    if (!string.IsNullOrEmpty(path))
                        m_CaptureFile = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                m_Cursor.Start(looping);
            }
        }

        public void Stop()
        {
            m_Cursor.Stop();
        }

        /// <summary>
        /// Both positions are where the capture cursor is: every byte before it has been captured.
        /// </summary>
        public void GetCurrentPosition(out int capturePosition, out int readPosition)
        {
            lock (m_Sync)
            {
                m_Cursor.Advance();
                capturePosition = m_Cursor.Position;
                readPosition = m_Cursor.Position;
            }
        }

        /// <summary>
        /// Returns an array of returnedDataType with the given ranks, filled with the buffer's bytes
        /// from offset on (going on at the start past its end).
        /// </summary>
        public Array Read(int offset, Type returnedDataType, LockFlag flag, params int[] ranks)
        {
            Array result = Array.CreateInstance(returnedDataType, ranks);
            int count = Buffer.ByteLength(result);
            if (count > m_Data.Length || offset < 0 || offset >= m_Data.Length)
                throw new ArgumentException("The read does not fit the buffer.");
            lock (m_Sync)
            {
                int first = Math.Min(count, m_Data.Length - offset);
                Buffer.BlockCopy(m_Data, offset, result, 0, first);
                Buffer.BlockCopy(m_Data, 0, result, first, count - first);
            }
            return result;
        }

        internal void SetNotificationPositions(BufferPositionNotify[] positions)
        {
            lock (m_Sync)
            {
                m_Notifications.Clear();
                foreach (BufferPositionNotify position in positions)
                {
                    // An event that signals the caller's handle, which stays the caller's.
                    EventWaitHandle notifyEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
                    notifyEvent.SafeWaitHandle.Close();
                    notifyEvent.SafeWaitHandle = new SafeWaitHandle(position.EventNotifyHandle, false);
                    m_Notifications.Add(new KeyValuePair<int, EventWaitHandle>(position.Offset, notifyEvent));
                }
            }
        }

        private void CaptureStretch(int offset, int count)
        {
            int read = 0;
            if (m_CaptureFile != null)
            {
                int n;
                while (read < count && (n = m_CaptureFile.Read(m_Data, offset + read, count - read)) > 0)
                    read += n;
            }
            Array.Clear(m_Data, offset + read, count - read);
            foreach (KeyValuePair<int, EventWaitHandle> notification in m_Notifications)
            {
                if (notification.Key >= offset && notification.Key < offset + count)
                    notification.Value.Set();
            }
        }

        private void CloseCaptureFile()
        {
            if (m_CaptureFile != null)
            {
                m_CaptureFile.Close();
                m_CaptureFile = null;
            }
        }
    }
}
