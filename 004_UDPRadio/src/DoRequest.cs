/*
 * Reconfigures Windows network adapters by running netsh with hidden output capture and turning
 * its text output into short status messages. SetIPAdd passes caller text straight to netsh to add
 * an address. SetNetIPConfig finds an adapter by name, compares its current DNS, address, mask and
 * gateway with the requested values, and runs netsh only for the parts that differ. Each value is
 * checked with IsAddress before it is placed into a command line.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace UDPRadio
{
    /// <summary>
    ///     传入参数并且解析
    /// </summary>
    public class DoRequest
    {
        /// <summary>
        ///     执行netsh命令
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private static string RunCmd(string command)
        {
            // Starts netsh hidden with the given arguments and returns whatever it wrote to
            // standard output; callers judge success only from this text.
            var p = new Process();
            p.StartInfo.FileName = "netsh.exe";
            p.StartInfo.Arguments = command;
            p.StartInfo.UseShellExecute = false; //是否使用操作系统shell启动
            p.StartInfo.RedirectStandardInput = true; //接受来自调用程序的输入信息
            p.StartInfo.RedirectStandardOutput = true; //由调用程序获取输出信息
            p.StartInfo.RedirectStandardError = true; //重定向标准错误输出
            p.StartInfo.CreateNoWindow = true; //不显示程序窗口
            p.Start(); //启动程序
            return p.StandardOutput.ReadToEnd();
        }

        /// <summary>
        ///     判断是否为单个IP地址（不含空白或引号）
        /// </summary>
        private static bool IsAddress(string value)
        {
            if (value == null) return false;
            string text = value.Trim();
            IPAddress address;
            return text.Length > 0 && text.IndexOfAny(new[] { ' ', '\t', '\r', '\n', '"' }) < 0 &&
                   IPAddress.TryParse(text, out address);
        }

        /// <summary>
        ///     网卡新增IP 操作
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string SetIPAdd(string message)
        {
            try
            {
                // The message is appended unchanged after "add address", so the caller must supply
                // the netsh arguments in their expected order.
                string command = "interface ip add address " + message;
                string temp_des = RunCmd(command);
                // Output of exactly seven characters, or a bare line break, counts as success; any
                // other output goes back to the caller as the error text.
                if (temp_des.Length == 7 || temp_des == "\r\n")
                {
                    Thread.Sleep(100);
                }
                else
                {
                    return temp_des;
                }
                return "新增IP成功";
            }
            catch (Exception)
            {
                // Any exception, such as netsh failing to start, becomes this fixed failure
                // message.
                return "新增IP失败";
            }
        }

        /// <summary>
        ///     设置网卡
        /// </summary>
        /// <param name="networkInterfaceName"></param>
        /// <param name="ip"></param>
        /// <param name="mask"></param>
        /// <param name="gateway"></param>
        /// <param name="DNS"></param>
        /// <returns></returns>
        public static string SetNetIPConfig(string networkInterfaceName, string ip, string mask, string gateway,
            string DNS)
        {
            // resutlt stays empty until a step fails, so an empty value after both steps means
            // success; if no adapter matches the name, the empty string is returned.
            string command = "";
            string resutlt = "";
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkInterface in networkInterfaces)
            {
                if (networkInterface.Name == networkInterfaceName)
                {
                    IPInterfaceProperties properties = networkInterface.GetIPProperties();

                    //设置DNS

                    // An interface without DNS servers counts as one empty entry, so a requested DNS
                    // is set there too and an empty one leaves the interface as it is.
                    IPAddressCollection dnsServers = properties.DnsAddresses;
                    foreach (var dns in dnsServers.Count > 0 ? dnsServers.Select(d => d.ToString()) : new[] { "" })
                    {
                        if (dns != DNS)
                        {
                            if (!IsAddress(DNS))
                            {
                                resutlt = "设置DNS失败";
                                // An invalid DNS records the failure, but the loop and the address
                                // step still run.
                                continue;
                            }
                            command = "-c interface ip set dns name=\"" + networkInterfaceName +
                                      "\" source=static addr=" + DNS.Trim() +
                                      " register=PRIMARY";
                            string temp_des = RunCmd(command);
                            if (temp_des.Length == 7 || temp_des == "\r\n")
                            {
                                Thread.Sleep(100);
                            }
                            else
                            {
                                resutlt = "设置DNS失败";
                            }
                        }
                    }
                    //设置IP掩码网关

                    if (properties.UnicastAddresses[0].Address.ToString() != ip ||
                        properties.UnicastAddresses[0].IPv4Mask.ToString() != mask ||
                        properties.GatewayAddresses[0].Address.ToString() != gateway)
                    {
                        // The first unicast address, its mask and the first gateway are compared;
                        // all three requested values must be valid before any command is built.
                        if (!IsAddress(ip) || !IsAddress(mask) || !IsAddress(gateway))
                        {
                            resutlt = "设置IP/掩码/网关失败";
                        }
                        else
                        {
                            // The trailing 1 is the gateway metric argument of netsh set address.
                            command = "-c interface ip set address \"" + networkInterfaceName.Trim() +
                                      "\" static " + ip.Trim() +
                                      " " + mask.Trim() + " " + gateway.Trim() + " 1";
                            string temp_des = RunCmd(command);
                            if (temp_des.Length == 7 || temp_des == "\r\n")
                            {
                                Thread.Sleep(100);
                            }
                            else
                            {
                                resutlt = "设置IP/掩码/网关失败";
                            }
                        }
                    }
                    // A later failure overwrites an earlier message, so only the last failure is
                    // reported.
                    if (resutlt == "")
                    {
                        resutlt = "设置成功";
                    }
                    // Only the first adapter whose name matches is configured.
                    break;
                }
            }
            return resutlt;
        }
    }
}
