// Stand-in for the outside ManagedCqueue library: CMqueue, a frame queue by slot number that the
// video receivers write (CreateQue, SetFrame1) and the video thread reads (OpenQue, GetFrame1,
// CloseQue). Written from part 002's callers. The writer and the reader each make their own CMqueue,
// so the slots live in one store shared by every instance of the process. A slot keeps the latest
// frame and its header (the marshalled LorbeDex.ManagedFrameHeader); it lives while an instance that
// created or opened it has not closed it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using LorbeDex;

namespace ManagedCqueue
{
    public class CMqueue
    {
        private class Slot
        {
            public int size;
            public int width;
            public int height;
            public int bpp;
            public byte[] header = new byte[HeaderSize];
            public byte[] data = new byte[0];
            public int dataSize;
            // Counts the frames set, so a reader can tell a new frame from the one it has read.
            public long sequence;
            // Instances that created or opened the slot and have not closed it.
            public int holders;
        }

        private static readonly int HeaderSize = Marshal.SizeOf(typeof(ManagedFrameHeader));
        private static readonly Dictionary<int, Slot> m_Slots = new Dictionary<int, Slot>();

        // Slots this instance holds, with the sequence of the last frame it read from each.
        private readonly Dictionary<int, long> m_Held = new Dictionary<int, long>();

        /// <summary>
        /// Creates the slot for frames of size bytes (width * height * bpp) or, when it exists, takes
        /// the new geometry. Returns 0.
        /// </summary>
        public int CreateQue(int slot, int size, int width, int height, int bpp)
        {
            lock (m_Slots)
            {
                Slot s;
                if (!m_Slots.TryGetValue(slot, out s))
                {
                    s = new Slot();
                    m_Slots[slot] = s;
                }
                s.size = size;
                s.width = width;
                s.height = height;
                s.bpp = bpp;
                Hold(slot, s);
                return 0;
            }
        }

        /// <summary>
        /// Puts a frame into the slot in place of the previous one. header points to a marshalled
        /// ManagedFrameHeader; its uLsize bytes of data are kept (all of data when uLsize does not fit).
        /// Returns the number of bytes kept, or -1 when the slot was not created.
        /// </summary>
        public unsafe int SetFrame1(byte[] data, int slot, void* header)
        {
            ManagedFrameHeader frameHeader = new ManagedFrameHeader();
            Marshal.PtrToStructure(new IntPtr(header), frameHeader);
            int dataSize = frameHeader.uLsize > 0 && frameHeader.uLsize <= data.Length ? frameHeader.uLsize : data.Length;

            lock (m_Slots)
            {
                Slot s;
                if (!m_Slots.TryGetValue(slot, out s))
                    return -1;
                if (s.data.Length < dataSize)
                    s.data = new byte[dataSize];
                Array.Copy(data, s.data, dataSize);
                s.dataSize = dataSize;
                Marshal.Copy(new IntPtr(header), s.header, 0, HeaderSize);
                s.sequence++;
                Monitor.PulseAll(m_Slots);
                return dataSize;
            }
        }

        /// <summary>
        /// Opens the slot for reading and gives its frame geometry. Returns 0, or -1 (the arguments
        /// untouched) when nobody has created the slot.
        /// </summary>
        public int OpenQue(int slot, ref int width, ref int height, ref int bpp)
        {
            lock (m_Slots)
            {
                Slot s;
                if (!m_Slots.TryGetValue(slot, out s))
                    return -1;
                width = s.width;
                height = s.height;
                bpp = s.bpp;
                Hold(slot, s);
                return 0;
            }
        }

        /// <summary>
        /// Copies the slot's latest frame into frame (as much as fits) and its header to header (the
        /// size of a marshalled ManagedFrameHeader). With wait set it first waits for a frame this
        /// instance has not read yet. Returns 0, or -1 when the slot does not exist or holds no frame.
        /// </summary>
        public unsafe int GetFrame1(byte[] frame, int slot, void* header, bool wait)
        {
            lock (m_Slots)
            {
                Slot s;
                long lastRead;
                m_Held.TryGetValue(slot, out lastRead);
                while (m_Slots.TryGetValue(slot, out s) && wait && s.sequence == lastRead)
                    Monitor.Wait(m_Slots);
                if (s == null || s.sequence == 0)
                    return -1;

                Array.Copy(s.data, frame, Math.Min(s.dataSize, frame.Length));
                Marshal.Copy(s.header, 0, new IntPtr(header), HeaderSize);
                if (m_Held.ContainsKey(slot))
                    m_Held[slot] = s.sequence;
                return 0;
            }
        }

        /// <summary>
        /// Closes this instance's hold on the slot; the slot goes when no instance holds it. Returns
        /// 0, or -1 when this instance does not hold it.
        /// </summary>
        public int CloseQue(int slot)
        {
            lock (m_Slots)
            {
                if (!m_Held.Remove(slot))
                    return -1;
                Slot s;
                if (m_Slots.TryGetValue(slot, out s) && --s.holders == 0)
                {
                    m_Slots.Remove(slot);
                    Monitor.PulseAll(m_Slots);
                }
                return 0;
            }
        }

        private void Hold(int slot, Slot s)
        {
            if (m_Held.ContainsKey(slot))
                return;
            m_Held[slot] = 0;
            s.holders++;
        }
    }
}
