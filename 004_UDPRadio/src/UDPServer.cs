/*
 * Runs a UDP text channel: constructing an instance starts a background thread that binds the
 * receive port on all IPv4 addresses and raises UDPEvent with each datagram decoded as trimmed
 * UTF-8 text. sendUDP sends a UTF-8 message to the send port at the limited broadcast address. It
 * then sends the same message to the directed broadcast address of each local IPv4 address,
 * computed from that interface's mask. The bRecieve flag is shared between the receive loop and
 * UDPServerDispose, which clears it before closing the sockets so the loop ends instead of
 * rebinding. The Get*String methods build command strings shaped as a name, a semicolon, then
 * comma-separated fields.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.Remoting.Contexts;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace UDPRadio
{
    public class UDPServer
    {
        private Thread SThread;
        private Socket sock;
        private Socket sockSend;
        //定义接口
        public event UDPEventHandler UDPEvent;
        /// <summary>
        /// Controls both the inner receive loop and the outer restart loop; startSock sets it true
        /// on every (re)bind, and only UDPServerDispose clears it.
        /// </summary>
        private Boolean bRecieve = true;
        /// <summary>
        /// With the parameterless constructor, messages go out on 9050 and are listened for on
        /// 9051.
        /// </summary>
        private int sendPort = 9050;//发送端口
        public int recvPort = 9051;//接受端口

        //接口方法
        public delegate void UDPEventHandler(String Data);


        public UDPServer()
        {
            // The thread starts before the constructor returns, so datagrams may be read before
            // any handler is attached; these are dropped by the null check on the handler.
            SThread = new Thread(startSock);
            SThread.Name = "UDP-"+DateTime.UtcNow.Ticks.ToString();
            Trace.WriteLine("UDP开始新的接收进程，" + SThread.Name);
            SThread.Start();
        }


        public UDPServer(int sendPort, int recvPort)
        {
            this.sendPort = sendPort;//发送端口
            this.recvPort = recvPort;//接受端口
            SThread = new Thread(startSock);
            SThread.Name = "UDP-" + DateTime.UtcNow.Ticks.ToString();
            Trace.WriteLine("UDP开始新的接收进程，" + SThread.Name);
            SThread.Start();
        }

        /// <summary>
        /// Does the same cleanup as UDPServerDispose but leaves bRecieve unchanged.
        /// </summary>
        ~UDPServer()
        {
            if (sock != null)
                sock.Close();
            if(sockSend!=null)
                sockSend.Close();
            if (SThread != null)
                SThread.Abort();
        }

        public void UDPServerDispose()
        {
            // Clearing the flag first matters: closing sock makes the blocked ReceiveFrom throw,
            // and the catch path then exits the do-while instead of rebinding.
            bRecieve = false;
            if (sock != null)
                sock.Close();
            if (sockSend != null)
                sockSend.Close();
            if (SThread != null)
                SThread.Abort();
        }

        //启动监听
        private void startSock()
        {
            do
            {
            try
            {
                sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
                                    ProtocolType.Udp);
                // ReuseAddress lets Bind succeed even if another socket already holds recvPort.
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                IPEndPoint iep = new IPEndPoint(IPAddress.Any, this.recvPort);
                sock.Bind(iep);
                // ep is passed by ref and overwritten with each sender's endpoint; the sender is
                // not used further.
                EndPoint ep = (EndPoint)iep;

                Console.WriteLine("Ready to receive…");
                // Sets the buffer size; each received datagram is decoded only up to the length
                // ReceiveFrom returns.
                byte[] data = new byte[1024 * 10];

                bRecieve = true;

                while (bRecieve)
                {
                    int recv = sock.ReceiveFrom(data, ref ep);
                    string stringData = Encoding.UTF8.GetString(data, 0, recv).Trim();
                    // Copying the event to a local keeps an unsubscribe between the null check and
                    // the call from leaving a null delegate.
                    UDPEventHandler handler = UDPEvent;
                    if (handler != null)
                        handler.Invoke(stringData);
                }
                sock.Close();
            }
            catch (Exception ex)
            {
                // Any exception closes the current socket; the listener then restarts on a new
                // socket unless UDPServerDispose has stopped it.
                if (sock != null)
                    sock.Close();
            }
            } while (bRecieve);
        }
        //向目标端口广播信息
        public void sendUDP(String Msg)
        {
            // Created lazily on the first send and then reused; it is never bound, so the OS picks
            // the source port.
            if (sockSend == null)
                sockSend = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
                                ProtocolType.Udp);
            IPEndPoint ipep = new IPEndPoint(IPAddress.Broadcast, sendPort);

            byte[] data = Encoding.UTF8.GetBytes(Msg);

            // Without the Broadcast option, sending to a broadcast address is rejected by the
            // socket.
            sockSend.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            sockSend.SendTo(data, ipep);

            // 获取本机所有IP地址
            string hostName = Dns.GetHostName();
            IPHostEntry hostEntry = Dns.GetHostEntry(hostName);
            IPAddress[] addresses = hostEntry.AddressList;

            foreach (IPAddress address in addresses)
            {
                // Only IPv4 entries are used, because the mask lookup and broadcast arithmetic
                // below are IPv4-specific.
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    // IPv4子网掩码
                    Task.Run(() =>
                    {
                        IPAddress subnetMask = GetSubnetMask(address);
                        IPAddress broadcastAddress = CalculateBroadcastAddress(address, subnetMask);

                        IPEndPoint subnetEndPoint = new IPEndPoint(broadcastAddress, sendPort);

                        byte[] subnetData = Encoding.UTF8.GetBytes(Msg);

                        sockSend.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                        sockSend.SendTo(subnetData, subnetEndPoint);
                    });
                }
            }
        }

        /// <summary>
        /// Scans every interface's unicast addresses and returns the IPv4Mask of the first IPv4
        /// entry equal to the given address, or null when none matches.
        /// </summary>
        private IPAddress GetSubnetMask(IPAddress address)
        {
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation unicastIPAddressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    if (unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork &&
                        unicastIPAddressInformation.Address.Equals(address))
                    {
                        return unicastIPAddressInformation.IPv4Mask;
                    }
                }
            }
            return null;
        }

    private IPAddress CalculateBroadcastAddress(IPAddress address, IPAddress subnetMask)
    {
        byte[] addressBytes = address.GetAddressBytes();
        byte[] subnetBytes = subnetMask.GetAddressBytes();

        for (int i = 0; i < addressBytes.Length; i++)
        {
            addressBytes[i] = (byte)(addressBytes[i] | (~subnetBytes[i]));
        }

        return new IPAddress(addressBytes);
    }

    #region 测试搜索字符串
    public String GetSearchString(int recvPort)
        {
            // For recvPort 9051 this yields "Search;9051".
            String retString = "Search" + ";"+ recvPort; //查询设备
            return retString;
        }
        #endregion

        #region 测试设置网卡字符串
        public String GetNetwrokString(String hostname)
        {
            String retString = "Netwrok";
            retString += ";" + hostname;
            return retString;
        }

        #endregion


        #region 测试设置网卡字符串
        public String GetChangeNetworkString(String hostname,String networkInterfaceName, String ip, String mask, String gateway, String dns)
        {

            String retString = "ChangeNetwork";//设备网卡更改相关
            // No escaping is applied, so a comma inside any value cannot be told apart from a
            // separator.
            retString += ";" + hostname + "," + networkInterfaceName + "," + ip + "," + mask + "," + gateway + "," + dns;
            return retString;
        }
        #endregion
        #region 测试设置采集端基础服务字符串
        public String GetApplicationString(String hostname)
        {
            String retString = "Application";//采集端基础服务
            retString += ";" + hostname;
            return retString;
        }
        #endregion
        #region 测试获取config字符串
        public String GetGetConfigString(String hostname)
        {
            String retString = "GetConfig";//获取配置
            retString += ";" + hostname;
            return retString;
        }
        #endregion
        #region 测试设置config字符串   alarmFilesDir,alarmThumsDir,customerNumber,managerIP,metadataIP,metadataPort,metadataConn
        public String GetSetConfigString(String hostname,String alarmFilesDir,String alarmThumsDir,String customerNumber,String managerIP,String metadataIP, String metadataPort, String metadataConn)
        {
            String retString = "SetConfig";
            // Eight comma-separated fields in this fixed order follow the semicolon.
            retString += ";" + hostname + "," + alarmFilesDir + "," + alarmThumsDir + "," + customerNumber +   "," + managerIP + "," + metadataIP + "," + metadataPort + "," +metadataConn;
            return retString;
        }
        #endregion
        #region 测试重启主机
        public String GetRestartString(String hostname)
        {
            // Produces "Restart;" followed by the hostname.
            String retString = "Restart";
            retString += ";" + hostname;
            return retString;
        }
        #endregion
    }
}
