/*
 * Exercises CortexAPI's alarm, rule-file, map and JPB-download calls against child processes:
 * CortexManager under mono, the EdgeDevice Python script, and a downloader script linked into the
 * working directory. StandIn wraps each child process, queuing its output lines for WaitFor and
 * writing commands to its input with Send. Its static helpers find the folder holding stubs, pick
 * a loopback port, and set registry values while returning what restores them. ManagerFixture
 * starts the manager and one connected CortexAPI, shared by all AlarmsAndRulesTests tests, so
 * those tests see each other's changes to the manager's data. DirectEdgeDeviceTests gives each
 * test its own copy of the device data and its own registry settings.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using CortexAPILib;
using CortexAPILib.CrtxApiTypes;
using EdgeDeviceConnection;
using LorbeDex;
using Microsoft.Win32;
using Xunit;

// Part 002: alarms, the JPB download, OCScanner uploads, rule files (through the manager
// and direct to an edge device) and maps, against the stand-ins of stubs/ (CortexManager,
// EdgeDevice, AVCDownloader), each started on 127.0.0.1 from a copy of its data file.

/// <summary>
/// A stand-in program run for the tests: its output lines are kept, its input takes commands.
/// </summary>
sealed class StandIn : IDisposable
{
    readonly Process process;
    /// <summary>
    /// Filled from the output-reading thread and drained by WaitFor, which blocks on it until a
    /// line arrives. A line that WaitFor takes and doesn't match is gone, so a later WaitFor can't
    /// find it.
    /// </summary>
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();

    public StandIn(string file, string arguments)
    {
        process = new Process { StartInfo = new ProcessStartInfo(file, arguments)
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        } };
        // Null Data marks the end of the stream, so only real lines are queued.
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
        // Standard error is redirected and read but dropped; reading it keeps the child from
        // stalling once its error pipe is full.
        process.ErrorDataReceived += (s, e) => { };
        process.Start();
        // Asynchronous reading has to begin after Start, and only then does OutputDataReceived
        // fire.
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public static string Root
    {
        get
        {
            // Walks up from the test binaries' directory one parent at a time until a directory
            // holding stubs is found. TrimEnd('/') makes GetDirectoryName drop the last folder
            // rather than only a trailing slash. If no ancestor has stubs, dir ends as null and
            // Path.Combine throws.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }
    }

    public string WaitFor(string text)
    {
        string line;
        // Each TryTake waits up to 20 s for the next line, so the whole wait is unbounded while
        // lines keep coming; only 20 s with no line ends it with TimeoutException.
        while (lines.TryTake(out line, 20000))
            if (line.Contains(text))
                return line;
        throw new TimeoutException("no '" + text + "' from " + process.StartInfo.Arguments);
    }

    public void Send(string line)
    {
        process.StandardInput.WriteLine(line);
        // Flush makes the child get the line at once, before the test starts waiting for the
        // result.
        process.StandardInput.Flush();
    }

    public void Dispose()
    {
        // Kill throws InvalidOperationException when the process has already ended; that case is
        // ignored so the wait and Dispose still run.
        try { process.Kill(); } catch (InvalidOperationException) { }
        process.WaitForExit(5000);
        process.Dispose();
    }

    public static int FreePort()
    {
        // Binding port 0 lets the system pick an unused loopback port, which is read back and
        // released. Another process could take it before the caller binds it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// The key CortexAPI reads its own settings from; MU reads from MU.GetMainPathKey().
    /// </summary>
    public static string ApiKey
    {
        get
        {
            // Uses the REG_PATH_MATE_OLD key only when it already exists under HKCU; otherwise it
            // falls back to SOFTWARE\CALLAZA.
            using (RegistryKey mate = Registry.CurrentUser.OpenSubKey(MU.REG_PATH_MATE_OLD))
                return mate != null ? MU.REG_PATH_MATE_OLD : @"SOFTWARE\CALLAZA";
        }
    }

    /// <summary>
    /// Sets a registry value and gives back what restores it.
    /// </summary>
    public static Action SetRegistry(string path, string name, object value)
    {
        object old;
        // CreateSubKey opens the key or creates it. The previous value is read before it is
        // overwritten, so the closure can put it back.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
        {
            old = key.GetValue(name);
            key.SetValue(name, value);
        }
        // When the value was absent, old is null and undo deletes the value; otherwise undo writes
        // the old value back. Either way the registry ends as it was found.
        return () =>
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
                if (old == null) key.DeleteValue(name, false); else key.SetValue(name, old);
        };
    }

    public static string Hex(string name)
    {
        string error;
        // Returns MU.FromUnicodeToAscii's result and drops its error text. The tests pass
        // rule-file names through it for MSF XML and for the rename and delete calls.
        return MU.FromUnicodeToAscii(name, out error);
    }

    /// <summary>
    /// Waits for what an event handler sets.
    /// </summary>
    public static T Wait<T>(Func<T> get) where T : class
    {
        // Polls every 50 ms, up to 200 times (about 10 s), and stops at the first non-null. The
        // last call's result is returned, so null means the time ran out. Yes/no checks fit this
        // form by returning "" or null.
        for (int i = 0; i < 200 && get() == null; i++)
            Thread.Sleep(50);
        return get();
    }
}

/// <summary>
/// The manager stand-in with a rules manager's CortexAPI connected to it, shared by the tests of
/// AlarmsAndRulesTests.
/// </summary>
public sealed class ManagerFixture : IDisposable
{
    /// <summary>
    /// Undo actions for each registry value set in the constructor, run in Dispose in the same
    /// order.
    /// </summary>
    readonly Action[] restore;
    internal readonly StandIn Manager;
    public readonly CortexAPI Api;
    /// <summary>
    /// A fresh temporary folder for each fixture, so the copied data file and the alarm files don't
    /// meet those of another run.
    /// </summary>
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "alarms-rules-" + Guid.NewGuid().ToString("N"));
    public string Connected;
    public int CustomerNumber;

    public ManagerFixture()
    {
        Directory.CreateDirectory(Dir);
        // The stored port is a free port less the RulesMgr type number. The manager below listens
        // on whatever GetDeviceTypePort then gives for RulesMgr.
        restore = new[]
        {
            StandIn.SetRegistry(MU.GetMainPathKey(), MU.REG_MANAGER_IP, "127.0.0.1"),
            StandIn.SetRegistry(MU.GetMainPathKey(), MU.REG_MANAGER_PORT, StandIn.FreePort() - (int)MU.enDeviceType.RulesMgr),
            StandIn.SetRegistry(StandIn.ApiKey, "WorkingDirectory", Dir + "/"),
            StandIn.SetRegistry(StandIn.ApiKey, "Alarm files directory", Dir + "/alarms/"),
            StandIn.SetRegistry(StandIn.ApiKey, "DownloadApp", "AVCDownloader"),
        };
        string data = Path.Combine(Dir, "CortexManager.xml");
        // The manager is pointed at a copy in Dir, so what it writes to its data file lands there
        // and not in the file beside the test binaries.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CortexManager.xml"), data);
        int port = MU.GetDeviceTypePort(MU.enDeviceType.RulesMgr);
        Manager = new StandIn("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CortexManager.exe") + " --port " + port + " --data " + data);
        // Blocks until the manager prints its listening line, so the Api doesn't start before the
        // port is open. It fails after 20 s of silence.
        Manager.WaitFor("listening on 127.0.0.1:" + port);
        Api = new CortexAPI("Rules Manager", MU.enDeviceType.RulesMgr);
        // Connected is set from the event thread and polled below until it is non-null.
        Api.Events.RegisterOnConnect(s => Connected = s, true);
        Api.CortexApiStart();
        // The fixture waits up to about 10 s for the connect event before any test runs, and fails
        // if none comes.
        Assert.NotNull(StandIn.Wait(() => Connected));
        // The customer number the connection registered with (every Comm of the process shares it).
        CustomerNumber = int.Parse(Regex.Match(Manager.WaitFor(" is customer "), " is customer (-?[0-9]+)").Groups[1].Value);
    }

    public void Dispose()
    {
        // Stops the Api before the manager is killed, then restores the registry and deletes Dir
        // with everything the tests wrote into it.
        Api.CrtxApiStop();
        Manager.Dispose();
        foreach (Action undo in restore)
            undo();
        Directory.Delete(Dir, true);
    }
}

/// <summary>
/// The xUnit collection name puts these tests with every other MateRegistry class, so none of them
/// runs in parallel while they change the same registry values.
/// </summary>
[Collection("MateRegistry")]
public class AlarmsAndRulesTests : IClassFixture<ManagerFixture>
{
    readonly ManagerFixture fixture;
    readonly CortexAPI api;

    public AlarmsAndRulesTests(ManagerFixture fixture)
    {
        this.fixture = fixture;
        api = fixture.Api;
    }

    static XmlDocument Xml(string text)
    {
        XmlDocument doc = new XmlDocument();
        // LoadXml throws XmlException on malformed text, which fails the test.
        doc.LoadXml(text);
        return doc;
    }

    [Fact]
    public void AlarmsComeFromTheManagerAndItsEventsReachTheCallbacks()
    {
        AlarmData[] alarms;
        // Zero means success. The type, customer 101 and feed 1 filter the alarms, and the widest
        // time range keeps the dates out of the match.
        Assert.Equal(0, api.QueryForAlarm(out alarms, new[] { "INTRUSION" }, 101, 1, DateTime.MinValue, DateTime.MaxValue));
        AlarmData first = alarms.Single(a => a.AlarmID == 1);
        Assert.Equal("Gate night", first.AlarmRule);
        Assert.Equal("Main gate", first.feedNickname);
        Assert.Equal(new DateTime(2026, 12, 12, 22, 15, 0), first.ManagerAlarmTime);
        // With 1 as the argument, exactly one alarm is expected back.
        Assert.Equal(0, api.QueryGetLastAlarms(out alarms, 1));
        Assert.Single(alarms);

        AlarmData ad;
        byte[] thumbnail, layout;
        // The thumbnail and layout outputs are compared with the bytes alarm 2 has in the data
        // file.
        Assert.Equal(0, api.GetAlarmByAlarmID(2, false, out ad, out thumbnail, out layout));
        Assert.Equal("DVR-0002", ad.DvrAlarmID);
        Assert.Equal(Convert.FromBase64String("/9j/4AAQSkZJRgABAg=="), thumbnail);
        Assert.Equal(new byte[] { 9, 9, 9 }, layout);
        Assert.Equal(0, api.GetAlarmByDVRAlarmID("DVR-0002", false, out ad));
        Assert.Equal(12, ad.ScannerAlarmID);

        // Confirmed by user 5: no longer among the unconfirmed ones.
        Assert.Equal(0, api.UpdateAlarm(2, 5, 1));
        Assert.Equal(0, api.UnconfirmedAlarm(out alarms, 5));
        Assert.DoesNotContain(alarms, a => a.AlarmID == 2);
        Assert.Equal(0, api.QueryForAlarm(out alarms, new[] { "LOITERING" }, 101, 2, DateTime.MinValue, DateTime.MaxValue));
        Assert.Equal(1, alarms.Single(a => a.AlarmID == 2).ConfirmAlarm);

        string stop = null, alarmEvent = null, sent = null, io = null, count = null;
        int confirmed = 0;
        // Every handler is registered before the call that fires it. Each writes a field from the
        // event thread, and StandIn.Wait polls that field from the test thread.
        api.Events.RegisterOnAlarmStopEvent(x => stop = x, true);
        api.Events.RegisterOnAlarmEvent((x, t) => alarmEvent = x, true);
        api.Events.RegisterOnAlarmConfirmEvent(id => confirmed = id, true);
        api.Events.RegisterOnAlarmSend(a => sent = a, true);
        api.Events.RegisterOnIOInEvent((c, f) => io = c + "/" + f, true);
        api.Events.RegisterOnCountingEvent(d => count = d.ScannerID + "/" + d.FeedNumber + " " + d.InLastDay + " " + d.OutLastHour, true);

        // Acknowledging alarm 1 of customer 101 should make the manager send an AlarmEventStopMsg,
        // which reaches the stop handler.
        Assert.Equal(0, api.AcknowledgeAlarm(101, 1));
        Assert.Contains("AlarmEventStopMsg", StandIn.Wait(() => stop));

        // Analog alarm of a video source: stored, sent to the clients, its ID given back.
        int before = api.AllAlarmCount(5);
        // AllAlarmCount is read before and after, so the new alarm shows as one more no matter
        // what other tests sharing the manager have added. The returned ID is text, parsed below
        // to read the alarm back.
        string id = api.SendAnalogAlarm(101, 2, "Car park", "INTRUSION", "Fence", 10, 20, 30, 40, "13/12/2026-8:0:0", new byte[] { 1, 2, 3 }, 3000);
        Assert.Contains("Fence", StandIn.Wait(() => alarmEvent));
        Assert.Equal(before + 1, api.AllAlarmCount(5));
        Assert.Equal(0, api.GetAlarmByAlarmID(int.Parse(id), false, out ad, out thumbnail, out layout));
        Assert.Equal("Car park", ad.feedNickname);
        Assert.Equal(new byte[] { 1, 2, 3 }, thumbnail);

        // Confirm, send and return go on to the VCA server named: this client.
        Assert.Equal("0", api.AlarmConfirmToVCAServer(fixture.CustomerNumber, 1));
        // confirmed is an int, so StandIn.Wait, which needs a reference type, can't poll it; this
        // loop polls up to 100 times 50 ms instead.
        for (int i = 0; i < 100 && confirmed == 0; i++)
            Thread.Sleep(50);
        Assert.Equal(1, confirmed);
        Assert.Equal("0", api.AlarmSendToVCAServer(fixture.CustomerNumber, "1"));
        // The send handler gets the customer number and alarm ID joined by '-', and a return joins
        // them with '@'. For customer 7 that is "7-1", then "7@1".
        Assert.Equal(fixture.CustomerNumber + "-1", StandIn.Wait(() => sent));
        // Cleared so the next Wait can only see the return's value, not the send's.
        sent = null;
        Assert.Equal("0", api.AlarmReturnToVCAServer(fixture.CustomerNumber, "1"));
        Assert.Equal(fixture.CustomerNumber + "@1", StandIn.Wait(() => sent));

        // Lines on the manager's standard input make it send an IO-in event for 101/2 and a
        // counting event for 101/1.
        fixture.Manager.Send("io 101 2 start");
        Assert.Equal("101/2", StandIn.Wait(() => io));
        // The handler joins ScannerID/FeedNumber, InLastDay and OutLastHour. With the numbers 12
        // and 2 from this command, the expected text is "101/1 12 2".
        fixture.Manager.Send("count 101 1 12 10 3 2");
        Assert.Equal("101/1 12 2", StandIn.Wait(() => count));
    }

    [Fact]
    public void JpbDownloadStartsTheDownloaderAndGetsTheFileFromTheScanner()
    {
        // The downloader program in the working directory: the stand-in, with the scanners' files beside it.
        Directory.CreateDirectory(Path.Combine(fixture.Dir, "scanners", "127.0.0.1", "jpbs"));
        File.WriteAllBytes(Path.Combine(fixture.Dir, "scanners", "127.0.0.1", "jpbs", "1.jpb"), new byte[] { 7, 7, 7 });
        string link = Path.Combine(fixture.Dir, "AVCDownloader.exe");
        // ln -s puts a link named AVCDownloader.exe in the working directory, pointing at the
        // Python script. WaitForExit makes sure the link exists before GetJpb runs.
        Process.Start("ln", "-s " + Path.Combine(StandIn.Root, "stubs", "AVCDownloader", "AVCDownloader.py") + " " + link).WaitForExit();
        // The target lies under the alarms folder set in the registry by the fixture.
        string here = Path.Combine(fixture.Dir, "alarms", "Viewer", "1.jpb");
        try
        {
            // The first call starts the program, whose window may not be open yet; once it is, a call finds it.
            api.GetJpb("127.0.0.1", @"jpbs\1.jpb", here);
            Stopwatch watch = Stopwatch.StartNew();
            // Polls for up to 20 s for a window titled AVCDownloader. If none appears the loop
            // just ends, and the second GetJpb decides the result.
            while (MU.FindWindow(null, "AVCDownloader") == IntPtr.Zero && watch.ElapsedMilliseconds < 20000)
                Thread.Sleep(100);
            Assert.Equal(0, api.GetJpb("127.0.0.1", @"jpbs\1.jpb", here));
            Assert.Equal(new byte[] { 7, 7, 7 }, File.ReadAllBytes(here));
        }
        finally
        {
            // The downloader GetJpb started ends with the test, not only with the test process.
            foreach (string proc in Directory.GetDirectories("/proc"))
                try
                {
                    // Kills every process whose /proc command line contains the link path. Errors
                    // from processes that end meanwhile, or that can't be read, are ignored.
                    if (File.ReadAllText(Path.Combine(proc, "cmdline")).Contains(link))
                        Process.GetProcessById(int.Parse(Path.GetFileName(proc))).Kill();
                }
                catch (Exception) { }
        }
    }

    [Fact]
    public void OcScannerUploadsReachTheManagerWhichStoresThem()
    {
        string alarmEvent = null, face = null;
        byte[] picture = null;
        // picture keeps the bytes that come with the alarm event; it is checked after the second
        // upload.
        api.Events.RegisterOnAlarmEvent((x, t) => { alarmEvent = x; picture = t; }, true);
        api.Events.RegisterOnFaceSpotEvent((x, t) => face = x, true);

        // SendServerReport and SendOCScannerOCAlarm both send an AlarmEventStartMsg with an image.
        // Each alarm's name is expected in the alarm event.
        Assert.Equal(0, api.SendServerReport(Xml("<AlarmEventStartMsg><CustomerNumber>101</CustomerNumber><FeedNumber>2</FeedNumber>" +
            "<Type>CROWD</Type><AlarmName>Queue</AlarmName></AlarmEventStartMsg>"), new byte[] { 9, 8 }));
        Assert.Contains("Queue", StandIn.Wait(() => alarmEvent));
        // Cleared so only the second upload's event can satisfy the next Wait.
        alarmEvent = null;
        Assert.Equal(0, api.SendOCScannerOCAlarm(Xml("<AlarmEventStartMsg><CustomerNumber>101</CustomerNumber><FeedNumber>2</FeedNumber>" +
            "<Type>CROWD</Type><AlarmName>Exit</AlarmName></AlarmEventStartMsg>"), new byte[] { 6 }));
        Assert.Contains("Exit", StandIn.Wait(() => alarmEvent));
        Assert.Equal(new byte[] { 6 }, picture);
        Assert.Equal(0, api.SendOCScannerOCFaceAlarm(Xml("<FaceSpotMsg><CustomerNumber>101</CustomerNumber><FeedNumber>1</FeedNumber>" +
            "<PersonName>Visitor 3</PersonName></FaceSpotMsg>"), new byte[] { 5 }));
        Assert.Contains("Visitor 3", StandIn.Wait(() => face));
        // An AlarmEventStartMsg without an image, given to the face-alarm call, must fail with
        // API_ERR_OPPERATION_FAILED.
        Assert.Equal(MU.API_ERR_OPPERATION_FAILED, api.SendOCScannerOCFaceAlarm(Xml("<AlarmEventStartMsg><CustomerNumber>101</CustomerNumber></AlarmEventStartMsg>"), null));

        AlarmData[] alarms;
        Assert.Equal(0, api.QueryForAlarm(out alarms, new[] { "CROWD" }, 101, 2, DateTime.MinValue, DateTime.MaxValue));
        // Both CROWD uploads of feed 101/2 are stored. With Exit then Queue as the order asserted,
        // alarms[1] is the Queue upload, whose thumbnail should be 9, 8.
        Assert.Equal(new[] { "Exit", "Queue" }, alarms.Select(a => a.AlarmRule).ToArray());
        AlarmData ad;
        byte[] thumbnail, layout;
        Assert.Equal(0, api.GetAlarmByAlarmID(alarms[1].AlarmID, false, out ad, out thumbnail, out layout));
        Assert.Equal(new byte[] { 9, 8 }, thumbnail);
        // The face upload of feed 101/1 comes back as one FACE alarm.
        Assert.Equal(0, api.QueryForAlarm(out alarms, new[] { "FACE" }, 101, 1, DateTime.MinValue, DateTime.MaxValue));
        Assert.Single(alarms);
    }

    [Fact]
    public void RuleFilesThroughTheManager()
    {
        string[] names;
        Assert.Equal(0, api.GetMsfList(101, 1, out names));
        Assert.Equal(new[] { "Gate night.msf", "Gate day.msf" }, names);
        string msf;
        byte[] ims;
        Assert.Equal(0, api.GetMSF(101, 1, "Gate day.msf", out msf, out ims));
        Assert.Contains("LOITERING", msf);
        Assert.Equal(Convert.FromBase64String("SU1TAQM="), ims);
        // A name that isn't among the feed's files gives API_ERR_FILE_NOT_FOUND.
        Assert.Equal(MU.API_ERR_FILE_NOT_FOUND, api.GetMSF(101, 1, "Gate noon.msf", out msf, out ims));
        Assert.Equal(new[] { "INTRUSION" }, api.GetActiveRuleType(101, 1));

        // ActiveMSF leaves the last rule file of the feed the only one enabled.
        api.ActiveMSF(101, 1);
        Assert.Equal(new[] { "LOITERING" }, api.GetActiveRuleType(101, 1));
        // DeactivateMSF with only customer and feed leaves no type active; ActiveAllMSF afterwards
        // brings back LOITERING alone.
        api.DeactivateMSF(101, 1);
        Assert.Empty(api.GetActiveRuleType(101, 1));
        api.ActiveAllMSF();
        Assert.Equal(new[] { "LOITERING" }, api.GetActiveRuleType(101, 1));

        // A rule file for feed 101/2 whose name goes through Hex, in the form the calls below also
        // use.
        string door = "<MSFMsg><FeedID><CustomerNumber>101</CustomerNumber><FeedNumber>2</FeedNumber></FeedID><MSF><MSFName>" +
            StandIn.Hex("Door.msf") + "</MSFName><Enabled>No</Enabled><AlarmType>INTRUSION</AlarmType></MSF></MSFMsg>";
        Assert.Equal(0, api.SetMSF(door, new byte[] { 4, 4 }, 2, true));
        // After the rename, the list holds only Gate.msf, and the INTRUSION type stays active for
        // the feed.
        Assert.Equal(0, api.RenameMSF(101, 2, StandIn.Hex("Door.msf"), StandIn.Hex("Gate.msf")));
        Assert.Equal(0, api.GetMsfList(101, 2, out names));
        Assert.Equal(new[] { "Gate.msf" }, names);
        Assert.Equal(new[] { "INTRUSION" }, api.GetActiveRuleType(101, 2));
        // This overload takes a category and the plain name, not the Hex one; afterwards no type
        // is active for the feed.
        Assert.Equal(0, api.DeactivateMSF(101, 2, MU.enMsfCategory.Other, "Gate.msf"));
        Assert.Empty(api.GetActiveRuleType(101, 2));
        Assert.Equal(0, api.DeleteMSF(101, 2, StandIn.Hex("Gate.msf")));
        // The file is stored again with no image and 0. DeleteAllMSFsForPreset with -1 then leaves
        // the feed with no rule files.
        Assert.Equal(0, api.SetMSF(door, null, 0, true));
        Assert.Equal(0, api.DeleteAllMSFsForPreset(101, 2, -1));
        Assert.Equal(0, api.GetMsfList(101, 2, out names));
        Assert.Empty(names);
    }

    [Fact]
    public void MapsAreKeptWithTheirPictures()
    {
        string[] maps;
        Assert.Equal(0, api.GetMapsList(out maps));
        Assert.Contains("Site", maps);
        byte[] jpg;
        string xml;
        Assert.Equal(0, api.GetMap("Site", out jpg, out xml));
        Assert.Equal(Convert.FromBase64String("/9j/4AAQSkZJRgABAQEASABIAAD/2w=="), jpg);

        // 5000 bytes counting 0 to 255 over and over, because the cast wraps 256 to 0. A cut or
        // reordered transfer would show up in the comparison.
        byte[] picture = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
        Assert.Equal(0, api.SetMap("Yard", picture, "<SetMapDataMsg><Feed CustomerNumber=\"101\" FeedNumber=\"2\" X=\"3\" Y=\"4\" /></SetMapDataMsg>"));
        // ReceiveMap reads the new map back; its XML gives the name in a MapName element.
        Assert.Equal(0, api.ReceiveMap("Yard", out jpg, out xml));
        Assert.Equal(picture, jpg);
        Assert.Equal("Yard", Xml(xml).SelectSingleNode("//MapName").InnerText);
        Assert.Equal(0, api.DeleteMap("Yard"));
        Assert.Equal(0, api.GetMapsList(out maps));
        // After DeleteMap, Yard is gone from the list while Site, from the data file, stays.
        Assert.DoesNotContain("Yard", maps);
    }

    [Fact]
    public void AnAlarmQueryWithNoResultsGivesAnEmptyList()
    {
        AlarmData[] alarms;
        // A range with no alarms must still give 0 and a non-null empty array; Assert.Empty would
        // throw on null.
        Assert.Equal(0, api.QueryForAlarm(out alarms, new[] { "INTRUSION" }, 101, 1, new DateTime(2020, 1, 1), new DateTime(2020, 1, 2)));
        Assert.Empty(alarms);
    }

    [Fact]
    public void AnUnknownAlarmIdIsReported()
    {
        AlarmData ad;
        // Alarm 9999 isn't in the data, so both reading and updating it give
        // API_ERR_NO_EVENTS_FOUND.
        Assert.Equal(MU.API_ERR_NO_EVENTS_FOUND, api.GetAlarmByAlarmID(9999, false, out ad));
        Assert.Equal(MU.API_ERR_NO_EVENTS_FOUND, api.UpdateAlarm(9999, 5, 1));
    }

    [Fact]
    public void ARuleFileNameOutsideAsciiTravelsHexEncoded()
    {
        // Customer 201 feed 1, apart from the 101 feeds that other tests in this class change.
        string gate = "<MSFMsg><FeedID><CustomerNumber>201</CustomerNumber><FeedNumber>1</FeedNumber></FeedID><MSF><MSFName>" +
            StandIn.Hex("门口.msf") + "</MSFName><Enabled>Yes</Enabled><AlarmType>INTRUSION</AlarmType></MSF></MSFMsg>";
        Assert.Equal(0, api.SetMSF(gate, new byte[] { 1 }, 1, true));
        string[] names;
        Assert.Equal(0, api.GetMsfList(201, 1, out names));
        // GetMsfList gives the name in plain Unicode, while the MSF text from GetMSF holds the Hex
        // form.
        Assert.Equal(new[] { "门口.msf" }, names);
        string msf;
        Assert.Equal(0, api.GetMSF(201, 1, "门口.msf", out msf));
        Assert.Contains(StandIn.Hex("门口.msf"), msf);
    }

    [Fact]
    public void ARenameToAnExistingNameIsRefused()
    {
        // Renaming onto a name the feed already has gives API_ERR_ALLREADY_DEFINED, and the file
        // keeps its old name.
        Assert.Equal(MU.API_ERR_ALLREADY_DEFINED, api.RenameMSF(101, 1, StandIn.Hex("Gate day.msf"), StandIn.Hex("Gate night.msf")));
        string[] names;
        Assert.Equal(0, api.GetMsfList(101, 1, out names));
        Assert.Contains("Gate day.msf", names);
    }

    [Fact]
    public void TheConnectorFactoryChoosesTheServerOrTheDevice()
    {
        // A null identification, and one ending in an address, both give the server connector;
        // EdgeDeviceIdentification.s_StandAlone in that last place gives the direct one.
        Assert.IsType<RulesManagerConnectorCortexServer>(RulesManagerConnectorFactory.CreateRulesManagerConnector(null));
        Assert.IsType<RulesManagerConnectorCortexServer>(RulesManagerConnectorFactory.CreateRulesManagerConnector(
            new EdgeDeviceIdentification("Gate", "iSense", "127.0.0.1", "", "3_0", "127.0.0.1")));
        Assert.IsType<RulesManagerConnectorDirectEdgeDevice>(RulesManagerConnectorFactory.CreateRulesManagerConnector(
            new EdgeDeviceIdentification("Gate", "iSense", "127.0.0.1", "", "3_0", EdgeDeviceIdentification.s_StandAlone)));
    }
}

/// <summary>
/// Rule files direct to the edge device stand-in, with no manager between.
/// </summary>
[Collection("MateRegistry")]
public class DirectEdgeDeviceTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "edge-device-" + Guid.NewGuid().ToString("N"));
    readonly Action[] restore;

    public DirectEdgeDeviceTests()
    {
        Directory.CreateDirectory(dir);
        // A fresh copy of edge_device.json for every test. The device process changes it, and
        // DeviceData reads it back to see those changes.
        File.Copy(Path.Combine(StandIn.Root, "stubs", "EdgeDevice", "edge_device.json"), Path.Combine(dir, "device.json"));
        // A wan_timeout of 3, and as port a free port less the ENDEVICE_EDGE type number.
        // StartDevice reads the port back through GetDeviceTypePort.
        restore = new[]
        {
            StandIn.SetRegistry(MU.GetMainPathKey(), "wan_timeout", "3"),
            StandIn.SetRegistry(MU.GetMainPathKey(), MU.REG_MANAGER_PORT, StandIn.FreePort() - (int)MU.enDeviceType.ENDEVICE_EDGE),
        };
    }

    public void Dispose()
    {
        // The factory's CleanUp runs first, then the registry is restored and the folder with the
        // device data removed.
        RulesManagerConnectorFactory.CleanUp();
        foreach (Action undo in restore)
            undo();
        Directory.Delete(dir, true);
    }

    StandIn StartDevice(string more)
    {
        int port = MU.GetDeviceTypePort(MU.enDeviceType.ENDEVICE_EDGE);
        // more is appended as it is, so it needs its own leading space, as in " --silent-after 3".
        StandIn device = new StandIn("python3", Path.Combine(StandIn.Root, "stubs", "EdgeDevice", "edge_device.py") + " " + Path.Combine(dir, "device.json") + " " + port + more);
        // The device counts as ready once any output line contains the port number.
        device.WaitFor(port.ToString());
        return device;
    }

    /// <summary>
    /// The direct connector, once the device's first status has been taken.
    /// </summary>
    static IRulesManagerConnector Connect()
    {
        // Start connects asynchronously. GetScannersList is polled until it succeeds with exactly
        // one scanner, and the test fails after about 10 s.
        IRulesManagerConnector connector = RulesManagerConnectorFactory.CreateRulesManagerConnector(
            new EdgeDeviceIdentification("Gate scanner", "iSense", "127.0.0.1", "", "3_0", EdgeDeviceIdentification.s_StandAlone));
        connector.Start();
        ScannerDesc[] scanners = null;
        Assert.NotNull(StandIn.Wait(() => connector.GetScannersList(out scanners) == 0 && scanners.Length == 1 ? scanners : null));
        return connector;
    }

    string DeviceData()
    {
        return File.ReadAllText(Path.Combine(dir, "device.json"));
    }

    [Fact]
    public void RuleFilesDirectToTheDevice()
    {
        // The using block kills the device process once the finally has stopped the connector.
        using (StartDevice(""))
        {
            IRulesManagerConnector connector = Connect();
            try
            {
                string[] names;
                Assert.Equal(0, connector.GetMsfList(21, 1, MU.enMsfCategory.SinglePreset, out names));
                Assert.Equal(new[] { "Lobby night.msf" }, names);
                string msf;
                byte[] ims;
                Assert.Equal(0, connector.GetMSF(21, 1, MU.enMsfCategory.SinglePreset, "Lobby night.msf", out msf, out ims));
                Assert.Contains("352,240", msf);
                Assert.Equal(Convert.FromBase64String("SU1TAQI="), ims);

                string door = "<MSFMsg><FeedID><CustomerNumber>21</CustomerNumber><FeedNumber>1</FeedNumber></FeedID><MSF><MSFName>" +
                    StandIn.Hex("Door.msf") + "</MSFName><Enabled>Yes</Enabled></MSF></MSFMsg>";
                // After SetMSF, Door.msf is listed under the REQUIRED category, not SinglePreset.
                Assert.Equal(0, connector.SetMSF(door, new byte[] { 3, 3 }, 2, true));
                Assert.Equal(0, connector.GetMsfList(21, 1, MU.enMsfCategory.REQUIRED, out names));
                Assert.Equal(new[] { "Door.msf" }, names);
                Assert.Equal(0, connector.RenameMSF(21, 1, MU.enMsfCategory.REQUIRED, StandIn.Hex("Door.msf"), StandIn.Hex("Gate.msf")));
                // The data file may change after the call returns, so it is polled. The lambda
                // gives "" once Gate.msf's Hex form is present, and null until then.
                Assert.True(StandIn.Wait(() => DeviceData().Contains(StandIn.Hex("Gate.msf")) ? "" : null) != null);
                Assert.DoesNotContain(StandIn.Hex("Door.msf"), DeviceData());
                Assert.Equal(0, connector.DeleteMSF(21, 1, MU.enMsfCategory.REQUIRED, StandIn.Hex("Gate.msf")));
                // The reverse poll: "" once Gate.msf's Hex form has left the file.
                Assert.True(StandIn.Wait(() => DeviceData().Contains(StandIn.Hex("Gate.msf")) ? null : "") != null);

                // Activation should write MultiPresetEnabled "Yes" into the device data and the
                // reset remove it; both are awaited in the file.
                Assert.Equal(0, connector.MultiPresetActivation(21, 1, true));
                Assert.True(StandIn.Wait(() => DeviceData().Contains("\"MultiPresetEnabled\": \"Yes\"") ? "" : null) != null);
                Assert.Equal(0, connector.MultiPresetReset(21, 1));
                Assert.True(StandIn.Wait(() => DeviceData().Contains("\"MultiPresetEnabled\": \"Yes\"") ? null : "") != null);
            }
            finally
            {
                connector.Stop();
            }
        }
    }

    // Rule files kept on disk: a corrupt one is deleted, one that is locked now is kept.
    [Fact]
    public void StoredRuleFilesOfAFeed()
    {
        // The rule files of customer 5, feed 2 go in Msf/5/2 under the directory passed to
        // FromCustomerFeed.
        string feed = Path.Combine(dir, "Msf", "5", "2");
        Directory.CreateDirectory(feed);
        // An unclosed root element, so this file can't be parsed.
        File.WriteAllText(Path.Combine(feed, "Bad.msf"), "<MSFMsg>");
        File.WriteAllText(Path.Combine(feed, "Gate.msf"), "<MSFMsg><MsfID>7</MsfID><FeedID><FeedNumber>2</FeedNumber></FeedID><MSF><MSFName>" +
            StandIn.Hex("Gate.msf") + "</MSFName><Enabled>Yes</Enabled></MSF></MSFMsg>");
        // FileShare.None holds Gate.msf open and locked for this call, so FromCustomerFeed returns
        // nothing, while Bad.msf is deleted.
        using (new FileStream(Path.Combine(feed, "Gate.msf"), FileMode.Open, FileAccess.Read, FileShare.None))
            Assert.Empty(MsfInfo.FromCustomerFeed(5, 2, 0, dir + "/", new MU.Logger()));
        Assert.False(File.Exists(Path.Combine(feed, "Bad.msf")));
        // With the lock released, a second call reads Gate.msf and gives its one entry.
        Assert.Equal("Gate.msf", MsfInfo.FromCustomerFeed(5, 2, 0, dir + "/", new MU.Logger()).Single().Name);
    }

    [Fact]
    public void ADeviceThatGoesSilentIsDropped()
    {
        // With this argument and the wan_timeout of 3, the scanner list should empty;
        // GetScannersList is polled until it succeeds with none.
        using (StartDevice(" --silent-after 3"))
        {
            IRulesManagerConnector connector = Connect();
            try
            {
                ScannerDesc[] scanners = null;
                Assert.NotNull(StandIn.Wait(() => connector.GetScannersList(out scanners) == 0 && scanners.Length == 0 ? scanners : null));
            }
            finally
            {
                connector.Stop();
            }
        }
    }
}
