// Stand-in for the Managed DirectX sound device: the cursor of a playing or capturing buffer,
// which goes round the buffer at the format's byte rate in real time (a background thread moves it
// every 10 ms) and hands each stretch it passes to its buffer.
using System;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.DirectX.DirectSound
{
    internal class RealTimeCursor
    {
        private readonly object m_Sync;
        private readonly int m_Length;
        private readonly int m_BytesPerSecond;
        private readonly int m_BlockAlign;
        // Called under m_Sync with the offset and length of each stretch the cursor passes.
        private readonly Action<int, int> m_Pass;
        // Called under m_Sync when the cursor stops, by Stop or at the end of a buffer not looping.
        private readonly Action m_Stopped;
        private Stopwatch m_Clock;
        private long m_Done;
        private Thread m_Thread;

        public int Position;
        public bool Running;
        public bool Looping;

        public RealTimeCursor(object sync, int length, WaveFormat format, Action<int, int> pass, Action stopped)
        {
            m_Sync = sync;
            m_Length = length;
            m_BytesPerSecond = format.AverageBytesPerSecond;
            m_BlockAlign = Math.Max(1, (int)format.BlockAlign);
            m_Pass = pass;
            m_Stopped = stopped;
        }

        /// <summary>Starts the cursor where it is, or only sets Looping when it runs.</summary>
        public void Start(bool looping)
        {
            lock (m_Sync)
            {
                Looping = looping;
                if (Running)
                    return;
                Running = true;
                m_Done = 0;
                m_Clock = Stopwatch.StartNew();
                m_Thread = new Thread(Tick);
                m_Thread.IsBackground = true;
                m_Thread.Start();
            }
        }

        public void Stop()
        {
            lock (m_Sync)
            {
                Advance();
                if (Running)
                {
                    Running = false;
                    m_Stopped();
                }
            }
        }

        /// <summary>Moves the cursor to where the clock says it is. Call it under m_Sync.</summary>
        public void Advance()
        {
            if (!Running || m_Length <= 0)
                return;
            long due = (long)(m_Clock.Elapsed.TotalSeconds * m_BytesPerSecond);
            due -= due % m_BlockAlign;
            while (m_Done < due)
            {
                int step = (int)Math.Min(due - m_Done, m_Length - Position);
                m_Pass(Position, step);
                m_Done += step;
                Position = (Position + step) % m_Length;
                if (Position == 0 && !Looping)
                {
                    Running = false;
                    m_Stopped();
                    return;
                }
            }
        }

        private void Tick()
        {
            while (true)
            {
                lock (m_Sync)
                {
                    if (!Running || m_Thread != Thread.CurrentThread)
                        return;
                    Advance();
                }
                Thread.Sleep(10);
            }
        }
    }
}
