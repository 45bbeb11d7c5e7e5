/*
 * Sends dispatch-screen selection requests to a primary thread as XML and reads XML replies, and
 * exposes a viewer CortexAPI to COM. Each Select method registers a call with
 * AddCallToPrimaryThread, builds a request carrying that session id, and runs it through
 * HandleCall. A nonzero HandleCall result is returned at once; otherwise the reply's ReturnCode
 * decides between returning an error and reading a payload (a JSON string, or an alarm count given
 * back as the return value). CortexAPIImpl creates its own CortexAPI and forwards each interface
 * call to it, turning description arrays into GCHandle pointers for the caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Microsoft.Win32;

using LorbeDex;


namespace CortexAPILib
{
    public partial class CortexAPI
    {
        #region 调车相关
        /// <summary>
        /// 指定车辆到前台调度界面
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="jsonStr">返回的JSON格式的数据</param>
        /// <returns></returns>
        public int SelectAllDeviceToVRP(string userName, out string jsonStr)
        {
            MU.OutputDebugString("CrtexAPI - SelectDeviceToVRP started");
            // The session id returned here is both written into the request and passed to
            // HandleCall.
            int sessionID = AddCallToPrimaryThread(114);

            jsonStr = "";
            string xmlString;
            string request;
            byte[] outData;
            XmlDocument xmlDoc;
            XmlNodeList nodelist;
            using (XmlBuilder builder = new XmlBuilder())
            {
                builder.XML_DECLARATION();
                builder.XML_BEGIN_TAG("SelectAllDeviceToVRP");
                builder.XML_LINE("SessionID", sessionID);
                builder.XML_LINE("UserName", userName);
                builder.XML_END_TAG("SelectAllDeviceToVRP");
                request = builder.ToXml();
            }

            // A nonzero code means the call itself did not complete, so xmlString is not parsed;
            // outData is received but not read by this method.
            int resultCode = HandleCall(sessionID, request, null, out xmlString, out outData);
            if (resultCode != 0)
            {
                MU.OutputDebugString("CortexAPI SelectAllDeviceToVRP - failed return code " + resultCode.ToString());
                return resultCode;
            }
            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);

            // GetElementsByTagName searches the whole reply, and only the first match is used.
            nodelist = xmlDoc.GetElementsByTagName("ReturnCode");
            if (nodelist.Count != 0)
            {
                // Convert.ToInt32 throws FormatException if the ReturnCode text is not an integer,
                // rather than returning a code.
                resultCode = Convert.ToInt32(nodelist[0].InnerText);
                if (resultCode != 0)
                    return resultCode;
                nodelist = xmlDoc.GetElementsByTagName("DeviceMessage");
                // Assumes a DeviceMessage element with a child node exists whenever ReturnCode
                // reports success; if it is absent, nodelist[0] is null and the call throws instead of
                // returning a code.
                jsonStr = Convert.ToString(nodelist[0].FirstChild.InnerText);
                // The JSON text is passed through UnicodeToGB before being handed back in jsonStr.
                jsonStr = BaseTools.extendFunc.UnicodeToGB(jsonStr);
            }

            // With no ReturnCode element the result stays 0 and jsonStr stays empty, and this
            // still logs success; only a result of exactly -1 is logged as failure.
            if (resultCode != -1)
                MU.OutputDebugString("CortexAPI SelectAllDeviceToVRP - Success");
            else
                MU.OutputDebugString("CortexAPI SelectAllDeviceToVRP - failed return code " + resultCode.ToString());

            return resultCode;
        }

        /// <summary>
        /// 切换到指定通道数据
        /// </summary>
        /// <param name="channelID"></param>
        /// <returns>报警总数</returns>
        public int SelectChannelToVRP(int channelID)
        {
            MU.OutputDebugString("CrtexAPI - SelectChannelToVRP started");
            // Same request and reply pattern as SelectAllDeviceToVRP, but with ChannelID in the
            // request and a count read back instead of JSON.
            int sessionID = AddCallToPrimaryThread(115);

            string xmlString;
            string request;
            byte[] outData;
            XmlDocument xmlDoc;
            XmlNodeList nodelist;
            using (XmlBuilder builder = new XmlBuilder())
            {
                builder.XML_DECLARATION();
                builder.XML_BEGIN_TAG("SelectChannelToVRP");
                builder.XML_LINE("SessionID", sessionID);
                builder.XML_LINE("ChannelID", channelID);
                builder.XML_END_TAG("SelectChannelToVRP");
                request = builder.ToXml();
            }

            // Transport failure is returned as is, so a caller sees an error code and an alarm
            // count through the same int.
            int resultCode = HandleCall(sessionID, request, null, out xmlString, out outData);
            if (resultCode != 0)
            {
                MU.OutputDebugString("CortexAPI SelectChannelToVRP - failed return code " + resultCode.ToString());
                return resultCode;
            }

            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);

            nodelist = xmlDoc.GetElementsByTagName("ReturnCode");
            if (nodelist.Count != 0)
            {
                resultCode = Convert.ToInt32(nodelist[0].InnerText);
                if (resultCode != 0)
                    return resultCode;
                nodelist = xmlDoc.GetElementsByTagName("AllAlarmCount");
                // The count comes from the first child node of AllAlarmCount; a reply with
                // AllAlarmCount 7 and ReturnCode 0 makes this method return 7.
                resultCode = Convert.ToInt32(nodelist[0].FirstChild.InnerText);
            }

            // A count is logged as success unless it equals -1.
            if (resultCode != -1)
                MU.OutputDebugString("CortexAPI SelectChannelToVRP - Success");
            else
                MU.OutputDebugString("CortexAPI SelectChannelToVRP - failed return code " + resultCode.ToString());

            return resultCode;
        }

        /// <summary>
        /// 切换到指定组数据
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns>报警总数</returns>
        public int SelectGroupToVRP(int groupID)
        {
            MU.OutputDebugString("CrtexAPI - SelectGroupToVRP started");
            // Identical to SelectChannelToVRP except that GroupID is sent and the request tag is
            // SelectGroupToVRP.
            int sessionID = AddCallToPrimaryThread(116);

            string xmlString;
            string request;
            byte[] outData;
            XmlDocument xmlDoc;
            XmlNodeList nodelist;
            using (XmlBuilder builder = new XmlBuilder())
            {
                builder.XML_DECLARATION();
                builder.XML_BEGIN_TAG("SelectGroupToVRP");
                builder.XML_LINE("SessionID", sessionID);
                builder.XML_LINE("GroupID", groupID);
                builder.XML_END_TAG("SelectGroupToVRP");
                request = builder.ToXml();
            }

            int resultCode = HandleCall(sessionID, request, null, out xmlString, out outData);
            if (resultCode != 0)
            {
                MU.OutputDebugString("CortexAPI SelectGroupToVRP - failed return code " + resultCode.ToString());
                return resultCode;
            }

            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);

            nodelist = xmlDoc.GetElementsByTagName("ReturnCode");
            if (nodelist.Count != 0)
            {
                resultCode = Convert.ToInt32(nodelist[0].InnerText);
                if (resultCode != 0)
                    return resultCode;
                nodelist = xmlDoc.GetElementsByTagName("AllAlarmCount");
                // As with channels, the group's AllAlarmCount replaces the 0 ReturnCode and
                // becomes the return value.
                resultCode = Convert.ToInt32(nodelist[0].FirstChild.InnerText);
            }

            if (resultCode != -1)
                MU.OutputDebugString("CortexAPI SelectGroupToVRP - Success");
            else
                MU.OutputDebugString("CortexAPI SelectGroupToVRP - failed return code " + resultCode.ToString());

            return resultCode;
        }
        #endregion

        #region 私用变量&方法
        /// <summary>
        /// These fields are static, so every CortexAPI instance in the process shares the same
        /// values.
        /// </summary>
        internal static bool GotReset = false;
        internal static int mMaxCPU = 40;
        internal static String mWanIP = "";

        /// <summary>
        /// Public and static, so any code in the process can read or change this int-keyed map.
        /// </summary>
        public static Dictionary<int, String> dicHDImg = new Dictionary<int, string>();
        static Dictionary<String, String> fileInfo = new Dictionary<string, string>();
        static List<string> directorys = new List<string>();
        static List<string> filesinfo = new List<string>();


        /// <summary>
        /// Its parameters and out values match those of HandleCall as it is called above.
        /// </summary>
        private delegate int HandleCallHandler(int sessionID, string request, Byte[] inData, out String xmlString, out Byte[] outData);
        #endregion
    }

    #region 其它类
    /// <summary>
    /// CortexAPIImpl: the COM entry class. It hands each ICortexAPI call on to the viewer
    /// CortexAPI it owns. The list calls put one GCHandle of a description (ScannerDesc or FeedDesc)
    /// into each entry of the caller's pointer array, at most arrMaxSize of them; the caller reads
    /// each with GCHandle.FromIntPtr(p).Target and frees it.
    /// </summary>
    [ComVisibleAttribute(true), GuidAttribute("DB3F4CAF-2ED8-43FE-8FA8-826A95B82763"), ProgIdAttribute("CortexAPILib.CortexAPIImpl")]
    public class CortexAPIImpl : ICortexAPI
    {
        /// <summary>
        /// Each COM object creates and holds its own CortexAPI; instances do not share one.
        /// </summary>
        private CortexAPI mCortexAPI;

        public CortexAPIImpl()
        {
            // The instance is created as a Viewer device type.
            mCortexAPI = new CortexAPI("CortexAPIImpl", MU.enDeviceType.Viewer);
        }

        public int CortexApiStart()
        {
            return mCortexAPI.CortexApiStart();
        }

        public int GetScannersList(IntPtr[] scannersList, short arrMaxSize, ref short arrActualSize)
        {
            CrtxApiTypes.ScannerDesc[] scanners;
            int rc = mCortexAPI.GetScannersList(out scanners);
            // When the list call fails, its code is returned and neither scannersList nor
            // arrActualSize is changed.
            return rc != 0 ? rc : ToPointerArray(scanners, scannersList, arrMaxSize, ref arrActualSize);
        }

        public int StartLiveVideo(int scannerID, int feedNumber, ref int channel)
        {
            // The COM ref parameter is passed on as an out argument, so any value the caller put
            // in channel is overwritten.
            return mCortexAPI.StartLiveVideo(scannerID, feedNumber, out channel);
        }

        public int GetFeedsList(int customerNumber, IntPtr[] feedsListPtr, short arrMaxSize, ref short arrActualSize)
        {
            CrtxApiTypes.FeedDesc[] feeds;
            int rc = mCortexAPI.GetFeedsList(customerNumber, out feeds);
            // The customer number is used to select feeds; failure is handled the same way as for
            // scanners.
            return rc != 0 ? rc : ToPointerArray(feeds, feedsListPtr, arrMaxSize, ref arrActualSize);
        }

        public int StopLiveVideo(int customerNumber, int feedNumber)
        {
            return mCortexAPI.StopLiveVideo(customerNumber, feedNumber);
        }

        public int CortexApiStop()
        {
            // CortexApiStop forwards to CrtxApiStop on the owned instance.
            return mCortexAPI.CrtxApiStop();
        }

        /// <summary>
        /// arrActualSize gives the number of entries filled. A list longer than arrMaxSize fills
        /// arrMaxSize entries and gives API_ERR_PARTIAL_SUCCESS.
        /// </summary>
        private static int ToPointerArray<T>(T[] list, IntPtr[] pointers, short arrMaxSize, ref short arrActualSize)
        {
            // For example, 5 items with arrMaxSize 3 gives arrActualSize 3; the pointers array
            // must hold at least that many entries or an IndexOutOfRangeException is thrown.
            arrActualSize = (short)Math.Min(list.Length, arrMaxSize);
            for (int i = 0; i < arrActualSize; i++)
            {
                // GCHandle.Alloc makes a normal handle, which keeps the item alive until the
                // caller frees it; entries at or past arrActualSize are left as they were.
                pointers[i] = GCHandle.ToIntPtr(GCHandle.Alloc(list[i]));
            }
            // With 5 items and arrMaxSize 3 this gives partial success; with 3 items or fewer it
            // gives success.
            return (list.Length > arrMaxSize) ? MU.API_ERR_PARTIAL_SUCCESS : MU.API_ERR_SUCCESS;
        }
    }
    #endregion

}
