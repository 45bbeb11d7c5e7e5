// Request handlers of the Cortex manager stand-in (see Program.cs): one entry per request root
// name in Handlers, one per function name of CommonVideoSource / CommonViewer requests, and one
// per standard-input command in Commands. Every answer is read from, and every add, set and
// delete is made in, State: the XML loaded from CortexManager.xml (kept in memory only).
// Each device of the state also plays the machine the manager would pass a request on to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CortexManager
{
    delegate void Handler(Session session, XElement request, byte[] bin);

    partial class Program
    {
        public static XElement State;

        static readonly Dictionary<string, Handler> Handlers = new Dictionary<string, Handler>
        {
            { "StatusMsg", OnStatus },
            { "Disconnect", (s, r, b) => Log("client " + s.Remote + " says it disconnects") },
            { "UserLoginMsg", OnUserLogin },
            { "SetPermissionsDataset", OnSetPermissionsDataset },
            { "GetPermissionsDataset", OnGetPermissionsDataset },
            { "GetScannersMsg", OnGetScanners },
            { "GetSUAMsg", (s, r, b) => Reply(s, r, 0, State.Element("SUAs").Elements("SUA").Select(u => Tags("SUA", u))) },
            { "DeleteDeviceToVCAServer", OnDeleteDevice },
            { "EventLog", OnEventLog },
            { "GetFeedsMsg", OnGetFeeds },
            { "GetOCFeedsMsg", OnGetFeeds },
            { "GetIOFeedsMsg", OnGetIOFeeds },
            { "GetRelaysMsg", OnGetRelays },
            { "SetRelay4System", (s, r, b) => SetFeed(s, r, r, "Relay4System", (string)r.Element("Status")) },
            { "SetFeedPropertyMsg", OnSetFeedProperty },
            { "ResetCounterMsg", OnResetCounter },
            { "MultiPresetMsg", (s, r, b) => SetFeed(s, r, r, "MultiPresetEnabled", (string)r.Element("Enabled")) },
            { "MultiPresetResetMsg", (s, r, b) => SetFeed(s, r, r, "CurrentPresetSceneNumber", "0") },
            { "ZoomInMsg", (s, r, b) => SetFeed(s, r, r.Element("FeedID"), "Zoom", string.Join(",", new[] { "X", "Y", "Width", "Height" }.Select(t => (string)r.Element(t)))) },
            { "ZoomOutMsg", (s, r, b) => SetFeed(s, r, r.Element("FeedID"), "Zoom", "1/" + (string)r.Element("Factor")) },
            { "ZoomResetMsg", (s, r, b) => SetFeed(s, r, r.Element("FeedID"), "Zoom", null) },
            { "StartCruiseIntervalMsg", (s, r, b) => SetFeed(s, r, r, "Cruise", (string)r.Element("RoundInfo")) },
            { "StopCruiseIntervalMsg", (s, r, b) => SetFeed(s, r, r, "Cruise", null) },
            { "SetVideoSource", OnSetVideoSource },
            { "DeleteVideoSource", OnDeleteVideoSource },
            { "CommonVideoSource", OnCommonVideoSource },
            { "CommonViewer", OnCommonViewer },
            { "AddDeviceToVRP", OnVrpAdd },
            { "AddChannelToVRP", OnVrpAdd },
            { "AddGroupToVRP", OnVrpAdd },
            { "AddUserChannelToVRP", OnVrpAdd },
            { "DeleteDeviceToVRP", OnVrpDelete },
            { "DeleteChannelToVRP", OnVrpDelete },
            { "DeleteGroupToVRP", OnVrpDelete },
            { "SelectDeviceToVRP", OnVrpSelectDevice },
            { "SelectChannelToVRP", OnVrpSelect },
            { "SelectGroupToVRP", OnVrpSelect },
            { "SelectAllDeviceToVRP", OnVrpSelectAll },
        };

        /// <summary>
        /// CommonVideoSource functions, answered by the device the request names: feed arguments
        /// come comma-separated in Argument; the text returned goes back as CommonVideoSourceACK.
        /// </summary>
        static readonly Dictionary<string, Func<XElement, string[], string>> VideoSourceFunctions = new Dictionary<string, Func<XElement, string[], string>>
        {
            { "PTZControl", (d, a) => SetAttribute(Feed(d, a[0]), "PTZ", a[1] + " speed " + a[2] + " for " + a[3]) },
            { "PTZSelZoomIn", (d, a) => SetAttribute(Feed(d, a[0]), "PTZZoom", string.Join(",", a.Skip(1))) },
            { "PTZPresetControl", OnPresetControl },
            { "GetPTZPresetInfo", (d, a) => PresetList(Feed(d, a[0])) },
            { "PauseVideoPlayback", (d, a) => SetAttribute(Feed(d, a[0]), "Playback", "Paused") },
            { "ResumeVideoPlayback", (d, a) => SetAttribute(Feed(d, a[0]), "Playback", "Playing") },
            { "StartTakeVideo", (d, a) => SetAttribute(Feed(d, a[0]), "TakingVideo", "Yes") },
            { "StopTakeVideo", (d, a) => SetAttribute(Feed(d, a[0]), "TakingVideo", "No") },
            { "GetSingleFrame", (d, a) => Frame(Feed(d, a[0])) },
            { "GetCamera_Screenshots", (d, a) => Frame(Feed(d, a[0])) },
            { "GetHD_ScreenShot", (d, a) => Frame(Feed(d, a[0])) },
            { "GetVideoSourceVideoWindowInfo", (d, a) => WindowInfo(Feed(d, a[0])) },
            { "GetDeviceActivationString", (d, a) => Feed(d, a[0]) == null ? null : (string)d.Element("Machine").Attribute("ActivationString") },
            { "FeedNameChange", (d, a) => SetAttribute(Feed(d, a[0]), "FeedNickname", a[1]) },
        };

        /// <summary>
        /// CommonViewer functions, answered by the device the request names: the text returned
        /// goes back as CommonViewerACK.
        /// </summary>
        static readonly Dictionary<string, Func<XElement, string, string>> ViewerFunctions = new Dictionary<string, Func<XElement, string, string>>
        {
            { "UploadLog", (d, a) => Record(d, "Upload", "Log", a) },
            { "UploadVCA", (d, a) => Record(d, "Upload", "VCA", a) },
            { "RestartExe", (d, a) => Record(d, "Restart", a, "") },
            { "GetWebConfigInfo", OnGetWebConfig },
            { "SetWebConfigInfo", OnSetWebConfig },
            { "GetAuthorizationInfo", (d, a) => (string)d.Element("Machine").Attribute("AuthorizationInfo") },
            { "SetAuthorizationInfo", (d, a) => SetAttribute(d.Element("Machine"), "AuthorizationInfo", a) },
            { "GetHWRegInfo", (d, a) => (string)d.Element("Machine").Attribute("HWRegInfo") },
        };

        /// <summary>
        /// Standard-input commands: messages the manager sends unasked.
        /// </summary>
        static readonly Dictionary<string, Action<string>> Commands = new Dictionary<string, Action<string>>
        {
            // disconnect REASON: the manager drops the clients for that reason
            { "disconnect", a => Broadcast(Wire.Disconnect, new XElement("Disconnect", new XElement("Reason", a))) },
            // relay CUSTOMER NUMBER On|Off: a relay of a device changes
            { "relay", OnRelayCommand },
            // info TEXT: general information for every client
            { "info", a => Broadcast(Wire.GeneralInfo, new XElement("GeneralInfoMsg", a)) },
            // state: prints the state as it is now
            { "state", a => { lock (State) Log(State.ToString()); } },
        };

        #region state access

        static IEnumerable<XElement> Devices { get { return State.Element("Devices").Elements("Device"); } }

        static XElement Device(int customerNumber)
        {
            return Devices.FirstOrDefault(d => (int)d.Attribute("CustomerNumber") == customerNumber);
        }

        static XElement Device(XElement request)
        {
            return Device((int?)request.Element("CustomerNumber") ?? -1);
        }

        static XElement Feed(XElement device, string feedNumber)
        {
            return device == null ? null : device.Elements("Feed").FirstOrDefault(f => (string)f.Attribute("FeedNumber") == feedNumber.Trim());
        }

        /// <summary>
        /// The feed named by CustomerNumber and FeedNumber under element.
        /// </summary>
        static XElement Feed(XElement element)
        {
            return Feed(Device(element), (string)element.Element("FeedNumber") ?? "");
        }

        /// <summary>
        /// An item of the state as the client reads it: each attribute becomes a tag.
        /// </summary>
        static XElement Tags(string name, XElement item, params object[] more)
        {
            return new XElement(name, item.Attributes().Select(a => new XElement(a.Name.LocalName, a.Value)), more);
        }

        /// <summary>
        /// Sets (or with null removes) an attribute; gives the new value, or null if there is no item.
        /// </summary>
        static string SetAttribute(XElement item, string name, string value)
        {
            if (item == null)
                return null;
            item.SetAttributeValue(name, value);
            Log((string)item.Attribute("FeedNumber") != null ? "feed " + (string)item.Attribute("FeedNumber") + " " + name + " = " + value : name + " = " + value);
            return value ?? "";
        }

        static string Record(XElement device, string what, string name, string argument)
        {
            device.Add(new XElement(what, new XAttribute("Name", name), new XAttribute("Argument", argument ?? ""), new XAttribute("Time", DateTime.Now.ToString("s"))));
            return what + " " + name + " " + device.Elements(what).Count();
        }

        #endregion

        #region session and user

        static void OnStatus(Session session, XElement request, byte[] bin)
        {
            session.CustomerNumber = (int?)request.Element("CustomerNumber") ?? -1;
            session.DeviceName = (string)request.Element("DeviceName") ?? "";
            session.DeviceType = (string)request.Element("DeviceType") ?? "";
            session.StatusCount++;
            if (session.StatusCount == 1)
            {
                Log("client " + session.Remote + " is customer " + session.CustomerNumber + " " + session.DeviceType + " '" + session.DeviceName + "'");
                session.Send(Wire.LoginAck, new XElement("LoginAckMsg",
                    new XElement("CustomerNumber", session.CustomerNumber),
                    new XElement("ReturnCode", 0)));
            }
        }

        static void OnUserLogin(Session session, XElement request, byte[] bin)
        {
            XElement user = State.Element("Users").Elements("User").FirstOrDefault(u =>
                (string)u.Attribute("UserName") == (string)request.Element("UserName") &&
                (string)u.Attribute("Password") == (string)request.Element("Password"));
            session.UserName = user == null ? "" : (string)user.Attribute("UserName");
            session.LoggedIn = user != null;
            Log("user '" + (string)request.Element("UserName") + "' " + (user == null ? "refused" : "logged in"));
            Reply(session, request, user == null ? 1 : 0, new XElement("UserID", user == null ? -1 : (int)user.Attribute("UserID")));
        }

        static void OnSetPermissionsDataset(Session session, XElement request, byte[] bin)
        {
            State.SetElementValue("Permissions", Convert.ToBase64String(bin));
            Reply(session, request, 0);
        }

        static void OnGetPermissionsDataset(Session session, XElement request, byte[] bin)
        {
            byte[] dataset = Convert.FromBase64String((string)State.Element("Permissions") ?? "");
            ReplyWithData(session, request, 0, dataset.Length == 0 ? null : dataset);
        }

        #endregion

        #region devices and feeds

        static XElement ScannerTags(XElement device)
        {
            return Tags("Scanner", device,
                new XElement("NumberOfFeeds", device.Elements("Feed").Count()),
                new XElement("NumberOfIO", device.Elements("IOFeed").Count()),
                new XElement("NumOfRelays", device.Elements("Relay").Count()),
                device.Element("SupportedAlarms"));
        }

        static void OnGetScanners(Session session, XElement request, byte[] bin)
        {
            string ip = (string)request.Element("IP");
            if (ip != null || request.Element("FeedID") != null)
            {
                // A recorder of the VRP lists, by its address or by its device name.
                string key = ip ?? (string)request.Elements("CustomerNumber").Last();
                XElement recorder = Vrp("Device").Elements().FirstOrDefault(d => d.DescendantsAndSelf().Any(e => !e.HasElements && e.Value == key));
                Reply(session, request, recorder == null ? 1 : 0,
                    recorder == null ? null : new XElement("ScannerChangedMsg", recorder.Elements().First().ToString(SaveOptions.DisableFormatting)));
                return;
            }
            int customerNumber = (int?)request.Element("CustomerNumber") ?? -1;
            Reply(session, request, 0, Devices.Where(d => customerNumber == -1 || (int)d.Attribute("CustomerNumber") == customerNumber).Select(ScannerTags));
        }

        static void OnDeleteDevice(Session session, XElement request, byte[] bin)
        {
            XElement feed = Feed(request);
            if (feed == null)
                return;
            feed.Remove();
            Log("feed " + (string)request.Element("FeedNumber") + " of " + (string)request.Element("CustomerNumber") + " deleted");
            Broadcast(Wire.CommonViewer, new XElement("DeleteDeviceToVCAServer", request.Element("CustomerNumber"), request.Element("FeedNumber")));
        }

        static void OnEventLog(Session session, XElement request, byte[] bin)
        {
            State.Element("EventLog").Add(new XElement("Event",
                new XAttribute("CustomerNumber", (string)request.Element("CustomerNumber")),
                new XAttribute("FeedID", (string)request.Element("FeedID")),
                new XAttribute("Time", DateTime.Now.ToString("s")),
                (string)request.Element("EventMessage")));
            Log("event log of " + (string)request.Element("CustomerNumber") + "/" + (string)request.Element("FeedID") + ": " + (string)request.Element("EventMessage"));
        }

        static XElement FeedTags(XElement feed, params object[] more)
        {
            return Tags("Feed", feed, new XElement("CustomerNumber", (string)feed.Parent.Attribute("CustomerNumber")),
                new XElement("DeviceName", (string)feed.Parent.Attribute("DeviceName")),
                new XElement("DeviceType", (string)feed.Parent.Attribute("DeviceType")), more);
        }

        static void OnGetFeeds(Session session, XElement request, byte[] bin)
        {
            XElement device = Device(request);
            Reply(session, request, device == null ? 1 : 0, device == null ? null : device.Elements("Feed").Select(f => FeedTags(f)));
        }

        static void OnGetIOFeeds(Session session, XElement request, byte[] bin)
        {
            XElement device = Device(request);
            Reply(session, request, device == null ? 1 : 0, device == null ? null : device.Elements("IOFeed").Select(f => Tags("IOFeed", f)));
        }

        static void OnGetRelays(Session session, XElement request, byte[] bin)
        {
            XElement device = Device(request);
            Reply(session, request, device == null ? 1 : 0, device == null ? null : device.Elements("Relay").Select(r => Tags("RelayOut", r)));
        }

        /// <summary>
        /// Sets an attribute of the feed named under where; return code 1 when there is no such feed.
        /// </summary>
        static void SetFeed(Session session, XElement request, XElement where, string name, string value)
        {
            Reply(session, request, SetAttribute(Feed(where), name, value) == null ? 1 : 0);
        }

        static void OnSetFeedProperty(Session session, XElement request, byte[] bin)
        {
            // The property goes as its own tag: Brightness, Contrast or Color.
            XElement property = request.Elements().FirstOrDefault(e => e.Name != "SessionID" && e.Name != "CustomerNumber" && e.Name != "FeedNumber");
            SetFeed(session, request, request, property == null ? "" : property.Name.LocalName, property == null ? null : property.Value);
        }

        static void OnResetCounter(Session session, XElement request, byte[] bin)
        {
            XElement counter = request.Descendants("Counter").FirstOrDefault();
            SetFeed(session, request, request.Element("FeedID"), "Counter" + (string)counter.Element("Type"), (string)counter.Element("Value"));
        }

        static void OnRelayCommand(string argument)
        {
            string[] a = argument.Split(' ');
            XElement relay = Device(int.Parse(a[0])).Elements("Relay").First(r => (string)r.Attribute("Number") == a[1]);
            SetAttribute(relay, "RelayStatus", a[2]);
            Broadcast(Wire.RelayChanged, new XElement("RelayChangedMsg",
                new XElement("CustomerNumber", a[0]), new XElement("Number", a[1]), new XElement("Status", a[2])));
        }

        #endregion

        #region video sources

        static void OnSetVideoSource(Session session, XElement request, byte[] bin)
        {
            XElement device = Device(request);
            Reply(session, request, device == null ? 1 : 0);
            if (device == null)
            {
                SendAckEvent(session, request, "SetVideoSourceACK", new XElement("Status", "No"));
                return;
            }
            string feedNumber = (string)request.Element("FeedNumber");
            XElement feed = Feed(device, feedNumber);
            if (feed == null)
            {
                // A new feed starts from the device's template feed.
                feed = new XElement(device.Element("NewFeed") ?? new XElement("NewFeed"));
                feed.Name = "Feed";
                feed.SetAttributeValue("FeedNumber", feedNumber);
                device.Add(feed);
            }
            feed.SetAttributeValue("FeedNickname", (string)request.Element("NickName"));
            feed.SetAttributeValue("SourceType", (string)request.Element("DeviceType"));
            feed.SetAttributeValue("FeedInitializeString", (string)request.Element("FeedInitializeString")
                ?? string.Join("/", new[] { "Port", "UserName", "Channel", "VideoSize", "Scale" }.Select(t => (string)request.Element(t))));
            // Without an IP the camera's address is the host of the last URL in the source string
            // (RTSP, ONVIF), else the video source machine's own.
            Match url = Regex.Matches((string)feed.Attribute("FeedInitializeString"), @"[a-z]+://(?:[^@/&]*@)?([^:/&]+)").Cast<Match>().LastOrDefault();
            string ip = (string)request.Element("IP");
            feed.SetAttributeValue("VideoSourceIP", !string.IsNullOrEmpty(ip) ? ip : url != null ? url.Groups[1].Value : (string)device.Attribute("IP"));
            feed.SetAttributeValue("FeedStatus", "Active");
            Log("video source " + (string)request.Element("DeviceType") + " started as feed " + feedNumber + " of " + (string)device.Attribute("CustomerNumber"));
            SendAckEvent(session, request, "CommonVideoSourceACK", new XElement("CommonVideoSourceACK", "Feed " + feedNumber + " started: " + (string)feed.Attribute("FeedNickname")));
            SendAckEvent(session, request, "SetVideoSourceACK", new XElement("Status", "Yes"));
            Broadcast(Wire.FeedAddRemoved, FeedTags(feed, new XElement("Status", "Active")));
        }

        static void OnDeleteVideoSource(Session session, XElement request, byte[] bin)
        {
            XElement feed = Feed(request);
            Reply(session, request, feed == null ? 1 : 0);
            SendAckEvent(session, request, "DeleteVideoSourceACK", new XElement("Status", feed == null ? "No" : "Yes"));
            if (feed == null)
                return;
            XElement removed = FeedTags(feed, new XElement("Status", "DELETED"));
            feed.Remove();
            Log("video source feed " + (string)request.Element("FeedNumber") + " of " + (string)request.Element("CustomerNumber") + " deleted");
            Broadcast(Wire.FeedAddRemoved, removed);
        }

        static void OnCommonVideoSource(Session session, XElement request, byte[] bin)
        {
            XElement device = Device(request);
            string function = (string)request.Element("Function") ?? "";
            Func<XElement, string[], string> run;
            // A device that is not there, or a function it does not have, gives no answer.
            if (device == null || !VideoSourceFunctions.TryGetValue(function, out run))
            {
                Reply(session, request, device == null ? 1 : 2);
                return;
            }
            string result = run(device, ((string)request.Element("Argument") ?? "").Split(','));
            Reply(session, request, result == null ? 1 : 0);
            if (result != null)
                SendAckEvent(session, request, "CommonVideoSourceACK", new XElement("CommonVideoSourceACK", result));
        }

        static void OnCommonViewer(Session session, XElement request, byte[] bin)
        {
            XElement device = Device(request);
            string function = (string)request.Element("Function") ?? "";
            Func<XElement, string, string> run;
            if (device == null || !ViewerFunctions.TryGetValue(function, out run))
            {
                Reply(session, request, device == null ? 1 : 2);
                return;
            }
            string result = run(device, (string)request.Element("Argument") ?? "");
            Log(function + " on " + (string)device.Attribute("CustomerNumber") + ": " + result);
            Reply(session, request, 0);
            SendAckEvent(session, request, "CommonViewerACK", new XElement("CommonViewerACK", result));
        }

        /// <summary>
        /// Argument: feed, direction, preset number, preset name (Base64 of UTF-8). Set/Add/Save
        /// keep the preset, Delete/Remove/Clear drop it, any other direction goes to it.
        /// </summary>
        static string OnPresetControl(XElement device, string[] a)
        {
            XElement feed = Feed(device, a[0]);
            if (feed == null)
                return null;
            string direction = a[1].ToLowerInvariant();
            XElement preset = feed.Elements("Preset").FirstOrDefault(p => (string)p.Attribute("Number") == a[2]);
            if (direction.StartsWith("set") || direction.StartsWith("add") || direction.StartsWith("save"))
            {
                string name = a.Length > 3 && a[3] != "" ? Encoding.UTF8.GetString(Convert.FromBase64String(a[3])) : "Preset " + a[2];
                if (preset == null)
                    feed.Add(preset = new XElement("Preset", new XAttribute("Number", a[2])));
                preset.SetAttributeValue("Name", name);
            }
            else if (direction.StartsWith("del") || direction.StartsWith("remove") || direction.StartsWith("clear"))
            {
                if (preset == null)
                    return null;
                preset.Remove();
            }
            else
            {
                if (preset == null)
                    return null;
                feed.SetAttributeValue("CurrentPresetSceneNumber", a[2]);
            }
            Log("feed " + a[0] + " preset " + a[2] + " " + a[1]);
            return PresetList(feed);
        }

        /// <summary>
        /// The presets of a feed as JSON: [{"PresetNumber":1,"PresetName":"Gate"},...].
        /// </summary>
        static string PresetList(XElement feed)
        {
            if (feed == null)
                return null;
            return "[" + string.Join(",", feed.Elements("Preset").Select(p =>
                "{\"PresetNumber\":" + (string)p.Attribute("Number") + ",\"PresetName\":\"" + ((string)p.Attribute("Name")).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}")) + "]";
        }

        static string WindowInfo(XElement feed)
        {
            return feed == null ? null : (string)feed.Attribute("FeedNumber") + "," + (string)feed.Attribute("VideoSizeX") + "," + (string)feed.Attribute("VideoSizeY") + "," + (string)feed.Attribute("FeedNickname");
        }

        /// <summary>
        /// A frame of the feed, Base64 of a 32x24 24-bit BMP: the stand-in has no camera, so the
        /// picture is a grey ramp at the feed's Brightness.
        /// </summary>
        static string Frame(XElement feed)
        {
            if (feed == null)
                return null;
            const int width = 32, height = 24, size = 54 + width * height * 3;
            byte[] bmp = new byte[size];
            Encoding.ASCII.GetBytes("BM").CopyTo(bmp, 0);
            BitConverter.GetBytes(size).CopyTo(bmp, 2);
            BitConverter.GetBytes(54).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(width).CopyTo(bmp, 18);
            BitConverter.GetBytes(height).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
            int brightness = (int?)feed.Attribute("Brightness") ?? 50;
            for (int i = 54; i < size; i++)
                bmp[i] = (byte)Math.Min(255, brightness * 2 + ((i - 54) / 3 % width) * 2);
            return Convert.ToBase64String(bmp);
        }

        #endregion

        #region viewer functions

        static string OnGetWebConfig(XElement device, string name)
        {
            IEnumerable<XElement> entries = device.Elements("WebConfig").Where(w => name == "" || (string)w.Attribute("Key") == name);
            return string.Join(";", entries.Select(w => (string)w.Attribute("Key") + "=" + (string)w.Attribute("Value")));
        }

        static string OnSetWebConfig(XElement device, string argument)
        {
            int bar = argument.IndexOf('|');
            string key = bar < 0 ? argument : argument.Substring(0, bar);
            XElement entry = device.Elements("WebConfig").FirstOrDefault(w => (string)w.Attribute("Key") == key);
            if (entry == null)
                device.Add(entry = new XElement("WebConfig", new XAttribute("Key", key)));
            entry.SetAttributeValue("Value", bar < 0 ? "" : argument.Substring(bar + 1));
            return OnGetWebConfig(device, key);
        }

        #endregion

        #region VRP lists

        static XElement Vrp(string kind)
        {
            return State.Element("Vrp").Element(kind + "s");
        }

        /// <summary>
        /// AddXxxToVRP carries the serialized item as the text of XxxInfo; it is kept under the
        /// next free ID, which goes back in AllAlarmCount (-1 when the item cannot be read).
        /// </summary>
        static void OnVrpAdd(Session session, XElement request, byte[] bin)
        {
            string kind = request.Name.LocalName.Substring(3, request.Name.LocalName.Length - 8);
            XElement list = Vrp(kind);
            int id = -1;
            try
            {
                XElement info = XElement.Parse((string)request.Element(kind + "Info"));
                id = list.Elements().Select(e => (int)e.Attribute("ID")).DefaultIfEmpty(0).Max() + 1;
                list.Add(new XElement(kind, new XAttribute("ID", id), info));
                Log("VRP " + kind + " " + id + " added");
            }
            catch (Exception e)
            {
                Log("VRP " + kind + " not added: " + e.Message);
            }
            Reply(session, request, 0, new XElement("AllAlarmCount", id));
        }

        static void OnVrpDelete(Session session, XElement request, byte[] bin)
        {
            string kind = request.Name.LocalName.Substring(6, request.Name.LocalName.Length - 11);
            XElement item = Vrp(kind).Elements().FirstOrDefault(e => (string)e.Attribute("ID") == (string)request.Element(kind + "ID"));
            if (item != null)
            {
                item.Remove();
                Log("VRP " + kind + " " + (string)request.Element(kind + "ID") + " deleted");
            }
            Reply(session, request, 0, new XElement("AllAlarmCount", item == null ? -1 : Vrp(kind).Elements().Count()));
        }

        /// <summary>
        /// The alarms of the state that belong to what is selected.
        /// </summary>
        static int AlarmCount(Func<XElement, bool> belongs)
        {
            XElement alarms = State.Element("Alarms");
            return alarms == null ? 0 : alarms.Elements().Count(belongs);
        }

        static void OnVrpSelectDevice(Session session, XElement request, byte[] bin)
        {
            string customerNumber = (string)request.Element("CustomerNumber"), feedNumber = (string)request.Element("FeedNumber");
            int count = Feed(request) == null ? -1 : AlarmCount(a => (string)a.Attribute("CustomerNumber") == customerNumber && (string)a.Attribute("FeedNumber") == feedNumber);
            Reply(session, request, 0, new XElement("AllAlarmCount", count));
        }

        static void OnVrpSelect(Session session, XElement request, byte[] bin)
        {
            string kind = request.Name.LocalName.Substring(6, request.Name.LocalName.Length - 11);
            string id = (string)request.Element(kind + "ID");
            XElement item = Vrp(kind).Elements().FirstOrDefault(e => (string)e.Attribute("ID") == id);
            Reply(session, request, 0, new XElement("AllAlarmCount", item == null ? -1 : AlarmCount(a => (string)a.Attribute(kind + "ID") == id)));
        }

        /// <summary>
        /// The VRP devices as a JSON array of their fields.
        /// </summary>
        static void OnVrpSelectAll(Session session, XElement request, byte[] bin)
        {
            string json = "[" + string.Join(",", Vrp("Device").Elements().Select(d =>
                "{\"ID\":" + (string)d.Attribute("ID") + string.Concat(d.Elements().First().Elements().Select(f =>
                    ",\"" + f.Name.LocalName + "\":\"" + f.Value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")) + "}")) + "]";
            Reply(session, request, 0, new XElement("DeviceMessage", json));
        }

        #endregion
    }
}
