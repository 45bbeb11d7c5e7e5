/*
 * Each test starts the test driver through the netns script, writes commands to its standard input
 * and reads its output lines, one per UDPEvent, to check the replies. Output arrives on a reader
 * thread into a blocking queue, and Next takes lines from it with a time limit. Network's
 * constructor returns only after the driver prints "ready". Dispose closes standard input so the
 * driver's read loop ends, and each test gets a fresh driver and a fresh namespace.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Xunit;

// Part 004: device (UDPRadio) and tool (UDPServer) run by tests/UDPRadioDriver inside a private
// network namespace (stubs/netns/netns.sh: adapter veth0 10.9.0.1/24, gateway 10.9.0.254, DNS 10.9.0.53).
public class UDPRadioTests
{
    /// <summary>
    /// The commands name this host, and the device answers only to commands that name it.
    /// </summary>
    static readonly string Host = Dns.GetHostName();

    sealed class Network : IDisposable
    {
        readonly Process driver;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public Network()
        {
            // Walks up from the test output folder until it finds one holding stubs/netns; the
            // driver executable is taken from the output folder itself.
            string dir = AppDomain.CurrentDomain.BaseDirectory, root = dir;
            while (!Directory.Exists(Path.Combine(root, "stubs", "netns"))) root = Path.GetDirectoryName(root);
            var start = new ProcessStartInfo(Path.Combine(root, "stubs", "netns", "netns.sh"),
                "mono \"" + Path.Combine(dir, "UDPRadioDriver.exe") + "\"")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
            driver = Process.Start(start);
            // A null Data marks the end of output and is not queued.
            driver.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            driver.BeginOutputReadLine();
            // Throws TimeoutException when the driver prints no "ready" within 10 seconds.
            Next("ready");
        }

        public void Send(string line) { driver.StandardInput.WriteLine(line); driver.StandardInput.Flush(); }

        // The next output line that starts with prefix ("tool< ", "device< "), without the prefix.
        // The tool sends each command twice (broadcast and subnet broadcast), so lines can repeat.
        public string Next(string prefix)
        {
            var clock = Stopwatch.StartNew();
            string line;
            // The 10 second limit covers the whole call: after 3.2 s of lines that do not match,
            // TryTake waits at most 6800 ms more. Lines that do not match are dropped, so no later
            // call sees them.
            while (lines.TryTake(out line, Math.Max(0, 10000 - (int)clock.ElapsedMilliseconds)))
                if (line.StartsWith(prefix)) return line.Substring(prefix.Length);
            throw new TimeoutException("no line " + prefix);
        }

        public void Expect(string line)
        {
            // Passes the whole expected line as the prefix and keeps reading until a line equals
            // it exactly, so lines that only begin with it are skipped.
            while (Next(line) != "") { }
        }

        public string Answer(string command, string answer)
        {
            Send(command);
            return Next("tool< " + answer);
        }

        public string Details()
        {
            // The text after "NetworkResponse;<host>," is the adapter XML.
            return Answer("tool GetNetwrokString " + Host, "NetworkResponse;" + Host + ",");
        }

        public XElement Adapter(string name)
        {
            // Single throws when no adapter, or more than one, has that name.
            return XElement.Parse(Details()).Descendants("Adapter").Single(a => (string)a.Attribute("Name") == name);
        }

        public void Dispose()
        {
            // With standard input closed, the driver's ReadLine returns null and the driver exits;
            // it is killed if that takes more than 5 seconds.
            driver.StandardInput.Close();
            if (!driver.WaitForExit(5000)) driver.Kill();
            driver.Dispose();
        }
    }

    [Fact]
    public void SearchIsAnsweredWithHostAddressAndMac()
    {
        using (var net = new Network())
        {
            // The reply is host, address and MAC, separated by commas.
            string[] fields = net.Answer("tool GetSearchString 9051", "SearchResponse;").Split(',');
            Assert.Equal(Host, fields[0]);
            Assert.Equal("10.9.0.1", fields[1]);
            Assert.Matches("^[0-9A-F]{2}(-[0-9A-F]{2}){5}$", fields[2].Trim());
        }
    }

    [Fact]
    public void NetworkDetailsListTheAdaptersInsideTheToolsBuffer()
    {
        using (var net = new Network())
        {
            string reply = net.Details();
            // The full reply, prefix included, must fit in 10 KiB of UTF-8.
            Assert.True(Encoding.UTF8.GetByteCount("NetworkResponse;" + Host + "," + reply) <= 10 * 1024);
            XElement veth0 = XElement.Parse(reply).Descendants("Adapter").Single(a => (string)a.Attribute("Name") == "veth0");
            Assert.Equal("10.9.0.1", (string)veth0.Element("IP").Attribute("Address"));
            Assert.Equal("255.255.255.0", (string)veth0.Element("IP").Attribute("Mask"));
            Assert.Equal("10.9.0.254", (string)veth0.Element("Gateway"));
            Assert.Equal("10.9.0.53", (string)veth0.Element("DNS"));
            Assert.Matches("^[0-9A-F]{2}(-[0-9A-F]{2}){5}$", (string)veth0.Attribute("MAC"));
        }
    }

    [Fact]
    public void ChangeNetworkSetsAddressMaskGatewayAndDns()
    {
        using (var net = new Network())
        {
            // The answer is the host followed by the success text; the adapter is then read back
            // to check each value.
            Assert.Equal(Host + ",设置成功", net.Answer("tool GetChangeNetworkString " + Host +
                ",veth0,10.9.0.2,255.255.0.0,10.9.0.253,10.9.0.60", "ChangeNetworkResponse;"));
            XElement veth0 = net.Adapter("veth0");
            Assert.Equal("10.9.0.2", (string)veth0.Element("IP").Attribute("Address"));
            Assert.Equal("255.255.0.0", (string)veth0.Element("IP").Attribute("Mask"));
            Assert.Equal("10.9.0.253", (string)veth0.Element("Gateway"));
            Assert.Equal("10.9.0.60", (string)veth0.Element("DNS"));
        }
    }

    [Fact]
    public void AddedNetworkAddsAnAddress()
    {
        using (var net = new Network())
        {
            Assert.Equal("新增IP成功", net.Answer("send addedNetwork;" + Host + ",veth0,10.9.0.7,255.255.255.0", "addNetwork;"));
            Assert.Contains("10.9.0.7", net.Adapter("veth0").Elements("IP").Select(ip => (string)ip.Attribute("Address")));
        }
    }

    [Fact]
    public void ApplicationCommandsForThisHostArePassedToTheSubscriber()
    {
        using (var net = new Network())
        {
            // Each pair is a driver command and the device line it should produce; the last pair
            // sends raw text.
            foreach (string[] command in new[] {
                new[] { "tool GetApplicationString " + Host, "Application;" + Host },
                new[] { "tool GetGetConfigString " + Host, "GetConfig;" + Host },
                new[] { "tool GetSetConfigString " + Host + ",alarms,thumbs,7,m,d,9,c", "SetConfig;" + Host + ",alarms,thumbs,7,m,d,9,c" },
                new[] { "tool GetRestartString " + Host, "Restart;" + Host },
                new[] { "send SearchDevice;" + Host, "SearchDevice;" + Host } })
            {
                net.Send(command[0]);
                // Expect passes over a leftover repeat of the previous command, because that
                // repeat does not match the new line.
                net.Expect("device< " + command[1]);
            }
        }
    }

    [Fact]
    public void StartStopAndBeaconReachTheTool()
    {
        using (var net = new Network())
        {
            net.Send("device sendUDPStart");
            // Any tool line is accepted here, so the replies must come in the order Start, Close,
            // beacon.
            Assert.Equal("Start;" + Host, net.Next("tool< "));
            net.Send("device sendUDPStop");
            Assert.Equal("Close;" + Host, net.Next("tool< "));
            net.Send("device sendUDP");
            Assert.Equal("whbtwsVAC", net.Next("tool< "));
        }
    }

    [Fact]
    public void CommandsForAnotherHostAreIgnored()
    {
        using (var net = new Network())
        {
            net.Send("tool GetRestartString another-" + Host);
            net.Send("send Netwrok;another-" + Host);
            net.Send("tool GetRestartString " + Host);
            // Had either of the two commands for the other host reached the device, its line would
            // come first and this check would fail.
            Assert.Equal("Restart;" + Host, net.Next("device< "));
            net.Send("device sendUDP");
            // The beacon shows that the tool still receives after the ignored commands.
            Assert.Equal("whbtwsVAC", net.Next("tool< "));
        }
    }

    [Fact]
    public void FieldsThatAreNoAddressGiveTheFailureText()
    {
        using (var net = new Network())
        {
            // The failure text answers; a later answer of the same kind can repeat an earlier one.
            net.Send("send addedNetwork;" + Host + ",veth0,10.9.0.7 dev lo,255.255.255.0");
            net.Expect("tool< addNetwork;新增IP失败");
            net.Send("send addedNetwork;" + Host + ",veth0,10.9.0.8,mask");
            net.Expect("tool< addNetwork;新增IP失败");
            net.Send("tool GetChangeNetworkString " + Host + ",veth0,10.9.0.x,255.255.255.0,10.9.0.254,10.9.0.53");
            net.Expect("tool< ChangeNetworkResponse;" + Host + ",设置IP/掩码/网关失败");
            net.Send("tool GetChangeNetworkString " + Host + ",veth0,10.9.0.1,255.255.255.0,10.9.0.254,dns");
            net.Expect("tool< ChangeNetworkResponse;" + Host + ",设置DNS失败");
            // After all four failures, veth0 must still hold only its first address.
            Assert.Equal(new[] { "10.9.0.1" }, net.Adapter("veth0").Elements("IP").Select(ip => (string)ip.Attribute("Address")));
        }
    }

    [Fact]
    public void UnknownCommandsAndTextWithoutSemicolonAreIgnored()
    {
        using (var net = new Network())
        {
            // An unknown command, a command with no fields and one with a comma in place of the
            // semicolon come first; the first device line must come from the Application command.
            net.Send("send Reboot;" + Host);
            net.Send("send Restart");
            net.Send("send Restart," + Host);
            net.Send("tool GetApplicationString " + Host);
            Assert.Equal("Application;" + Host, net.Next("device< "));
            net.Send("device sendUDP");
            Assert.Equal("whbtwsVAC", net.Next("tool< "));
        }
    }
}
