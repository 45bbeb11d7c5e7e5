using System.Runtime.InteropServices;

namespace LorbeDex
{
    /// <summary>
    /// Header of a video frame, carried at the end of the frame data and in the frame queue
    /// slots; read and written with Marshal.PtrToStructure and StructureToPtr, so the field
    /// order is its layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public class ManagedFrameHeader
    {
        public int FrameNumber;
        public byte Bpp;
        public int nWidth;
        public int nHeight;
        public int uLsize;
        public int LayoutSize;
        public int XmlSize;
        public int Format;
        public int FileNameSize;
        public int PresetNumber;

        public ManagedFrameHeader()
        {
        }

        public ManagedFrameHeader(ManagedFrameHeader header)
        {
            Copy(header);
        }

        /// <summary>
        /// Takes every field of header.
        /// </summary>
        public void Copy(ManagedFrameHeader header)
        {
            FrameNumber = header.FrameNumber;
            Bpp = header.Bpp;
            nWidth = header.nWidth;
            nHeight = header.nHeight;
            uLsize = header.uLsize;
            LayoutSize = header.LayoutSize;
            XmlSize = header.XmlSize;
            Format = header.Format;
            FileNameSize = header.FileNameSize;
            PresetNumber = header.PresetNumber;
        }
    }
}
