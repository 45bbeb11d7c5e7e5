/*
 * Checks MU's registry settings, message framing, archive folders, text and address helpers and
 * logging, GU's bitmap helpers, and the language tables of Cortex and other classes. xUnit makes a
 * fresh instance for each fact. The constructor saves the four registry values any fact writes and
 * makes a private temp folder. Dispose writes those values back, deleting the ones that were
 * absent, clears MU's cached base port and removes the folder, so each fact starts from the
 * machine's own settings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using EvnoBex;
using LorbeDex;
using Microsoft.Win32;
using Xunit;

// Part 003. Tests that set MU's registry values keep and restore them; classes of other parts that
// touch the same values join the "MateRegistry" collection.
[Collection("MateRegistry")]
public class EvnoBexTests : IDisposable
{
    /// <summary>
    /// The registry values facts here write; the constructor saves each one into saved at the same
    /// index, and Dispose puts it back from there.
    /// </summary>
    static readonly string[] Names = { MU.REG_CULTURE_INFO, MU.REG_WORKING_DIRECTORY, MU.REG_MANAGER_PORT, MU.REG_MANAGER_IP };
    /// <summary>
    /// A null entry makes Dispose delete the value instead of writing it back, so a value that was
    /// absent before a fact is absent after it.
    /// </summary>
    readonly object[] saved = new object[Names.Length];
    /// <summary>
    /// A GUID in the name gives each instance its own folder, which Dispose deletes with everything
    /// in it.
    /// </summary>
    readonly string temp = Path.Combine(Path.GetTempPath(), "EvnoBexTests-" + Guid.NewGuid().ToString("N"));

    public EvnoBexTests()
    {
        for (int i = 0; i < Names.Length; i++)
            MU.GetValueFromMateRegistery(Names[i], out saved[i]);
        Directory.CreateDirectory(temp);
    }

    public void Dispose()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(MU.GetMainPathKey()))
            for (int i = 0; i < Names.Length; i++)
                if (saved[i] == null) key.DeleteValue(Names[i], false); else key.SetValue(Names[i], saved[i]);
        // Without this, a port written by one fact would stay cached in MU and be returned to the
        // next.
        ResetManagerBasePort();
        Directory.Delete(temp, true);
    }

    // GetManagerBasePort keeps the first port it reads; cleared so each test reads the registry.
    static void ResetManagerBasePort() =>
        typeof(MU).GetField("s_ManagerBasePort", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);

    /// <summary>
    /// The facts that expect a translation set the culture through this, so the working directory
    /// is the test output folder whenever they read a culture.
    /// </summary>
    static void SetCulture(string culture)
    {
        MU.SetValueInMateRegistery(MU.REG_WORKING_DIRECTORY, AppDomain.CurrentDomain.BaseDirectory);
        MU.SetValueInMateRegistery(MU.REG_CULTURE_INFO, culture);
    }

    [Fact]
    public void LoadsTheConfiguredLanguage_EnglishWhereItHasNone()
    {
        // Only LogIn and Camera are saved and restored: they are the two fields the fact expects
        // to change, while Alarms is expected to keep its English text.
        string logIn = Cortex.LogIn, camera = Cortex.Camera;
        try
        {
            SetCulture("zh-CN");
            Cortex.GetLangValues();
            Assert.Equal("登录", Cortex.LogIn);
            Assert.Equal("摄像机", Cortex.Camera);
            Assert.Equal("Alarms", Cortex.Alarms);
        }
        finally { Cortex.LogIn = logIn; Cortex.Camera = camera; }
    }

    [Fact]
    public void TextsGoByTableAndFieldName_NoSettingOrFileLeavesEnglish()
    {
        string userName = ReporterManagerApplication.UserName, userNameOnly = ReporterManagerApplication.UserNameOnly;
        string cancel = MSConfigurationXML.Cancel, failed = CortexAPIRequests.CrtxAPIStartRequestFailed;
        try
        {
            // An empty culture, and then an unknown one, must both leave the English text in
            // place.
            MU.SetValueInMateRegistery(MU.REG_CULTURE_INFO, "");
            ReporterManagerApplication.GetLangValues();
            Assert.Equal("User Name:", ReporterManagerApplication.UserName);
            SetCulture("xx-XX");
            ReporterManagerApplication.GetLangValues();
            Assert.Equal("User Name:", ReporterManagerApplication.UserName);

            SetCulture("zh-CN");
            ReporterManagerApplication.GetLangValues();
            MSConfigurationXML.GetLangValues();
            CortexAPIRequests.GetLangValues();
            // Same English text, two fields, two texts; Cancel is translated in one table only.
            Assert.Equal("用户名：", ReporterManagerApplication.UserName);
            Assert.Equal("用户名", ReporterManagerApplication.UserNameOnly);
            Assert.Equal("取消", MSConfigurationXML.Cancel);
            Assert.Equal("Cancel", Cortex.Cancel);
            Assert.Equal("启动请求失败", CortexAPIRequests.CrtxAPIStartRequestFailed);
            // A string that is no field of a language class keeps its text after Days.GetItem,
            // even though the same English text is translated in a table.
            string local = "User Name:";
            Days.GetItem(ref local);
            Assert.Equal("User Name:", local);
        }
        finally
        {
            // Puts back the four static fields, so later facts in the process see the texts they
            // had before.
            ReporterManagerApplication.UserName = userName; ReporterManagerApplication.UserNameOnly = userNameOnly;
            MSConfigurationXML.Cancel = cancel; CortexAPIRequests.CrtxAPIStartRequestFailed = failed;
        }
    }

    [Fact]
    public void SettingsInTheRegistry()
    {
        // A successful write returns true, and the value reads back as the same string.
        Assert.True(MU.SetValueInMateRegistery(MU.REG_MANAGER_PORT, "5100"));
        Assert.True(MU.GetValueFromMateRegistery(MU.REG_MANAGER_PORT, out object port));
        Assert.Equal("5100", port);
        ResetManagerBasePort();
        Assert.Equal(5100, MU.GetManagerBasePort());
        // The viewer's port is the base plus two here: 5100 gives 5102.
        Assert.Equal(5102, MU.GetDeviceTypePort(MU.enDeviceType.Viewer));
        MU.SetValueInMateRegistery(MU.REG_WORKING_DIRECTORY, temp);
        Assert.Equal(temp, MU.GetWorkingDirectory());
        MU.SetValueInMateRegistery(MU.REG_MANAGER_IP, "localhost");
        // localhost as the manager's address counts as a single machine; a non-local address does
        // not.
        Assert.True(MU.IsSingleMachine());
        MU.SetValueInMateRegistery(MU.REG_MANAGER_IP, "203.0.113.7");
        Assert.False(MU.IsSingleMachine());
    }

    [Fact]
    public void MissingOrWrongPortFallsBackTo4806()
    {
        // A value that is not a number makes GetManagerBasePort fall back to 4806 once the cache
        // is cleared.
        MU.SetValueInMateRegistery(MU.REG_MANAGER_PORT, "port");
        ResetManagerBasePort();
        Assert.Equal(4806, MU.GetManagerBasePort());
        // Reading a value that does not exist returns false.
        Assert.False(MU.GetValueFromMateRegistery("NoSuchValue", out object none));
    }

    [Fact]
    public void FramesHeaderXmlAndBinary()
    {
        string xml = "<Msg>feed</Msg>";
        byte[] bin = { 9, 8, 7 };
        // Arguments as the asserts below read them back: message type 300, start byte 5, customer
        // 12, the two body lengths, the two bodies, target address 513, secondary type 7 and
        // target device type 2.
        byte[] message = MU.PrepareMessage(300, 5, 12, xml.Length, bin.Length, xml, bin, 513, 7, 2);
        // Header, XML and binary lie back to back: HEADER_SIZE + 15 + 3 bytes.
        Assert.Equal(MU.HEADER_SIZE + xml.Length + bin.Length, message.Length);
        var hdr = (MU.CORTEX_MSG_TYPE)MU.BufferToStructure(message, typeof(MU.CORTEX_MSG_TYPE));
        Assert.True(MU.IsMessageStart(message));
        Assert.Equal(message.Length, MU.GetMsgLength(hdr));
        Assert.Equal(300, MU.GetMsgType(hdr));
        Assert.Equal(12, MU.GetCustomerNumber(hdr));
        Assert.Equal(513, MU.GetTargetAddress(hdr));
        Assert.Equal(7, MU.GetSeconderyMsgType(hdr));
        Assert.Equal(2, MU.GetTargetDeviceType(hdr));
        Assert.Equal(5, MU.GetStartMsgByte(hdr));
        // The binary offset counts from the end of the header, so it equals the XML length, 15,
        // and the binary part starts at HEADER_SIZE + 15.
        Assert.Equal(xml.Length, MU.GetBinaryOffset(hdr));
        Assert.Equal(xml, Encoding.ASCII.GetString(message, MU.HEADER_SIZE, xml.Length));
        Assert.Equal(bin, new ArraySegment<byte>(message, MU.HEADER_SIZE + MU.GetBinaryOffset(hdr), bin.Length));

        // A string message is placed 10 bytes into a buffer: IsMessageStart finds its header only
        // at offset 10, and BufferToStructure reads it from there.
        byte[] stream = new byte[10];
        byte[] text = MU.PrepareStringMessage(4, 1, 12, "<GetFeeds/>");
        Array.Resize(ref stream, 10 + text.Length);
        Array.Copy(text, 0, stream, 10, text.Length);
        Assert.False(MU.IsMessageStart(stream));
        Assert.True(MU.IsMessageStart(stream, 10));
        hdr = (MU.CORTEX_MSG_TYPE)MU.BufferToStructure(stream, 10, typeof(MU.CORTEX_MSG_TYPE));
        Assert.Equal(text.Length, MU.GetMsgLength(hdr));
        Assert.Equal(4, MU.GetMsgType(hdr));
        // With no binary part, the offset equals the string's length, which puts the empty binary
        // part at the end of the message.
        Assert.Equal("<GetFeeds/>".Length, MU.GetBinaryOffset(hdr));

        byte[] number = new byte[9];
        // The double's eight bytes go to index 1 of a nine-byte buffer, so Buffer2double is
        // checked at a non-zero offset that ends exactly at the buffer's end.
        BitConverter.GetBytes(-2.5).CopyTo(number, 1);
        Assert.Equal(-2.5, MU.Buffer2double(number, 1));

        // The start-picture request reaches the other end as well-formed XML.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        // Port 0 lets the system choose a free port, which LocalEndpoint then gives to Connect.
        listener.Start();
        var client = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        client.Connect(listener.LocalEndpoint);
        using (var server = listener.AcceptSocket())
        {
            MU.SendClientMessage(MU.START_SEND_PICTURE, 3, ref client);
            byte[] request = new byte[1024];
            int length = server.Receive(request);
            var sent = new System.Xml.XmlDocument();
            // The XML body runs from just past the header to the end of what Receive returned.
            sent.LoadXml(Encoding.ASCII.GetString(request, MU.HEADER_SIZE, length - MU.HEADER_SIZE));
            // FeedNu carries the feed number given to SendClientMessage; Trim allows whitespace
            // around it.
            Assert.Equal("3", sent.DocumentElement["FeedNu"].InnerText.Trim());
        }
        client.Close();
        listener.Stop();
    }

    [Fact]
    public void BinaryOffsetAndLengthAboveOneWordKeepAllBytes()
    {
        // 70000 is above 65535, the largest value two bytes hold, so the asserts fail if either
        // the offset or the length is kept in 16 bits.
        string xml = new string('x', 70000);
        var hdr = (MU.CORTEX_MSG_TYPE)MU.BufferToStructure(MU.PrepareMessage(1, 0, 0, xml.Length, 0, xml, null), typeof(MU.CORTEX_MSG_TYPE));
        Assert.Equal(70000, MU.GetBinaryOffset(hdr));
        Assert.Equal(70000 + MU.HEADER_SIZE, MU.GetMsgLength(hdr));
    }

    /// <summary>
    /// Writes a zero-filled file of the given size for customer 12. As the Exists check shows, the
    /// path is base, customer, year, month, day and hour, with no zero padding.
    /// </summary>
    static void Archive(string basePath, DateTime time, int bytes) =>
        File.WriteAllBytes(MU.CreateCustomerPath(basePath, "alarm.jpb", 12, time), new byte[bytes]);

    [Fact]
    public void KeepsTheAlarmArchiveFolders()
    {
        string basePath = temp + "/";
        Archive(basePath, new DateTime(2023, 11, 20, 10, 0, 0), 10);
        Archive(basePath, new DateTime(2024, 3, 4, 8, 0, 0), 20);
        Archive(basePath, new DateTime(2024, 3, 5, 9, 0, 0), 30);
        Archive(basePath, new DateTime(2024, 3, 6, 9, 0, 0), 40);
        string customer = Path.Combine(temp, "12");
        Assert.True(File.Exists(Path.Combine(customer, "2024", "3", "6", "9", "alarm.jpb")));
        // DirectorySize counts the files in all subfolders: 10 + 20 + 30 + 40 = 100.
        Assert.Equal(100, MU.DirectorySize(temp));
        // GetOldestFile gives the date, at midnight, of the oldest archived day.
        Assert.Equal(new DateTime(2023, 11, 20), MU.GetOldestFile(customer));

        // Deleting up to 5 March removes that day as well: the 10, 20 and 30 byte files go, and
        // only the 40 bytes of 6 March stay.
        Assert.True(MU.DeleteOldestFiles(customer, new DateTime(2024, 3, 5)));
        Assert.Equal(40, MU.DirectorySize(temp));
        Assert.Equal(new DateTime(2024, 3, 6), MU.GetOldestFile(customer));

        // An empty hour folder under a new day is removed together with its day folder, while the
        // folders that hold a file stay.
        Directory.CreateDirectory(Path.Combine(customer, "2024", "3", "7", "10"));
        MU.DeleteEmptyDirs(temp);
        Assert.False(Directory.Exists(Path.Combine(customer, "2024", "3", "7")));
        Assert.True(Directory.Exists(Path.Combine(customer, "2024", "3", "6", "9")));
    }

    [Fact]
    public void TextHelpers()
    {
        // FromUnicodeToAscii gives four hex digits a character, 20 for the five characters here,
        // and FromAsciiToUnicode turns them back with an empty error.
        Assert.Equal("430061006D002000314E", MU.FromUnicodeToAscii("Cam 丱", out string error));
        Assert.Equal("Cam 丱", MU.FromAsciiToUnicode("430061006D002000314E", out error));
        Assert.Equal("", error);
        // With UNICODE, FromHexStr reads four digits a character; with ASCII it reads two.
        Assert.Equal("Cam 丱", MU.FromHexStr("430061006D002000314E", MU.EncodingType.UNICODE));
        Assert.Equal("ABC", MU.FromHexStr("414243", MU.EncodingType.ASCII));

        var time = new DateTime(2024, 3, 5, 9, 7, 0);
        // The form is day/month/year-hour:minute:second with no zero padding; String2DateTime
        // reads that form back.
        Assert.Equal("5/3/2024-9:7:0", MU.DateTime2String(time));
        Assert.Equal(time, MU.String2DateTime("5/3/2024-9:7:0"));

        // Spaces around the address are allowed; an octet above 255, or one written with a leading
        // zero, is rejected.
        Assert.True(MU.ValidateIPAddress(" 10.20.30.255 "));
        Assert.False(MU.ValidateIPAddress("10.20.30.256"));
        Assert.False(MU.ValidateIPAddress("10.02.30.4"));
        Assert.True(MU.IsSameSubnet("10.1.2.3", "10.1.9.9", "255.255.0.0"));
        Assert.False(MU.IsSameSubnet("10.1.2.3", "10.1.9.9", "255.255.255.0"));
        Assert.True(MU.IsSameSubnet("10.1.2.3", "", "255.255.255.0"));
        Assert.Equal("127.0.0.1", MU.GetHostIP("127.0.0.1"));
    }

    [Fact]
    public void BadHexGivesTheInputBackWithTheError()
    {
        // An odd count of hex digits is no whole number of bytes: the input comes back as it was,
        // with a non-empty error.
        Assert.Equal("41004", MU.FromAsciiToUnicode("41004", out string error));
        Assert.NotEqual("", error);
    }

    /// <summary>
    /// These libc calls point file descriptor 2 at a file and back again.
    /// </summary>
    [DllImport("libc")] static extern int dup(int fd);
    [DllImport("libc")] static extern int dup2(int fd, int fd2);
    [DllImport("libc")] static extern int close(int fd);

    // Standard error (descriptor 2) while action runs, read from a file put in its place.
    string StandardError(Action action)
    {
        string file = Path.Combine(temp, "stderr.txt");
        // dup keeps a copy of the current standard error, so the finally block can put it back
        // even when action throws.
        int saved = dup(2);
        using (var stream = new FileStream(file, FileMode.Create))
        {
            // On Unix the handle's value is the file descriptor, so dup2 makes descriptor 2 write
            // into the file.
            dup2(stream.SafeFileHandle.DangerousGetHandle().ToInt32(), 2);
            try { action(); }
            finally { dup2(saved, 2); close(saved); }
        }
        return File.ReadAllText(file);
    }

    [Fact]
    public void LogsReachStandardErrorAndTheLog4NetFile()
    {
        // A fresh id marks this run's lines, so the asserts cannot match lines from earlier runs.
        string line = Guid.NewGuid().ToString("N");
        string stderr = StandardError(() =>
        {
            MU.OutputDebugString("native line 日志");
            MU.InitALogger("Driver").Info("info " + line);
            new MU.Logger().PrintString(this, "logger " + line);
            MU.OutputDebugString("with exception " + line, new InvalidOperationException("boom"));
        });
        // Only the first call's text reaches standard error, ending in a newline; none of the
        // lines that carry the id do.
        Assert.Contains("native line 日志\n", stderr);
        Assert.DoesNotContain(line, stderr);
        // log4net is beside the program and log4NetBasicConfiguration.xml sends every level to log4net.log.
        string log;
        // FileShare.ReadWrite lets the file be read while log4net still holds it open for writing.
        using (var reader = new StreamReader(new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            log = reader.ReadToEnd();
        // The logger name is Driver for InitALogger, and MU for Logger and for OutputDebugString;
        // the exception's message is written along with the error.
        Assert.Contains("INFO  Driver - info " + line, log);
        Assert.Contains("DEBUG MU - logger " + line, log);
        Assert.Contains("ERROR MU - with exception " + line, log);
        Assert.Contains("boom", log);
    }

    [Fact]
    public void BitmapHelpers()
    {
        // A width of 10 pads each row of both bitmaps to a multiple of four bytes.
        foreach (int width in new[] { 8, 10 })
        using (var bitmap = new Bitmap(width, 4, PixelFormat.Format24bppRgb))
        {
            // The left half is (200,100,0) and the right half (0,40,80). A black pixel at (0,0)
            // goes into the first averaged pixel.
            for (int x = 0; x < width; x++)
                for (int y = 0; y < 4; y++)
                    bitmap.SetPixel(x, y, x < width / 2 ? Color.FromArgb(200, 100, 0) : Color.FromArgb(0, 40, 80));
            bitmap.SetPixel(0, 0, Color.FromArgb(0, 0, 0));
            // FlipRB swaps red and blue in place: (200,100,0) becomes (0,100,200).
            Assert.True(GU.FlipRB(bitmap));
            Assert.Equal(Color.FromArgb(0, 100, 200).ToArgb(), bitmap.GetPixel(1, 1).ToArgb());

            Bitmap half = bitmap;
            // CIF2QCIF replaces the bitmap, through ref, with one of half its width and height.
            GU.CIF2QCIF(ref half);
            Assert.Equal(new Size(width / 2, 2), half.Size);
            // Each pixel averages a 2×2 block. Three (0,100,200) pixels and the black one give
            // (0,75,150).
            Assert.Equal(Color.FromArgb(0, 75, 150).ToArgb(), half.GetPixel(0, 0).ToArgb());
            // Pixel (1,1) comes from source columns 2 and 3, which are in the left half for both
            // widths.
            Assert.Equal(Color.FromArgb(0, 100, 200).ToArgb(), half.GetPixel(1, 1).ToArgb());
            // The last column averages source columns 6 and 7 (width 8) or 8 and 9 (width 10).
            // Both pairs are in the right half, and flipped (0,40,80) is (80,40,0).
            Assert.Equal(Color.FromArgb(80, 40, 0).ToArgb(), half.GetPixel(width / 2 - 1, 1).ToArgb());
            half.Dispose();
        }
    }
}
