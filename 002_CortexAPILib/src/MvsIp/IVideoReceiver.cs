/*
 * Declares the native-facing frame callback parameter struct, the callback signature that receives
 * it as a raw pointer, and a per-feed contract for a video receiver. Each receiver method that
 * acts on a feed takes its feed number.
 */
using System;
using System.Runtime.InteropServices;

namespace MvsIp
{

    [StructLayout(LayoutKind.Sequential)]
    public struct FrameArrivalCallBackParam
    {
        public IntPtr FrameData;
        [MarshalAs(UnmanagedType.I4)]
        public uint FrameSize;
        [MarshalAs(UnmanagedType.I4)]
        public int Seconds;
        [MarshalAs(UnmanagedType.I4)]
        public int Microseconds;
        /// <summary>
        /// ByValTStr embeds a fixed 1024-character buffer in the struct; a longer string is
        /// truncated to fit, including its terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string URL;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string CodecName;
    }

    /// <summary>
    /// Handlers receive only an IntPtr, so they must marshal the pointed-to memory themselves to
    /// read any fields.
    /// </summary>
    public delegate void FrameArrivedFunc(IntPtr frameParam);

    public interface IVideoReceiver
    {
        int CustomerNumber { get; }

        int RestartVideo { get; set; }

        bool IsAlive { get; }

        void InitThread(int feedNumber);

        void StartThread(int feedNumber);


        void StopThread(int feedNumber);

        void StopAll();

        void Interrupt();

        void InitFeed(int feedNumber, int width, int height);
    }

    internal struct fileHeader
    {
        private int iPreAlarmSecs;
        private int iPostAlarmSecs;
        private int iRows;
        private int iCols;
        private IntPtr mypoint;
        private int iPointsNu;
        private int iMaxPointsNu;
        private IntPtr LAYOUTBIN;
        private uint iBinsNu;
        private uint iBinsMaxNu;
    }
}
