/*
 * Video-thread contract extending IMateThread: add a session for a control and channel, stop one
 * by customer and feed, list active ones, and set events.
 */
using System.Windows.Forms;
using MyThread;

namespace CortexAPILib
{
    public interface IVideoThread : IMateThread
    {
        void AddSession(Control ctl, int scannerCustNumber, int feedNumber, int channel, bool isJitterBuffer);
        bool StopSession(int customerNumber, int feedNumber);
        int GetAllActiveChannels(out int[] scanners, out int[] feeds);
        void SetCrtxApiEvents(CrtxApiEvents crtxApiEvents);
    }
}
