/*
 * Runs the API as a console client from start to stop. Main takes up to four positional arguments
 * with defaults and writes the manager address to the registry before the API object exists. It
 * registers every event handler before starting, then blocks on a ManualResetEvent that only the
 * connect handler sets. ListDevices prints each device with its feeds and returns the device
 * array, which Main searches for a video source.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CortexAPILib;
using CortexAPILib.CrtxApiTypes;
using LorbeDex;
using Microsoft.Win32;

namespace CortexViewer
{
    /// <summary>
    /// Part 002 example: a viewer of a Cortex manager. It points the registry at the manager,
    /// starts a CortexAPI, logs in, lists the devices and the feeds of each, adds a camera source
    /// to the first video source and lists again, then prints the events that arrive until Enter.
    ///   CortexViewer [manager IP] [manager port (Manager_Port)] [user] [password]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string managerIP = args.Length > 0 ? args[0] : "127.0.0.1";
            // int.Parse throws on a port argument that is not a number, and that ends the program.
            int managerPort = args.Length > 1 ? int.Parse(args[1]) : 4806;
            string user = args.Length > 2 ? args[2] : "admin";
            string password = args.Length > 3 ? args[3] : "admin";
            // Written before the API is created, so the values are in place by the time it starts.
            MU.SetValueInMateRegistery(MU.REG_MANAGER_IP, managerIP);
            MU.SetValueInMateRegistery(MU.REG_MANAGER_PORT, managerPort);
            // Alarm files are kept under the temporary folder rather than the Windows default.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MATE", true) ?? Registry.CurrentUser.CreateSubKey(@"SOFTWARE\CALLAZA"))
                key.SetValue(MU.REG_JPB_BASE_PATH, Path.Combine(Path.GetTempPath(), "CortexViewer"));

            CortexAPI api = new CortexAPI("CortexViewer example", MU.enDeviceType.Viewer);
            ManualResetEvent connected = new ManualResetEvent(false);
            // Registered before CortexApiStart, so a connect that arrives while the API is
            // starting still sets the event Main waits on.
            api.Events.RegisterOnConnect(description => { Console.WriteLine("event: connect, " + description); connected.Set(); }, true);
            api.Events.RegisterOnDisconnect(reason => Console.WriteLine("event: disconnect, reason " + reason), true);
            api.Events.RegisterOnFeedAddRemoved((device, feed, desc, active) =>
                Console.WriteLine("event: feed " + feed + " of device " + device + " '" + desc.NickName + "' " + (active ? "added" : "removed")), true);
            api.Events.RegisterOnDeleteDeviceEvent((device, feed) => Console.WriteLine("event: feed " + feed + " of device " + device + " deleted"), true);
            api.Events.RegisterOnRelayChanged((device, relay, status) => Console.WriteLine("event: relay " + relay + " of device " + device + " " + status), true);
            api.Events.RegisterGeneralInfoMessage(xml => Console.WriteLine("event: general information " + xml));
            api.Events.RegisterOnDirectMsg((sender, type, text, bin) => Console.WriteLine("event: message " + type + " from " + sender + ": " + text), true);

            // Live video is not part of this example, so the MVS/IP video server is not started.
            api.CortexApiStart(false);
            Console.WriteLine("manager " + api.GetServerIP() + ", port " + managerPort + " + device type " + (int)MU.enDeviceType.Viewer);
            // Waits at most 15000 ms for the connect event; on timeout the API is stopped and the
            // exit code is 1.
            if (!connected.WaitOne(15000))
            {
                Console.WriteLine("no manager answered");
                api.CrtxApiStop();
                return 1;
            }
            Console.WriteLine("login " + user + ": user ID " + api.UserLogin(user, password));

            ScannerDesc[] devices = ListDevices(api);
            // A null list counts as empty, and Take(1) limits the body to the first device whose
            // type is "VideoSource", so the source is added at most once.
            foreach (ScannerDesc videoSource in (devices ?? new ScannerDesc[0]).Where(d => d.ScannerType == "VideoSource").Take(1))
            {
                FeedDesc[] feeds;
                api.GetFeedsList(videoSource.ScannerID, out feeds);
                // The new feed number is one above the highest existing one, e.g. feeds 1, 2 and 5
                // give 6, and an empty list gives DefaultIfEmpty(0) + 1 = 1.
                int feedNumber = feeds.Select(f => f.ScannerFeedNumber).DefaultIfEmpty(0).Max() + 1;
                Console.WriteLine("adding camera source 'Door' as feed " + feedNumber + " of device " + videoSource.ScannerID + ": "
                    + api.StartVideoSourceByRtsp(videoSource.ScannerID, feedNumber, "rtsp://127.0.0.1/door", "admin", "admin", "Door", 2000));
                // Listed again so the added feed shows in the output; the returned array is not
                // used.
                ListDevices(api);
            }

            Console.WriteLine("events follow; Enter stops");
            Console.ReadLine();
            api.CrtxApiStop();
            return 0;
        }

        static ScannerDesc[] ListDevices(CortexAPI api)
        {
            ScannerDesc[] devices;
            // The return code is printed as it comes, and a null device array is treated as empty
            // below.
            int rc = api.GetScannersList(out devices);
            Console.WriteLine("devices (return code " + rc + "):");
            foreach (ScannerDesc device in devices ?? new ScannerDesc[0])
            {
                Console.WriteLine("  " + device.ScannerID + " " + device.ScannerType + " '" + device.ScannerName + "' at " + device.IP + ", " + device.numberOfFeeds + " feeds");
                FeedDesc[] feeds;
                api.GetFeedsList(device.ScannerID, out feeds);
                // The cast prints the status by its enFeedStatus name, or as a number when it
                // matches no member.
                foreach (FeedDesc feed in feeds ?? new FeedDesc[0])
                    Console.WriteLine("    feed " + feed.ScannerFeedNumber + " '" + feed.NickName + "' status " + (enFeedStatus)feed.FeedStatus + ", " + feed.imageSizeX + "x" + feed.imageSizeY + ", source " + feed.SystemIP);
            }
            return devices;
        }
    }
}
