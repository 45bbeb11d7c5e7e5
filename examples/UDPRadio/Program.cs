using System;
using System.Collections.Concurrent;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using UDPRadio;

// Part 004: a device (UDPRadio, port 9050) and a tool (UDPServer, port 9051) in one private network
// (run through stubs/netns/netns.sh). The tool searches, asks for the network details and changes
// the address of the namespace's adapter veth0; every answer the tool receives is printed.
class Program
{
    static void Main()
    {
        var answers = new BlockingCollection<string>();
        var device = new UDPRadio.UDPRadio();
        device.UDPEvent += data => Console.WriteLine("device got: " + data);
        var tool = new UDPServer();
        tool.UDPEvent += answers.Add;
        Thread.Sleep(500);
        string host = Dns.GetHostName();

        Ask(tool, answers, tool.GetSearchString(tool.recvPort), "SearchResponse;");
        Ask(tool, answers, tool.GetNetwrokString(host), "NetworkResponse;");
        Ask(tool, answers, tool.GetChangeNetworkString(host, "veth0", "10.9.0.2", "255.255.255.0", "10.9.0.254", "10.9.0.60"), "ChangeNetworkResponse;");
        Ask(tool, answers, tool.GetNetwrokString(host), "NetworkResponse;");

        // Mono's shutdown here aborts while both listener threads block in ReceiveFrom: end at once.
        Console.Out.Flush();
        _exit(0);
    }

    [DllImport("libc")]
    static extern void _exit(int status);

    static void Ask(UDPServer tool, BlockingCollection<string> answers, string command, string answer)
    {
        Console.WriteLine("> " + command);
        tool.sendUDP(command);
        string data;
        while (answers.TryTake(out data, 5000))
            if (data.StartsWith(answer)) { Console.WriteLine("< " + data); return; }
        Console.WriteLine("< (no answer)");
    }
}
