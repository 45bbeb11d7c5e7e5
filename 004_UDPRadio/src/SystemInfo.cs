/*
 * Builds the host information XML: a SystemInfo root that, when the network bit is asked for,
 * holds a Network element with one Adapter per non-loopback interface. getXml walks the interfaces
 * in the order the system gives them, asks getAdapterXml for each adapter's fragment, and checks
 * the UTF-8 size before appending it. Each fragment carries the adapter's name and MAC, its IPv4
 * addresses with masks, its gateways and its DNS servers.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace UDPRadio
{
    /// <summary>
    ///     主机基本信息（XML），回应 NetworkResponse 时使用
    /// </summary>
    public class SystemInfo
    {
        //信息类别：网卡
        private const uint NETWORK_INFO = 16u;
        //Tool 接收缓冲为 10KB，XML 需留出命令和主机名的位置
        private const int MAX_XML_BYTES = 9 * 1024;

        /// <summary>
        ///     按类别取主机信息，16 为网卡（名称、IP、掩码、网关、DNS、MAC）
        /// </summary>
        /// <param name="infoType"></param>
        /// <returns></returns>
        public string getXml(uint infoType)
        {
            StringBuilder xml = new StringBuilder("<SystemInfo>");
            // Only bit 16 is tested, so other bits in infoType are ignored; a request without it
            // gets just "<SystemInfo></SystemInfo>".
            if ((infoType & NETWORK_INFO) != 0)
            {
                xml.Append("<Network>");
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    string adapter = getAdapterXml(networkInterface);
                    //超出接收缓冲的网卡不再列出
                    if (Encoding.UTF8.GetByteCount(xml.ToString() + adapter) > MAX_XML_BYTES) break;
                    // Reached only while the size test passes; after the first adapter that does
                    // not fit, later adapters are not tried, even smaller ones.
                    xml.Append(adapter);
                }
                xml.Append("</Network>");
            }
            xml.Append("</SystemInfo>");
            return xml.ToString();
        }

        //一块网卡：名称与 NetworkInterface.Name 一致（ChangeNetwork 按它查找）
        private string getAdapterXml(NetworkInterface networkInterface)
        {
            IPInterfaceProperties properties = networkInterface.GetIPProperties();
            StringBuilder xml = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            // Fragment conformance lets the writer emit a lone Adapter element with no document
            // around it, and with no declaration nothing comes before the element.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            using (XmlWriter writer = XmlWriter.Create(xml, settings))
            {
                writer.WriteStartElement("Adapter");
                writer.WriteAttributeString("Name", networkInterface.Name);
                // BitConverter writes the bytes as hyphen-separated hex pairs, e.g. bytes 0x00
                // 0x1A 0x2B give "00-1A-2B"; an interface with no address bytes gives an empty
                // string.
                writer.WriteAttributeString("MAC", BitConverter.ToString(networkInterface.GetPhysicalAddress().GetAddressBytes()));
                foreach (UnicastIPAddressInformation unicast in properties.UnicastAddresses)
                {
                    // Only IPv4 addresses are written, which keeps every IP element paired with an
                    // IPv4 mask.
                    if (unicast.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                    writer.WriteStartElement("IP");
                    writer.WriteAttributeString("Address", unicast.Address.ToString());
                    writer.WriteAttributeString("Mask", unicast.IPv4Mask.ToString());
                    writer.WriteEndElement();
                }
                // Gateways and DNS servers are not filtered by address family, so IPv6 entries can
                // appear here.
                foreach (GatewayIPAddressInformation gateway in properties.GatewayAddresses)
                {
                    writer.WriteElementString("Gateway", gateway.Address.ToString());
                }
                foreach (System.Net.IPAddress dns in properties.DnsAddresses)
                {
                    writer.WriteElementString("DNS", dns.ToString());
                }
                // Disposing the writer at the end of the using block flushes it into xml, so the
                // text is read only after the block closes.
                writer.WriteEndElement();
            }
            return xml.ToString();
        }
    }
}
