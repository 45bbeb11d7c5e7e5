using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using UDPRadio;

// Test driver for part 004, run by tests/UDPRadioTests.cs inside stubs/netns/netns.sh: one device
// (UDPRadio) and one tool (UDPServer). Reads lines from stdin:
//   tool <UDPServer builder> a,b,...   the tool broadcasts the command the builder makes
//   send <text>                        the tool broadcasts the text as it is
//   device <UDPRadio method>           the device calls the method (no arguments)
// and prints "tool< data" / "device< data" for each UDPEvent.
class Program
{
    static void Main()
    {
        var device = new UDPRadio.UDPRadio();
        device.UDPEvent += data => Console.WriteLine("device< " + data);
        var tool = new UDPServer();
        tool.UDPEvent += data => Console.WriteLine("tool< " + data);
        Thread.Sleep(500);
        Console.WriteLine("ready");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            if (words[0] == "device")
                typeof(UDPRadio.UDPRadio).GetMethod(words[1], Type.EmptyTypes).Invoke(device, null);
            else if (words[0] == "send")
                tool.sendUDP(line.Substring(5));
            else
            {
                var builder = typeof(UDPServer).GetMethod(words[1]);
                string[] args = words.Length > 2 ? words[2].Split(',') : new string[0];
                tool.sendUDP((string)builder.Invoke(tool, builder.GetParameters()
                    .Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray()));
            }
        }
        // Mono's shutdown here aborts while both listener threads block in ReceiveFrom: end at once.
        Console.Out.Flush();
        _exit(0);
    }

    [DllImport("libc")]
    static extern void _exit(int status);
}
