// Alarms, rule files (MSF) and maps of the Cortex manager stand-in (see Program.cs and
// Handlers.cs): more request handlers and standard-input commands, added to the tables of
// Handlers.cs when the stand-in starts. Alarms, rule files and maps are kept in State (Alarms,
// RuleFiles, Maps of CortexManager.xml); uploads and new alarms go to every client as events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using LorbeDex;

namespace CortexManager
{
    partial class Program
    {
        static Program()
        {
            Handlers.Add("AlarmQueryMsg", OnAlarmQuery);
            Handlers.Add("GetAlarmMsg", OnGetAlarm);
            Handlers.Add("AllAlarmCount", (s, r, b) => Reply(s, r, 0, new XElement("AllAlarmCount", Alarms.Count())));
            Handlers.Add("UnconfirmedAlarm", (s, r, b) => Reply(s, r, 0, Alarms.Where(a => (string)a.Attribute("spareInt3") == "0").Select(AlarmTags)));
            Handlers.Add("UpdateAlarm", OnUpdateAlarm);
            Handlers.Add("AckEventMsg", OnAckEvent);
            // Uploads of an OCScanner: SendServerReport, SendOCScannerOCAlarm, SendOCScannerOCFaceAlarm.
            Handlers.Add("AlarmEventStartMsg", OnUpload);
            Handlers.Add("FaceSpotMsg", OnUpload);
            Handler viewer = Handlers["CommonViewer"];
            Handlers["CommonViewer"] = (s, r, b) =>
            {
                if ((string)r.Element("Function") == "AlarmConfirmToVCAServer")
                    OnAlarmConfirm(s, r);
                else if ((string)r.Element("Function") == "SendAnalogAlarm")
                    OnAnalogAlarm(s, r, b);
                else
                    viewer(s, r, b);
            };

            Handlers.Add("GetMSFNamesListMsg", (s, r, b) => Reply(s, r, 0, RuleFiles(r).Select(f => new XElement("MSFName", (string)f.Attribute("MSFName")))));
            Handlers.Add("GetMSFMsg", OnGetMsf);
            Handlers.Add("MSFMsg", OnSetMsf);
            Handlers.Add("DeleteMsfMsg", (s, r, b) => Reply(s, r, RemoveAll(RuleFiles(r).Where(f => SameName(f, (string)r.Element("MSFName"))))));
            Handlers.Add("DeleteAllMsfMsg", (s, r, b) =>
            {
                RemoveAll(RuleFiles(r).Where(f => (string)f.Attribute("Preset") == (string)r.Element("Preset")));
                Reply(s, r, 0);
            });
            Handlers.Add("RenameMsfMsg", OnRenameMsf);
            Handlers.Add("DeactivateMsfMsg", OnDeactivateMsf);

            Handlers.Add("GetMapListMsg", (s, r, b) => Reply(s, r, 0, Section("Maps").Elements("Map").Select(m => new XElement("MapName", (string)m.Attribute("MapName")))));
            Handlers.Add("GetMapDataMsg", OnGetMap);
            Handlers.Add("SetMapDataMsg", OnSetMap);
            Handlers.Add("DeleteMapMsg", (s, r, b) => Reply(s, r, RemoveAll(Section("Maps").Elements("Map").Where(m => (string)m.Attribute("MapName") == (string)r.Element("MapName")))));

            // alarm CUSTOMER FEED TYPE: a device raises an alarm
            Commands.Add("alarm", a =>
            {
                string[] w = a.Split(' ');
                lock (State) NewAlarm(int.Parse(w[0]), int.Parse(w[1]), w[2], w[2], null, null);
            });
            // io CUSTOMER FEED start|stop: an input of a device goes on or off
            Commands.Add("io", a =>
            {
                string[] w = a.Split(' ');
                Broadcast(MU.MSG_IO_EVENT, new XElement(w[2] == "start" ? "IOAlarmEventStartMsg" : "IOAlarmEventStopMsg",
                    new XElement("CustomerNumber", w[0]), new XElement("FeedNumber", w[1])));
            });
            // count CUSTOMER FEED IN-DAY OUT-DAY IN-HOUR OUT-HOUR: a feed's people count
            Commands.Add("count", a =>
            {
                string[] w = a.Split(' ');
                Broadcast(MU.MSG_COUNTING_EVENT, new XElement("CountingEventMsg",
                    new XElement("CustomerNumber", w[0]), new XElement("FeedNumber", w[1]),
                    new XElement("Event", new XElement("LastDay", new XElement("In", w[2]), new XElement("Out", w[3])),
                        new XElement("LastHour", new XElement("In", w[4]), new XElement("Out", w[5])))));
            });

            // Live video and audio (LiveVideo.cs).
            foreach (KeyValuePair<string, Handler> handler in LiveVideoHandlers)
                Handlers.Add(handler.Key, handler.Value);
        }

        /// <summary>
        /// A part of the state, made empty when the data file has none.
        /// </summary>
        static XElement Section(string name)
        {
            if (State.Element(name) == null)
                State.Add(new XElement(name));
            return State.Element(name);
        }

        /// <summary>
        /// Removes the items; 0 when there was one, else the file-not-found code.
        /// </summary>
        static int RemoveAll(IEnumerable<XElement> items)
        {
            List<XElement> found = items.ToList();
            found.ForEach(i => i.Remove());
            Log(found.Count + " removed");
            return found.Count > 0 ? 0 : MU.API_ERR_FILE_NOT_FOUND;
        }

        #region alarms

        static IEnumerable<XElement> Alarms { get { return Section("Alarms").Elements("Alarm"); } }

        static XElement AlarmTags(XElement alarm)
        {
            return new XElement("Alarm", alarm.Attributes().Select(a => new XElement(a.Name.LocalName, a.Value)));
        }

        static byte[] Bytes(XElement alarm, string part)
        {
            return Convert.FromBase64String((string)alarm.Element(part) ?? "");
        }

        /// <summary>
        /// Type (any of them), CustomerNumber and FeedNumber (-1: any), the time interval,
        /// AlarmID (older alarms than that one; -1: any), DvrAlarmID, and UseLastNAlarms
        /// (the newest N; -1: all).
        /// </summary>
        static void OnAlarmQuery(Session session, XElement request, byte[] bin)
        {
            string[] types = request.Elements("Type").Select(t => t.Value).ToArray();
            int customerNumber = (int)request.Element("CustomerNumber"), feedNumber = (int)request.Element("FeedNumber");
            int alarmID = (int)request.Element("AlarmID"), last = (int)request.Element("UseLastNAlarms");
            DateTime start, end;
            if (!DateTime.TryParse((string)request.Element("StartTimeInterval"), out start))
                start = DateTime.MinValue;
            if (!DateTime.TryParse((string)request.Element("EndTimeInterval"), out end))
                end = DateTime.MaxValue;
            IEnumerable<XElement> found = Alarms.Where(a =>
                (types.Length == 0 || types.Contains((string)a.Attribute("Type"))) &&
                (customerNumber == -1 || (int)a.Attribute("CustomerNumber") == customerNumber) &&
                (feedNumber == -1 || (int)a.Attribute("FeedNumber") == feedNumber) &&
                (alarmID == -1 || (int)a.Attribute("AlarmID") < alarmID) &&
                (request.Element("DvrAlarmID") == null || (string)a.Attribute("DvrAlarmID") == (string)request.Element("DvrAlarmID")) &&
                MU.String2DateTime((string)a.Attribute("AlarmTime")) >= start && MU.String2DateTime((string)a.Attribute("AlarmTime")) <= end)
                .OrderByDescending(a => (int)a.Attribute("AlarmID"));
            if (last > -1)
                found = found.Take(last);
            Reply(session, request, 0, found.Select(AlarmTags));
        }

        /// <summary>
        /// One alarm by AlarmID or DvrAlarmID: its tags, then the thumbnail and the layout as the
        /// binary part (LayoutSize tells where the layout begins from the end).
        /// </summary>
        static void OnGetAlarm(Session session, XElement request, byte[] bin)
        {
            XElement key = request.Element("AlarmID") ?? request.Element("DvrAlarmID");
            XElement alarm = key == null ? null : Alarms.FirstOrDefault(a => (string)a.Attribute(key.Name.LocalName) == key.Value);
            if (alarm == null)
            {
                Reply(session, request, MU.API_ERR_NO_EVENTS_FOUND);
                return;
            }
            byte[] thumbnail = Bytes(alarm, "Thumbnail"), layout = Bytes(alarm, "Layout");
            XElement ack = new XElement("AckMsg", new XElement("SessionID", (string)request.Element("SessionID")),
                new XElement("MessageType", "GetAlarmMsg"), new XElement("ReturnCode", 0),
                AlarmTags(alarm).Elements(), new XElement("LayoutSize", layout.Length));
            session.Send(Wire.Reply, ack, thumbnail.Concat(layout).ToArray());
        }

        static void OnUpdateAlarm(Session session, XElement request, byte[] bin)
        {
            XElement alarm = Alarms.FirstOrDefault(a => (string)a.Attribute("AlarmID") == (string)request.Element("DBAlarmID"));
            if (alarm != null)
            {
                alarm.SetAttributeValue("spareInt3", (string)request.Element("spareInt3"));
                alarm.SetAttributeValue("UserID", (string)request.Element("UserID"));
                Log("alarm " + (string)alarm.Attribute("AlarmID") + " confirmed " + (string)request.Element("spareInt3") + " by user " + (string)request.Element("UserID"));
            }
            Reply(session, request, alarm == null ? MU.API_ERR_NO_EVENTS_FOUND : 0);
        }

        /// <summary>
        /// The operator acknowledges the alarms of a feed: they end, and every client is told so.
        /// </summary>
        static void OnAckEvent(Session session, XElement request, byte[] bin)
        {
            XElement feed = Feed(request.Element("FeedID"));
            if (feed == null)
            {
                Reply(session, request, MU.API_ERR_NO_SUCH_FEED);
                return;
            }
            XElement feedID = request.Element("FeedID");
            foreach (XElement alarm in Alarms.Where(a => (string)a.Attribute("CustomerNumber") == (string)feedID.Element("CustomerNumber") &&
                (string)a.Attribute("FeedNumber") == (string)feedID.Element("FeedNumber")))
                alarm.SetAttributeValue("AlarmEndTime", MU.DateTime2String(DateTime.Now));
            Reply(session, request, 0);
            Broadcast(MU.MSG_ALARM, new XElement("AlarmEventStopMsg", feedID.Element("CustomerNumber"), feedID.Element("FeedNumber")));
        }

        /// <summary>
        /// An alarm of a feed of the state: stored with the next AlarmID and sent to every client
        /// as an alarm event with its thumbnail.
        /// </summary>
        static XElement NewAlarm(int customerNumber, int feedNumber, string type, string name, XElement report, byte[] thumbnail)
        {
            XElement device = Device(customerNumber);
            XElement feed = Feed(device, feedNumber.ToString(CultureInfo.InvariantCulture));
            int id = Alarms.Select(a => (int)a.Attribute("AlarmID")).DefaultIfEmpty(0).Max() + 1;
            string now = MU.DateTime2String(DateTime.Now);
            XElement alarm = new XElement("Alarm",
                new XAttribute("AlarmID", id), new XAttribute("DeviceAlarmID", id), new XAttribute("DvrAlarmID", "DVR-" + id),
                new XAttribute("CustomerNumber", customerNumber), new XAttribute("FeedNumber", feedNumber), new XAttribute("Preset", -1),
                new XAttribute("Type", type), new XAttribute("AlarmName", name),
                new XAttribute("AlarmTime", now), new XAttribute("AlarmStartTime", now), new XAttribute("AlarmEndTime", now),
                new XAttribute("IP", device == null ? "" : (string)device.Attribute("IP")),
                new XAttribute("JpbFilename", id + ".jpb"), new XAttribute("JpbLocalPath", "jpbs\\" + id + ".jpb"),
                new XAttribute("DeviceName", device == null ? "" : (string)device.Attribute("DeviceName")),
                new XAttribute("DeviceType", device == null ? "" : (string)device.Attribute("DeviceType")),
                new XAttribute("FeedNickname", feed == null ? "" : (string)feed.Attribute("FeedNickname")),
                new XAttribute("spareInt3", 0), new XAttribute("AlarmLevelID", 1), new XAttribute("UserID", 0), new XAttribute("DVUID", 0),
                new XElement("Thumbnail", Convert.ToBase64String(thumbnail ?? new byte[0])), report);
            Section("Alarms").Add(alarm);
            Log("alarm " + id + " " + type + " on " + customerNumber + "/" + feedNumber);
            foreach (Session s in Sessions)
                s.Send(MU.MSG_ALARM, report == null ? new XElement("AlarmEventStartMsg", AlarmTags(alarm).Elements()) : report, thumbnail);
            return alarm;
        }

        static void OnUpload(Session session, XElement request, byte[] bin)
        {
            XElement report = new XElement(request);
            report.Elements("SessionID").Remove();
            XElement alarm = NewAlarm((int?)request.Descendants("CustomerNumber").FirstOrDefault() ?? -1,
                (int?)request.Descendants("FeedNumber").FirstOrDefault() ?? -1,
                (string)request.Descendants("Type").FirstOrDefault() ?? (request.Name == "FaceSpotMsg" ? "FACE" : ""),
                (string)request.Descendants("AlarmName").FirstOrDefault() ?? request.Name.LocalName, report, bin);
            Reply(session, request, 0, new XElement("AlarmID", (string)alarm.Attribute("AlarmID")));
        }

        /// <summary>
        /// SendType 1 confirms the alarm, 2 sends it and 3 returns it to the VCA server named by
        /// CustomerNumber; the request goes on to that client.
        /// </summary>
        static void OnAlarmConfirm(Session session, XElement request)
        {
            string sendType = (string)request.Element("SendType");
            XElement alarm = Alarms.FirstOrDefault(a => (string)a.Attribute("AlarmID") == (string)request.Element("Argument"));
            if (alarm == null)
            {
                Reply(session, request, MU.API_ERR_NO_EVENTS_FOUND);
                return;
            }
            if (sendType == "1")
                alarm.SetAttributeValue("spareInt3", 1);
            else
                alarm.SetAttributeValue(sendType == "2" ? "SentTo" : "ReturnedTo", (string)request.Element("CustomerNumber"));
            Reply(session, request, 0);
            foreach (Session to in Sessions.Where(s => s.CustomerNumber.ToString(CultureInfo.InvariantCulture) == (string)request.Element("CustomerNumber")))
                to.Send(Wire.CommonViewer, request);
        }

        /// <summary>
        /// Argument: feed|nickname|type|name|x|y|w|h|time, as UTF-16 hex; the picture is the binary
        /// part. The new alarm's ID goes back as CommonViewerACK.
        /// </summary>
        static void OnAnalogAlarm(Session session, XElement request, byte[] bin)
        {
            string error;
            string[] a = MU.FromAsciiToUnicode((string)request.Element("Argument"), out error).Split('|');
            XElement alarm = NewAlarm((int)request.Element("CustomerNumber"), int.Parse(a[0]), a[2], a[3],
                new XElement("AlarmEventStartMsg", new XElement("CustomerNumber", (string)request.Element("CustomerNumber")),
                    new XElement("FeedNumber", a[0]), new XElement("FeedNickname", a[1]), new XElement("Type", a[2]),
                    new XElement("AlarmName", a[3]), new XElement("Zone", string.Join(",", a, 4, 4)), new XElement("AlarmTime", a[8])), bin);
            Reply(session, request, 0);
            SendAckEvent(session, request, "CommonViewerACK", new XElement("CommonViewerACK", (string)alarm.Attribute("AlarmID")));
        }

        #endregion

        #region rule files

        /// <summary>
        /// The rule files of the feed a request names (under FeedID or at its top).
        /// </summary>
        static IEnumerable<XElement> RuleFiles(XElement request)
        {
            XElement where = request.Element("FeedID") ?? request;
            return Section("RuleFiles").Elements("RuleFile").Where(f =>
                (string)f.Attribute("CustomerNumber") == (string)where.Element("CustomerNumber") &&
                (string)f.Attribute("FeedNumber") == (string)where.Element("FeedNumber"));
        }

        /// <summary>
        /// Names travel as UTF-16 hex (MU.FromUnicodeToAscii); some calls pass them decoded.
        /// </summary>
        static bool SameName(XElement ruleFile, string name)
        {
            string error, stored = (string)ruleFile.Attribute("MSFName");
            return stored == name || MU.FromAsciiToUnicode(stored, out error) == name;
        }

        static void OnGetMsf(Session session, XElement request, byte[] bin)
        {
            XElement ruleFile = RuleFiles(request).FirstOrDefault(f => SameName(f, (string)request.Element("MSFName")));
            if (ruleFile == null)
            {
                Reply(session, request, MU.API_ERR_FILE_NOT_FOUND);
                return;
            }
            XElement msf = new XElement(ruleFile.Element("MSFMsg"));
            msf.Elements("SessionID").Remove();
            msf.AddFirst(new XElement("SessionID", (string)request.Element("SessionID")));
            session.Send(MU.MSG_GET_MSF_REP, msf, Convert.FromBase64String((string)ruleFile.Attribute("Ims") ?? ""));
        }

        static void OnSetMsf(Session session, XElement request, byte[] bin)
        {
            XElement feedID = request.Element("FeedID");
            if (feedID == null || Feed(feedID) == null)
            {
                Reply(session, request, MU.API_ERR_NO_SUCH_FEED);
                return;
            }
            string name = (string)request.Descendants("MSFName").First();
            RuleFiles(request).Where(f => SameName(f, name)).Remove();
            XElement msf = new XElement(request);
            msf.Elements("SessionID").Remove();
            Section("RuleFiles").Add(new XElement("RuleFile",
                new XAttribute("CustomerNumber", (string)feedID.Element("CustomerNumber")), new XAttribute("FeedNumber", (string)feedID.Element("FeedNumber")),
                new XAttribute("Preset", (string)request.Element("Preset") ?? "-1"), new XAttribute("MSFName", name),
                new XAttribute("Ims", Convert.ToBase64String(bin)), msf));
            Log("rule file " + name + " set, enabled " + (string)request.Descendants("Enabled").FirstOrDefault());
            Reply(session, request, 0);
        }

        static void OnRenameMsf(Session session, XElement request, byte[] bin)
        {
            string newName = (string)request.Element("NewName");
            XElement ruleFile = RuleFiles(request).FirstOrDefault(f => SameName(f, (string)request.Element("OldName")));
            if (ruleFile == null || RuleFiles(request).Any(f => SameName(f, newName)))
            {
                Reply(session, request, ruleFile == null ? MU.API_ERR_FILE_NOT_FOUND : MU.API_ERR_ALLREADY_DEFINED);
                return;
            }
            ruleFile.SetAttributeValue("MSFName", newName);
            foreach (XElement name in ruleFile.Descendants("MSFName"))
                name.Value = newName;
            Reply(session, request, 0);
        }

        static void OnDeactivateMsf(Session session, XElement request, byte[] bin)
        {
            XElement ruleFile = RuleFiles(request).FirstOrDefault(f => SameName(f, (string)request.Element("MSFName")));
            if (ruleFile != null)
                foreach (XElement enabled in ruleFile.Descendants("Enabled"))
                    enabled.Value = "No";
            Reply(session, request, ruleFile == null ? MU.API_ERR_FILE_NOT_FOUND : 0);
        }

        #endregion

        #region maps

        /// <summary>
        /// The map as it was set (its XML, with this request's SessionID) and its picture as the
        /// binary part.
        /// </summary>
        static void OnGetMap(Session session, XElement request, byte[] bin)
        {
            XElement map = Section("Maps").Elements("Map").FirstOrDefault(m => (string)m.Attribute("MapName") == (string)request.Element("MapName"));
            if (map == null)
            {
                Reply(session, request, MU.API_ERR_FILE_NOT_FOUND);
                return;
            }
            XElement xml = new XElement(map.Elements().First());
            xml.SetElementValue("SessionID", (string)request.Element("SessionID"));
            session.Send(MU.MSG_GET_MAP, xml, Convert.FromBase64String((string)map.Attribute("Jpg")));
        }

        static void OnSetMap(Session session, XElement request, byte[] bin)
        {
            string mapName = (string)request.Element("MapName");
            Section("Maps").Elements("Map").Where(m => (string)m.Attribute("MapName") == mapName).Remove();
            Section("Maps").Add(new XElement("Map", new XAttribute("MapName", mapName), new XAttribute("Jpg", Convert.ToBase64String(bin)), request));
            Log("map " + mapName + " set, " + bin.Length + " bytes");
            Reply(session, request, 0);
        }

        #endregion
    }
}
