/*
 * Implements the alarm, feed-control, user, permission and map calls of CortexAPI. It sends XML
 * requests to a server and parses the XML replies. Most public methods follow one pattern: get a
 * session number from AddCallToPrimaryThread with a per-call number, put that number into the
 * request as SessionID, run the request through HandleCall, and, when the transport code is zero,
 * load the reply into an XmlDocument and read ReturnCode or data tags. ReceiveMap and SetMap
 * instead go through HandleCallBLOB, which tries a separate connection before falling back to
 * mComm. UserLogin keeps the credentials in outname and oupass so UserLogout can log in again with
 * them, while SendGeneralMessage uses no session and sends bytes straight through mComm.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using MessageQueue;
using EdgeDeviceConnection;
using LorbeDex;
using CortexAPILib.CrtxApiTypes;
using Newtonsoft.Json;

namespace CortexAPILib
{
    ///<summary>
    /// This is the API
    ///</summary>
    public partial class CortexAPI
    {
        ///<summary>
        /// Query for alarms
        ///</summary>
        private int QueryForAlarm(out AlarmData[] retAlarms, string[] alarmType, int customerNumber, int feedNumber, 
                DateTime startTimeInterval, DateTime endTimeInterval, int alarmID, string DVRAlarmID , int number)
        {
            // retAlarms starts as an empty array, so a failed call leaves the caller holding a
            // non-null array instead of null.
            retAlarms = new AlarmData[0];
            int retCode = 0;
            MU.OutputDebugString("QueryForAlarm");

            // The returned number is the session for this call. The same value goes into the
            // request text and into HandleCall, so both must come from this single call.
            int session = AddCallToPrimaryThread(38);
            // CrtxApiXml.QueryMsg places every filter argument into the request. This method
            // applies no filtering of its own to the alarms that come back.
            string request = CrtxApiXml.QueryMsg(session, alarmType, customerNumber, feedNumber,
            startTimeInterval, endTimeInterval, alarmID, DVRAlarmID, number);

            byte[] binData;
            string xmlStr;
            // A non-zero code here comes from the call itself, before any reply text is available,
            // and it is passed straight back to the caller.
            retCode = HandleCall(session, request, null, out xmlStr, out binData);
            if (retCode != 0)
            {
                MU.OutputDebugString("QueryForAlarm - failed");
                return retCode;
            }
            try
            {
                XmlDocument xml = new XmlDocument();
                // With XmlResolver set to null, XmlDocument does not fetch external DTDs or
                // entities named in the reply while loading it; every parse in this class sets it
                // the same way.
                xml.XmlResolver = null;
                xml.LoadXml(xmlStr);
                // GetElementsByTagName searches the whole document, so each Alarm element at any
                // depth becomes one AlarmData, in document order.
                XmlNodeList nodeList = xml.GetElementsByTagName("Alarm");

                // A reply with no Alarm elements is a success: the method returns 0 with a
                // zero-length array.
                if (nodeList.Count == 0)
                {
                    MU.OutputDebugString("QueryForAlarm: no returnd alarms");
                    retAlarms = new AlarmData[0];
                    return 0;
                }

                retAlarms = new AlarmData[nodeList.Count];
                for (int i = 0; i < nodeList.Count; i++)
                {
                    retAlarms[i] = new AlarmData();
                    // Convert.ToInt32 on a string turns null into 0 but throws on an empty or
                    // non-numeric string. Any such throw jumps to the catch below, and the whole
                    // query returns API_ERR_WRONG_XML_FORMAT.
                    retAlarms[i].AlarmID = Convert.ToInt32(CrtxApiXml.GetTagValue(nodeList[i], "AlarmID"));
                    retAlarms[i].AlarmType = CrtxApiXml.GetTagValue(nodeList[i], "Type");
                    retAlarms[i].AlarmRule = CrtxApiXml.GetTagValue(nodeList[i], "AlarmName");
                    retAlarms[i].ScannerCustomerNumber = Convert.ToInt32(CrtxApiXml.GetTagValue(nodeList[i], "CustomerNumber"));
                    retAlarms[i].ScannerFeedNumber = Convert.ToInt32(CrtxApiXml.GetTagValue(nodeList[i], "FeedNumber"));
                    // The confirm state travels in the spareInt3 tag. UpdateAlarm writes that same
                    // tag when it sends a confirmation.
                    retAlarms[i].ConfirmAlarm = Convert.ToInt32(CrtxApiXml.GetTagValue(nodeList[i], "spareInt3"));
                    
                    // Preset is the one numeric field in this loop that is checked for being
                    // blank. An empty value maps to -1, while a value such as "3" gives
                    // PresetNumber 3.
                    string str = CrtxApiXml.GetTagValue(nodeList[i], "Preset");
                    if (str != "")
                    {
                        retAlarms[i].PresetNumber = Convert.ToInt32(str);
                    }
                    else
                    {
                        retAlarms[i].PresetNumber = -1;

                    }
                    str = CrtxApiXml.GetTagValue(nodeList[i], "AlarmTime");
                    retAlarms[i].ManagerAlarmTime = MU.String2DateTime(str);

                    str = CrtxApiXml.GetTagValue(nodeList[i], "AlarmStartTime");
                    retAlarms[i].ManagerStartTime = MU.String2DateTime(str);

                    str = CrtxApiXml.GetTagValue(nodeList[i], "AlarmEndTime");
                    retAlarms[i].ManagerEndTime = MU.String2DateTime(str);

                    // IP, AVCIP and JpbFilename are copied as raw strings, with no format check.
                    retAlarms[i].ScannerIP = CrtxApiXml.GetTagValue(nodeList[i], "IP");
                    retAlarms[i].JpbIp = CrtxApiXml.GetTagValue(nodeList[i], "AVCIP");
                    retAlarms[i].JPBPath = CrtxApiXml.GetTagValue(nodeList[i], "JpbFilename");
                    retAlarms[i].ScannerAlarmID = Convert.ToInt32(CrtxApiXml.GetTagValue(nodeList[i], "DeviceAlarmID"));
                    retAlarms[i].ScannerName = CrtxApiXml.GetTagValue(nodeList[i], "DeviceName");
                    retAlarms[i].ScannerType = CrtxApiXml.GetTagValue(nodeList[i], "DeviceType");
                    retAlarms[i].feedNickname = CrtxApiXml.GetTagValue(nodeList[i], "FeedNickname");
                    retAlarms[i].ConfirmAlarm = Convert.ToInt32(CrtxApiXml.GetTagValue(nodeList[i], "spareInt3"));
                    retAlarms[i].AlarmLevelID = Convert.ToInt32(CrtxApiXml.GetTagValue(nodeList[i], "AlarmLevelID"));
                    retAlarms[i].UserID = Convert.ToInt32(CrtxApiXml.GetTagValue(nodeList[i], "UserID"));
                    // ackTime is stamped with the local clock at the moment the reply is parsed;
                    // it is not a time read from the reply.
                    retAlarms[i].ackTime = DateTime.Now;
                }
            }
            catch (Exception e)
            {
                // Exceptions from loading the XML and from every field conversion all collapse
                // into the single code API_ERR_WRONG_XML_FORMAT, so the caller cannot tell which
                // field failed.
                MU.OutputDebugString("QueryForAlarm: exception: " + e.Message, e);
                return MU.API_ERR_WRONG_XML_FORMAT;
            }
            return 0;
        }
        ///<summary>
        /// Sends general Message to other server/s
        ///</summary>
        public int SendGeneralMessage(int destCustomerNumber,int destType, int seconderyMsgType, string stringMsg, byte[] binMsg)
        {
            // Null inputs are replaced by empty values, so the length arguments below become 0
            // instead of throwing on .Length.
            if (stringMsg == null)
                stringMsg = "";
            if (binMsg == null)
                binMsg = new byte[0];

            // No session is taken and no reply is awaited here. The arguments are the number 70, a
            // zero byte, this client's mMyCustomerNumber, the string's character count and the
            // binary length, both payloads, then the destination customer, the secondary type and
            // the destination type.
            byte[] msg = MU.PrepareMessage(70,(byte)0,
                mMyCustomerNumber, stringMsg.Length, binMsg.Length,
                stringMsg, binMsg,
                destCustomerNumber, seconderyMsgType, destType);
            
            // The result is whatever mComm.Send returns; no reply is read by this method.
            return mComm.Send(msg);         
        }

        ///<summary>
        /// Start/Stop Preset function
        ///</summary>
	    public int MultiPresetActivation(int customerNumber,int feedNumber, bool active)
        {
            int retCode = 0;
            MU.OutputDebugString("CortexAPI - MultiPreset");

            // 74 is the call number for this request. The session it returns is reused below in
            // both the request and HandleCall.
            int session = AddCallToPrimaryThread(74);
            
            string request;
            using (XmlBuilder xmlDoc = new XmlBuilder())
            {
                xmlDoc.XML_DECLARATION();
                xmlDoc.XML_BEGIN_TAG("MultiPresetMsg");
                xmlDoc.XML_LINE("SessionID", session);
                xmlDoc.XML_LINE("CustomerNumber", customerNumber);
                xmlDoc.XML_LINE("FeedNumber", feedNumber);
                // The flag is sent as the text Yes or No in the Enabled element, not as a number.
                if (active)
                    xmlDoc.XML_LINE("Enabled", "Yes");
                else
                    xmlDoc.XML_LINE("Enabled", "No");                
                xmlDoc.XML_END_TAG("MultiPresetMsg");
                // ToXml is read inside the using block, before the builder is disposed.
                request = xmlDoc.ToXml();
            }
            byte[] binData;
            string xmlStr;
            retCode = HandleCall(session, request, null, out xmlStr, out binData);
            if (retCode != 0)
            {
                MU.OutputDebugString("CortexAPI - MultiPreset - failed, " + MU.StrError(retCode));
                return retCode;
            }
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.LoadXml(xmlStr);
                // Only the first AckMsg is read. Its ReturnCode becomes the result, so a
                // server-side refusal reaches the caller as the server's code, while transport
                // failures return HandleCall's code instead.
                XmlNodeList ackList = xml.GetElementsByTagName("AckMsg");
                retCode = Convert.ToInt32(CrtxApiXml.GetTagValue(ackList[0], "ReturnCode"));
            }
			catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - MultiPreset: exception: " + e.Message, e);
                return MU.API_ERR_WRONG_XML_FORMAT;
            }
            // The result is 0 on success, HandleCall's code, the server's ReturnCode, or
            // API_ERR_WRONG_XML_FORMAT when the acknowledgement cannot be parsed.
            return retCode;
        }

        ///<summary>
        /// Reset Preset function.
        ///</summary>
        public int MultiPresetReset(int customerNumber, int feedNumber)
        {
            int retCode = 0;
            MU.OutputDebugString("CortexAPI - MultiPresetReset");

            // The reset uses its own call number, 75, and otherwise mirrors MultiPresetActivation
            // without the Enabled element.
            int session = AddCallToPrimaryThread(75);
            
            string request;
            using (XmlBuilder xmlDoc = new XmlBuilder())
            {
                xmlDoc.XML_DECLARATION();
                xmlDoc.XML_BEGIN_TAG("MultiPresetResetMsg");
                xmlDoc.XML_LINE("SessionID", session);
                xmlDoc.XML_LINE("CustomerNumber", customerNumber);
                xmlDoc.XML_LINE("FeedNumber", feedNumber);
                xmlDoc.XML_END_TAG("MultiPresetResetMsg");
                request = xmlDoc.ToXml();
            }
            byte[] binData;
            string xmlStr;
            retCode = HandleCall(session, request, null, out xmlStr, out binData);
            if (retCode != 0)
            {
                MU.OutputDebugString("CortexAPI - MultiPresetReset - failed, " + MU.StrError(retCode));
                return retCode;
            }
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.LoadXml(xmlStr);
                // The server's ReturnCode from the first AckMsg is the result, with parse failures
                // mapped to API_ERR_WRONG_XML_FORMAT as in the other acknowledged calls.
                XmlNodeList ackList = xml.GetElementsByTagName("AckMsg");
                retCode = Convert.ToInt32(CrtxApiXml.GetTagValue(ackList[0], "ReturnCode"));
            }
			catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - MultiPresetReset: exception: " + e.Message, e);
                return MU.API_ERR_WRONG_XML_FORMAT;
            }
            return retCode;
        }

        ///<summary>
        /// Set add/delete property to feed(camera)
        ///</summary>
        public int SetFeedProperty(int customerNumber, int feedNumber, MU.enFeedProperty property, int propertyValue)
        {
            
            int retCode = 0;
            MU.OutputDebugString("CortexAPI - SetFeedProperty");

            int session = AddCallToPrimaryThread(57);
            string request;

            using (XmlBuilder xmlDoc = new XmlBuilder())
            {
                xmlDoc.XML_DECLARATION();
                xmlDoc.XML_BEGIN_TAG("SetFeedPropertyMsg");
                xmlDoc.XML_LINE("SessionID", session);
                xmlDoc.XML_LINE("CustomerNumber", customerNumber);
                xmlDoc.XML_LINE("FeedNumber", feedNumber);

                // The element name is the enum member's name from ToString, so renaming an
                // enFeedProperty member changes the tag the server receives. For example, a member
                // P with value 5 is sent as an element named P that holds 5.
                xmlDoc.XML_LINE(property.ToString(), propertyValue);
                xmlDoc.XML_END_TAG("SetFeedPropertyMsg");
                request = xmlDoc.ToXml();
            }
            byte[] binData;
            string xmlStr;
            retCode = HandleCall(session, request,null, out xmlStr, out binData);
            if (retCode != 0)
            {
                MU.OutputDebugString("CortexAPI - SetFeedProperty - failed");
                return retCode;
            }
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.LoadXml(xmlStr);
                XmlNodeList ackList = xml.GetElementsByTagName("AckMsg");
                // A missing AckMsg or a non-numeric ReturnCode ends in the catch and returns
                // API_ERR_WRONG_XML_FORMAT.
                retCode = Convert.ToInt32(CrtxApiXml.GetTagValue(ackList[0], "ReturnCode"));
            }
			catch (Exception e)
            {
                MU.OutputDebugString("CortexAPI - SetFeedProperty: exception: " + e.Message, e);
                return MU.API_ERR_WRONG_XML_FORMAT;
            }
            return retCode;
        }

        ///<summary>
        //(Reset counter)
        //resetCounter() resets the counter of a given feed to a given number and type of counting (entrance/exit).
        //Input parameters:
        //1. scannerId (int) = customerNumber of eCV (SCANNER) belonging to the feed.
        //2. feedNumber (int) = feedNumber  of feed.
        //3. value (int) = new value for counter.
        //4. type (string) = determines the Type of value. Can be 'In' or 'Out' (IN or OUT)  as  per the input value.
        ///</summary>
        public int ResetCounter(int scannerID, int feedNumber, int newCount, CrtxApiTypes.enCountingEventType inOrOut)
        {
            int retCode = 0;
            MU.OutputDebugString("CortexAPI - ResetCounter");

            int session = AddCallToPrimaryThread(64);
            string request;
            
            using (XmlBuilder xmlDoc = new XmlBuilder())
            {
                xmlDoc.XML_DECLARATION();
                xmlDoc.XML_BEGIN_TAG("ResetCounterMsg");
                xmlDoc.XML_LINE("SessionID", session);
                // Unlike the flat layout of the feed calls above, scannerID is written as
                // CustomerNumber inside a nested FeedID element.
                xmlDoc.XML_BEGIN_TAG("FeedID");
                xmlDoc.XML_LINE("CustomerNumber", scannerID);
                xmlDoc.XML_LINE("FeedNumber", feedNumber);
                xmlDoc.XML_END_TAG("FeedID");
                xmlDoc.XML_BEGIN_TAG("Event");
                // The event name is always CounterSet, and the new value and direction sit inside
                // Event/Counter.
                xmlDoc.XML_LINE("EventName", "CounterSet");
                xmlDoc.XML_BEGIN_TAG("Counter");
                xmlDoc.XML_LINE("Value", newCount);
                // The Type text is the enum member name, so the server receives the exact spelling
                // of the enCountingEventType member passed in.
                xmlDoc.XML_LINE("Type", inOrOut.ToString());
                xmlDoc.XML_END_TAG("Counter");
                xmlDoc.XML_END_TAG("Event");
                xmlDoc.XML_END_TAG("ResetCounterMsg");
                request = xmlDoc.ToXml();
            }
            byte[] binData;
            string xmlStr;
            retCode = HandleCall(session, request,null, out xmlStr, out binData);
            if (retCode != 0)
            {
                MU.OutputDebugString("ResetCounter - failed");
                return retCode;
            }
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.LoadXml(xmlStr);
                XmlNodeList ackList = xml.GetElementsByTagName("AckMsg");
                retCode = Convert.ToInt32(CrtxApiXml.GetTagValue(ackList[0], "ReturnCode"));
            }
			catch (Exception e)
            {
                MU.OutputDebugString("ResetCounter: exception: " + e.Message, e);
                return MU.API_ERR_WRONG_XML_FORMAT;
            }
            return retCode;
        }

        ///<summary>
        //(Set Permissions Dataset)
        //Sets the process server users, rule groups, manager users,
        //Alarm Call Recipients list and Time IP Restrictions list.
        //Input parameter:
        //1.dataset (byte array) = serialized dataset in binary format (when serializing the dataset to binary, 
        //it must set the remoting format attribute to binary format
        ///</summary>
        public int SetPermissionsDataset(byte[] dataset)
        {
            MU.OutputDebugString("SetPermissionsDataset");

            int session = AddCallToPrimaryThread(58);
            string request;
            using (XmlBuilder xmlDoc = new XmlBuilder())
            {
                xmlDoc.XML_DECLARATION();
                xmlDoc.XML_BEGIN_TAG("SetPermissionsDataset");
                xmlDoc.XML_LINE("SessionID", session);
                xmlDoc.XML_END_TAG("SetPermissionsDataset");
                request = xmlDoc.ToXml();
            }

            byte[] binData;
            string xmlStr;
            // The dataset bytes travel as HandleCall's binary argument, not inside the XML, so the
            // request text carries only the session.
            int retCode = HandleCall(session, request,dataset, out xmlStr, out binData);
            if (retCode != 0)
            {
                MU.OutputDebugString("SetPermitionsDataset - failed");
                return retCode;
            }

            // No try block surrounds this parse, so a reply that is not well-formed XML raises its
            // exception to the caller instead of returning a code.
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(xmlStr);
            XmlNodeList nodeList = xml.GetElementsByTagName("ReturnCode");
            if (nodeList.Count != 0)
            {
                // FirstChild is the text node inside ReturnCode. A reply without any ReturnCode
                // element counts as success and returns 0.
                int res = Convert.ToInt32(nodeList[0].FirstChild.InnerText);
                return res;
            }
            return 0;
        }

        ///<summary>
        //(Get Permissions Dataset)
        //Gets the process server users, rule groups, manager users,
        //Alarm Call Recipients list and Time IP Restrictions list.
        //Output parameter:
        //dataset (byte array) = serialized dataset in binary format (when serializing the dataset to binary, 
        //it must set the remoting format attribute to binary format
        ///</summary>
        public int GetPermissionsDataset(out byte[] dataset)
        {
            MU.OutputDebugString("GetPermissionsDataset");

            // This call passes 58, the same number used by SetPermissionsDataset and UserLogin.
            int session = AddCallToPrimaryThread(58);
            string request;
            using (XmlBuilder xmlDoc = new XmlBuilder())
            {

                xmlDoc.XML_DECLARATION();
                xmlDoc.XML_BEGIN_TAG("GetPermissionsDataset");
                xmlDoc.XML_LINE("SessionID", session);
                xmlDoc.XML_END_TAG("GetPermissionsDataset");
                request = xmlDoc.ToXml();
            }
            string xmlStr;
            // dataset is filled directly from HandleCall's binary output, so on a non-zero code
            // the caller gets whatever HandleCall left in it.
            int retCode = HandleCall(session, request, null, out xmlStr, out dataset);

            if (retCode != 0)
            {
                MU.OutputDebugString("GetPermitionsDataset - failed");
                return retCode;
            }

            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(xmlStr);
            // As in SetPermissionsDataset, a missing ReturnCode means 0, and a malformed reply
            // throws to the caller.
            XmlNodeList nodeList = xml.GetElementsByTagName("ReturnCode");
            if (nodeList.Count != 0)
            {
                int res = Convert.ToInt32(nodeList[0].FirstChild.InnerText);
                return res;
            }
            return 0;
        }

         /// <summary>
         /// Stops all video, then calls UserLogin with the name and password that the last
         /// UserLogin call stored. The result is therefore a user id or -1, exactly as UserLogin
         /// returns it; before any login, the stored fields are passed as they are.
         /// </summary>
         public int UserLogout()
        {
            StopAllVideo();
            return UserLogin(outname, oupass);
        }


         /// <summary>
         /// Confirm alarm from Cortex Manager
         /// </summary>
         public int UpdateAlarm(int dbalarmid, int userid, int ConfirmAlarm)
         {
             MU.OutputDebugString("CrtexAPI - UpdateAlarm started");

             int session = AddCallToPrimaryThread(100);
             string request;
             using (XmlBuilder xmlDoc = new XmlBuilder())
             {

                 xmlDoc.XML_DECLARATION();
                 xmlDoc.XML_BEGIN_TAG("UpdateAlarm");
                 xmlDoc.XML_LINE("SessionID", session);
                 // ConfirmAlarm is sent in spareInt3, the same tag QueryForAlarm reads back into
                 // AlarmData.ConfirmAlarm.
                 xmlDoc.XML_LINE("spareInt3", ConfirmAlarm);
                 xmlDoc.XML_LINE("DBAlarmID", dbalarmid);
                 xmlDoc.XML_LINE("UserID", userid);
                 xmlDoc.XML_END_TAG("UpdateAlarm");
                 request = xmlDoc.ToXml();
             }
             string xmlStr;
             byte[] binData;

             int retCode = HandleCall(session, request, null, out xmlStr, out binData);
             if (retCode != 0)
             {
                 MU.OutputDebugString("CortexAPI UpdateAlarm - failed return code " + retCode.ToString());
                 return retCode;
             }

             XmlDocument xml = new XmlDocument();
             xml.XmlResolver = null;
             xml.LoadXml(xmlStr);
             // If the reply has no ReturnCode, retCode keeps the 0 from HandleCall and the update
             // is logged as a success.
             XmlNodeList nodeList = xml.GetElementsByTagName("ReturnCode");
             if (nodeList.Count != 0)
             {
                 retCode = Convert.ToInt32(nodeList[0].FirstChild.InnerText);
             }
             if (retCode == 0)
             {
                 MU.OutputDebugString("CortexAPI UpdateAlarm - Success");
             }
             else
             {
                 MU.OutputDebugString("CortexAPI UpdateAlarm - failed return code " + retCode.ToString());
            }
             return retCode;
         }


        /// <summary>
         /// Login new user
        /// </summary>
         public int UserLogin(string username, string password)
        {

             // The credentials are stored before the request is sent, so even a rejected login
             // replaces what UserLogout will replay.
             outname = username;
             oupass = password;
            MU.OutputDebugString("CrtexAPI - UserLogin started");

            int session = AddCallToPrimaryThread(58);
            string request;
            using (XmlBuilder xmlDoc = new XmlBuilder())
            {

                xmlDoc.XML_DECLARATION();
                xmlDoc.XML_BEGIN_TAG("UserLoginMsg");
                xmlDoc.XML_LINE("SessionID", session);
                xmlDoc.XML_LINE("UserName", username);
                xmlDoc.XML_LINE("Password", password);
                xmlDoc.XML_END_TAG("UserLoginMsg");
                request = xmlDoc.ToXml();
            }
            string xmlStr;
            byte[] binData;

            int retCode = HandleCall(session, request, null, out xmlStr, out binData);
            if (retCode != 0)
            {
                MU.OutputDebugString("CortexAPI UserLogin - failed return code " + retCode.ToString());
                // The result is a user id, so a transport failure gives -1 like a rejected login.
                return -1;
            }

            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(xmlStr);
            XmlNodeList nodeList = xml.GetElementsByTagName("ReturnCode");
            int userid = -1;
            // UserID is read only when a ReturnCode element exists, and in that case a UserID
            // element is expected as well. For example, ReturnCode 0 with UserID 17 returns 17,
            // while ReturnCode 5 returns -1.
            XmlNodeList nodeListID = xml.GetElementsByTagName("UserID");
            if (nodeList.Count != 0)
            {
                 retCode = Convert.ToInt32(nodeList[0].FirstChild.InnerText);
                 userid = Convert.ToInt32(nodeListID[0].FirstChild.InnerText);
            }
            if (retCode == 0)
            {
                MU.OutputDebugString("CortexAPI UserLogin - Success");
                // A successful login stops all running video, as UserLogout does before it logs in
                // again.
                StopAllVideo();
            }
            else
            {
                MU.OutputDebugString("CortexAPI UserLogin - failed return code " + retCode.ToString());
            }
            // The user id is returned instead of retCode, so a server-side failure code is only
            // written to the debug log, and the result is -1.
            return retCode == 0 ? userid : -1;
        }

        ///<summary>
        //(start cruise interval)
        //start feed Rounds according to calculated RoundInfo.
        //see RoundInfo class
        ///</summary>
        public int StartCruiseInterval(int CustomerNumber, int FeedNumber, RoundInfo info)
        {
            try
            {
                MU.OutputDebugString("CrtexAPI - StartCruiseInterval started");

                int session = AddCallToPrimaryThread(122);
                // Json.NET serializes RoundInfo to JSON, and that JSON text becomes the content of
                // the RoundInfo element.
                string info_asstr = JsonConvert.SerializeObject(info);

                string request;
                using (XmlBuilder xmlDoc = new XmlBuilder())
                {
                    xmlDoc.XML_DECLARATION();
                    xmlDoc.XML_BEGIN_TAG("StartCruiseIntervalMsg");
                    xmlDoc.XML_LINE("SessionID", session);
                    xmlDoc.XML_LINE("CustomerNumber", CustomerNumber);
                    xmlDoc.XML_LINE("FeedNumber", FeedNumber);
                    xmlDoc.XML_LINE("RoundInfo", info_asstr);
                    
                    xmlDoc.XML_END_TAG("StartCruiseIntervalMsg");
                    request = xmlDoc.ToXml();
                }

                string xmlStr;
                byte[] binData;

                // Transport failures return HandleCall's code unchanged.
                int retCode = HandleCall(session, request, null, out xmlStr, out binData);
                if (retCode != 0)
                {
                    MU.OutputDebugString("CortexAPI StartCruiseInterval - return code " + retCode.ToString());
                    return retCode;
                }

                try
                {
                    XmlDocument xml = new XmlDocument();
                    xml.XmlResolver = null;
                    xml.LoadXml(xmlStr);
                    // The server's ReturnCode from the first AckMsg is the result, with parse
                    // failures mapped to API_ERR_WRONG_XML_FORMAT.
                    XmlNodeList ackList = xml.GetElementsByTagName("AckMsg");
                    retCode = Convert.ToInt32(CrtxApiXml.GetTagValue(ackList[0], "ReturnCode"));
                }
                catch (Exception e)
                {
                    MU.OutputDebugString("ResetCounter: exception: " + e.Message, e);
                    return MU.API_ERR_WRONG_XML_FORMAT;
                }
                return retCode;

            }
            catch (Exception e) 
            {
                // The outer catch covers everything outside the reply parse, such as serialization
                // or request building, and returns -1 rather than a named error code.
                MU.OutputDebugString("CortexAPI StartCruiseInterval Error: " + e.Message + e.StackTrace);
                return -1;
            }
            

        }

        ///<summary>
        //(stop cruise interval)
        //stop feed Rounds according to calculated RoundInfo.
        //see RoundInfo class
        ///</summary>
        public int StopCruiseInterval(int CustomerNumber, int FeedNumber)
        {
            try
            {
                MU.OutputDebugString("CrtexAPI - StopCruiseInterval started");

                // The stop request carries only the feed identity; no RoundInfo is sent.
                int session = AddCallToPrimaryThread(123);

                string request;
                using (XmlBuilder xmlDoc = new XmlBuilder())
                {
                    xmlDoc.XML_DECLARATION();
                    xmlDoc.XML_BEGIN_TAG("StopCruiseIntervalMsg");
                    xmlDoc.XML_LINE("SessionID", session);
                    xmlDoc.XML_LINE("CustomerNumber", CustomerNumber);
                    xmlDoc.XML_LINE("FeedNumber", FeedNumber);
                    xmlDoc.XML_END_TAG("StopCruiseIntervalMsg");
                    request = xmlDoc.ToXml();
                }

                string xmlStr;
                byte[] binData;

                int retCode = HandleCall(session, request, null, out xmlStr, out binData);
                if (retCode != 0)
                {
                    MU.OutputDebugString("CortexAPI StopCruiseInterval - return code " + retCode.ToString());
                    return retCode;
                }

                try
                {
                    XmlDocument xml = new XmlDocument();
                    xml.XmlResolver = null;
                    xml.LoadXml(xmlStr);
                    XmlNodeList ackList = xml.GetElementsByTagName("AckMsg");
                    retCode = Convert.ToInt32(CrtxApiXml.GetTagValue(ackList[0], "ReturnCode"));
                }
                catch (Exception e)
                {
                    MU.OutputDebugString("ResetCounter: exception: " + e.Message, e);
                    return MU.API_ERR_WRONG_XML_FORMAT;
                }
                return retCode;

            }
            catch (Exception e)
            {
                // Any exception outside the reply parse returns -1, matching StartCruiseInterval.
                MU.OutputDebugString("CortexAPI StopCruiseInterval Error: " + e.Message + e.StackTrace);
                return -1;
            }


        }

        ///<summary>
        //(Acknowledge alarm message)
        //Sends Acknowledge alarm msg for feed
        //Input parameters:
        //1.scannerId (int) = customerNumber of eCV(SCANNER) belonging to the feed.
        //2.feedNumber (int) = feedNumber(device number) of feed.
        ///</summary>
        public int AcknowledgeAlarm(int scannerID, int feedNumber)
        {
            MU.OutputDebugString("AcknowledgeAlarm");

            byte[] binData;
            string xmlStr;
            int session = AddCallToPrimaryThread(66);
            
            // CrtxApiXml.FeedMessage builds the request under the element name AckEventMsg, with
            // the feed identity and the session.
            string request = CrtxApiXml.FeedMessage("AckEventMsg", scannerID, feedNumber, session);

            int retCode = HandleCall(session, request, null, out xmlStr, out binData);
            if (retCode != 0)
            {
                MU.OutputDebugString("AcknowledgeAlarm failed");
                return retCode;
            }
            // parse the reply
            XmlDocument xml = new XmlDocument();            
            xml.XmlResolver = null;
            try
            {
                xml.LoadXml(xmlStr);
                XmlNodeList tempNodeLst = xml.GetElementsByTagName("ReturnCode");
                // A reply with no ReturnCode element returns
                // API_ERR_INTERNAL_TYPE_CONVERSION_FAILED rather than success.
                if (tempNodeLst.Count == 0)
                {
                    MU.OutputDebugString("AcknowledgeAlarm - missing return code");
                    return MU.API_ERR_INTERNAL_TYPE_CONVERSION_FAILED;
                }
                // Trim lets whitespace around the digits pass, so " 0 " parses to 0.
                retCode = Convert.ToInt32(tempNodeLst[0].FirstChild.InnerText.Trim());
                MU.OutputDebugString("AcknowledgeAlarm - return code " + MU.StrError(retCode));
            }
            catch (Exception e)
            {
                MU.OutputDebugString("AcknowledgeAlarm exception - " + e.Message, e);  
            }
            return retCode;
        }

        ///<summary>
        //(get map)
        //receive map from server.
        //output parameters:
        //1.jpg (byte[]) = binary buffer of the map picture.
        //2.xmlString - map xml string
        ///</summary>
        public int ReceiveMap(string mapName,out byte[] jpg, out string xmlString)
        {
            MU.OutputDebugString("GetMAP");

            int session = AddCallToPrimaryThread(61);
            string request;
            using (XmlBuilder xmlDoc = new XmlBuilder ())
            {
                xmlDoc.XML_DECLARATION();
                xmlDoc.XML_BEGIN_TAG("GetMapDataMsg");
                xmlDoc.XML_LINE("SessionID", session);
                xmlDoc.XML_LINE("MapName", mapName);
                xmlDoc.XML_END_TAG("GetMapDataMsg");
                request = xmlDoc.ToXml();
            }
            // HandleCallBLOB fills xmlString with the reply text and jpg with the binary part,
            // using a separate connection when one can be opened.
            int retCode = HandleCallBLOB(session, request,null, out xmlString, out jpg);

            if (retCode != 0)
            {
                MU.OutputDebugString("GetMAP - failed with " + retCode.ToString());
                return retCode;
            }

            // Checks run in a fixed order: HandleCall's code first, then empty reply text, then a
            // missing image. Both the empty-text and missing-image cases return
            // API_ERR_FILE_NOT_FOUND.
            if (xmlString == null || xmlString.Length == 0)
            {
                MU.OutputDebugString("GetMSF found no MSFs");
                return MU.API_ERR_FILE_NOT_FOUND;
            }

            if (jpg == null)
            {
                MU.OutputDebugString("GetMAP found no jpg");
                return MU.API_ERR_FILE_NOT_FOUND;
            }

            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            try
            {
                // Reply text that is not XML returns API_ERR_WRONG_MSF_FORMAT, while jpg keeps the
                // received bytes.
                xml.LoadXml(xmlString);
            }
            catch ( Exception e)
            {
                string s = e.Message;
                return MU.API_ERR_WRONG_MSF_FORMAT;
            }
            // A non-zero ReturnCode clears xmlString and is returned, so the caller does not keep
            // the error reply as map data. A reply without ReturnCode counts as success.
            XmlNodeList nodeList = xml.GetElementsByTagName("ReturnCode");
            if (nodeList.Count != 0)
            {
                int res = Convert.ToInt32(nodeList[0].FirstChild.InnerText.Trim());

                if (res != 0)
                {
                    xmlString = "";
                    MU.OutputDebugString("GetMAP received an error reply, code - " + res.ToString());
                    return res;
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs one request over a fresh connection when possible, otherwise over mComm. Callers
        /// get HandleCall's result and outputs unchanged, and the extra connection is closed before
        /// returning.
        /// </summary>
        private int HandleCallBLOB(int sessionID,string request,byte[] inData, out string xmlString, out byte[] outData)
        {
            int retCode;
            // A new Comm is created for every call, so map transfers do not share a connection
            // object with each other.
            Comm toSendComm = new Comm(null,mInMsqQ,null, "Map", MU.enDeviceType.Cliant);
            toSendComm.Connect(); //connect to the cms server
            
            try
            {
                // Polls in 10 ms steps until TryingConnect clears. There is no timeout here, so
                // the wait lasts as long as Comm keeps that flag set.
                while (toSendComm.TryingConnect)
                {
                    Thread.Sleep(10);//wait till trying connect is finished
                }
                // if connected - use new connection, otherwise use the original one
                ICommunicationProvider usedComm;
                // If the new connection did not come up, the request falls back to the existing
                // mComm, so the call can still succeed without a second connection.
                if (!toSendComm.IsConnected)
                {
                    usedComm = this.mComm; //use the original connection
                }
                else
                {
                    usedComm = toSendComm; //use toSendComm
                    // SendStatusMessage goes out on the new connection before the request itself.
                    usedComm.SendStatusMessage(); //init the blob connection
                }
                // handle the call using usedComm
                retCode = HandleCall(usedComm, sessionID, request, inData, out xmlString, out outData);
            }
            finally
            {
                // dispose of the communication object
                if (toSendComm.IsConnected)
                {
                    // Only the new connection is disconnected; mComm is left open whichever
                    // connection carried the request.
                    toSendComm.Disconnect();
                }
            }
            return retCode;
        }
        ///<summary>
        //Obsolete, use ReceiveMap
        ///</summary>
        public int GetMap(string mapName, out byte[] jpg, out string xmlString)
        {
            // Delegates to ReceiveMap with the same arguments, so both names return identical
            // results.
            return ReceiveMap(mapName, out jpg, out xmlString);
        }
        /// <summary>
        //(Set map)
        //Sets MAP
        //Input parameters:
        //1.jpg (byte[]) = jpg binary buffer
        //2.xmlString (string) = Map's info (xml string)
        ///</summary>
        public int SetMap(string mapName, byte[] jpg, string xmlString)
        {
            MU.OutputDebugString("SetMap");

            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            // PreserveWhitespace keeps the caller's formatting in the InnerXml that is sent below.
            xml.PreserveWhitespace = true;
            try
            {
               
                // xmlString must already be a complete XML document; this method only patches its
                // SessionID and MapName.
                xml.LoadXml(xmlString);
            }
            catch (Exception e)
            {
                string s = e.Message;
                MU.OutputDebugString("SetMAP - illegal MapXml, wrong XML format - " + e.Message, e);
                return MU.API_ERR_WRONG_XML_FORMAT;
            }
            // The session is requested only after the caller's XML has loaded, so an invalid
            // document returns before any session is taken.
            int session = AddCallToPrimaryThread(60);

            // The first SessionID anywhere in the document is overwritten with the new session.
            // Otherwise a new SessionID is added to SetMapDataMsg, and a document with neither
            // element returns API_ERR_WRONG_MSF_FORMAT.
            XmlNodeList nodeList = xml.GetElementsByTagName("SessionID");
            if (nodeList.Count != 0)
            {
                nodeList[0].InnerText = session.ToString();
            }
            else
            {
                nodeList = xml.GetElementsByTagName("SetMapDataMsg");
                if (nodeList.Count == 0)
                {
                    return MU.API_ERR_WRONG_MSF_FORMAT;
                }
                XmlElement sessionElement = xml.CreateElement("SessionID");
                sessionElement.InnerText = session.ToString();
                // InsertAfter with FirstChild makes the new element the second child. If
                // SetMapDataMsg is empty, FirstChild is null and InsertAfter places the element at
                // the start.
                nodeList[0].InsertAfter(sessionElement, nodeList[0].FirstChild);
            }
            nodeList = xml.GetElementsByTagName("MapName");
            if (nodeList.Count != 0)
            {
                // The mapName argument always replaces any MapName already in the document, so the
                // argument decides which map is stored.
                nodeList[0].InnerText = mapName;
            }
            else
            {
                nodeList = xml.GetElementsByTagName("SetMapDataMsg");
                if (nodeList.Count == 0)
                {
                     return MU.API_ERR_WRONG_MSF_FORMAT;
                }
                // MapName is inserted the same way as SessionID. If both are inserted, MapName
                // ends up directly after the first child and SessionID moves one place later.
                XmlElement sessionElement = xml.CreateElement("MapName");
                sessionElement.InnerText = mapName;
                nodeList[0].InsertAfter(sessionElement, nodeList[0].FirstChild);
            }
            CortexAPI.HandleCallHandler handleCall =
                new CortexAPI.HandleCallHandler(HandleCallBLOB);
            string result;
            byte[] tmp;

            int retCode;
            // BeginInvoke runs HandleCallBLOB on a thread-pool thread with the patched XML and the
            // image bytes, and this thread polls every 10 ms until it completes.
            IAsyncResult asynResult = handleCall.BeginInvoke(session, xml.InnerXml, jpg,
                out result, out tmp, null, null);

            while (!asynResult.IsCompleted)
            {
                Thread.Sleep(10);
            }

            // Call EndInvoke to retrieve the results.
            retCode = handleCall.EndInvoke(out result, out tmp, asynResult);

            if (retCode != 0)
            {
                MU.OutputDebugString("setMap - failed");
                return retCode;
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(result);
                nodeList = xmlDoc.GetElementsByTagName("AckMsg");
                // ReturnCode is read from the first AckMsg. Any exception while parsing leaves
                // result empty, which becomes API_ERR_OPPERATION_FAILED.
                result = CrtxApiXml.GetTagValue(nodeList[0], "ReturnCode");
            }
            catch
            {
                result = "";
            }
            
            if ("" == result)
            {
                MU.OutputDebugString("SetMap - wrong ack formt - " + result);
                return MU.API_ERR_OPPERATION_FAILED;
            }
            // Convert.ToInt32 is outside the try, so a non-numeric ReturnCode throws out of SetMap
            // rather than returning a code.
            return (Convert.ToInt32(result));
        }

        ///<summary>
        //(Delete map)
        //Deletes map
        //Input parameter:
        //1. mapName (string) = name of map (by this name the server stores the map on its file system)
        ///</summary>
        public int DeleteMap(string mapName)
        {
            MU.OutputDebugString("DeleteMAP");
             byte[] result;
           string  sResult;  
            int session = AddCallToPrimaryThread(62);
           string request;
           using (XmlBuilder xmlDoc = new XmlBuilder())
           {
               xmlDoc.XML_DECLARATION();
               xmlDoc.XML_BEGIN_TAG("DeleteMapMsg");
               xmlDoc.XML_LINE("SessionID", session);
               xmlDoc.XML_LINE("MapName", mapName);
               xmlDoc.XML_END_TAG("DeleteMapMsg");
               request = xmlDoc.ToXml();
           }

            // DeleteMap uses plain HandleCall, not HandleCallBLOB, since only text travels.
            int retCode = HandleCall(session, request, null, out sResult,out result);
            if (retCode != 0 || "" == sResult || sResult == null)
            {
                MU.OutputDebugString("DeleteMap - failed with " + retCode.ToString());
                return retCode;
            }

            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            try
            {
                // Reply text that is not XML returns API_ERR_WRONG_MSF_FORMAT.
                xml.LoadXml(sResult);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("DeleteMap - " + e.Message, e);
                return MU.API_ERR_WRONG_MSF_FORMAT;
            }
            // parse the reply                  
            XmlNodeList nodeList = xml.GetElementsByTagName("ReturnCode");
            // A non-zero ReturnCode is returned as is; a missing ReturnCode counts as success.
            if (nodeList.Count != 0)
            {
                retCode = Convert.ToInt32(nodeList[0].FirstChild.InnerText.Trim());

                if (retCode != 0)
                {
                    sResult = "";
                    MU.OutputDebugString("GetMAP received an error reply, code - " + retCode.ToString());
                    return retCode;
                }
            }

            return 0;
        }

        ///<summary>
        //(get maps list)
        //Gets maps list
        //Output parameter:
        //mapsNames [string []] = maps names in server.
        ///</summary>
        public int GetMapsList(out string[] mapsNames)
        {
            MU.OutputDebugString("GetMapsList");
            mapsNames = null;
            byte[] result;
            string sResult;
            int session = AddCallToPrimaryThread(63);
           string request;
           using (XmlBuilder xmlDoc = new XmlBuilder())
           {
               xmlDoc.XML_DECLARATION();
               xmlDoc.XML_BEGIN_TAG("GetMapListMsg");
               xmlDoc.XML_LINE("SessionID", session);
               xmlDoc.XML_END_TAG("GetMapListMsg");
               request = xmlDoc.ToXml();
           }
            int retCode = HandleCall(session, request, null, out sResult,out result);
            if (retCode != 0)
            {
                MU.OutputDebugString("GetMapsList failed with - " + retCode.ToString());
                return retCode;
            }

            // parse the reply
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            try
            {
                xml.LoadXml(sResult);
                XmlNodeList mapsNodeList = xml.GetElementsByTagName("MapName");
                // The array is sized before the empty check, so a reply with no MapName elements
                // returns 0 with an empty array, not null.
                mapsNames = new string[mapsNodeList.Count];
                if (mapsNodeList.Count == 0)
                {
                    MU.OutputDebugString("GetMapsList no MAPs");
                    return 0;
                }
                // get maps names
                int i = 0;
                foreach (XmlNode map in mapsNodeList)
                {
                    // Each name is the text of the MapName element's first child, kept in document
                    // order.
                    mapsNames[i] = map.FirstChild.InnerText;
                    i++;
                }
                string str = "GetMapsList found " + i.ToString() + " Maps";
                MU.OutputDebugString(str);
            }
            catch (Exception e)
            {
                MU.OutputDebugString("GetMapsList exception - " + e.Message, e);
            }
            return 0;
        }



    }
}
