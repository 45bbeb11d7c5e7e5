// Stand-in for the Managed DirectX sound device (Microsoft.DirectX.DirectSound): the descriptions,
// formats and flags that part 002's CAudio uses, written from its calls.
using System;

namespace Microsoft.DirectX.DirectSound
{
    public enum WaveFormatTag
    {
        Pcm = 1
    }

    public enum LockFlag
    {
        None = 0
    }

    [Flags]
    public enum BufferPlayFlags
    {
        Default = 0,
        Looping = 1
    }

    public struct WaveFormat
    {
        public WaveFormatTag FormatTag { get; set; }
        public short Channels { get; set; }
        public int SamplesPerSecond { get; set; }
        public int AverageBytesPerSecond { get; set; }
        public short BlockAlign { get; set; }
        public short BitsPerSample { get; set; }
    }

    public class BufferDescription
    {
        public int BufferBytes { get; set; }
        public WaveFormat Format { get; set; }
        public bool GlobalFocus { get; set; }
    }

    public class CaptureBufferDescription
    {
        public int BufferBytes { get; set; }
        public WaveFormat Format { get; set; }
        public bool WaveMapped { get; set; }
    }

    public struct BufferStatus
    {
        public bool Playing { get; set; }
        public bool Looping { get; set; }
    }

    /// <summary>
    /// A capture buffer signals EventNotifyHandle (a wait handle's handle) when it has captured the
    /// byte at Offset.
    /// </summary>
    public struct BufferPositionNotify
    {
        public int Offset;
        public IntPtr EventNotifyHandle;
    }

    /// <summary>The playback device. The stand-in has one, and it takes no settings.</summary>
    public class Device
    {
    }

    /// <summary>The capture device (Guid.Empty: the default one). The stand-in has one.</summary>
    public class Capture
    {
        public Capture(Guid deviceGuid)
        {
        }
    }

    public class Notify
    {
        private readonly CaptureBuffer m_Buffer;

        public Notify(CaptureBuffer buffer)
        {
            m_Buffer = buffer;
        }

        public void SetNotificationPositions(BufferPositionNotify[] positions)
        {
            m_Buffer.SetNotificationPositions(positions);
        }
    }
}
