/*
 * Builds the XML text of outgoing protocol messages and reads single values back out of received
 * XML. Each message method writes a declaration, a root tag, child lines and the closing tag
 * through a LorbeDex.XmlBuilder. A using block disposes that builder after ToXml returns the text.
 * XmlFeedID instead writes a FeedID element into a builder the caller owns, which is how
 * FeedMessage nests it inside its own root. The only outside state read is CortexAPI.mWanIP, two
 * registry keys and the executing assembly's version.
 */
using System;
using System.Xml;
using Microsoft.Win32;

namespace CortexAPILib
{
    /// <summary>
    /// This class encodes COrtex protocol messages
    /// </summary>
    public class CrtxApiXml
    {
        public CrtxApiXml()
        { }

        private static string FormatVersionNumber( string ver )
        {
            string formattedVer = ver.Replace('.', '_');
            string[] formattedVerArray = formattedVer.Split(new char[]{'_'});
            
            for( int i = 0; i < 6 - formattedVerArray.Length; ++i )
            {
                formattedVer += "_0";
            }
            
            return formattedVer;
        }

        /// <summary>
        /// Builds the StatusMsg registration. The version sent is that of the executing assembly,
        /// whatever the caller's own version is.
        /// </summary>
        public static string RegisterToManagerMessage(int customerNumber, int connectionID,
                                                    string DeviceName, string DeviceType, string localSubnet )
        {
            using (LorbeDex.XmlBuilder xmlBuilder = new LorbeDex.XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("StatusMsg");

                xmlBuilder.XML_LINE("CustomerNumber", customerNumber.ToString());
                xmlBuilder.XML_LINE("VersionNumber", FormatVersionNumber(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()) );
                xmlBuilder.XML_LINE("IP", CortexAPI.mWanIP );

                xmlBuilder.XML_LINE("Subnet", localSubnet);
                xmlBuilder.XML_LINE("DeviceName", DeviceName);

                xmlBuilder.XML_LINE("DeviceType", DeviceType);
                // Feed counts are added only for this exact, case-sensitive type string.
                if( DeviceType == "OCScanner" )
                {
                    // The second key is tried only when the first is missing. Both are opened with
                    // write access even though they are only read here.
                    RegistryKey mateRegKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\MATE", true);
                    if(mateRegKey == null)
                    {
                        mateRegKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\VCA", true);
                    }

                    Object numOfFeeds = mateRegKey != null ? mateRegKey.GetValue("NumOfFeeds") : null;
                    Int32 numOfFeedsValue = 0;
                    Int32 TotalFeedsValue = 0;
                    // A missing key or a missing value leaves the count at 0. A stored value that
                    // Convert.ToInt32 cannot turn into a number throws, and nothing in this method
                    // catches it.
                    if (numOfFeeds != null)
                    {
                        numOfFeedsValue = Convert.ToInt32(numOfFeeds);
                    }

                    numOfFeeds = mateRegKey != null ? mateRegKey.GetValue("TotalFeeds") : null;
                    if (numOfFeeds != null)
                    {
                        TotalFeedsValue = Convert.ToInt32(numOfFeeds);
                    }

                    xmlBuilder.XML_LINE("NumOfFeeds", numOfFeedsValue.ToString());
                    xmlBuilder.XML_LINE("TotalFeeds", TotalFeedsValue.ToString()); 
                }

                xmlBuilder.XML_END_TAG("StatusMsg");

                return (xmlBuilder.ToXml());
            }
        }

        /// <summary>
        /// messageType becomes the root tag name, so it must be a valid XML element name; SessionID
        /// is the only child.
        /// </summary>
        public static string ReqMessage(string messageType, int sessionID)
        {
            using (LorbeDex.XmlBuilder xmlBuilder = new LorbeDex.XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG(messageType);

                xmlBuilder.XML_LINE("SessionID", sessionID.ToString());

                xmlBuilder.XML_END_TAG(messageType);

                return (xmlBuilder.ToXml());
            }
        }

        /// <summary>
        /// Writes a FeedID element with preset 0. The FeedMessage overload without a preset passes
        /// -1 instead, so the two defaults differ.
        /// </summary>
        public static void XmlFeedID(LorbeDex.XmlBuilder xmlBuilder, int scannerCustomerNum, int feedNum)
        {
            XmlFeedID(xmlBuilder, scannerCustomerNum, feedNum, 0);
        }

        public static void XmlFeedID(LorbeDex.XmlBuilder xmlBuilder, int scannerCustomerNum, int feedNum, int preset)
        {
            xmlBuilder.XML_BEGIN_TAG("FeedID");

            xmlBuilder.XML_LINE("CustomerNumber", scannerCustomerNum.ToString());
            xmlBuilder.XML_LINE("FeedNumber", feedNum.ToString());
            xmlBuilder.XML_LINE("Preset", preset.ToString());

            xmlBuilder.XML_END_TAG("FeedID");
        }

        public static string FeedMessage(string messageType, int scannerCustomerNum, int feedNumber, int sessionID)
        {
            return FeedMessage(messageType, scannerCustomerNum, feedNumber, sessionID, -1 );
        }

        /// <summary>
        /// SessionID is written before the nested FeedID block, both inside a root tag named by
        /// messageType.
        /// </summary>
        public static string FeedMessage(string messageType, int scannerCustomerNum, int feedNumber, int sessionID, int preset )
        {
            using (LorbeDex.XmlBuilder xmlBuilder = new LorbeDex.XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG(messageType);

                xmlBuilder.XML_LINE("SessionID", sessionID.ToString());
                XmlFeedID(xmlBuilder, scannerCustomerNum, feedNumber, preset);

                xmlBuilder.XML_END_TAG(messageType);
                return (xmlBuilder.ToXml());
            }
        }

        /// <summary>
        /// node must be an XmlElement, or the cast throws. GetElementsByTagName searches all
        /// descendants, so it returns the first match in document order, trimmed, even if that
        /// match is nested deep. An absent tag gives "".
        /// </summary>
        public static string GetTagValue(XmlNode node, string tag)
        {
            XmlElement elem = (XmlElement)node;
            XmlNodeList nodeList = elem.GetElementsByTagName(tag);
            if (nodeList.Count == 0)
            {
                return "";
            }
            return nodeList[0].InnerText.Trim();
        }

        /// <summary>
        /// Returns -1 when the tag is absent, which cannot be told apart from a tag that holds -1.
        /// Text that is not an integer, including empty text, makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        public static int GetTagValueInt(XmlNode node, string tag)
        {
            XmlElement elem = (XmlElement)node;
            XmlNodeList nodeList = elem.GetElementsByTagName(tag);
            if (nodeList.Count == 0)
            {
                return -1;
            }
            return Convert.ToInt32(nodeList[0].InnerText.Trim());
        }

        public static string QueryMsg(int sessionID, string[] alarmType, int scannerCustomerNumber, int feedNumber, DateTime startTimeInterval, DateTime endTimeInterval, int alarmID, string DVRalarmID, int uselastNAlarms)
        {
            using (LorbeDex.XmlBuilder xmlBuilder = new LorbeDex.XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("AlarmQueryMsg");
                xmlBuilder.XML_LINE("SessionID", sessionID.ToString());

                if (alarmType != null)
                {
                    // Writes one Type line per entry, in array order; a null array writes none.
                    for (int i = 0; i < alarmType.Length; i++)
                    {
                        xmlBuilder.XML_LINE("Type", alarmType[i]);
                    }
                }

                xmlBuilder.XML_LINE("CustomerNumber", scannerCustomerNumber.ToString());
                xmlBuilder.XML_LINE("FeedNumber", feedNumber.ToString());
                // DateTime.ToString uses the current culture, so the text of both interval values
                // depends on the machine's settings.
                xmlBuilder.XML_LINE("StartTimeInterval", startTimeInterval.ToString());
                xmlBuilder.XML_LINE("EndTimeInterval", endTimeInterval.ToString());
                xmlBuilder.XML_LINE("UseLastNAlarms", uselastNAlarms.ToString());
                xmlBuilder.XML_LINE("AlarmID", alarmID.ToString());
                // DvrAlarmID is left out only when it is exactly the empty string.
                if ("" != DVRalarmID) xmlBuilder.XML_LINE("DvrAlarmID", DVRalarmID);

                xmlBuilder.XML_END_TAG("AlarmQueryMsg");

                return (xmlBuilder.ToXml());
            }
        }
    }
}
