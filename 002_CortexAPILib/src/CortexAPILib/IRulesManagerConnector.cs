using system = System.Runtime.InteropServices;
using LorbeDex;
using ManagedCqueue;
using System.Windows.Forms;
using CallMap;
using EdgeDeviceConnection;
using CortexAPILib.CrtxApiTypes;
using System.Runtime.InteropServices;

namespace CortexAPILib
{
    /// <summary>
    /// Not exposed to COM, unlike ICortexAPI.
    /// </summary>
    [ComVisible(false)]
    public interface IRulesManagerConnector
    {
        int Start();
        int Stop();

        CrtxApiEvents Events { get; }
        #region M4 API commands


        //////////////////
        // New commans for Mini Mate
        //////////////////

        /// <summary>
        /// Get MSF list
        /// </summary>
        int GetMsfList(int scannerID, int feedID, LorbeDex.MU.enMsfCategory category, out string[] msfList);

		/// <summary>
		/// Feeds are returned per customer number.
		/// </summary>
		int GetFeedsList(int customerNumber, out CrtxApiTypes.FeedDesc[] feedsList);

        int GetScannersList(out CrtxApiTypes.ScannerDesc[] scannersList);

        int GetMapsList(out string[] mapsNames);

        int GetMap(string mapName, out byte[] jpg, out string xmlString);

        /// <summary>
        /// Returns the rule text and its binary companion through the out values.
        /// </summary>
        int GetMSF(int scannerID, int feedID, LorbeDex.MU.enMsfCategory category, string name, out string msf, out byte[] ims);

        /// <summary>
        /// imsSize is passed separately from the ims array.
        /// </summary>
        int SetMSF(string msfBuff, byte[] ims, int imsSize, bool active);

        int DeactivateMSF(int scannerID, int feedID, LorbeDex.MU.enMsfCategory category, string msfName);

        int DeleteMSF(int scannerID, int feedID, LorbeDex.MU.enMsfCategory category, string name);

        int RenameMSF(int scannerID, int feedID, LorbeDex.MU.enMsfCategory category, string oldName,string newName);

        int DeleteMap(string mapName);

        int SetMap(string mapName, byte[] jpg, string xmlString);

        /// <summary>
        /// Both multi-preset calls address a feed by customer number and feed number.
        /// </summary>
        int MultiPresetReset(int customerNumber, int feedNumber);

        int MultiPresetActivation(int customerNumber, int feedNumber, bool active);

        //////////////////
        // End of Support for New Mini Mate commands
        //////////////



        int StartLiveVideo(int customerNumber, int feedNumber, out int channel);
        int StopLiveVideo(int customerNumber, int feedNumber);
        int SetActivateRelayForSystemEvents(int customerNumber, int feedNumber, bool activateRelayForSystemEvents);

        // called by the rules manager to authenticate itself with the system manager
        int UserLogin(string username, string password);

        // send a request to set a feed property
        int SetFeedProperty(int customerNumber, int feedNumber, MU.enFeedProperty property, int propertyValue);

        // send a general string message to a certain destination
        // destCustomerNumber and destType must be valid
        // the message is wraped in a xml string
        int SendGeneralMessage(int destCustomerNumber, int destType, int seconderyMsgType, string stringMsg, byte[] binMsg);

        /// <summary>
        /// Pause and resume return a string, unlike the int results of the other commands.
        /// </summary>
        string PauseVideoPlayback(int customerNumber, int feedNumber,int timeOutMillionSecond);
        string ResumeVideoPlayback(int customerNumber, int feedNumber, int timeOutMillionSecond);

        /// <summary>
        /// The manager address is given as a string.
        /// </summary>
        string SetServerIP(string strManagerIp);
        string GetServerIP();

	    bool IsStandAloneRulesManager();

        #endregion
    }
}
