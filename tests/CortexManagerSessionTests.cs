/*
 * Tests a viewer's CortexAPI against CortexManager, run under mono as a child process.
 * CortexManagerProcess saves the manager address, port and JPB base path values, points them at a
 * free loopback port and a temp folder, starts the manager, and restores the values in Dispose.
 * The manager's log lines go into a list that LogAfter and WaitForLog wait on through Monitor.
 * CortexViewerSession adds a CortexAPI whose event handlers append text lines, counted by
 * WaitForEvent; StartedViewer also connects it. Session tests each build their own session, while
 * job tests share one started viewer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CortexAPILib;
using CortexAPILib.CrtxApiTypes;
using LorbeDex;
using Microsoft.Win32;
using Xunit;

// Part 002: a viewer's CortexAPI against the manager stand-in (stubs/CortexManager), which
// each fixture starts on 127.0.0.1 at the port the client computes from the registry.

/// <summary>
/// The manager stand-in as a process, with the registry pointed at it; its log lines are kept.
/// </summary>
public class CortexManagerProcess : IDisposable
{
    /// <summary>
    /// The two values under the main path key that the constructor overwrites and Dispose restores.
    /// </summary>
    static readonly string[] Settings = { MU.REG_MANAGER_IP, MU.REG_MANAGER_PORT };
    readonly Dictionary<string, object> saved = new Dictionary<string, object>();
    /// <summary>
    /// The JPB base path found before the constructor changed it, or null if it was absent.
    /// </summary>
    readonly object savedJpbPath;
    readonly Process manager;
    readonly List<string> log = new List<string>();

    public CortexManagerProcess()
    {
        // A null kept for a setting makes Dispose delete that value rather than write it back.
        foreach (string setting in Settings)
        {
            object value;
            MU.GetValueFromMateRegistery(setting, out value);
            saved[setting] = value;
        }
        using (RegistryKey key = JpbKey())
        {
            savedJpbPath = key.GetValue(MU.REG_JPB_BASE_PATH);
            // The JPB base path goes to a CortexManagerTests folder under the temp path;
            // FileListGivesTheVersionOfEachLibrary writes under that same folder.
            key.SetValue(MU.REG_JPB_BASE_PATH, Path.Combine(Path.GetTempPath(), "CortexManagerTests"));
        }
        // A free port less the viewer's type as Manager_Port; the client adds the type back
        // (unless an earlier API of this process has read Manager_Port already).
        int port = StandIn.FreePort();
        MU.SetValueInMateRegistery(MU.REG_MANAGER_IP, "127.0.0.1");
        MU.SetValueInMateRegistery(MU.REG_MANAGER_PORT, port - (int)MU.enDeviceType.Viewer);
        // port is replaced by what GetDeviceTypePort gives for Viewer once the registry is set,
        // and the manager listens there.
        port = MU.GetDeviceTypePort(MU.enDeviceType.Viewer);

        ProcessStartInfo start = new ProcessStartInfo("mono", "CortexManager.exe --port " + port);
        // The relative CortexManager.exe is found because the working directory is the test
        // binaries' folder. No data file argument is given here.
        start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
        start.UseShellExecute = false;
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        manager = Process.Start(start);
        // Each line is added under the log lock, and PulseAll wakes any LogAfter that is waiting
        // on the list.
        manager.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) { log.Add(e.Data); Monitor.PulseAll(log); } };
        manager.BeginOutputReadLine();
        // The constructor fails if the listening line doesn't appear within 5 s.
        Assert.True(WaitForLog("listening on 127.0.0.1:" + port), "the manager stand-in did not start");
    }

    static RegistryKey JpbKey()
    {
        // SOFTWARE\MATE is opened writable when it exists; otherwise SOFTWARE\CALLAZA is created.
        // Each caller disposes the key.
        return Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MATE", true) ?? Registry.CurrentUser.CreateSubKey(@"SOFTWARE\CALLAZA");
    }

    /// <summary>
    /// Waits until a log line of the stand-in contains text; gives that line's text after it.
    /// </summary>
    public string LogAfter(string text, int count = 1, int timeout = 5000)
    {
        // The log is never cleared, so lines from before the call count too, and count 2 means a
        // second occurrence.
        DateTime end = DateTime.Now.AddMilliseconds(timeout);
        lock (log)
        {
            while (true)
            {
                // Returns what follows text on the count-th matching line. For text " is customer
                // " and a line "x is customer 42 y", count 1 gives "42 y".
                string[] lines = log.Where(l => l.Contains(text)).ToArray();
                if (lines.Length >= count)
                    return lines[count - 1].Substring(lines[count - 1].IndexOf(text) + text.Length);
                if (DateTime.Now >= end)
                    return null;
                // Wait releases the lock until a new line is pulsed or the time left runs out;
                // after the deadline LogAfter returns null.
                Monitor.Wait(log, end - DateTime.Now);
            }
        }
    }

    public bool WaitForLog(string text, int count = 1, int timeout = 5000)
    {
        return LogAfter(text, count, timeout) != null;
    }

    /// <summary>
    /// Ends the stand-in; the system closes its connections.
    /// </summary>
    public void Kill()
    {
        // Only up to 5 s is waited for the exit. After Kill the API's connection to the manager is
        // gone.
        manager.Kill();
        manager.WaitForExit(5000);
    }

    /// <summary>
    /// A line for the stand-in's standard input: a message it sends unasked.
    /// </summary>
    public void Command(string line)
    {
        // The flush hands the line over at once, so the manager acts on it while the test waits
        // for the event.
        manager.StandardInput.WriteLine(line);
        manager.StandardInput.Flush();
    }

    public virtual void Dispose()
    {
        // Kill throws InvalidOperationException if Kill() has already ended the process, and that
        // is ignored. Saved nulls are deleted, the other values written back.
        try { manager.Kill(); } catch (InvalidOperationException) { }
        manager.WaitForExit(5000);
        manager.Dispose();
        foreach (string setting in Settings)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(MU.GetMainPathKey()))
                if (saved[setting] == null) key.DeleteValue(setting, false); else key.SetValue(setting, saved[setting]);
        }
        using (RegistryKey key = JpbKey())
            if (savedJpbPath == null) key.DeleteValue(MU.REG_JPB_BASE_PATH, false); else key.SetValue(MU.REG_JPB_BASE_PATH, savedJpbPath);
    }
}

/// <summary>
/// A started viewer with its events: what comes back unasked, as text lines.
/// </summary>
public class CortexViewerSession : CortexManagerProcess
{
    public readonly CortexAPI Api;
    /// <summary>
    /// One text line per event in order of arrival, added from API event threads under this list's
    /// lock.
    /// </summary>
    readonly List<string> events = new List<string>();

    public CortexViewerSession() : this("Viewer")
    {
    }

    public CortexViewerSession(string deviceName)
    {
        // The base constructor has already set the registry and started the manager, so this Api
        // finds them.
        Api = new CortexAPI(deviceName, MU.enDeviceType.Viewer);
        Api.Events.RegisterOnConnect(d => Add("connect " + d), true);
        Api.Events.RegisterOnDisconnect(r => Add("disconnect " + r), true);
        // A feed event becomes one line, for example "feed 201/28 Fields True" for an active feed
        // 201/28 named Fields.
        Api.Events.RegisterOnFeedAddRemoved((c, f, desc, active) => Add("feed " + c + "/" + f + " " + desc.NickName + " " + active), true);
        Api.Events.RegisterOnDeleteDeviceEvent((c, f) => Add("deleted " + c + "/" + f), true);
        Api.Events.RegisterOnDirectMsg((sender, type, text, bin) => Add("direct " + sender + " " + type + " " + text + " " + bin.Length), true);
    }

    public void Start()
    {
        // The MVS/IP video server (live video) is not started.
        Assert.Equal(0, Api.CortexApiStart(false));
        // Start returns only after the connect event carrying the approval text has come in.
        Assert.True(WaitForEvent("connect Connection approved"));
    }

    void Add(string text)
    {
        // PulseAll wakes any WaitForEvent blocked on the list.
        lock (events) { events.Add(text); Monitor.PulseAll(events); }
    }

    public bool WaitForEvent(string text, int count = 1, int timeout = 5000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(timeout);
        lock (events)
        {
            // Counts events exactly equal to text. Because nothing is removed, count 2 waits for a
            // second occurrence, as the reconnect tests do.
            while (events.Count(e => e == text) < count)
            {
                if (DateTime.Now >= end)
                    return false;
                Monitor.Wait(events, end - DateTime.Now);
            }
            return true;
        }
    }

    /// <summary>
    /// The Api stops before the base kills the manager and restores the registry.
    /// </summary>
    public override void Dispose()
    {
        Api.CrtxApiStop();
        base.Dispose();
    }
}

public class StartedViewer : CortexViewerSession
{
    /// <summary>
    /// Start runs in the constructor, so the class fixture is already connected when the first job
    /// test runs.
    /// </summary>
    public StartedViewer()
    {
        Start();
    }
}

/// <summary>
/// Connecting, keeping alive and stopping, and the disconnect rules, each with a session of its own.
/// </summary>
[Collection("MateRegistry")]
public class CortexManagerSessionTests
{
    [Fact]
    public void MetadataClientConnectsKeepsAliveAndStops()
    {
        using (CortexViewerSession session = new CortexViewerSession("Viewer metadata"))
        {
            // CortexApiStartMetaData is used in place of Start, then the same approval event is
            // awaited.
            Assert.Equal(0, session.Api.CortexApiStartMetaData());
            Assert.True(session.WaitForEvent("connect Connection approved"));
            Assert.True(session.WaitForLog("StatusMsg", 1));
            // The status follows every 9 s while the session lasts.
            Assert.True(session.WaitForLog("StatusMsg", 2, 15000));
            Assert.Equal(0, session.Api.CrtxApiStop());
            // After CrtxApiStop, the manager's log shows that the client says it disconnects.
            Assert.True(session.WaitForLog("says it disconnects"));
        }
    }

    [Fact]
    public void ManagerDisconnectReasonStopsTheApiOrNot()
    {
        using (CortexViewerSession session = new CortexViewerSession())
        {
            session.Start();
            // A reason of no consequence: the event, then the API connects again by itself.
            session.Command("disconnect 1");
            Assert.True(session.WaitForEvent("disconnect 1"));
            Assert.True(session.WaitForEvent("connect Connection approved", 2));
            // The user's disconnect request stops the API.
            session.Command("disconnect " + (int)enDisconnectReason.UserDisconnectRequest);
            Assert.True(session.WaitForEvent("disconnect " + (int)enDisconnectReason.UserDisconnectRequest));
            // The pause lets the API finish stopping; CrtxApiStop then reports NotActive.
            Thread.Sleep(500);
            Assert.Equal((int)CrtxTypes.enAccessStatus.NotActive, session.Api.CrtxApiStop());
        }
    }

    [Fact]
    public void AManagerThatClosesTheConnectionLeavesTheApiUnconnected()
    {
        using (CortexViewerSession session = new CortexViewerSession())
        {
            session.Start();
            session.Kill();
            // The pause gives the API time to notice the closed connection. Then both calls fail:
            // GetScannerDetails with CantConnectToServer and UserLogin with -1.
            Thread.Sleep(1000);
            ScannerDesc[] devices;
            Assert.Equal(CrtxApiErrors.CantConnectToServer, session.Api.GetScannerDetails(out devices, -1));
            Assert.Equal(-1, session.Api.UserLogin("admin", "admin"));
        }
    }

    [Fact]
    public void TheManagerMovesToAHostName()
    {
        using (CortexViewerSession session = new CortexViewerSession())
        {
            session.Start();
            // SetManagerIp returns the new address and the API connects again, so a second
            // approval event follows.
            Assert.Equal("localhost", session.Api.SetManagerIp("localhost", MU.REG_MANAGER_IP));
            Assert.True(session.WaitForEvent("connect Connection approved", 2));
        }
    }
}

/// <summary>
/// The other jobs through one viewer session, then the rules they rest on.
/// </summary>
[Collection("MateRegistry")]
public class CortexManagerJobTests : IClassFixture<StartedViewer>
{
    readonly StartedViewer session;
    readonly CortexAPI api;

    public CortexManagerJobTests(StartedViewer session)
    {
        this.session = session;
        api = session.Api;
    }

    [Fact]
    public void UserLogsInAndOutAndKeepsPermissions()
    {
        // Both login and logout return 2 for the operator user of the manager's data.
        Assert.Equal(2, api.UserLogin("operator", "operator"));
        Assert.Equal(2, api.UserLogout());
        byte[] dataset = { 1, 2, 3, 4 };
        // The dataset is stored and must come back byte for byte.
        Assert.Equal(0, api.SetPermissionsDataset(dataset));
        byte[] back;
        Assert.Equal(0, api.GetPermissionsDataset(out back));
        Assert.Equal(dataset, back);
    }

    [Fact]
    public void DevicesListedAndAFeedDeleted()
    {
        ScannerDesc[] devices;
        Assert.Equal(0, api.GetScannersList(out devices));
        Assert.Equal(new[] { "Gate scanner", "Video source" }, devices.Select(d => d.ScannerName));
        Assert.Equal(0, api.GetScannerDetails(out devices, 101));
        Assert.Equal(new[] { "INTRUSION", "LOITERING", "COUNTING" }, devices.Single().supportedAlarms);
        Assert.Equal(2, devices[0].numberOfRelays);
        Assert.Equal(0, api.GetOCScannersList(out devices));
        Assert.Equal(2, devices.Length);
        Assert.Equal(0, api.GetOCScannerDetails(out devices, 201));
        Assert.Equal("VideoSource", devices.Single().ScannerType);
        SUADesc[] suas;
        Assert.Equal(0, api.GetSUAList(out suas));
        Assert.Equal("Alarm uploader", suas.Single().SUAName);
        string recorder;
        Assert.Contains("<DeviceName>NVR-1</DeviceName>", api.GetVrpDeviceByIP(out recorder, "127.0.0.1", -1));
        Assert.Contains("<Port>8000</Port>", api.QueryVrpDeviceByDeviceName(out recorder, "NVR-1", "1"));

        // Deleting feed 101/2 raises the delete event and drops it from the feed list. The session
        // is shared, so the feed stays gone for later job tests.
        Assert.Equal(0, api.DeleteDevice(101, 2));
        Assert.True(session.WaitForEvent("deleted 101/2"));
        FeedDesc[] feeds;
        Assert.Equal(0, api.GetFeedsList(101, out feeds));
        Assert.DoesNotContain(feeds, f => f.ScannerFeedNumber == 2);
    }

    [Fact]
    public void FileListGivesTheVersionOfEachLibrary()
    {
        string root = Path.Combine(Path.GetTempPath(), "CortexManagerTests", "VCA");
        Directory.CreateDirectory(root);
        // A copy of the assembly holding MU is placed in the VCA folder as EvnoBex.dll, so its
        // file version is known.
        File.Copy(typeof(MU).Assembly.Location, Path.Combine(root, "EvnoBex.dll"), true);
        object saved;
        MU.GetValueFromMateRegistery(MU.REG_WORKING_DIRECTORY, out saved);
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\VCA"))
        {
            // The working directory under Software\VCA is set for the call and put back in the
            // finally, or deleted if nothing had been saved.
            key.SetValue(MU.REG_WORKING_DIRECTORY, root);
            try
            {
                // GetFileList's text has to contain "EvnoBex.dll":" followed by that file version.
                Assert.Contains("EvnoBex.dll\":\"" + FileVersionInfo.GetVersionInfo(typeof(MU).Assembly.Location).FileVersion, CortexAPI.GetFileList());
            }
            finally
            {
                if (saved == null) key.DeleteValue(MU.REG_WORKING_DIRECTORY, false); else key.SetValue(MU.REG_WORKING_DIRECTORY, saved);
            }
        }
    }

    [Fact]
    public void FeedsRelaysAndTheirSettings()
    {
        FeedDesc[] feeds;
        Assert.Equal(0, api.GetFeedsList(101, out feeds));
        FeedDesc gate = feeds.Single(f => f.ScannerFeedNumber == 1);
        Assert.Equal("Main gate", gate.NickName);
        Assert.Equal((int)enFeedStatus.Active, gate.FeedStatus);
        Assert.Equal(0, api.GetOCFeedsList(101, out feeds));
        Assert.Contains(feeds, f => f.NickName == "Main gate");
        IOFeedDesc[] ioFeeds;
        Assert.Equal(0, api.GetIOFeedsList(101, out ioFeeds));
        // The two IO feeds of scanner 101 report off, then on.
        Assert.Equal(new[] { false, true }, ioFeeds.Select(f => f.IOFeedStatus));
        RelayData[] relays;
        Assert.Equal(0, api.GetRelayList(101, out relays));
        Assert.Equal(new[] { enRelayStatus.off, enRelayStatus.on }, relays.Select(r => r.status).ToArray());

        // The changes show in a fresh feed list: relay for system events off, brightness 70, and
        // isMultiPreset still true after MultiPresetReset.
        Assert.Equal(0, api.SetActivateRelayForSystemEvents(101, 1, false));
        Assert.Equal(0, api.SetFeedProperty(101, 1, MU.enFeedProperty.Brightness, 70));
        Assert.Equal(0, api.MultiPresetActivation(101, 1, true));
        Assert.Equal(0, api.MultiPresetReset(101, 1));
        Assert.Equal(0, api.ResetCounter(101, 1, 5, enCountingEventType.In));
        api.GetFeedsList(101, out feeds);
        gate = feeds.Single(f => f.ScannerFeedNumber == 1);
        Assert.False(gate.isActivateRelayForSystemEvents);
        Assert.Equal(70, gate.brightness);
        Assert.True(gate.isMultiPreset);
    }

    [Fact]
    public void CameraSourcesStartedByEachVendorAndDeleted()
    {
        // Each vendor call returns text that starts with "Feed ". Feeds 11 to 26 of customer 201
        // are started, one per call.
        string[] started =
        {
            api.StartVideoSourceByMingJing(201, 11, "127.0.0.1", 7000, "dev1", 1, 0, false, "MingJing", 2000),
            api.StartVideoSourceByHIK(201, 12, "127.0.0.1", 8000, "admin", "pw", 1, 0, true, "HIK", true, 5, 2000),
            api.StartVideoSourceByHIK(201, 13, "127.0.0.1", 8000, "admin", "pw", 1, 0, true, "HIK2", 2000),
            api.StartVideoSourceByDH(201, 14, "127.0.0.1", 37777, "admin", "pw", 1, 0, true, "DH", 2000),
            api.StartVideoSourceByDH(201, 15, "127.0.0.1", 37777, "admin", "pw", 1, 0, true, "DH2", false, 1, 2000),
            api.StartVideoSourceByHikPt(201, 16, "127.0.0.1", 443, "admin", "pw", "idx", 0, "HikPt", 2000),
            api.StartVideoSourceByHuaWei(201, 17, "127.0.0.1", 6060, "admin", "pw", "1", "cam", 0, true, "HuaWei", 2000),
            api.StartVideoSourceByFilePlay(201, 18, "/tmp/a.mp4", true, false, "File", 2000),
            api.StartVideoSourceByOnvif(201, 19, "127.0.0.1", "admin", "pw", 640, 480, 10, "Onvif", 2000),
            api.StartVideoSourceByRtsp(201, 20, "rtsp://127.0.0.1/a", "admin", "pw", "Rtsp", 2000),
            api.StartVideoSourceByRtsp(201, 21, "rtsp://127.0.0.1/b", "admin", "pw", "Rtsp2", true, 2000),
            api.StartVideoSourceByNVCRtsp(201, 22, "rtsp://127.0.0.1/c", "admin", "pw", "NVC", 2000),
            api.StartVideoSourceByNVCRtsp(201, 23, "rtsp://127.0.0.1/d", "admin", "pw", "NVC2", false, 2000),
            api.StartVideoSourceByQSVRtsp(201, 24, "rtsp://127.0.0.1/e", "admin", "pw", "QSV", 2000),
            api.StartVideoSourceByQSVRtsp(201, 25, "rtsp://127.0.0.1/f", "admin", "pw", "QSV2", true, 2000),
            api.StartVideoSource(201, 26, "Rtsp", "127.0.0.1", "rtsp://127.0.0.1/g", "Plain", 2000),
        };
        Assert.All(started, s => Assert.StartsWith("Feed ", s));
        // These two StartVideoSource overloads return 0. The add event of 28 reports it active,
        // and deleting 27 reports it inactive.
        Assert.Equal(0, api.StartVideoSource(201, 27, "Rtsp", "127.0.0.1", "rtsp://127.0.0.1/h", "Vrp", 2000, 1, 2, "admin"));
        Assert.Equal(0, api.StartVideoSource(201, 28, "HiK", "127.0.0.1", 8000, "admin", "pw", 1, 0, true, "Fields", 2000));
        Assert.True(session.WaitForEvent("feed 201/28 Fields True"));
        Assert.Equal(0, api.DeleteVideoSource(201, 27, 2000));
        Assert.True(session.WaitForEvent("feed 201/27 Vrp False"));

        FeedDesc[] feeds;
        api.GetFeedsList(201, out feeds);
        // Range(11, 16) is 11 to 26; with 28 added and 27 deleted, the feeds above 10 must be
        // exactly these, in this order.
        Assert.Equal(Enumerable.Range(11, 16).Concat(new[] { 28 }), feeds.Select(f => f.ScannerFeedNumber).Where(n => n > 10));
        // Feed 12 keeps the nickname given in its start call.
        Assert.Equal("HIK", feeds.Single(f => f.ScannerFeedNumber == 12).NickName);
    }

    [Fact]
    public void PtzPresetsZoomAndCruise()
    {
        // Each PTZ call returns the manager's reply text; the preset info after preset 2 was set
        // lists both presets as JSON.
        Assert.StartsWith("Up", api.PTZControl(101, 1, "Up", 5, 1000, 2000));
        Assert.Equal("0,0,10,10,704,576", api.PTZSelZoomIn(101, 1, 0, 0, 10, 10, 704, 576, 2000));
        Assert.Contains("\"PresetName\":\"Door\"", api.PTZPresetControl(101, 1, "Set", 2, "Door", 2000));
        Assert.Equal("[{\"PresetNumber\":1,\"PresetName\":\"Gate\"},{\"PresetNumber\":2,\"PresetName\":\"Door\"}]", api.GetPTZPresetInfo(101, 1, 2000));
        Assert.Equal(0, api.ZoomIn(101, 1, 10, 20, 100, 200, enMaxViewerOutputResolution.outputRes1Cif));
        Assert.Equal(0, api.ZoomOut(101, 1, 2, enMaxViewerOutputResolution.outputRes1Cif));
        Assert.Equal(0, api.ZoomReset(101, 1, enMaxViewerOutputResolution.outputRes1Cif));
        Assert.Equal(0, api.StartCruiseInterval(101, 1, new RoundInfo()));
        Assert.Equal(0, api.StopCruiseInterval(101, 1));
    }

    [Fact]
    public void PlaybackTakeVideoFramesAndScreenshots()
    {
        Assert.Equal("Paused", api.PauseVideoPlayback(101, 1, 2000));
        Assert.Equal("Playing", api.ResumeVideoPlayback(101, 1, 2000));
        Assert.Equal("Yes", api.StartTakeVideo(101, 1));
        Assert.Equal("No", api.StopTakeVideo(101, 1));
        // The frame arrives as Base64, and its first two bytes must read "BM". Both screenshot
        // calls must give the same bytes.
        byte[] frame = Convert.FromBase64String(api.GetSingleFrame(101, 1, 2000));
        Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(frame, 0, 2));
        Assert.Equal(frame, Convert.FromBase64String(api.GetCameraScreenshotVideoStream(101, 1)));
        Assert.Equal(frame, Convert.FromBase64String(api.GetHDScreenShotVideoStream(101, 1, "/tmp/shot.bmp", 2000)));
    }

    [Fact]
    public void WebConfigUploadsRestartAndDeviceInformation()
    {
        Assert.Equal("RecordDays=30", api.GetWebConfigInfo(101, "RecordDays", 2000));
        Assert.Equal("RecordDays=60", api.SetWebConfigInfo(101, "RecordDays", "60", 2000));
        // With an empty key, the settings come back joined by ';', RecordDays at the 60 just set.
        Assert.Equal("RecordDays=60;AlarmServer=127.0.0.1", api.GetWebConfigInfo(101, "", 2000));
        Assert.Equal("0", api.UploadLog(101));
        Assert.Equal("0", api.UploadVCA(101));
        Assert.Equal("Restart viewer.exe 1", api.RestartExe(101, "viewer.exe", 2000));
        Assert.Equal("feeds=4;expires=2027-12-31", api.GetAuthorizationInfo(101, 2000));
        Assert.Equal("board=GS-4;serial=101-0042", api.GetHWRegInfo(101, 2000));
        Assert.Equal("GATE-101-ACTIVATION", api.GetDeviceActivationString(101, 1, 2000));
    }

    [Fact]
    public void VrpDevicesChannelsAndGroups()
    {
        // The returned ID of the new device is expected above 1; the channel and group IDs are
        // kept for the select and delete calls.
        int device = api.AddDeviceToVRP(new VRPDeviceData());
        Assert.True(device > 1);
        int channel = api.AddChannelToVRP(new VRPChannelData());
        int group = api.AddGroupToVRP(new VRPGroupData());
        Assert.True(api.AddUserChannelToVRP(new VRPUserChannelData()) > 0);
        Assert.Equal(0, api.SelectChannelToVRP(channel));
        Assert.Equal(0, api.SelectGroupToVRP(group));
        Assert.Equal(1, api.SelectDeviceToVRP(101, 1)); // the one alarm of feed 101/1 in the data file
        string json;
        Assert.Equal(0, api.SelectAllDeviceToVRP("admin", out json));
        Assert.Contains("\"DeviceName\":\"NVR-1\"", json);
        // Each delete must not give -1. Deleting the group again, or selecting the deleted
        // channel, then gives -1.
        Assert.NotEqual(-1, api.DeleteDeviceToVRP(device));
        Assert.NotEqual(-1, api.DeleteChannelToVRP(channel));
        Assert.NotEqual(-1, api.DeleteGroupToVRP(group));
        Assert.Equal(-1, api.DeleteGroupToVRP(group));
        Assert.Equal(-1, api.SelectChannelToVRP(channel));
    }

    [Fact]
    public void GeneralMessageAndEventLogReachTheManager()
    {
        // The number after " is customer " in the manager's log is the one this connection
        // registered with. The message is sent to it, so it comes back to this session as a direct
        // message.
        int registered = int.Parse(session.LogAfter(" is customer ").Split(' ')[0]);
        Assert.Equal(0, api.SendGeneralMessage(registered, 2, 7, "hello", new byte[] { 9, 9 }));
        Assert.True(session.WaitForEvent("direct " + api.CustomerNumber + " 7 hello 2"));
        // The manager logs the event log line for 101/1, and the test waits for that log line.
        Assert.Equal(0, api.UpdateEventLogToVS(101, 1, "door opened"));
        Assert.True(session.WaitForLog("event log of 101/1: door opened"));
    }

    // Rules: a missing reply, a missing tag, a return code other than success.
    [Fact]
    public void MissingReplyOrTagAndFailureCodes()
    {
        // Customer 999 is unknown, so PTZControl with a 300 ms timeout gives an empty string.
        Assert.Equal("", api.PTZControl(999, 1, "Up", 5, 1000, 300));
        ScannerDesc[] devices;
        // No scanner 999: ConnectedScannerNotFound, and devices is left null.
        Assert.Equal(CrtxApiErrors.ConnectedScannerNotFound, api.GetScannerDetails(out devices, 999));
        Assert.Null(devices);
        string recorder;
        Assert.Equal("", api.GetVrpDeviceByIP(out recorder, "10.1.2.3", -1));
        // Feed 99 doesn't exist, so SetFeedProperty returns 1.
        Assert.Equal(1, api.SetFeedProperty(101, 99, MU.enFeedProperty.Color, 1));
        Assert.Equal(-1, api.UserLogin("admin", "wrong"));
        // StartVideoSource for customer 999 returns 16.
        Assert.Equal(16, api.StartVideoSource(999, 1, "Rtsp", "127.0.0.1", "rtsp://127.0.0.1/x", "None", 2000, 0, 0, ""));
    }
}
