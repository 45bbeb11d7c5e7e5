using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using LorbeDex;

namespace Definitions
{
    /// <summary>
    /// Return codes of the video and alarm calls; SYS_OK is the 0 that HandleCall returns on success.
    /// </summary>
    public static class ERROR_CODES
    {
        public const int SYS_OK = MU.API_ERR_SUCCESS;
        public const int NVAPI_STATUS_ERROR = MU.API_ERR_OPPERATION_FAILED;
        public const int SYS_RETURN_CODE_NODE_MISSING = MU.API_ERR_WRONG_XML_FORMAT;
    }

    /// <summary>
    /// Commands in the dwData of a WM_COPYDATA message to the AVCDownloader program.
    /// </summary>
    public enum CONTROLLER_COMMAND
    {
        eJPBGetByIP = 1
    }

    public static class SerializeHelper
    {
        /// <summary>
        /// The object as an XML document, UTF-8 without a byte order mark.
        /// </summary>
        public static byte[] SerializeToXml(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = new UTF8Encoding(false);
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                }
                return stream.ToArray();
            }
        }
    }
}
