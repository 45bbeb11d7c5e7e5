/*
 * COM-visible interface under a fixed GUID; every method returns an int, and the list calls take
 * an IntPtr array, a maximum size and a ref count.
 */
using System;
using System.Runtime.InteropServices;

namespace CortexAPILib
{
    [ComVisible(true)]
    [Guid("6B5D5063-6353-4301-BA16-ED92DD456BD6")]
    public interface ICortexAPI
    {
        int CortexApiStart();
        int GetScannersList(IntPtr[] scannersList, short arrMaxSize, ref short arrActualSize);
        int StartLiveVideo(int scannerID, int feedNumber, ref int channel);
        int GetFeedsList(int customerNumber, IntPtr[] feedsListPtr, short arrMaxSize, ref short arrActualSize);
        int StopLiveVideo(int customerNumber, int feedNumber);
        int CortexApiStop();
    }
}
