using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Management;

namespace UDPRadio
{
    //基础类  接收与发送UDP消息
    public class UDPRadio
    {
        public delegate void UDPEventHandler(string Data);

        //接收线程
        private Thread SThread;
        //接收使用到的Socket
        private Socket sock;
        //发送使用到的SocketTool
        private Socket sockSendTool;
        //接收到Server数据后向外传递事件 string pama1, string str_data_
        public event UDPEventHandler UDPEvent;
        //首次启动接收的端口
        private int recvPort = 9050;
        //发送端口
        private int sendPort = 9051;
        //主机名称
        string hostname = Dns.GetHostName();
        //持续接收
        private bool bRecieve = true;

        /// <summary>
        /// 初始化（启动线程开始接收UDP）
        /// </summary>
        public UDPRadio()
        {
            SThread = new Thread(startSock);
            SThread.Name = "UDP-" + DateTime.UtcNow.Ticks.ToString();
#if TRACE
            Trace.WriteLine("UDP开始新的接收进程，" + SThread.Name);
#endif
            SThread.Start();
        }
        public UDPRadio(int recvPort)
        {
            this.recvPort = recvPort;
            SThread = new Thread(startSock);
            SThread.Name = "UDP-" + DateTime.UtcNow.Ticks.ToString();
#if TRACE
            Trace.WriteLine("UDP开始新的接收进程，" + SThread.Name);
#endif
            SThread.Start();
        }

        //发送端口   接受端口
        public UDPRadio(int sendPort, int recvPort)
        {
            this.sendPort = sendPort;
            this.recvPort = recvPort;
            SThread = new Thread(startSock);
            SThread.Name = "UDP-" + DateTime.UtcNow.Ticks.ToString();
#if TRACE
            Trace.WriteLine("UDP开始新的接收进程，" + SThread.Name);
#endif
            SThread.Start();
        }

        ~UDPRadio()
        {
            if (sockSendTool != null)
            {//if_15
                sockSendTool.Close();
            }//end_if_15
            if (sock != null)
            {//if_16
                sock.Close();
            }//end_if_16
            if (SThread != null)
            {//if_17
                SThread.Abort();
            }//end_if_17
        }

        /// <summary>
        /// 外部调用释放类资源
        /// </summary>
        public void UDPRadioDispose()
        {
            if (sockSendTool != null)
            {//if_15
                sockSendTool.Close();
            }//end_if_15
            if (sock != null)
            {//if_16
                sock.Close();
            }//end_if_16
            if (SThread != null)
            {//if_17
                SThread.Abort();
            }//end_if_17
        }

        //启动socket 开始接收UDP消息
        private void startSock()
        {
            try
            {
                //初始化socket
                sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                //接受消息的端口号以及 IP地址  端口号必须要和主机测试端口一致
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, recvPort);
                sock.ExclusiveAddressUse = false;
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                sock.Bind(localEndPoint);

                //这个remotePoint是调用 ReceiveFrom后  来访问的主机的 IP和端口号    如果是自己 192.168.4.189 则为自己ip 本地调试 127.0.0.1
                EndPoint remotePoint = (EndPoint)localEndPoint;
#if TRACE
                Trace.WriteLine("UDP startSock()9050");
#endif
                //只作为接受存储  消息存储在这里  可监视变量查看
                byte[] recByte = new byte[1024];

                //持续监听发包
                bRecieve = true;



                while (bRecieve)//本机搜索用(目前手机不走这个方法)
                {//while

                    try
                    {//try_54
                        int slen = sock.ReceiveFrom(recByte, ref remotePoint);
                        string strContent = Encoding.UTF8.GetString(recByte, 0, slen).Trim();

                        //分离命令
                        string strCmd = strContent.Split(';')[0];
                        string strMsg = strContent.Split(';')[1];
                        //首次搜索命令不走data验证
                        if (strCmd == "Search")
                        {//if_1
                            SearchResponse(strMsg);
                        }//end_if_1
                        else
                        {//if_2
                         //利用主机名称来进行区分是广播(附带主机名发过来)
                         //还是发给主机特定命令(也附带主机名)
                            if (strMsg.Split(',')[0] != hostname) continue;
                            switch (strCmd)
                            {//switch_annon1
                                case "Netwrok":
                                    NetworkResponse();
                                    break; //主机基本信息
                                case "ChangeNetwork":
                                    //切割数据
                                    string[] paramArray = strMsg.Split(',');
                                    //发送数据
                                    ChangeNetworkResponse(paramArray);
                                    break;
                                case "SearchDevice":
                                case "Application":
                                case "GetConfig":
                                case "SetConfig":
                                case "Restart":
                                    UDPEvent(strContent);
                                    break; //传到Tool去处理】
                                case "addedNetwork":
                                    addedNetwork(strMsg);
                                    break;
                                default:
                                    break;
                            }//end_switch_annon1
                        }//end_if_2
                    }//end_try_54
                    catch (Exception exc)
                    {//catch_55
#if TRACE
                        Trace.WriteLine("UDPRideo在循环处理消息时发生错误：" + exc.Message + exc.StackTrace);
#endif
                    }//end_catch_55
                }//end_while
                sock.Close();
            }//end_try_18
            catch (Exception exc)
            {
                sock.Close();
#if TRACE
                Trace.WriteLine("UDP startSock()9050err" + exc.Message);
#endif
            }//end_catch_18

        }//end_startSock_fun

        //新增网口
        public void addedNetwork(string paramString = "")
        {
            try
            {
                if (paramString == "" || paramString == null) return;
                string[] dataTains = paramString.Split(',');
                if (dataTains.Length == 4)
                {//if_9
                    if (dataTains[1].IndexOfAny(new[] { '"', '\r', '\n' }) >= 0 ||
                        !IsAddressField(dataTains[2]) || !IsAddressField(dataTains[3]))
                    {
                        sendUDP("addNetwork;新增IP失败");
                        return;
                    }
                    paramString = "\"" + dataTains[1] + "\" " + dataTains[2] + " " + dataTains[3];
                    string str_des_ = "addNetwork;";
                    str_des_ = str_des_ + DoRequest.SetIPAdd(paramString);
                    sendUDP(str_des_);
                }//end_if_9
            }
            catch (Exception)
            {
                throw;
            }
        }

        //判断是否为单个IP地址（不含空白或引号）
        private static bool IsAddressField(string value)
        {
            IPAddress address;
            return !string.IsNullOrEmpty(value) &&
                   value.IndexOfAny(new[] { ' ', '\t', '\r', '\n', '"' }) < 0 &&
                   IPAddress.TryParse(value, out address);
        }

        //回应 SearchResponse，搜索命令从UDPED传来
        private void SearchResponse(string port)
        {
            sendPort = int.Parse(port);
            string strMsg = "SearchResponse;" + hostname;
            //逐一提取两项网络信息，再以逗号逐一衔接
            IPHostEntry ipEntry = Dns.Resolve(hostname);
            IPAddress[] addr = ipEntry.AddressList;
            List<string> macList = GetMacByIPConfig();
            string mac = "没有搜索到MCA";
            if (macList.Count > 0)
            {
                if (macList[0].Split(':').Length > 1)
                {
                    mac = macList[0].Split(':')[1];
                }
                else
                {
                    mac = macList[0];
                }
            }

            string ip = addr[0].ToString();
            strMsg = strMsg + "," + ip + "," + mac;
            sendUDP(strMsg);
        }

        public static List<string> GetMacByIPConfig()
        {
            List<string> macs = new List<string>();

            ProcessStartInfo startInfo = new ProcessStartInfo("ipconfig", "/all");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.CreateNoWindow = true;
            Process p = Process.Start(startInfo);

            StreamReader reader = p.StandardOutput;
            string line = reader.ReadLine();
            while (!reader.EndOfStream)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    line = line.Trim();
                    if (line.StartsWith("Physical Address")
                        || line.StartsWith("物理地址"))
                    {
                        macs.Add(line);
                    }
                }

                line = reader.ReadLine();
            }

            p.WaitForExit();
            p.Close();
            reader.Close();

            return macs;
        }
        //回应 NetworkResponse，这个回主机的基本信息
        private void NetworkResponse()
        {
            //命令
            string strMsg = "NetworkResponse;" + hostname + ",";
            //基本信息
            SystemInfo systemInfo = new SystemInfo();
            string strXml = systemInfo.getXml(16u);
            strMsg += strXml;
            sendUDP(strMsg);
        }
        //Windows系统修改网塑
        //回应 ChangeNetworkResponse: 改IP（我们的平台目前只支持网口设置IP）
        private void ChangeNetworkResponse(string[] paramArray)
        {
            // paramArray [InstrumentID,网卡，ip地址，ip掩码，ip网关，DNS]，例如：WINDOWS+(fbbaf18d-a31c-4407-bbac-f254bcd639c4),以太网 3,192.168.22.88,255.255.255.0,192.168.22.1,114.114.114.114
            string strMsg = "ChangeNetworkResponse;" + paramArray[0] + ",";

            strMsg = strMsg + DoRequest.SetNetIPConfig(paramArray[1], paramArray[2], paramArray[3], paramArray[4], paramArray[5]);
            sendUDP(strMsg);
        }

        /// <summary>
        /// 发送UDP
        /// </summary>
        public void sendUDP()
        {//if_12
            if (sockSendTool == null)
            {//if_13
                sockSendTool = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            }//end_if_if_13

            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Broadcast, sendPort);

            string msg = "whbtwsVAC";
            byte[] sendbuffer = Encoding.UTF8.GetBytes(msg);

            sockSendTool.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            sockSendTool.SendTo(sendbuffer, localEndPoint);
        }//end_if_12


        /// <summary>
        /// 发送启动命令
        /// </summary>
        public void sendUDPStart()
        {
            try
            {
                if (sockSendTool == null)
                {//if_15
                    sockSendTool = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                }//end_if_15

                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Broadcast, sendPort);
                //获取本机计算器名字  
                string strHostName = System.Net.Dns.GetHostName();
                //Msg格式：Start;主机名
                strHostName = "Start;" + strHostName;
                byte[] sendbuffer = Encoding.UTF8.GetBytes(strHostName);

                sockSendTool.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                sockSendTool.SendTo(sendbuffer, localEndPoint);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 发送停止命令
        /// </summary>
        public void sendUDPStop()
        {
            if (sockSendTool == null)
            {//if_15
                sockSendTool = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            }//end_if_15

            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Broadcast, sendPort);
            //获取本机计算器名字  
            string strHostName = System.Net.Dns.GetHostName();
            //Msg格式：Close;主机名
            strHostName = "Close;" + strHostName;
            byte[] sendbuffer = Encoding.UTF8.GetBytes(strHostName);

            sockSendTool.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            sockSendTool.SendTo(sendbuffer, localEndPoint);
        }
        /// <summary>
        /// 发送UDP
        /// </summary>
        /// <param name="Msg">发送消息</param>
        public void sendUDP(string Msg)
        {//if_12
            if (sockSendTool == null)
            {//if_13
                sockSendTool = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            }//end_if_if_13

            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Broadcast, sendPort);

            byte[] sendbuffer = Encoding.UTF8.GetBytes(Msg);

            sockSendTool.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            sockSendTool.SendTo(sendbuffer, localEndPoint);
        }//end_if_12
    }//end_UDPRide_class
}//end_namespace
