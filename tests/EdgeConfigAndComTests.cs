/*
 * Reads device configuration XML through TriggerEdgeDeviceConfigurationLegacy.Create, which picks
 * a configuration class by firmware string and gives defaults for absent tags, then writes a
 * configuration back. It also round-trips a VideoManagement message through XmlSerializer.
 * CortexAPIImplTests drives the COM entry class, created by reflection from its type name, against
 * a CortexManagerProcess. Its list calls hand back GCHandle pointers, which Take turns into
 * objects and frees.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using CortexAPILib;
using CortexAPILib.CrtxApiTypes;
using EdgeDeviceConnection;
using MSG_Model;
using Xunit;

[Collection("MateRegistry")]
public class EdgeConfigAndComTests
{
    // A device's configuration document. Newer devices send a DeviceVersion tag and plain field
    // tags; older ones send no DeviceVersion and prefix every field tag with "Device".
    static string DeviceXml(string firmware, bool prefixed, string extra = "")
    {
        // The prefix applies to every field tag; only the newer layout carries DeviceVersion, and
        // extra is appended unprefixed in both layouts.
        string p = prefixed ? "Device" : "";
        return "<Device>" + (prefixed ? "" : "<DeviceVersion>2</DeviceVersion>")
            + $"<{p}CustomerName>Gate 4</{p}CustomerName><{p}Type>iSenseAW</{p}Type><{p}IP>127.0.0.2</{p}IP>"
            + $"<{p}MACAddress>00-11-22-33-44-55</{p}MACAddress><{p}FirmwareVersion>{firmware}</{p}FirmwareVersion>"
            + $"<{p}ManagerIP>127.0.0.1</{p}ManagerIP><{p}DisableCortexServer>False</{p}DisableCortexServer>"
            + $"<{p}NT>WAN</{p}NT><{p}UseSNTP>1</{p}UseSNTP>" + extra + "</Device>";
    }

    static EdgeDeviceConfiguration Create(string xml)
    {
        // Create takes an XmlReader, so the string is wrapped in one.
        using (var reader = XmlReader.Create(new StringReader(xml)))
            return TriggerEdgeDeviceConfigurationLegacy.Create(reader);
    }

    [Fact]
    public void ReadsADeviceConfigurationWithItsFeedsAndWritesItBack()
    {
        const string feeds = "<Feed><ID>1</ID><UseVideoOverIP>1</UseVideoOverIP><URL>rtsp://127.0.0.2/1</URL><MaxWaitForRtcpSync>3</MaxWaitForRtcpSync></Feed>"
            + "<Feed><ID>2</ID><UseVideoOverIP>0</UseVideoOverIP></Feed>"
            + "<MetaDataTrx><isServer>1</isServer><NumOfChannels>1</NumOfChannels><Channel><IP>127.0.0.3</IP><Port>5000</Port><isEnabled>1</isEnabled></Channel></MetaDataTrx>"
            + "<VS_RTCP>1</VS_RTCP><DAL>0</DAL>";
        // Firmware 4_3_1 sorts at or after 4_3, so the object is the Ver4_3 class and carries its
        // extra keys, such as VS_RTCP.
        var config = (TriggerEdgeDeviceConfigurationVer4_3)Create(DeviceXml("4_3_1", false, feeds));

        Assert.Equal("4_3_1", config.Version);
        Assert.Equal("AW", config.Type);
        Assert.Equal("127.0.0.2", config[TriggerEdgeDeviceConfigurationLegacy.IPAddress]);
        Assert.Equal("WAN", config[TriggerEdgeDeviceConfigurationLegacy.NetworkType]);
        Assert.Equal("1", config[TriggerEdgeDeviceConfigurationVer4_2.UseSNTPServer]);
        Assert.Equal("1", config[TriggerEdgeDeviceConfigurationVer4_3.VS_RTCP]);
        Assert.Equal("0", config[TriggerEdgeDeviceConfigurationLegacy.DisableAutoLearning]);
        Assert.Contains(TriggerEdgeDeviceConfigurationVer4_3.VS_RTCP, config.GetSupportedKeys(null));
        // Each Feed element becomes one property bag in document order; feed 2 has no URL.
        Assert.Equal(new[] { "1", "2" }, config.FeedPropertyBag.Select(f => f[TriggerEdgeDeviceConfigurationVer4_2.FeedID]));
        Assert.Equal("rtsp://127.0.0.2/1", config.FeedPropertyBag[0][TriggerEdgeDeviceConfigurationVer4_2.URL]);
        // Channel elements inside MetaDataTrx go to MetaDataPropertyBag, and a channel's Port
        // becomes MetaDataSenderPort.
        Assert.Equal("5000", config.MetaDataPropertyBag[0][TriggerEdgeDeviceConfigurationVer4_3.MetaDataSenderPort]);

        var text = new StringWriter();
        using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            config.WriteXml(writer);
        var written = new XmlDocument();
        written.LoadXml(text.ToString());
        Assert.Equal("DeviceConfiguration", written.DocumentElement.Name);
        Assert.Equal("127.0.0.2", written.DocumentElement[TriggerEdgeDeviceConfigurationLegacy.IPAddress].InnerText);
        // WriteXml writes a DeviceConfiguration root with exactly one child per key.
        Assert.Equal(config.Keys.Count, written.DocumentElement.ChildNodes.Count);
    }

    // Both layouts: the firmware string picks the class (ordinal order), and the fields are read.
    [Theory]
    [InlineData("4_1_9", typeof(TriggerEdgeDeviceConfigurationLegacy))]
    [InlineData("4_2", typeof(TriggerEdgeDeviceConfigurationVer4_2))]
    [InlineData("4_2_1", typeof(TriggerEdgeDeviceConfigurationVer4_2))]
    [InlineData("4_2_2", typeof(TriggerEdgeDeviceConfigurationVer4_2_2))]
    [InlineData("4_2_5", typeof(TriggerEdgeDeviceConfigurationVer4_2_2))]
    [InlineData("4_3", typeof(TriggerEdgeDeviceConfigurationVer4_3))]
    [InlineData("5_0", typeof(TriggerEdgeDeviceConfigurationVer4_3))]
    public void FirmwareVersionPicksTheConfigurationClass(string firmware, Type expected)
    {
        // Each firmware is read in both layouts: plain tags with DeviceVersion, and
        // Device-prefixed tags without it.
        foreach (bool prefixed in new[] { false, true })
        {
            var config = Create(DeviceXml(firmware, prefixed));
            // Ordinal comparison puts 4_1_9 before 4_2, 4_2_5 between 4_2_2 and 4_3, and 5_0 after
            // 4_3, which gives the classes listed above.
            Assert.IsType(expected, config);
            Assert.Equal(firmware, config[TriggerEdgeDeviceConfigurationLegacy.FirmwareVersion]);
            Assert.Equal("127.0.0.1", config.ManagerIP);
            Assert.Equal("WAN", config[TriggerEdgeDeviceConfigurationLegacy.NetworkType]);
        }
    }

    [Fact]
    public void AbsentTagsGetTheirDefaults()
    {
        // Only the firmware tag, in the prefixed form, and one feed with just its ID are given.
        var config = (TriggerEdgeDeviceConfigurationVer4_2)Create("<Device><DeviceFirmwareVersion>4_2</DeviceFirmwareVersion><Feed><ID>1</ID></Feed></Device>");
        Assert.Equal("", config.ManagerIP);
        Assert.False(config.IsStandAloneDevice);
        Assert.Equal("None", config[TriggerEdgeDeviceConfigurationLegacy.DvrVersion]);
        Assert.Equal("LAN", config[TriggerEdgeDeviceConfigurationLegacy.NetworkType]);
        Assert.Equal("Constant Quality", config[TriggerEdgeDeviceConfigurationLegacy.MPEG4RCMode]);
        Assert.Equal("50", config[TriggerEdgeDeviceConfigurationLegacy.MPEG4InterFrames]);
        Assert.Equal("1", config[TriggerEdgeDeviceConfigurationLegacy.MetadataServerClientMode]);
        Assert.Equal("False", config[TriggerEdgeDeviceConfigurationLegacy.NoReferenceFound]);
        Assert.Equal("", config[TriggerEdgeDeviceConfigurationLegacy.ExternalInterface]);
        Assert.Equal("", config[TriggerEdgeDeviceConfigurationVer4_2.UseSNTPServer]);
        Assert.Equal("", config.FeedPropertyBag[0][TriggerEdgeDeviceConfigurationVer4_2.URL]);
        // An unknown key yields null, while known but absent keys give their defaults.
        Assert.Null(config["NoSuchKey"]);

        // Replacing ">False<" changes only DisableCortexServer, the one tag whose content is
        // False. A lowercase true is accepted: it makes the device stand-alone, and ManagerIP then
        // reports s_StandAlone instead of the address tag.
        var standAlone = Create(DeviceXml("4_1", true).Replace(">False<", ">true<"));
        Assert.True(standAlone.IsStandAloneDevice);
        Assert.Equal(EdgeDeviceIdentification.s_StandAlone, standAlone.ManagerIP);
    }

    [Fact]
    public void VideoManagementMessageReadsAndWritesThroughXmlSerializer()
    {
        const string xml = "<VideoManagement><Action>Start</Action><FeedNumber>2</FeedNumber>"
            + "<CameraInfo><IP>127.0.0.2</IP><Port>554</Port><CameraID>7</CameraID><RecordStartTime>2020-01-01 10:00:00</RecordStartTime></CameraInfo>"
            + "<CameraInfo><IP>127.0.0.3</IP></CameraInfo></VideoManagement>";
        var serializer = new XmlSerializer(typeof(VideoManagement));
        // Repeated CameraInfo elements become an array in document order.
        var message = (VideoManagement)serializer.Deserialize(new StringReader(xml));
        Assert.Equal("Start", message.Action);
        Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, message.CameraInfo.Select(c => c.IP));
        Assert.Equal("7", message.CameraInfo[0].CameraID);

        var text = new StringWriter();
        serializer.Serialize(text, message);
        var again = (VideoManagement)serializer.Deserialize(new StringReader(text.ToString()));
        // After serializing and reading back, the record start time is still the same text, not
        // reformatted, and FeedNumber stays a string.
        Assert.Equal("2020-01-01 10:00:00", again.CameraInfo[0].RecordStartTime);
        Assert.Equal("2", again.FeedNumber);
    }
}

/// <summary>
/// The COM entry class as a .NET caller makes it (by its ProgId's type name) against the manager
/// stand-in.
/// </summary>
[Collection("MateRegistry")]
public class CortexAPIImplTests
{
    /// <summary>
    /// Each list pointer is a GCHandle to a managed object; the target is read before Free, and
    /// each pointer can be taken only once because its handle is released here.
    /// </summary>
    static T Take<T>(IntPtr pointer)
    {
        GCHandle handle = GCHandle.FromIntPtr(pointer);
        T desc = (T)handle.Target;
        handle.Free();
        return desc;
    }

    [Fact]
    public void ComCallerGetsTheManagersScannersAndFeeds_ATooSmallArrayGetsWhatFits()
    {
        using (var manager = new CortexManagerProcess())
        {
            // Created by type name through reflection, as a COM caller would, and used only
            // through ICortexAPI.
            var api = (ICortexAPI)Activator.CreateInstance(Type.GetType("CortexAPILib.CortexAPIImpl, CortexAPILib", true));
            Assert.Equal(0, api.CortexApiStart());
            try
            {
                // Waiting for the manager to log the registration keeps the list calls from racing
                // the connection.
                Assert.True(manager.WaitForLog(" is customer "));
                var scanners = new IntPtr[5];
                short count = 0;
                // The call sets count to the number of entries filled; only that many pointers are
                // taken, so unused slots are never freed.
                Assert.Equal(0, api.GetScannersList(scanners, 5, ref count));
                Assert.Equal(new[] { "101 Gate scanner", "201 Video source" },
                    scanners.Take(count).Select(p => Take<ScannerDesc>(p)).Select(d => d.ScannerID + " " + d.ScannerName));

                var feeds = new IntPtr[5];
                Assert.Equal(0, api.GetFeedsList(101, feeds, 5, ref count));
                Assert.Equal(new[] { "1 Main gate", "2 Car park" },
                    feeds.Take(count).Select(p => Take<FeedDesc>(p)).Select(d => d.ScannerFeedNumber + " " + d.NickName));

                // Too small for the list: what fits, and partial success.
                var one = new IntPtr[1];
                // One slot for two feeds: the call fills it with the first feed, sets count to 1
                // and returns API_ERR_PARTIAL_SUCCESS.
                Assert.Equal(LorbeDex.MU.API_ERR_PARTIAL_SUCCESS, api.GetFeedsList(101, one, 1, ref count));
                Assert.Equal(1, count);
                Assert.Equal("Main gate", Take<FeedDesc>(one[0]).NickName);

                // Live video is handed on to the manager.
                int channel = 0;
                // The result and channel are not checked; the test requires only that the manager
                // logs the start and stop messages.
                api.StartLiveVideo(101, 2, ref channel);
                Assert.True(manager.WaitForLog("StartLiveVideoMsg"));
                api.StopLiveVideo(101, 2);
                Assert.True(manager.WaitForLog("StopLiveVideoMsg"));
            }
            finally
            {
                // Stopped in finally, before the using block kills the manager process, and the
                // stop itself must succeed.
                Assert.Equal(0, api.CortexApiStop());
            }
        }
    }
}
