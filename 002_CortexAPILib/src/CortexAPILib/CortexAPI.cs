/*
 * Connects a client to a remote server over a message protocol and turns request methods into XML
 * exchanges. Each constructor builds two message queues, an events object, a communication
 * provider, a primary thread that drains incoming messages and an events thread; viewer types also
 * get a video thread. Registry settings are read once during construction. CortexApiStart must run
 * before any request, and it starts the threads and optionally a video server thread guarded by a
 * named system mutex; CrtxApiStop tears all of it down. Each request registers a session with the
 * primary thread, builds XML, sends it through HandleCall and parses the reply from the call map.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Xml;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Microsoft.Win32;
using LorbeDex;
using EdgeDeviceConnection;
using MessageQueue;
using Newtonsoft.Json.Linq;

namespace CortexAPILib
{
    /// <summary>
    /// An API that implements the Cortex protocol. Meant to be used by any Cortex client (Viewer or network application).
    /// </summary>
	public partial class CortexAPI
    {
        /// <summary>
        /// Static, so all instances share it. Every constructor replaces it with a new empty table,
        /// so creating another instance discards whatever an earlier one stored.
        /// </summary>
        internal static Hashtable customerNumber2IsWan;

        /// <summary>
        /// Incoming-message queue. The communication provider fills it and the primary thread
        /// drains it. It is cleared on every start and stop so stale messages are not handled.
        /// </summary>
        CMessageQ mInMsqQ;
        /// <summary>
        /// Event queue, filled by the provider and drained by the events thread. It is cleared at
        /// the same points as the incoming queue.
        /// </summary>
        CMessageQ mEventsQ;
        /// <summary>
        /// Either built by the constructor or supplied by the caller. It is exposed publicly as
        /// Sender and used by HandleCall for every request.
        /// </summary>
        ICommunicationProvider mComm;
        CrtxApiEvents mCrtxApiEvents;
        CrtxApiPrimThread mPrimThread;
        CrtxApiEventsThread mEventsThread;
        IVideoThread mVideoThread;
        /// <summary>
        /// Stays null for device types other than Viewer and VIEWERNORMAL, because only those two
        /// types get a video thread in the constructor.
        /// </summary>
        internal IVideoThread VideoThread { get { return mVideoThread; } }
        /// <summary>
        /// Makes CortexApiStart return AlreadyActive on a second start, and makes CrtxApiStop
        /// return NotActive when nothing is running.
        /// </summary>
        bool mStarted;
        /// <summary>
        /// Filled from the CallTimeout registry value; 10000 is used and stored when that value is
        /// missing.
        /// </summary>
        int mTimeout; //milliseconds
        private bool isMetadataClient = false;

        string mJpbBasePath;
        string mJpbDownloadApp;
        string mJpbDownloadWinName;
        string mManagerBasePath;
        /// <summary>
        /// Start and size passed to MvsIp.VideoServer.Initialize on each start. The size is
        /// replaced by the MaxViewerVideoFeed registry value when that parses as an int.
        /// </summary>
        int m_RangeMemoryStart = 0x84;
        int m_RangeMemorySize = 68;
        internal MU.enDeviceType mDeviceType;
        /// <summary>
        /// Comes from the registry, or from the constructor argument, which overrides it. For
        /// metadata clients it is overwritten with the random extra number.
        /// </summary>
        private int mMyCustomerNumber = -1;
        /// <summary>
        /// Stays -1 unless the constructor detects a metadata client, in which case GetApiRegParams
        /// sets it to a random number from 0 to 9999.
        /// </summary>
        private int mMyCustomerNumberEx = -1;
        internal string mDeviceName = "";
  
        internal Thread MvsIpServerThread;
        /// <summary>
        /// Static, so it is shared by every instance; it is set from MU.IsSingleMachine each time
        /// an instance reads its registry parameters.
        /// </summary>
        internal static bool mSingleMachine;
        private string strVideoSourceCommonResponse = "";
        private string strViewerCommonResponse = "";
        /// <summary>
        /// Set only when the video server thread is started, so CrtxApiStop knows whether to free
        /// the port and interrupt the receivers.
        /// </summary>
        private bool m_StartMvsIpServerThread;
        /// <summary>
        /// Named system mutex, taken in CortexApiStart for Viewer and SnapIn when the server thread
        /// is requested, and released in CrtxApiStop.
        /// </summary>
        private Mutex mMutex = null;
        private MU.enVideoSourceReqStatus mVideoSourceReqStatus;
        string outname = "";
        string oupass = "";
        private int mAudioSessDeviceID = -1;
        private AudioManager audioMgr;
        /// <summary>
        /// Metadata clients report the extra number instead of the registry one. The flag is set by
        /// the constructor when the device name contains "metadata", or later by
        /// CortexApiStartMetaData.
        /// </summary>
        public int CustomerNumber
        {
            get
            {
                if (isMetadataClient)
                {
                    return mMyCustomerNumberEx;
                }
                else
                {
                    return mMyCustomerNumber;
                }
            }
        }
        public ISender Sender { get { return mComm; } }
        public CrtxApiEvents Events { get { return mCrtxApiEvents; } }

        /// <summary>
        /// The chained constructor runs first, registry read included, so the argument replaces the
        /// registry number. For example, registry 1234 with argument 77 gives CustomerNumber 77 for
        /// a non-metadata client.
        /// </summary>
        public CortexAPI(string deviceName, MU.enDeviceType deviceType, int _CustomerNumber)
            : this(deviceName, deviceType, null)
        {
            this.mMyCustomerNumber = _CustomerNumber;
        }
        public CortexAPI(string deviceName, MU.enDeviceType deviceType)
            : this(deviceName, deviceType, null)
        {
        }

        /// <summary>
        /// The owner control is handed only to the AudioManager.
        /// </summary>
        public CortexAPI(string deviceName, MU.enDeviceType deviceType, Control owner)
            : this(deviceName, deviceType, owner, true)
        {
        }

        /// <summary>
        /// The flag is handed to the primary thread.
        /// </summary>
        public CortexAPI(string deviceName, MU.enDeviceType deviceType, Control owner, bool sendStatusMessage)
            : this(deviceName, deviceType, owner, sendStatusMessage, null, null, string.Empty, 0)
        {
        }

        /// <summary>
        /// The remote IP and port matter only when the constructor builds its own provider, since a
        /// supplied provider is not given them.
        /// </summary>
        public CortexAPI(string deviceName, MU.enDeviceType deviceType, Control owner, bool sendStatusMessage, IVideoThread iVideoThread, string remoteIP, int remotePort)
            : this(deviceName, deviceType, owner, sendStatusMessage, iVideoThread, null, remoteIP, remotePort)
        {
        }

        /// <summary>
        /// A supplied provider is wired to this instance's queues, and no remote endpoint is
        /// passed.
        /// </summary>
        public CortexAPI(string deviceName, MU.enDeviceType deviceType, Control owner, bool sendStatusMessage, IVideoThread iVideoThread, ICommunicationProvider iCommunicationProvider)
            : this(deviceName, deviceType, owner, sendStatusMessage, iVideoThread, iCommunicationProvider, string.Empty, 0)
        {
        }

        /// <summary>
        /// The order of steps matters. The metadata flag must be set before GetApiRegParams, which
        /// reads it. GetApiRegParams runs while mComm is still null, so a missing WanIP falls back
        /// to an empty string. AudioManager needs mComm for its local IP.
        /// </summary>
        private CortexAPI(string deviceName, MU.enDeviceType deviceType, Control owner, bool sendStatusMessage, IVideoThread iVideoThread, ICommunicationProvider iCommunicationProvider, string remoteIP, int remotePort)
        {
            mDeviceType = deviceType;
            mDeviceName = deviceName;
            mInMsqQ = new CMessageQ();
            mEventsQ = new CMessageQ();
            mCrtxApiEvents = new CrtxApiEvents();
            // Case-insensitive substring test, so "MyMetaDataClient" marks the instance as a
            // metadata client while "Viewer1" does not.
            if (deviceName.ToLower().IndexOf("metadata") >= 0) isMetadataClient = true;
            GetApiRegParams();
            if (iCommunicationProvider == null)
            {
                mComm = new Comm(mMyCustomerNumberEx);
                // Built with the shared events object, both queues, the device identity and the
                // remote endpoint. Constructors without remote parameters pass an empty string and
                // port 0.
                mComm = new Comm(mCrtxApiEvents, mInMsqQ, mEventsQ, deviceName, deviceType, remoteIP, remotePort);
            }
            else
            {
                mComm = iCommunicationProvider;
                // Points the external provider at the same queues the primary and events threads
                // drain, so its messages reach those threads.
                mComm.SetEnqueueIncomingMessage(mInMsqQ);
                mComm.SetEnqueueEvent(mEventsQ);
            }
            // Both threads are only constructed here; CortexApiStart starts them.
            mPrimThread = new CrtxApiPrimThread(mInMsqQ, mComm, this, sendStatusMessage);
            mEventsThread = new CrtxApiEventsThread(mEventsQ, mCrtxApiEvents, this);
            // Only these two types get a video thread, and CortexApiStart starts it for the same
            // two types. Other types leave mVideoThread null, which CrtxApiStop checks.
            if (mDeviceType == MU.enDeviceType.Viewer || mDeviceType == MU.enDeviceType.VIEWERNORMAL)
            {
                if (iVideoThread == null)
                {
                    mVideoThread = new CrtxApiVideoThread(mCrtxApiEvents);
                }
                else
                {
                    mVideoThread = iVideoThread;
                    mVideoThread.SetCrtxApiEvents(mCrtxApiEvents);
                }
            }
            mStarted = false;
            // The audio servers start here and end at once while the reset of an API stopped
            // before is still set.
            CortexAPI.GotReset = false;
            // Needs mComm already assigned, since the provider's local IP is passed to the
            // AudioManager.
            audioMgr = new AudioManager(owner, mComm.localIP());
            customerNumber2IsWan = new Hashtable();

        }
        /// <summary>
        /// Returns the trimmed registry value, or an empty string when the lookup fails or yields
        /// null.
        /// </summary>
        public string GetManagerIp(string registeryKey)
        {
            object valueRead;
            string result;
            if (!LorbeDex.MU.GetValueFromMateRegistery(registeryKey, out valueRead) || valueRead == null)
            {
                return string.Empty;
            }
            result = valueRead.ToString().Trim();
            return result;
        }

        /// <summary>
        /// Save the new manager IP in the registry, reconnect to manager and check the connection is working.
        /// </summary>
        /// <param name="strManagerIp"></param>
        /// <param name="registeryKey"></param>
        /// <returns>The old manager IP if there was any problem connecting to the manager.</returns>
        public string SetManagerIp(string strManagerIp, string registeryKey)
        {
            // Reconnects first and writes the registry only if SetServerIP returns 0. On any
            // failure the registry still holds the previous address, which is returned so the
            // caller can compare it with the requested one.
            int reconnectResult = mComm.SetServerIP(strManagerIp);
            if (reconnectResult != 0)
            {
                return GetManagerIp(registeryKey);
            }
            // If reconnecting succeeded but storing failed, the provider already uses the new
            // address while the old stored one is returned.
            if (!LorbeDex.MU.SetValueInMateRegistery(registeryKey, strManagerIp))
            {
                return GetManagerIp(registeryKey);
            }
            return strManagerIp;
        }

        public string GetServerIP()
        {
            // Reads the address from the provider's current connection, not from the registry.
            return mComm.RemoteServerIP.Trim();
        }

        /// <summary>
        /// Goes through SetManagerIp with the Manager_IP key, so the same reconnect-then-store
        /// rules apply.
        /// </summary>
        public string SetServerIP(string strEdgeDeviceIp)
        {
            return SetManagerIp(strEdgeDeviceIp, "Manager_IP");
        }

        /// <summary>
        /// Tries the primary key, then the fallback key. It returns an empty string when neither
        /// key exists or WanIP is absent, and it does not consult the cached mWanIP.
        /// </summary>
        public string GetWanIp()
        {
            string rc = "";
            RegistryKey cortex = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MATE\Cortex", true);
            if (cortex == null)
                cortex = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALLAZA\Cortex", true);
            if (cortex != null)
            {
                Object val = cortex.GetValue("WanIP");
                if (val != null)
                {
                    rc = val.ToString().Trim();
                }
            }
            return rc;
        }
        /// <summary>
        /// A null address becomes an empty string. The cached mWanIP is updated even when neither
        /// registry key exists and nothing is stored.
        /// </summary>
        public void SetWanIp(string newWanIP)
        {
            if (newWanIP == null)
                newWanIP = "";

            RegistryKey cortex = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MATE\Cortex", true);
            if (cortex == null)
                cortex = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALLAZA\Cortex", true);
            if (cortex != null)
            {
                cortex.SetValue("WanIP", newWanIP);
            }
            mWanIP = newWanIP;
        }

        /// <summary>
        /// Loads settings from two registry keys, each opened by trying the primary path and then
        /// the fallback path. A fallback path is created when both are missing. Most missing values
        /// get a default that is written back for later runs.
        /// </summary>
        private void GetApiRegParams()
        {
            object value;
            RegistryKey cortex = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MATE\Cortex",true);
            if (cortex == null)
            {
                cortex = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALLAZA\Cortex", true);
                if (cortex == null)
                {
                    // Created only when neither path exists, so every later lookup of this key in
                    // this method finds at least the fallback path.
                    cortex = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\CALLAZA\Cortex");
                    MU.OutputDebugString("CortexAPI - missing registry path SOFTWARE\\CALLAZA\\Cortex creating");
                }
            }
            value = cortex.GetValue("CallTimeout");
            if (value == null)
            {
                // The default is stored as a string so that the Convert on the next run reads it
                // back.
                cortex.SetValue("CallTimeout", "10000");
                this.mTimeout = 10000;
                MU.OutputDebugString("CortexAPI - missing registry parameter CallTimeout using default value 10000 mSec");
            }
            else
            {
                // A stored value that is not numeric makes Convert.ToInt32 throw, and the
                // exception leaves the constructor.
                this.mTimeout = Convert.ToInt32(value.ToString());
            }
            // Unlike the other values, a missing WanIP is not written back; only the cached field
            // gets a fallback.
            value = cortex.GetValue("WanIP");
            if (value == null)
            {
                if (mComm == null)
                {
                    mWanIP = "";
                }
                else
                {
                    mWanIP = mComm.localIP();
                }
            }
            else
            {
                // The cast throws if WanIP was stored as a non-string registry type.
                mWanIP = (string)value;
            }
           
            RegistryKey callaza = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MATE",true);
            if (callaza == null)
            {
                callaza = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALLAZA",true);
                if (callaza == null)
                {
                    callaza = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\CALLAZA");
                    MU.OutputDebugString("CortexAPI - missing registry path SOFTWARE\\CALLAZA creating");
                }
            }
            value = callaza.GetValue("CustomerNumber");
            if (value == null)
            {
                // The random number is stored as an int registry value, so later runs reuse the
                // same customer number instead of drawing again.
                Random r = new Random();
                int n = r.Next(0, 10000);
                callaza.SetValue("CustomerNumber", n);
                this.mMyCustomerNumber = n;
                MU.OutputDebugString("CortexAPI - missing registry parametert CustomerNumber, using a random value " + this.mMyCustomerNumber.ToString());
            }
            else
            {
                this.mMyCustomerNumber = Convert.ToInt32(value.ToString());
            }

            // When the first draw equals the registry number, one fresh draw is taken. The result
            // then becomes both the extra number and the working customer number.
            if (isMetadataClient && mMyCustomerNumberEx == -1)
            {
                Random r = new Random();
                int n = r.Next(0, 10000);
                if (n == mMyCustomerNumber)
                {
                    r = new Random();
                    n = r.Next(0, 10000);
                }
                mMyCustomerNumberEx = n;
                MU.OutputDebugString("CortexAPI -- new MetadataClient customNumEx:" + n);

                mMyCustomerNumber = n; //换一个客户端编号，用于和编码器通信
            }
            CortexAPI.mSingleMachine = MU.IsSingleMachine();
            value = callaza.GetValue("WorkingDirectory");
            // Default used when WorkingDirectory is absent, and written back in that case. A
            // stored value gets a trailing backslash so that file names can be appended directly.
            string workingDirectory = "C:\\Program Files\\CALLAZA\\bin\\";
            if (value == null)
            {
                callaza.SetValue("WorkingDirectory", workingDirectory);
                MU.OutputDebugString("CortexAPI - missing registry value WorkingDirectoryusing default value " + workingDirectory);
            }
            else
            {
                workingDirectory = value.ToString();
                if (!workingDirectory.EndsWith("\\")) workingDirectory += "\\";
            }
            // Example: a stored "D:\data" becomes "D:\data\", giving a manager path of
            // "D:\data\Manager\" and a viewer path of "D:\data\Viewer\". Only the viewer directory
            // is created here.
            value = callaza.GetValue("Alarm files directory");
            if (value == null)
            {
                this.mJpbBasePath = workingDirectory + "jpbs\\";
                callaza.SetValue("Alarm files directory", this.mJpbBasePath);
                MU.OutputDebugString("missing registry value Alarm files directoryusing default value " + workingDirectory + "\\jpbs");
            }
            else
            {
                this.mJpbBasePath = value.ToString();
                if (!this.mJpbBasePath.EndsWith("\\")) this.mJpbBasePath += "\\";
            }
            this.mManagerBasePath = this.mJpbBasePath + "Manager\\";
            this.mJpbBasePath += "Viewer\\";
            if (!Directory.Exists(this.mJpbBasePath))
            {
                Directory.CreateDirectory(this.mJpbBasePath);
            }

            // The stored value is a file name relative to the working directory. When it is
            // missing, only the bare name is written back, while the field gets the full path.
            value = callaza.GetValue("DownloadApp");
            if (value == null)
            {
                this.mJpbDownloadApp = workingDirectory + "AVCDownloader";
                MU.OutputDebugString("CortexAPI - missing registry parameter for DownloadApp");
                callaza.SetValue("DownloadApp", "AVCDownloader");
            }
            else
            {
                this.mJpbDownloadApp = workingDirectory + value.ToString();
            }
            // The download window name is the last path segment without a lowercase ".exe". For
            // example, "C:\w\bin\Loader.exe" gives "Loader", while "Loader.EXE" is kept unchanged
            // because the check is case-sensitive.
            if (this.mJpbDownloadApp != "")
            {
                char[] delim = { '\\', '/' };
                string[] tokens = this.mJpbDownloadApp.Split(delim);
                this.mJpbDownloadWinName = tokens[tokens.Length - 1];
                if (this.mJpbDownloadWinName.EndsWith(".exe"))
                {
                    // remove last 4 charaters
                    this.mJpbDownloadWinName = this.mJpbDownloadWinName.Substring(0, this.mJpbDownloadWinName.Length - 4);
                }
            }

            // Reopening is not null-checked because the key was found or created earlier in this
            // method.
            cortex = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MATE\Cortex", true);
            if (cortex == null)
                cortex = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALLAZA\Cortex", true);

            // When MaxCPU is missing, 40 is stored for later runs and CortexAPI.mMaxCPU keeps its
            // current value. A non-numeric stored value makes int.Parse throw.
            value =cortex.GetValue("MaxCPU");
            if (value == null)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI - missing registry parameter for MaxCPU");
                cortex.SetValue("MaxCPU", 40);
            }
            else
                CortexAPI.mMaxCPU = int.Parse(value.ToString());

        }

        /// <summary>
        /// Start the API.
        /// </summary>
        /// <returns>0 if successful, anyother value, otherwise</returns>
		public int CortexApiStart()
        {
            // MaxViewerVideoFeed overrides the feed range size only when present and numeric;
            // otherwise the field keeps its current value, initially 68.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MATE", true);
            if (rk == null)
            {
                rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALLAZA", true);
            }
            if (rk != null)
            {
                Object value = rk.GetValue("MaxViewerVideoFeed");
                if (value != null)
                {
                    int tmp = 130;
                    if (int.TryParse(value.ToString(), out tmp))
                    {
                        m_RangeMemorySize = tmp;
                    }
                }

            }
            // Initializes the video server range before any thread starts, and does so again on
            // every call.
            MvsIp.VideoServer.Initialize(m_RangeMemoryStart, m_RangeMemorySize);
            // Viewer and SnapIn start the server thread unless the device name contains
            // "metadata"; every other type starts without it. For example, a Viewer named
            // "Metadata1" passes false.
            if (mDeviceType == MU.enDeviceType.Viewer || mDeviceType == MU.enDeviceType.SnapIn)
            {
                if (mDeviceName.ToLower().IndexOf("metadata") >= 0)
                    return CortexApiStart(false);
                else
                    return CortexApiStart(true);
            }
                
            else
                return CortexApiStart(false);
        }

        /// <summary>
        /// Marks the instance as a metadata client before starting, so CustomerNumber returns the
        /// extra number. Both branches pass false, so the video server thread is not started.
        /// </summary>
        public int CortexApiStartMetaData()
        {
            isMetadataClient = true;

            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MATE", true);
            if (rk == null)
            {
                rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALLAZA", true);
            }
            if (rk != null)
            {
                Object value = rk.GetValue("MaxViewerVideoFeed");
                if (value != null)
                {
                    int tmp = 130;
                    if (int.TryParse(value.ToString(), out tmp))
                    {
                        m_RangeMemorySize = tmp;
                    }
                }

            }
            MvsIp.VideoServer.Initialize(m_RangeMemoryStart, m_RangeMemorySize);
            if (mDeviceType == MU.enDeviceType.Viewer || mDeviceType == MU.enDeviceType.SnapIn)
                return CortexApiStart(false);
            else
                return CortexApiStart(false);
        }


        /// <summary>
        /// Start the API.
        /// </summary>
        /// <param name="startMvsIpServerThread">whether to start MVSIP server thread</param>.
        /// <returns>0 if successful, anyother value, otherwise</returns>
        public int CortexApiStart(bool startMvsIpServerThread)
        {
            LorbeDex.MU.OutputDebugString("CortexApiStart");
            int rc = 0;
            // Clears the static reset flag that CrtxApiStop sets.
            CortexAPI.GotReset = false;
            // A second start returns AlreadyActive and changes nothing.
            if (mStarted)
            {
                return (int)CrtxTypes.enAccessStatus.AlreadyActive;
            }
            else
            {
                // The named mutex makes one Viewer or SnapIn instance with a server thread per
                // machine. Each pass creates the mutex and waits 5 s. On timeout a SnapIn kills
                // its own process, while a Viewer keeps retrying until the holder releases it.
                // Exceptions are logged and the loop retries.
                if ((startMvsIpServerThread) &&
                    ((this.mDeviceType == MU.enDeviceType.SnapIn) || (this.mDeviceType == MU.enDeviceType.Viewer)))
                {

                    while (true)
                    {
                        try
                        {
                            mMutex = new Mutex(false, "CALLAZA.Lock");
                            if (mMutex.WaitOne(5000, false))
                            {
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            LorbeDex.MU.DebugOut("CortexApiStart exception on mutex", e);
                        }
                        if (this.mDeviceType == MU.enDeviceType.SnapIn)
                        {
                            LorbeDex.MU.OutputDebugString("Another instance of Cortex Viewer or Network Client is running on this Computer Snap IN can not start");
                            System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();
                            proc.Kill();
                        }
                    }
                }
                // Drops anything left from an earlier run before the threads start consuming.
                this.mInMsqQ.Clear();
                this.mEventsQ.Clear();
                // The primary thread starts before mStarted is set, and the events thread starts
                // last, after the optional video and server threads.
                mPrimThread.Start();
                this.mStarted = true;
                if (this.mDeviceType == MU.enDeviceType.Viewer || this.mDeviceType == MU.enDeviceType.VIEWERNORMAL)
                {
                    this.mVideoThread.Start();
                }
                if (startMvsIpServerThread)
                {
                    LorbeDex.MU.OutputDebugString("CortexAPI - starting MVSIP server");
                    this.m_StartMvsIpServerThread = true;
                    // The flag records that the server thread exists, so CrtxApiStop frees the
                    // port and stops the receivers only in that case.
                    this.MvsIpServerThread = new Thread(MvsIp.VideoServer.Service);
                    this.MvsIpServerThread.Start();
                }
                mEventsThread.Start();
                // Only SnapIn launches the downloader, using the paths computed from the registry.
                if (this.mDeviceType == MU.enDeviceType.SnapIn)
                    StartAvcDownloader();
                // rc is never changed after its initial 0, so a start that gets this far reports
                // success.
                return rc;
            }
        }
        /// <summary>
        /// Stop the API.
        /// </summary>
        /// <returns>0 if successfull, otherwise a CrtxProtocolErrors value</returns>
        public int CrtxApiStop()
        {
            // The video thread is killed before the started check, so even a stop on an inactive
            // instance kills it.
            if (this.mVideoThread != null)
            {
                this.mVideoThread.kill();
            }
            if (!this.mStarted)
            {
                return (int)CrtxTypes.enAccessStatus.NotActive;
            }
            // At most one audio channel is stopped; receiving takes priority over sending when
            // both flags are set.
            if (this.audioMgr.mReceive)
                this.audioMgr.Stop(MU.enChannelType.Receive);
            else if (audioMgr.mSending)
                this.audioMgr.Stop(MU.enChannelType.Send);
            // Sets the static reset flag before video is stopped; the next start or constructor
            // clears it.
            CortexAPI.GotReset = true;
            this.StopAllVideo();
            LorbeDex.MU.OutputDebugString("CortexApiStop");
            // Waiting call entries are woken before the primary thread is killed and before the
            // call map is cleared.
            this.mPrimThread.mCallMap.WakeUpAll();
            mPrimThread.kill();

            mInMsqQ.Clear();
            mEventsQ.Clear();

            this.mPrimThread.mCallMap.Clear();
            // The provider is disconnected only after the queues and call map are emptied.
            mComm.Disconnect();
            this.mStarted = false;
            // Tears down only what CortexApiStart built. It frees the viewer port, interrupts the
            // server thread, asks every receiver to stop, waits 100 ms, then interrupts them.
            // Per-receiver exceptions are swallowed so one failure doesn't skip the rest.
            if (this.m_StartMvsIpServerThread)
            {
                MvsIp.VideoServer.FreeViewerPort();
                this.MvsIpServerThread.Interrupt();
                for (int i = 0; i < MvsIp.VideoServer.RcvVideoArray.Length; i++)
                {
                    if (MvsIp.VideoServer.RcvVideoArray[i] != null)
                    {
                        try
                        {
                            MvsIp.VideoServer.RcvVideoArray[i].StopAll();
                        }
                        catch
                        {
                        }
                    }
                }
                System.Threading.Thread.Sleep(100);
                for (int i = 0; i < MvsIp.VideoServer.RcvVideoArray.Length; i++)
                {
                    if (MvsIp.VideoServer.RcvVideoArray[i] != null)
                    {
                        try
                        {
                            MvsIp.VideoServer.RcvVideoArray[i].Interrupt();
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // ReleaseMutex throws unless the calling thread owns the mutex, so this has to run on
            // the thread that acquired it in CortexApiStart.
            if (mMutex != null)
            {
                mMutex.ReleaseMutex();
            }
            return (int)CrtxTypes.enAccessStatus.NoErrors;
        }

        /// <summary>
        /// Sends through this instance's own provider.
        /// </summary>
        private int HandleCall(int sessionID, string callInputStr, byte[] callInputData, out string returnStr, out byte[] returnData)
        {
            int rc = HandleCall(this.mComm, sessionID, callInputStr, callInputData, out returnStr, out returnData);
            return rc;
        }

        /// <summary>
        /// Looks up the session's call type, sends, pauses, then reads the reply string and data
        /// from the call map. A nonzero send result is returned as is. Any exception becomes
        /// CommMgrMemErr. The session is removed in every case.
        /// </summary>
        private int HandleCall(ICommunicationProvider commInstance, int sessionID, string callInputStr, byte[] callInputData, out string returnStr, out byte[] returnData)
        {
            int rc = (int)CrtxTypes.enProtocolErrors.NoErrors;
            returnStr = "";
            returnData = null;
            int callType;

            try
            {
                this.mPrimThread.mCallMap.GetCallType(sessionID, out callType);
                MU.OutputDebugString(string.Format("[API]#966 HandleCall   commInstance.Send(callType, callInputStr, ref callInputData) sessionID={0}", sessionID));
                rc = commInstance.Send(callType, callInputStr, ref callInputData);
                if (rc != 0)
                    return rc;
                // This fixed pause means every successful send takes at least 500 ms before the
                // reply is read.
                System.Threading.Thread.Sleep(500);
                MU.OutputDebugString(string.Format("[API]#974 HandleCall 收到数据 GetCallReturnData(),  sessionID={0}", sessionID));
                rc = (int)this.mPrimThread.mCallMap.GetCallReturnData(sessionID, out returnData, out returnStr);
              
                return rc;
            }
            catch (Exception e)
            {
                MU.WriteDebugString(e.StackTrace, e.Message, "CortexAPI", false, "", "CortexAPI");
                return (int)CrtxTypes.enProtocolErrors.CommMgrMemErr;
            }
            finally
            {
                try
                {
                    // Runs even after a failed send or an exception, so no session entry is left
                    // in the call map; removal errors are only logged.
                    this.mPrimThread.mCallMap.RemoveCall(sessionID);
                }
                catch (Exception e)
                {
                    MU.WriteDebugString(e.StackTrace, e.Message, "CortexAPI", false, "", "CortexAPI");
                }
            }
        }


        /// <summary>
        /// Get a sorted list (by relay number) of relays of a customer from the scanner.
        /// </summary>
        /// <param name="customerNumber">Cusomer number</param>
        /// <param name="relayList">sorted relays number</param>
        /// <returns></returns>
        public int GetRelayList(int customerNumber, out CrtxApiTypes.RelayData[] relayList)
        {
            // Starts with an empty array, so callers get a non-null list even when the call fails.
            MU.OutputDebugString("GetRelayList");
            relayList = new CrtxApiTypes.RelayData[0];
            // Registers the call type and gets the session ID that HandleCall uses to find it in
            // the call map.
            int sessionID = AddCallToPrimaryThread((int)CrtxCallTypes.GetRelaysMsg);
            string sendStr = "";

            using (XmlBuilder xb = new XmlBuilder())
            {
                xb.XML_DECLARATION();
                xb.XML_BEGIN_TAG("GetRelaysMsg");
                xb.XML_LINE("SessionID", sessionID.ToString());
                xb.XML_LINE("CustomerNumber", customerNumber.ToString());
                xb.XML_END_TAG("GetRelaysMsg");

                sendStr = xb.ToXml();
            }
            string retStr;
            byte[] retData = null;
            int rc = this.HandleCall(sessionID, sendStr, null, out retStr, out retData);
            if (rc != 0)
                return rc;

            // LoadXml sits outside the try, so a malformed reply throws to the caller instead of
            // returning badRequest.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(retStr);
            // A reply with no RelayOut elements is a success with an empty list.
            XmlNodeList relayNodes = doc.GetElementsByTagName("RelayOut");
            if (relayNodes.Count == 0)
            {
                return (int)CrtxTypes.enAccessStatus.NoErrors;
            }
            // Each relay is placed at index Number minus 1, which is what keeps the list sorted.
            // For example, nodes numbered 2 then 1 fill slots 1 then 0. A number below 1 or above
            // the node count throws and returns badRequest.
            relayList = new CrtxApiTypes.RelayData[relayNodes.Count];
            try
            {
                for (int i = 0; i < relayNodes.Count; i++)
                {
                    XmlNode node = relayNodes[i];

                    string str = CrtxApiXml.GetTagValue(node, "Number");
                    int id = Convert.ToInt32(str);
                    relayList[id - 1] = new CrtxApiTypes.RelayData();
                    relayList[id - 1].relayNumber = id;
                    str = CrtxApiXml.GetTagValue(node, "RelayStatus");
                    // Only a case-insensitive "On" means on; any other value, including a missing
                    // one, gives off.
                    if (str != null && str.Equals("On", StringComparison.OrdinalIgnoreCase))
                    {
                        relayList[id - 1].status = CrtxApiTypes.enRelayStatus.on;
                    }
                    else
                    {
                        relayList[id - 1].status = CrtxApiTypes.enRelayStatus.off;
                    }
                }
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - GetRelayList: exception reading reply XML " + e.Message, e);
                return (int)CrtxTypes.enRequestStatus.badRequest;
            }
            return (int)CrtxTypes.enRequestStatus.noError;
        }
        /// <summary>
        /// Enables or disables activating the relay of a feed on events of the customer's systems.
        /// Whenever there is any event of any enabled system (amongst the 4 Systems) the concerned relay will be activated.
        /// </summary>
        /// <param name="customerNumber">Customer number</param>
        /// <param name="feedNumber">Feed number</param>
        /// <param name="activateRelayForSystemEvents">Relay state for system </param>
        /// <returns></returns>
        public int SetActivateRelayForSystemEvents(int customerNumber, int feedNumber, bool activateRelayForSystemEvents)
        {
            // Sends the feed's flag as Yes or No and returns the ReturnCode from the first AckMsg
            // in the reply. A reply that can't be parsed or converted ends as badRequest.
            MU.OutputDebugString("SetActivateRelayForSystemEvents(" + customerNumber + ", " + feedNumber + ", " + activateRelayForSystemEvents + ")");
            int sessionID = AddCallToPrimaryThread((int)CrtxCallTypes.SetRelay4System);
            string sendStr = "";

            using (XmlBuilder xb = new XmlBuilder())
            {
                xb.XML_DECLARATION();
                xb.XML_BEGIN_TAG("SetRelay4System");
                xb.XML_LINE("SessionID", sessionID.ToString());
                xb.XML_LINE("CustomerNumber", customerNumber.ToString());
                xb.XML_LINE("FeedNumber", feedNumber.ToString());

                if (activateRelayForSystemEvents)
                {
                    xb.XML_LINE("Status", "Yes");
                }
                else
                {
                    xb.XML_LINE("Status", "No");
                }
                xb.XML_END_TAG("SetRelay4System");

                sendStr = xb.ToXml();
            }
            string retStr;
            byte[] retData = null;
            int rc = this.HandleCall(sessionID, sendStr, null, out retStr, out retData);
            if (rc != 0)
            {
                MU.OutputDebugString("CortexAPI - SetActivateRelayForSystemEvents - failed");
                return rc;
            }
            // check that back textual message body is OK.
            try
            {

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(retStr);
                XmlNodeList ackList = doc.GetElementsByTagName("AckMsg");

                // Takes only the first AckMsg element; any further ones are ignored.
                rc = Convert.ToInt32(CrtxApiXml.GetTagValue(ackList[0], "ReturnCode"));
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - DeactivateMSF: illegal return XML from manager - " + e.Message, e);
                return (int)CrtxTypes.enRequestStatus.badRequest;
            }
            return rc;
        }
        /// <summary>
        ///  Returns whole IO feeds of the customer in the feedsList
        /// </summary>
        /// <param name="customerNumber">customerNumber customer nunber in reference</param>
        /// <param name="feedsList">holds all available IO feeds</param>
        /// <returns>Returns failure for any network or query fails </returns>
        public int GetIOFeedsList(int customerNumber, out CrtxApiTypes.IOFeedDesc[] feedsList)
        {
            // Unlike GetFeedsList, this leaves feedsList null both on failure and when the reply
            // holds no IOFeed elements.
            MU.OutputDebugString("GetIOFeedsList");
            feedsList = null;

            int sessionID = AddCallToPrimaryThread((int)CrtxCallTypes.GetScannersMsg);
            string sendStr = "";

            using (XmlBuilder xb = new XmlBuilder())
            {
                xb.XML_DECLARATION();
                xb.XML_BEGIN_TAG("GetIOFeedsMsg");
                xb.XML_LINE("SessionID", sessionID.ToString());
                xb.XML_LINE("CustomerNumber", customerNumber.ToString());
                xb.XML_END_TAG("GetIOFeedsMsg");

                sendStr = xb.ToXml();
            }
            string retStr;
            byte[] retData = null;
            int rc = this.HandleCall(sessionID, sendStr, null, out retStr, out retData);
            if (rc != 0)
                return rc;

            // Malformed reply XML throws here, outside the try block.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(retStr);
            XmlNodeList feedNodes = doc.GetElementsByTagName("IOFeed");
            if (feedNodes.Count == 0)
            {
                return (int)CrtxTypes.enAccessStatus.NoErrors;
            }
            feedsList = new CrtxApiTypes.IOFeedDesc[feedNodes.Count];
            try
            {
                for (int i = 0; i < feedNodes.Count; i++)
                {
                    XmlNode node = feedNodes[i];

                    string str = CrtxApiXml.GetTagValue(node, "IONumber");
                    int feedNumber = Convert.ToInt32(str);
                    feedsList[i].ScannerFeedNumber = feedNumber;
                    // Status 0 means false and any other number means true. A non-numeric value
                    // returns badRequest, with feedsList already allocated and partly filled.
                    int status = Convert.ToInt32(CrtxApiXml.GetTagValue(node, "Status"));
                    if (status == 0)
                        feedsList[i].IOFeedStatus = false;
                    else
                        feedsList[i].IOFeedStatus = true;
                }
            }
            catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - GetIOFeedsList: exception reading reply XML " + e.Message, e);
                return (int)CrtxTypes.enRequestStatus.badRequest;
            }
            return (int)CrtxTypes.enAccessStatus.NoErrors;
        }
        /// <summary>
        /// Returns the feedsList in a sorted order. Which has all the basic attributes of that feed.
        /// </summary>
        /// <param name="customerNumber">customerNumber customer nunber in reference</param>
        /// <param name="feedsList">holds all available feeds</param>
        /// <returns>Returns failure for any network or query fails </returns>
        public int GetFeedsList(int customerNumber, out CrtxApiTypes.FeedDesc[] feedsList)
        {
            MU.OutputDebugString("CortexAPI - GetFeedsList for " + customerNumber);

            // Stays null if the call fails; an empty reply gives a zero-length array instead.
            feedsList = null;

            int sessionID = AddCallToPrimaryThread((int)CrtxCallTypes.GetScannersMsg);
            string sendStr = "";

            using (XmlBuilder xb = new XmlBuilder())
            {
                xb.XML_DECLARATION();
                xb.XML_BEGIN_TAG("GetFeedsMsg");
                xb.XML_LINE("SessionID", sessionID.ToString());
                xb.XML_LINE("CustomerNumber", customerNumber.ToString());
                xb.XML_END_TAG("GetFeedsMsg");

                sendStr = xb.ToXml();
            }
            string retStr;
            byte[] retData = null;
            int rc = this.HandleCall(sessionID, sendStr, null, out retStr, out retData);
            if (rc != 0)
                return rc;

            // Neither loading nor the conversions in the loop are in a try block, so a malformed
            // reply or a non-numeric required tag throws to the caller.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(retStr);
            XmlNodeList feedNodes = doc.GetElementsByTagName("Feed");
            if (feedNodes.Count == 0)
            {
                feedsList = new CrtxApiTypes.FeedDesc[0];
                return (int)CrtxTypes.enAccessStatus.NoErrors;
            }
            feedsList = new CrtxApiTypes.FeedDesc[feedNodes.Count];
            for (int i = 0; i < feedNodes.Count; i++)
            {
                XmlNode node = feedNodes[i];

                string str = CrtxApiXml.GetTagValue(node, "FeedNumber");
                int feedNumber = Convert.ToInt32(str);
                feedsList[i].ScannerCustomerNumber = customerNumber;
                feedsList[i].ScannerFeedNumber = feedNumber;
                str = CrtxApiXml.GetTagValue(node, "FeedStatus");
                string feedStatus = CrtxApiXml.GetTagValue(node, "FeedStatus");
                try
                {
                    // Parsed by name, ignoring case. An unknown or missing status falls back to
                    // Failover rather than failing the list.
                    feedsList[i].FeedStatus = (int)(CrtxApiTypes.enFeedStatus)Enum.Parse(typeof(CrtxApiTypes.enFeedStatus), feedStatus, true);
                }
                catch
                {
                    feedsList[i].FeedStatus = (int)CrtxApiTypes.enFeedStatus.Failover;
                }
                feedsList[i].ScannerName = CrtxApiXml.GetTagValue(node, "DeviceName");
                feedsList[i].ScannerType = CrtxApiXml.GetTagValue(node, "DeviceType");
                feedsList[i].NickName = CrtxApiXml.GetTagValue(node, "FeedNickname");
                str = CrtxApiXml.GetTagValue(node, "CameraType");
                // The camera type must fit in a byte and the sizes must be integers; brightness,
                // color and contrast are set only when their tags are present.
                feedsList[i].FeedType = Convert.ToByte(str);
                str = CrtxApiXml.GetTagValue(node, "VideoSizeX");
                feedsList[i].imageSizeX = Convert.ToInt32(str);
                str = CrtxApiXml.GetTagValue(node, "VideoSizeY");
                feedsList[i].imageSizeY = Convert.ToInt32(str);
                str = CrtxApiXml.GetTagValue(node, "Brightness");
                if (str != null)
                    feedsList[i].brightness = Convert.ToInt32(str);
                str = CrtxApiXml.GetTagValue(node, "Color");
                if (str != null)
                    feedsList[i].color = Convert.ToInt32(str);
                str = CrtxApiXml.GetTagValue(node, "Contrast");
                if (str != null)
                    feedsList[i].contrast = Convert.ToInt32(str);

                // Yes/No flags use different defaults: multi-preset and CIF support are false
                // unless the tag is "Yes", while relay-for-system-events is true unless the tag is
                // "No".
                feedsList[i].isMultiPreset = false;
                str = CrtxApiXml.GetTagValue(node, "MultiPresetEnabled");
                if (str != null)
                {
                    if (str.Equals("Yes", StringComparison.OrdinalIgnoreCase))
                    {
                        feedsList[i].isMultiPreset = true;
                    }
                }
                // Get Relay For System Event enabled or not
                feedsList[i].isActivateRelayForSystemEvents = true;
                str = CrtxApiXml.GetTagValue(node, "Relay4System");
                if (str != null)
                {
                    if (str.Equals("No", StringComparison.OrdinalIgnoreCase))
                    {
                        feedsList[i].isActivateRelayForSystemEvents = false;
                    }
                }

                feedsList[i].fCifSupport = false;
                str = CrtxApiXml.GetTagValue(node, "FCIF_SUPPORT");
                if (str != null)
                {
                    if (str.Equals("Yes", StringComparison.OrdinalIgnoreCase))
                    {
                        feedsList[i].fCifSupport = true;
                    }
                }

                str = CrtxApiXml.GetTagValue(node, "Permition");
                // An empty permission means Setup. Any other value is parsed by exact name, so an
                // unknown name throws out of the method.
                if ("" == str)
                    feedsList[i].permissionType = CrtxApiTypes.enPermissionType.Setup;
                else
                    feedsList[i].permissionType = (CrtxApiTypes.enPermissionType)Enum.Parse(typeof(CrtxApiTypes.enPermissionType), str);
                str = CrtxApiXml.GetTagValue(node, "VideoSourceIP");
                feedsList[i].SystemIP = str;
                str = CrtxApiXml.GetTagValue(node, "VideoSourceChannelNumber");
                // The channel number is converted without a fallback, unlike the scene-switch
                // count below.
                feedsList[i].SystemChanNumber = Convert.ToInt32(str);
                // scene switch count
                str = CrtxApiXml.GetTagValue(node, "NumberOfSceneSwitchSupported");
                // The preset count is set only when the tag parses; otherwise the field keeps its
                // default.
                int count = 0;
                if (int.TryParse(str, out count))
                {
                    feedsList[i].NumberOfPresetsOnFeed = count;
                }

                MU.OutputDebugString("CortexAPI - feedsList feed)" + feedsList[i].ScannerFeedNumber + " status:" + feedsList[i].FeedStatus + " systemIP:" + feedsList[i].SystemIP + " SystemChanNumber:" + feedsList[i].SystemChanNumber);

            }
            // Returns the literal 0, the same value the empty-reply branch returns through
            // NoErrors.
            return 0;
        }
    }
}
