/*
 * Adapts one CortexAPI instance to the IRulesManagerConnector interface, so rules-manager code can
 * reach the Cortex server through that interface. The constructor creates the CortexAPI and every
 * other member forwards its arguments unchanged, returning whatever CortexAPI returns, including
 * out values. Creating the object does not start CortexAPI: Start calls CortexApiStart and Stop
 * calls CrtxApiStop. Events hands out the CortexAPI's own event object, so subscribers attach to
 * the shared instance. IsStandAloneRulesManager is the one member that does not consult CortexAPI.
 */
using LorbeDex;
using CortexAPILib;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;


namespace CortexAPILib
{
    /// <summary>
    /// Most members are virtual, so a subclass can replace single server calls (for example in a
    /// test double) while keeping the rest of the forwarding.
    /// </summary>
    public class RulesManagerConnectorCortexServer : IRulesManagerConnector
    {
        /// <summary>
        /// The only state in the class; assigned once in the constructor and never replaced here,
        /// so every call and the Events property act on the same CortexAPI instance.
        /// </summary>
        CortexAPI m_CortexAPI;

        public RulesManagerConnectorCortexServer(IVideoThread iVideoThread, string remoteIP, int port)
        {
            // Passes the display name "Rules Manager" and device type RulesMgr, then a null and a
            // true argument, followed by the caller's video thread, remote IP and port.
            m_CortexAPI = new CortexAPI("Rules Manager", MU.enDeviceType.RulesMgr, null, true, iVideoThread, remoteIP, port);
        }

        /// <summary>
        /// Returns CortexApiStart's int result without interpreting it; the constructor never calls
        /// this, so nothing is started until Start runs.
        /// </summary>
        public virtual int Start()
        {
            return m_CortexAPI.CortexApiStart();
        }

        /// <summary>
        /// Reads m_CortexAPI.Events on every get instead of caching it, so callers always see the
        /// object the CortexAPI currently holds.
        /// </summary>
        public CrtxApiEvents Events
        {
            get
            {
                return m_CortexAPI.Events;
            }
        }
        
        public virtual int GetMsfList(int scannerID, int feedID, MU.enMsfCategory category, out string[] msfList)
        {
            return m_CortexAPI.GetMsfList(scannerID, feedID, category, out msfList);
        }

        public virtual int GetFeedsList(int customerNumber, out CrtxApiTypes.FeedDesc[] feedsList)
        {
            return m_CortexAPI.GetFeedsList(customerNumber, out feedsList);
        }

        public virtual int GetScannersList(out CrtxApiTypes.ScannerDesc[] scannersList)
        {
            return m_CortexAPI.GetScannersList(out scannersList);
        }
        
        /// <summary>
        /// Fills both out values, the msf string and the ims bytes, directly from the CortexAPI
        /// call.
        /// </summary>
        public virtual int GetMSF(int scannerID, int feedID, MU.enMsfCategory category, string name, out string msf, out byte[] ims)
        {
            return m_CortexAPI.GetMSF(scannerID, feedID, category, name, out msf, out ims);
        }

        public virtual int GetMapsList(out string[] mapsNames)
        {
            return m_CortexAPI.GetMapsList(out mapsNames);
        }
                
        public virtual int GetMap(string mapName, out byte[] jpg, out string xmlString)
        {
            return m_CortexAPI.GetMap(mapName, out jpg, out xmlString);
        }

        public virtual int DeactivateMSF(int scannerID, int feedID, MU.enMsfCategory category, string msfName)
        {
            return m_CortexAPI.DeactivateMSF(scannerID, feedID, category, msfName);
        }

        public virtual int DeleteMSF(int scannerID, int feedID, MU.enMsfCategory category, string name)
        {
            return m_CortexAPI.DeleteMSF(scannerID, feedID, category, name);
        }

        /// <summary>
        /// imsSize is forwarded as given next to the ims array, so any relation between the two is
        /// left to CortexAPI.
        /// </summary>
        public virtual int SetMSF(string msfBuff, byte[] ims, int imsSize, bool active)
        {
            return m_CortexAPI.SetMSF(msfBuff, ims, imsSize, active);
        }
        
        public virtual int RenameMSF(int scannerID, int feedID, MU.enMsfCategory category, string oldName, string newName)
        {
            return m_CortexAPI.RenameMSF(scannerID, feedID, category, oldName, newName);
        }

        public virtual int DeleteMap(string mapName)
        {
            return m_CortexAPI.DeleteMap(mapName);
        }

        public virtual int MultiPresetActivation(int customerNumber, int feedNumber, bool active)
        {
            return m_CortexAPI.MultiPresetActivation(customerNumber, feedNumber, active);
        }

		public virtual int StopLiveVideo(int customerNumber, int feedNumber)
        {            
            return m_CortexAPI.StopLiveVideo(customerNumber, feedNumber);        
        }

        public virtual int MultiPresetReset(int customerNumber, int feedNumber)
        {
            return m_CortexAPI.MultiPresetReset(customerNumber, feedNumber);
        }

        /// <summary>
        /// The channel out value comes straight from CortexAPI, and the int result is returned as
        /// is.
        /// </summary>
        public virtual int StartLiveVideo(int customerNumber, int feedNumber, out int channel)
        {
            return m_CortexAPI.StartLiveVideo(customerNumber, feedNumber, out channel);
        }

        public virtual string GetVideoSourceVideoDiscription(int customerNumber, int feedNumber)
        {
            return m_CortexAPI.GetVideoSourceVideoDiscription(customerNumber, feedNumber);
        }

        /// <summary>
        /// timeOutMillionSecond is passed through unchanged; this class applies no timeout of its
        /// own.
        /// </summary>
        public virtual string GetLoadInformation(int customerNumber, int timeOutMillionSecond)
        {
            return m_CortexAPI.GetLoadInformation(customerNumber, timeOutMillionSecond);
        }

        public virtual string FeedNameChange(int customerNumber, int feedNumber, string newName, int timeOutMillionSecond)
        {
            return m_CortexAPI.FeedNameChange(customerNumber, feedNumber, newName, timeOutMillionSecond);
        }

        public virtual string GetVideoSourceDrivesList(int customerNumber, int timeOutMillionSecond)
        {
            return m_CortexAPI.GetVideoSourceDrivesList(customerNumber, timeOutMillionSecond);
        }

        public virtual string GetSingleFrame(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            // Writes a debug trace with the customer number, feed number and timeout before
            // forwarding; the trace runs even if the CortexAPI call then fails.
            MU.OutputDebugString(string.Format("#195 VideoSource 单帧截图 by GetSingleFrame()CN:{0},FN:{1}, timeOut{2}second", customerNumber, feedNumber, timeOutMillionSecond));
            return m_CortexAPI.GetSingleFrame(customerNumber, feedNumber, timeOutMillionSecond);
        }

        public virtual string VideoSourceCommonFunction(int customerNumber, string strDescription, int timeOutMillionSecond)
        {
            return m_CortexAPI.VideoSourceCommonFunction(customerNumber, strDescription, timeOutMillionSecond);
        }

        /// <summary>
        /// All twelve arguments are forwarded positionally in the declared order, so adding or
        /// reordering a parameter means updating this call in step, or host, user and password
        /// strings could land in the wrong slots.
        /// </summary>
        public virtual int StartVideoSource(int customerNumber, int feedNumber, string deviceType, string host, int port, string user, string passwd, int channel, int videoType, bool isScale, string nickname, int timeOutMillionSecond) 
        {
            return m_CortexAPI.StartVideoSource(customerNumber,feedNumber,deviceType,host,port,user,passwd,channel,videoType,isScale,nickname,timeOutMillionSecond);        
        }
        
#region VideoSourceRawFileAPI        
        /// <summary>
        /// Uses the same customer and feed numbering and the same timeout pass-through as
        /// StartVideoSource.
        /// </summary>
        public virtual int DeleteVideoSource(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            return m_CortexAPI.DeleteVideoSource(customerNumber, feedNumber, timeOutMillionSecond);        
        }

#endregion VideoSourceRawFileAPI

        public virtual int SetActivateRelayForSystemEvents(int customerNumber, int feedNumber, bool activateRelayForSystemEvents)
        {
            return m_CortexAPI.SetActivateRelayForSystemEvents(customerNumber, feedNumber, activateRelayForSystemEvents);
        }

        public virtual int SetMap(string mapName, byte[] jpg, string xmlString)
        {
            return m_CortexAPI.SetMap(mapName, jpg, xmlString);
        }
        /// <summary>
        /// Calls CrtxApiStop, the counterpart of CortexApiStart in Start, on the same instance.
        /// </summary>
        public virtual int Stop()
        {
            return m_CortexAPI.CrtxApiStop();
        }

        public virtual int UserLogin(string username, string password)
        {
            return m_CortexAPI.UserLogin(username, password);
        }

        public virtual int SetFeedProperty(int customerNumber, int feedNumber, MU.enFeedProperty property, int propertyValue)
        {
            return m_CortexAPI.SetFeedProperty(customerNumber, feedNumber, property, propertyValue);
        }

        /// <summary>
        /// Sends the string and binary payloads together in one call; destType and seconderyMsgType
        /// are not checked here.
        /// </summary>
        public virtual int SendGeneralMessage(int destCustomerNumber, int destType, int seconderyMsgType, string stringMsg, byte[] binMsg)
        {
            return m_CortexAPI.SendGeneralMessage(destCustomerNumber, destType, seconderyMsgType, stringMsg, binMsg);
        }

        public virtual string PauseVideoPlayback(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            return m_CortexAPI.PauseVideoPlayback(customerNumber, feedNumber, timeOutMillionSecond);
        }

        public virtual string ResumeVideoPlayback(int customerNumber, int feedNumber, int timeOutMillionSecond)
        {
            return m_CortexAPI.ResumeVideoPlayback(customerNumber, feedNumber, timeOutMillionSecond);
        }

        /// <summary>
        /// The path argument goes to CortexAPI untouched; this class neither builds nor checks it.
        /// </summary>
        public virtual string GetHDScreenShotVideoStream(int customerNumber, int feedNumber, string path, int timeOutMillionSecond)
        {
            return m_CortexAPI.GetHDScreenShotVideoStream(customerNumber, feedNumber, path, timeOutMillionSecond);
        }

        public virtual string GetCameraScreenshotVideoStream(int customerNumber, int feedNumber)
        {
            return m_CortexAPI.GetCameraScreenshotVideoStream(customerNumber, feedNumber);
        }

        public virtual string StartTakeVideo(int customerNumber, int feedNumber)
        {
            return m_CortexAPI.StartTakeVideo(customerNumber, feedNumber);
        }

        public virtual string StopTakeVideo(int customerNumber, int feedNumber)
        {
            return m_CortexAPI.StopTakeVideo(customerNumber, feedNumber);
        }

        /// <summary>
        /// Unlike most members this is not virtual, so a subclass cannot override it; the same
        /// applies to SetServerIP and IsStandAloneRulesManager.
        /// </summary>
        public string GetServerIP()
        {
            return m_CortexAPI.GetServerIP();
        }
        /// <summary>
        /// Returns CortexAPI's string result without checking the format of strIP.
        /// </summary>
        public string SetServerIP(string strIP)
        {
            return m_CortexAPI.SetServerIP(strIP);
        }

        /// <summary>
        /// Always returns false and never asks CortexAPI, so code that checks this flag treats this
        /// connector as not stand-alone.
        /// </summary>
        public bool IsStandAloneRulesManager()
        {
            return false;
        }
    }
}
