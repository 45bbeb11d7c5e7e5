/*
 * Builds the XML messages that start and stop live video from a device, and keeps a table from
 * customer number to connection ID, filled from status messages. GetLiveVideoReqMessage and
 * HandleStopLiveVideoReq are static and only return message text. OnStatus is the instance member
 * that updates the shared Hashtable, holding its SyncRoot lock while it does so.
 */
using System;
using System.Collections;
using System.Xml;
using LorbeDex;

namespace EdgeDeviceConnection
{
	public class MVSIPStandAloneHandler : IMVSHandler
	{
        /// <summary>
        /// Maps each customer number to the latest connection ID that reported status for it.
        /// </summary>
        private Hashtable MVSRegistrator = new Hashtable();
        private ILogger m_Logger;
        
                public MVSIPStandAloneHandler(LorbeDex.ILogger iLogger)
        {
            m_Logger = iLogger;
        }

        /// <summary>
        /// Returns true for any call and leaves the table unchanged.
        /// </summary>
        public bool OnUnregistr(int connectionID,string str)
        {
            //this function is not in use
            return true;
        }

        /// <summary>
        /// This function creates a message for requesting live video
        /// </summary>
        /// <param name="fCif">true: CIF; false: CIV</param>
        public static string GetLiveVideoReqMessage(int scannerCustomerNum, int feedId, string ipAddress, int sessionID, bool fCif, int frameRateDivider)
        {
            string strMes = string.Empty;
            using (XmlBuilder xmlBuilder = new XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("StartLiveVideoMsg");

                xmlBuilder.XML_LINE("SessionID", 0);// The Session ID is only supported from 3.1.5 device versions.

                // FrameSize carries the enum member name, Cif or CIV, as chosen by fCif.
                if (fCif)
                {
                    xmlBuilder.XML_LINE("FrameSize", MU.enVideoSize.Cif.ToString()); //CIF 	
                }
                else
                {
                    xmlBuilder.XML_LINE("FrameSize", MU.enVideoSize.CIV.ToString()); //CIV 	
                }

                xmlBuilder.XML_BEGIN_TAG("FeedID");

                xmlBuilder.XML_LINE("CustomerNumber", scannerCustomerNum.ToString());
                xmlBuilder.XML_LINE("FeedNumber", feedId.ToString());

                xmlBuilder.XML_END_TAG("FeedID");

                xmlBuilder.XML_LINE("IP", ipAddress);

                // FrameRateDivider is written only when it is positive; with 0 or less the element
                // is left out.
                if (frameRateDivider > 0)
                {
                    xmlBuilder.XML_LINE("FrameRateDivider", frameRateDivider);
                }
                xmlBuilder.XML_END_TAG("StartLiveVideoMsg");
                strMes = xmlBuilder.ToXml();
            }
           
            return strMes;
        }

        /// <summary>
        /// This function creates the message to stop Live video
        /// </summary>
        public static string HandleStopLiveVideoReq(int scannerCustomerNumber, int feedNumber, string ipAddress)
        {
            string sBuffer;
            using (XmlBuilder xmlBuilder = new XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("StopSendingLiveVideo");

                xmlBuilder.XML_LINE("FeedNumber", feedNumber.ToString());
                xmlBuilder.XML_LINE("SessionID", 0);// The Session ID is only supported from 3.1.5 device versions.
                xmlBuilder.XML_LINE("IP", ipAddress);

                xmlBuilder.XML_END_TAG("StopSendingLiveVideo");
                sBuffer = xmlBuilder.ToXml();
            }

            return sBuffer;
        }
        
       

        /// <summary>
        /// Reads the first CustomerNumber element, trims and parses its text, then stores
        /// connectionID for that number, replacing any earlier entry. A missing element or
        /// non-numeric text throws before the lock is taken and is only logged. The method returns
        /// true in every case.
        /// </summary>
        public bool OnStatus(int connectionID,XmlDocument xmlDoc)
        {
            try
            {
                XmlNodeList rec_CustomerNumber = xmlDoc.GetElementsByTagName("CustomerNumber");
                int nCrtx=System.Convert.ToInt32(rec_CustomerNumber[0].FirstChild.Value.Trim());
                System.Threading.Monitor.Enter(MVSRegistrator.SyncRoot);
                if (MVSRegistrator.ContainsKey(nCrtx))
                {
                    MVSRegistrator[nCrtx] = connectionID;
                }
                else
                {
                    MVSRegistrator.Add(nCrtx,connectionID);
                }
                System.Threading.Monitor.Exit(MVSRegistrator.SyncRoot);
            }
            catch (Exception e)
            {
                m_Logger.PrintString(this,e.Message);
            }

            return true;
        }
    }
}
