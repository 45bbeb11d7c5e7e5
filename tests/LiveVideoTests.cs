/*
 * Runs live video end to end through a CortexAPI viewer. Every fact except the decoder one writes
 * a manager state file, starts CortexManager under mono and logs a viewer in. A device program
 * then pushes frames, or a camera script streams them over RTSP, and the fact checks what comes
 * out of the viewer's events, recording files, sound files or screen. Frames are made from a
 * generated picture, encoded with ffmpeg where MPEG-4 is needed, and compared with it by mean byte
 * difference. Every started process is kept for Dispose, which stops the viewer, kills the
 * processes and restores the saved registry values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using CortexAPILib;
using LorbeDex;
using Microsoft.Win32;
using Mpeg4Tools;
using MvsIp;
using Xunit;

// Part 002: live video pushed by a device and over RTSP, MPEG-4 decoding, recording and
// two-way audio, each through CortexAPI as a viewer uses it, with the stand-ins of stubs/.
[Collection("MateRegistry")]
public class LiveVideoTests : IDisposable
{
    /// <summary>
    /// Scanner must be the CustomerNumber of a device in CortexManager.xml, and Feed one of that
    /// device's FeedNumber values, or the First calls in StartViewer throw.
    /// </summary>
    const int Width = 320, Height = 240, Scanner = 101, Feed = 1;
    /// <summary>
    /// The test output folder, from which the manager state file, the programs and the camera
    /// script are taken.
    /// </summary>
    static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
    readonly string dir = Path.Combine(Path.GetTempPath(), "LiveVideoTests" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Every process Start launches, so Dispose can end it whatever the fact's outcome.
    /// </summary>
    readonly List<Process> processes = new List<Process>();
    /// <summary>
    /// A null saved value makes Dispose delete that value rather than write it back.
    /// </summary>
    readonly object savedIP, savedPort, savedLimit;
    /// <summary>
    /// Set by ConnectViewer. A fact that connects a second viewer replaces it, and Dispose stops
    /// only the one held last.
    /// </summary>
    CortexAPI viewer;

    public LiveVideoTests()
    {
        Directory.CreateDirectory(dir);
        MU.GetValueFromMateRegistery(MU.REG_MANAGER_IP, out savedIP);
        MU.GetValueFromMateRegistery(MU.REG_MANAGER_PORT, out savedPort);
        MU.GetValueFromMateRegistery(MU.REG_VIDEO_RECORDING_LIMIT, out savedLimit);
        // RecordingFeed reads its time limit (minutes) once, when first used: 0 ends a recording
        // at its 1000th frame, where the limit is checked.
        MU.SetValueInMateRegistery(MU.REG_VIDEO_RECORDING_LIMIT, 0);
    }

    public void Dispose()
    {
        if (viewer != null)
            viewer.CrtxApiStop();
        foreach (Process p in processes)
        {
            // A process may have ended already or may refuse to stop; errors are ignored so the
            // rest of the cleanup still runs.
            try { if (!p.HasExited) p.Kill(); p.WaitForExit(5000); } catch { }
        }
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(MU.GetMainPathKey()))
        {
            if (savedIP == null) key.DeleteValue(MU.REG_MANAGER_IP, false); else key.SetValue(MU.REG_MANAGER_IP, savedIP);
            if (savedPort == null) key.DeleteValue(MU.REG_MANAGER_PORT, false); else key.SetValue(MU.REG_MANAGER_PORT, savedPort);
            if (savedLimit == null) key.DeleteValue(MU.REG_VIDEO_RECORDING_LIMIT, false); else key.SetValue(MU.REG_VIDEO_RECORDING_LIMIT, savedLimit);
        }
        // A failure here, such as a file still open, is ignored and leaves the folder in place.
        try { Directory.Delete(dir, true); } catch { }
        // The audio test's sound files are for it alone.
        Environment.SetEnvironmentVariable("DIRECTSOUND_PLAY_FILE", null);
        Environment.SetEnvironmentVariable("DIRECTSOUND_CAPTURE_FILE", null);
    }

    // The manager stand-in, with the scanner's first feed at the test's picture size (and, for
    // RTSP, the stream's address), and a viewer logged in to it.
    void StartViewer(string rtspUrl = null, Control owner = null, Action<XElement> device = null)
    {
        XElement state = XElement.Load(Path.Combine(bin, "CortexManager.xml"));
        XElement scanner = state.Descendants("Device").First(d => (int)d.Attribute("CustomerNumber") == Scanner);
        // The callback edits the scanner element before the feed is changed and the state is
        // saved, so its changes reach the manager.
        if (device != null)
            device(scanner);
        XElement feed = scanner.Elements("Feed").First(f => (int)f.Attribute("FeedNumber") == Feed);
        feed.SetAttributeValue("VideoSizeX", Width);
        feed.SetAttributeValue("VideoSizeY", Height);
        if (rtspUrl != null)
        {
            feed.SetAttributeValue("RTSPSupported", 1);
            feed.SetAttributeValue("FeedVideoURL", rtspUrl);
        }
        string data = Path.Combine(dir, "manager.xml");
        // The edited state goes to the fact's own folder and reaches the manager through --data,
        // leaving CortexManager.xml unchanged.
        state.Save(data);
        // The viewer's port is Manager_Port plus its device type; the base is read once a process,
        // so a free one is set only for the first reading.
        MU.SetValueInMateRegistery(MU.REG_MANAGER_PORT, StandIn.FreePort() - (int)MU.enDeviceType.Viewer);
        MU.SetValueInMateRegistery(MU.REG_MANAGER_IP, "127.0.0.1");
        // Start returns only once the manager prints a line containing listening, so the viewer
        // never connects before the manager listens.
        Start("mono", "\"" + Path.Combine(bin, "CortexManager.exe") + "\" --port " + MU.GetDeviceTypePort(MU.enDeviceType.Viewer) + " --data \"" + data + "\"", "listening");
        ConnectViewer(owner);
    }

    void ConnectViewer(Control owner, int msBeforeStart = 0)
    {
        // msBeforeStart puts a delay between making the viewer and starting it.
        viewer = new CortexAPI("Viewer", MU.enDeviceType.Viewer, owner);
        Thread.Sleep(msBeforeStart);
        ManualResetEvent connected = new ManualResetEvent(false);
        // The handler is registered before CortexApiStart, so a login that completes at once is
        // still seen.
        viewer.Events.RegisterOnConnect(text => connected.Set(), true);
        // 0 means started; the fact then waits up to 20 seconds for the connect event.
        Assert.Equal(0, viewer.CortexApiStart());
        Assert.True(connected.WaitOne(20000), "no login");
    }

    // Frames raised by OnFrameReady as RGB (BGR rows, as the decoder gives them).
    BlockingFrames ReceiveRgb()
    {
        BlockingFrames frames = new BlockingFrames();
        // Each frame is queued with its channel, to be checked against the one StartLiveVideo
        // gave; tracks is not used.
        viewer.Events.RegisterOnFrameReadyRGB((channel, tracks, buff, header) => frames.Add(channel, buff, header), true);
        return frames;
    }

    BlockingFrames ReceiveJpeg()
    {
        BlockingFrames frames = new BlockingFrames();
        viewer.Events.RegisterOnFrameReadyJpg((channel, tracks, buff, header) => frames.Add(channel, buff, header), true);
        return frames;
    }

    class BlockingFrames
    {
        /// <summary>
        /// Hands frames from the viewer's event threads to the fact's thread.
        /// </summary>
        readonly System.Collections.Concurrent.BlockingCollection<Tuple<int, byte[], ManagedFrameHeader>> queue = new System.Collections.Concurrent.BlockingCollection<Tuple<int, byte[], ManagedFrameHeader>>();

        public void Add(int channel, byte[] buff, ManagedFrameHeader header)
        {
            // The viewer's frame buffer is large; its start holds the picture.
            byte[] start = new byte[Math.Min(buff.Length, Width * Height * 3 + 4096)];
            Array.Copy(buff, start, start.Length);
            queue.Add(Tuple.Create(channel, start, new ManagedFrameHeader(header)));
        }

        /// <summary>
        /// Takes and drops one frame if one comes within timeoutMs; used to drain the queue and to
        /// check that no frame comes.
        /// </summary>
        public bool TryNext(int timeoutMs)
        {
            Tuple<int, byte[], ManagedFrameHeader> frame;
            return queue.TryTake(out frame, timeoutMs);
        }

        /// <summary>
        /// Fails the fact when no frame comes within timeoutMs, which is 15 seconds unless given.
        /// </summary>
        public Tuple<int, byte[], ManagedFrameHeader> Next(int timeoutMs = 15000)
        {
            Tuple<int, byte[], ManagedFrameHeader> frame;
            Assert.True(queue.TryTake(out frame, timeoutMs), "no frame came out of OnFrameReady");
            return frame;
        }
    }

    /// <summary>
    /// VideoDevice in video mode takes the scanner, feed, picture size, format, file, frame count,
    /// interval in milliseconds and a count of garbage bytes. No ready text is given, so this
    /// returns at once; facts that need all frames sent wait for the process to exit.
    /// </summary>
    Process PushFrames(string format, string file, int frames, int intervalMs, int garbage = 0, int feed = Feed)
    {
        return Start("mono", "\"" + Path.Combine(bin, "VideoDevice.exe") + "\" video " + Scanner + " " + feed + " " + Width + " " + Height + " " + format +
            " \"" + file + "\" " + frames + " " + intervalMs + " " + garbage, null);
    }

    // A picture of coloured blocks, as packed BGR rows (the decoder's output form).
    static byte[] MakePicture(string pngPath)
    {
        // The picture is saved as PNG, which loses nothing, and the same bitmap gives the
        // reference bytes: 320 × 240 × 3 = 230400.
        using (Bitmap bmp = new Bitmap(Width, Height, PixelFormat.Format24bppRgb))
        {
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.FromArgb(40, 60, 200));
                g.FillRectangle(Brushes.Yellow, 32, 32, 128, 96);
                g.FillRectangle(Brushes.Red, 176, 48, 112, 144);
                g.FillEllipse(Brushes.White, 48, 144, 96, 64);
            }
            bmp.Save(pngPath, ImageFormat.Png);
            return Pixels(bmp);
        }
    }

    string MakePictureFile()
    {
        // Only the name is returned; callers combine it with dir.
        MakePicture(Path.Combine(dir, "picture.png"));
        return "picture.png";
    }

    static byte[] Pixels(Bitmap bmp)
    {
        // Copies row by row, Width × 3 bytes each, dropping any stride padding so the rows are
        // packed as the decoder writes them.
        byte[] bgr = new byte[bmp.Width * bmp.Height * 3];
        BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
        for (int y = 0; y < bmp.Height; y++)
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, bgr, y * bmp.Width * 3, bmp.Width * 3);
        bmp.UnlockBits(data);
        return bgr;
    }

    static double MeanDifference(byte[] a, int offset, byte[] b)
    {
        // Mean absolute difference per byte over b's length, reading a from offset: 0 for
        // identical bytes and at most 255. Lossy coding keeps it above zero, so facts allow 4 to
        // 8.
        long sum = 0;
        for (int i = 0; i < b.Length; i++)
            sum += Math.Abs(a[offset + i] - b[i]);
        return (double)sum / b.Length;
    }

    // Starts a program; when ready is given, waits until a line of its output contains it.
    Process Start(string file, string arguments, string ready)
    {
        // Both output streams are redirected and read asynchronously, so a child that writes a lot
        // does not stall on a full pipe.
        ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        Process p = Process.Start(info);
        processes.Add(p);
        // Without a ready text the event starts set, and the wait returns at once.
        ManualResetEvent seen = new ManualResetEvent(ready == null);
        p.OutputDataReceived += (s, e) => { if (ready != null && e.Data != null && e.Data.Contains(ready)) seen.Set(); };
        p.ErrorDataReceived += (s, e) => { };
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        Assert.True(seen.WaitOne(20000), file + " " + arguments + " did not start");
        return p;
    }

    void Run(string file, string arguments)
    {
        Process p = Start(file, arguments, null);
        // Waits up to 60 seconds and requires exit code 0.
        Assert.True(p.WaitForExit(60000), file + " did not end");
        Assert.Equal(0, p.ExitCode);
    }

    // The picture as an MPEG-4 elementary stream (the first frame carries the configuration).
    string EncodeMpeg4(string png, int frames)
    {
        string m4v = Path.Combine(dir, "picture.m4v");
        // ffmpeg repeats the still for the given frame count at 10 frames a second: MPEG-4 at
        // quality 2 with a key frame every 10 frames, written as a raw m4v elementary stream.
        Run("ffmpeg", "-v error -y -loop 1 -i \"" + png + "\" -frames:v " + frames + " -r 10 -c:v mpeg4 -q:v 2 -g 10 -f m4v \"" + m4v + "\"");
        return m4v;
    }

    static List<byte[]> SplitFrames(byte[] stream)
    {
        // Finds each VOP start code, 00 00 01 B6.
        List<int> starts = new List<int>();
        for (int i = 0; i + 3 < stream.Length; i++)
            if (stream[i] == 0 && stream[i + 1] == 0 && stream[i + 2] == 1 && stream[i + 3] == 0xB6)
                starts.Add(i);
        List<byte[]> frames = new List<byte[]>();
        for (int k = 0; k < starts.Count; k++)
        {
            // The first frame starts at byte 0, so the configuration headers before the first VOP
            // stay with it. Starts at 30, 900 and 1500 give frames of bytes 0-899, 900-1499, and
            // 1500 to the end.
            int from = k == 0 ? 0 : starts[k];
            int to = k + 1 < starts.Count ? starts[k + 1] : stream.Length;
            byte[] frame = new byte[to - from];
            Array.Copy(stream, from, frame, 0, frame.Length);
            frames.Add(frame);
        }
        return frames;
    }

    [Fact]
    public void Mpeg4FramesOfAPictureDecodeToThatPicture()
    {
        byte[] picture = MakePicture(Path.Combine(dir, "picture.png"));
        List<byte[]> frames = SplitFrames(File.ReadAllBytes(EncodeMpeg4(Path.Combine(dir, "picture.png"), 3)));
        // Three encoded frames give three VOPs.
        Assert.Equal(3, frames.Count);

        mpeg4Dec decoder = new mpeg4Dec();
        Assert.Equal(0, decoder.Init());
        try
        {
            byte[] output = new byte[Width * Height * 3];
            foreach (byte[] frame in frames)
            {
                // decode returns the number of bytes it took, the whole frame, and writes packed
                // BGR into output.
                Assert.Equal(frame.Length, decoder.decode(frame, 0, Width, Height, ref output, 0));
                Assert.True(MeanDifference(output, 0, picture) < 4, "decoded frame differs from the picture");
            }
        }
        finally
        {
            decoder.Dispose();
        }
        // After Dispose the handle is gone and decode does nothing.
        byte[] after = new byte[Width * Height * 3];
        Assert.Equal(-1, decoder.decode(frames[1], 0, Width, Height, ref after, 0));
    }

    [Fact]
    public void FramesADevicePushesComeOutOfOnFrameReadyAsThePicture()
    {
        byte[] picture = MakePicture(Path.Combine(dir, "picture.png"));
        string m4v = EncodeMpeg4(Path.Combine(dir, "picture.png"), 10);
        StartViewer();
        // Frames are received before live video starts, so the first one is not missed.
        BlockingFrames frames = ReceiveRgb();

        int channel;
        Assert.Equal(0, viewer.StartLiveVideo(Scanner, Feed, out channel));
        // The manager's channels are expected between 132 and 199.
        Assert.InRange(channel, 132, 199);
        PushFrames("MP4", m4v, 30, 100);
        Tuple<int, byte[], ManagedFrameHeader> frame = frames.Next();
        Assert.Equal(channel, frame.Item1);
        Assert.Equal(Width, frame.Item3.nWidth);
        Assert.Equal(Height, frame.Item3.nHeight);
        // The frame's first 230400 bytes are compared with the picture.
        Assert.True(MeanDifference(frame.Item2, 0, picture) < 6, "the frame differs from the picture");

        // The feed's settings reach the manager, which answers for the feed.
        Assert.Equal(0, viewer.SetVideoOverlay(Scanner, Feed, true));
        Assert.Equal(0, viewer.Set4VideoSize(Scanner, Feed, MU.enVideoSize.D1));
        int dfr, maxDfr;
        Assert.Equal(0, viewer.ChangeFrameRate(Scanner, Feed, false, out dfr, out maxDfr));
        // With false as the flag, the fact expects dfr to be one below maxDfr.
        Assert.Equal(maxDfr - 1, dfr);

        Assert.Equal(0, viewer.StopLiveVideo(Scanner, Feed));
        // Frames already under way are drained, and then a full second must pass with none.
        while (frames.TryNext(300)) { }
        Assert.False(frames.TryNext(1000), "frames still come after StopLiveVideo");

        // The other ways to ask for live video get a channel from the manager the same way.
        Control control = new Control();
        Func<int>[] starts =
        {
            () => viewer.StartLiveVideo(Scanner, Feed, out channel, MU.enVideoSize.Cif),
            () => viewer.StartLiveVideo(Scanner, Feed, out channel, control),
            () => viewer.StartLiveVideo(Scanner, Feed, out channel, MU.enVideoSize.Cif, control),
            () => viewer.StartLiveVideoWithRecord(Scanner, Feed, out channel, MU.enVideoSize.Cif, control),
        };
        foreach (Func<int> start in starts)
        {
            // channel is reset, so a value left from the last start cannot pass the range check.
            channel = -1;
            Assert.Equal(0, start());
            Assert.InRange(channel, 132, 199);
            Assert.Equal(0, viewer.StopLiveVideo(Scanner, Feed));
        }
    }

    static IEnumerable<Control> AllControls(Control parent)
    {
        // Depth first: each child, then all of its descendants.
        foreach (Control child in parent.Controls)
        {
            yield return child;
            foreach (Control grandChild in AllControls(child))
                yield return grandChild;
        }
    }

    // The viewer's file dialog, answered as a user would: the name typed, Open pressed.
    static void ChooseRecordingFile(string path)
    {
        DialogResult result = DialogResult.None;
        // A dialog needs an STA thread with a message loop. The timer is on that same thread, so
        // it ticks every 300 ms while the modal dialog runs, until it finds the dialog.
        Thread ui = new Thread(() =>
        {
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 };
            answer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms)
                {
                    List<Control> controls = AllControls(dialog).ToList();
                    // The dialog is known by a label starting with File name; a form without one
                    // is skipped.
                    Control label = controls.FirstOrDefault(c => c is Label && c.Text.StartsWith("File name"));
                    if (label == null)
                        continue;
                    answer.Stop();
                    // The combo box nearest the label in height is the name field; typing the path
                    // there and pressing Open answers the dialog.
                    controls.OfType<ComboBox>().OrderBy(c => Math.Abs(c.Top - label.Top)).First().Text = path;
                    controls.OfType<Button>().First(b => b.Text.Contains("Open")).PerformClick();
                    return;
                }
            };
            answer.Start();
            result = RecordingFeed.Instance.FileDialog();
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        // The thread ends when FileDialog returns, which must happen with OK within 20 seconds.
        Assert.True(ui.Join(20000), "the file dialog stayed open");
        Assert.Equal(DialogResult.OK, result);
    }

    static void WaitUntilRecordingEnds(string file, int timeoutMs)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Polls every 100 ms up to timeoutMs, then allows 5 seconds more for both files to close.
        while (RecordingFeed.Instance.InProggress && watch.ElapsedMilliseconds < timeoutMs)
            Thread.Sleep(100);
        Assert.False(RecordingFeed.Instance.InProggress, "the recording did not end");
        // Its writer closes the files as it ends: until then they cannot be opened exclusively.
        while (!Closed(file) || !Closed(file + ".Raw"))
        {
            Assert.True(watch.ElapsedMilliseconds < timeoutMs + 5000, "the recording's files stayed open");
            Thread.Sleep(50);
        }
    }

    static bool Closed(string file)
    {
        try
        {
            // FileShare.None fails while another handle is open. A missing file also throws an
            // IOException, so the wait also covers the file not yet existing.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    // The JPB file: its header (size, magic, height, width) and one record a frame, the first
    // also written as the opening still; the .Raw stream: each frame as it came, with its trailer.
    static void CheckRecording(string jpb, IList<byte[]> sent, int frameCount)
    {
        // Each frame is stored with a trailer the size of ManagedFrameHeader after it.
        int trailer = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ManagedFrameHeader));
        using (BinaryReader reader = new BinaryReader(File.OpenRead(jpb)))
        {
            // The header length is read first and must equal the bytes read: 4 + 17 + 4 + 4 + 16 =
            // 45.
            int headerLength = reader.ReadInt32();
            Assert.Equal("JPB FILE Ver 1.2\0", System.Text.Encoding.ASCII.GetString(reader.ReadBytes(17)));
            Assert.Equal(Height, reader.ReadInt32());
            Assert.Equal(Width, reader.ReadInt32());
            reader.ReadBytes(16);
            Assert.Equal(headerLength, reader.BaseStream.Position);
            // n = -1 is the opening still, a copy of frame 0. Frame numbers past the end of sent
            // repeat it from the start, as n % sent.Count.
            for (int n = -1; n < frameCount; n++)
            {
                int length = sent[Math.Max(n, 0) % sent.Count].Length + trailer;
                // The first int is the record's whole size, 126 bytes around the still or 46
                // around a frame, plus frame and trailer. The second is frame and trailer alone. A
                // 1000-byte frame with trailer T gives 1046 + T and 1000 + T. The rest of the
                // record, past these two ints, is skipped.
                Assert.Equal(length + (n < 0 ? 126 : 46), reader.ReadInt32());
                Assert.Equal(length, reader.ReadInt32());
                reader.ReadBytes((n < 0 ? 126 : 46) - 8 + length);
            }
            // No bytes follow the last record.
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
        }
        byte[] raw = File.ReadAllBytes(jpb + ".Raw");
        int position = 0;
        for (int n = 0; n < frameCount; n++)
        {
            byte[] frame = sent[n % sent.Count];
            // The .Raw file holds each frame's bytes as sent, then a trailer whose content is not
            // checked; the sizes must add up exactly to the file's length.
            Assert.Equal(frame, raw.Skip(position).Take(frame.Length).ToArray());
            position += frame.Length + trailer;
        }
        Assert.Equal(raw.Length, position);
    }

    [Fact]
    public void RecordingTakesTheFramesOfTheFeedBetweenPrepareAndStop()
    {
        MakePicture(Path.Combine(dir, "picture.png"));
        string m4v = EncodeMpeg4(Path.Combine(dir, "picture.png"), 10);
        List<byte[]> sent = SplitFrames(File.ReadAllBytes(m4v));
        StartViewer();
        BlockingFrames frames = ReceiveRgb();
        int channel;
        Assert.Equal(0, viewer.StartLiveVideo(Scanner, Feed, out channel));

        string file = Path.Combine(dir, "recording");
        ChooseRecordingFile(file);
        // A second prepare while one is prepared is refused.
        Assert.True(RecordingFeed.Instance.PrepareForRecording(Scanner, Feed));
        Assert.False(RecordingFeed.Instance.PrepareForRecording(Scanner, Feed));
        // Ten frames at 50 ms. Waiting for the device to exit means all were sent before the count
        // is watched.
        Assert.True(PushFrames("MP4", m4v, 10, 50).WaitForExit(20000));
        // The recording's writer has written all ten frames (its count) before the stop.
        System.Reflection.FieldInfo written = typeof(RecordingFeed).GetField("frameCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Stopwatch watch = Stopwatch.StartNew();
        // Polls the private count every 50 ms, for up to 15 seconds, before stopping.
        while ((int)written.GetValue(RecordingFeed.Instance) < 10 && watch.ElapsedMilliseconds < 15000)
            Thread.Sleep(50);
        RecordingFeed.Instance.Stop();
        // A new recording at once, while the writer of the last one may still run, keeps its frames.
        Assert.True(RecordingFeed.Instance.PrepareForRecording(Scanner, Feed));
        int trailer = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ManagedFrameHeader));
        foreach (byte[] frame in sent)
            RecordingFeed.Instance.AddFrame(Scanner, Feed, frame.Concat(new byte[trailer]).ToArray(), 0, frame.Length + trailer, Height, Width, true);
        watch.Restart();
        while ((int)written.GetValue(RecordingFeed.Instance) < sent.Count && watch.ElapsedMilliseconds < 15000)
            Thread.Sleep(50);
        RecordingFeed.Instance.Stop();
        WaitUntilRecordingEnds(file + ".mm4.mm4", 5000);
        // MPEG-4 frames make an .mm4 file.
        CheckRecording(file + ".mm4", sent, 10);
        CheckRecording(file + ".mm4.mm4", sent, sent.Count);
    }

    [Fact]
    public void AfterBytesThatAreNoHeaderTheReceiverFindsTheNextMessage()
    {
        string jpeg = Path.Combine(dir, "picture.jpg");
        // The picture is saved again as JPEG for the device to send.
        using (Bitmap bmp = new Bitmap(Path.Combine(dir, MakePictureFile())))
            bmp.Save(jpeg, ImageFormat.Jpeg);
        StartViewer();
        BlockingFrames frames = ReceiveJpeg();
        int channel;
        Assert.Equal(0, viewer.StartLiveVideo(Scanner, Feed, out channel));
        // 40 bytes of no header before the first message: that message is lost, the next ones come.
        PushFrames("JPEG", jpeg, 20, 100, 40);
        byte[] sent = File.ReadAllBytes(jpeg);
        Tuple<int, byte[], ManagedFrameHeader> frame = frames.Next();
        // The JPEG passes through unchanged: the frame's leading bytes are the file as sent.
        Assert.Equal(sent, frame.Item2.Take(sent.Length).ToArray());
        Assert.True(frame.Item3.FrameNumber > 0);
    }

    [Fact]
    public void FramesThatAreNotMpeg4PassTheDecoderAndComeInTheRegisteredFormat()
    {
        byte[] picture = MakePicture(Path.Combine(dir, "picture.png"));
        string raw = Path.Combine(dir, "picture.rgb");
        // The picture's packed BGR bytes are sent as raw frames.
        File.WriteAllBytes(raw, picture);
        StartViewer();
        BlockingFrames frames = ReceiveJpeg();
        int channel;
        Assert.Equal(0, viewer.StartLiveVideo(Scanner, Feed, out channel));
        PushFrames("RGB", raw, 20, 100);
        // Raw frames for a JPEG listener are encoded to JPEG on the way.
        Tuple<int, byte[], ManagedFrameHeader> frame = frames.Next();
        // The header marks the frame as JPEG, and it decodes to a bitmap of the picture's width,
        // close to the picture.
        Assert.Equal((int)MU.VideoFrameFormat.JPEG, frame.Item3.Format);
        using (Bitmap bmp = new Bitmap(new MemoryStream(frame.Item2)))
        {
            Assert.Equal(Width, bmp.Width);
            Assert.True(MeanDifference(Pixels(bmp), 0, picture) < 6, "the JPEG frame differs from the picture");
        }
    }

    [Fact]
    public void MpegFramesOfAFeedNumberOutOfRangeAreDroppedAndTheReceiverGoesOn()
    {
        MakePicture(Path.Combine(dir, "picture.png"));
        string m4v = EncodeMpeg4(Path.Combine(dir, "picture.png"), 10);
        StartViewer();
        BlockingFrames frames = ReceiveRgb();
        int channel;
        Assert.Equal(0, viewer.StartLiveVideo(Scanner, Feed, out channel));
        // Feed 70 is past the receiver's 64 feeds.
        Assert.True(PushFrames("MP4", m4v, 10, 50, 0, 70).WaitForExit(20000));
        Assert.False(frames.TryNext(1500), "a frame of feed 70 came out");
        // A normal feed afterwards must still give frames, on the channel of the live video.
        PushFrames("MP4", m4v, 10, 100);
        Assert.Equal(channel, frames.Next().Item1);
    }

    [Fact]
    public void RecordingEndsAfterThirtySecondsWithoutAFrameAndAtItsTimeLimit()
    {
        // Small frames of a format that is not MPEG-4, so that a thousand pass quickly.
        string small = Path.Combine(dir, "small.rgb");
        // One 64-byte frame of bytes 0 to 63, so CheckRecording compares every record with it.
        byte[][] sent = { Enumerable.Range(0, 64).Select(i => (byte)i).ToArray() };
        File.WriteAllBytes(small, sent[0]);
        StartViewer();
        int channel;
        Assert.Equal(0, viewer.StartLiveVideo(Scanner, Feed, out channel));

        string gap = Path.Combine(dir, "gap");
        ChooseRecordingFile(gap);
        Assert.True(RecordingFeed.Instance.PrepareForRecording(Scanner, Feed));
        // Three frames, then nothing. After 25 seconds the recording is still running, and it must
        // end within 10 seconds more, around 30 seconds after the last frame.
        Assert.True(PushFrames("RGB", small, 3, 50).WaitForExit(20000));
        Thread.Sleep(25000);
        Assert.True(RecordingFeed.Instance.InProggress);
        WaitUntilRecordingEnds(gap + ".AVC", 10000);
        // Frames that are not MPEG-4 make an .AVC file.
        CheckRecording(gap + ".AVC", sent, 3);

        // A limit of 0 minutes ends the recording where the limit is checked, at the 1000th frame.
        string limit = Path.Combine(dir, "limit");
        ChooseRecordingFile(limit);
        Assert.True(RecordingFeed.Instance.PrepareForRecording(Scanner, Feed));
        // 1010 frames with no pause; the .AVC must hold exactly 1000 frame records after its
        // still.
        Assert.True(PushFrames("RGB", small, 1010, 0).WaitForExit(20000));
        WaitUntilRecordingEnds(limit + ".AVC", 30000);
        CheckRecording(limit + ".AVC", sent, 1000);
    }

    [Fact]
    public void FramesOfAnRtspCameraComeOutOfOnFrameReadyAsThePicture()
    {
        byte[] picture = MakePicture(Path.Combine(dir, "picture.png"));
        string mp4 = Path.Combine(dir, "picture.mp4");
        // A 20-second MP4 file at 10 frames a second, with a key frame every 10 frames, for the
        // camera to stream.
        Run("ffmpeg", "-v error -y -loop 1 -i \"" + Path.Combine(dir, "picture.png") + "\" -t 20 -r 10 -c:v mpeg4 -q:v 2 -g 10 \"" + mp4 + "\"");
        int port = StandIn.FreePort();
        Start("/usr/bin/python3", "\"" + Path.Combine(bin, "rtsp_camera.py") + "\" \"" + mp4 + "\" " + port + " cam", "rtsp://");
        // The manager tells the viewer that the feed is an RTSP stream, at the camera's address.
        StartViewer("rtsp://127.0.0.1:" + port + "/cam");
        BlockingFrames frames = ReceiveRgb();

        int channel;
        Assert.Equal(0, viewer.StartLiveVideo(Scanner, Feed, out channel));
        Tuple<int, byte[], ManagedFrameHeader> frame = frames.Next();
        Assert.Equal(channel, frame.Item1);
        Assert.True(MeanDifference(frame.Item2, 0, picture) < 6, "the frame differs from the picture");
        Assert.Equal(0, viewer.StopLiveVideo(Scanner, Feed));
    }

    static byte[] Sound(int seed, int length)
    {
        // A fixed seed gives the same bytes on every run, and the two seeds give two different
        // sounds.
        byte[] sound = new byte[length];
        new Random(seed).NextBytes(sound);
        return sound;
    }

    static bool Contains(byte[] haystack, byte[] needle)
    {
        // Looks for needle as one contiguous run within haystack.
        for (int i = 0; i + needle.Length <= haystack.Length; i++)
        {
            int j = 0;
            while (j < needle.Length && haystack[i + j] == needle[j])
                j++;
            if (j == needle.Length)
                return true;
        }
        return false;
    }

    [Fact]
    public void TwoWayAudioPlaysWhatTheDeviceSendsAndSendsWhatIsCaptured()
    {
        // 16-bit mono at 8000 samples a second: the device's part and the viewer's microphone.
        byte[] fromDevice = Sound(1, 32000), captured = Sound(2, 64000);
        string played = Path.Combine(dir, "played.pcm"), capture = Path.Combine(dir, "capture.pcm");
        string sent = Path.Combine(dir, "sent.pcm"), received = Path.Combine(dir, "received.pcm");
        // At 16000 bytes a second, the device's sound lasts 2 seconds and the captured sound 4.
        File.WriteAllBytes(sent, fromDevice);
        File.WriteAllBytes(capture, captured);
        // played is read afterwards and capture's bytes are expected at the device, so these
        // variables name the files the viewer's sound device plays into and captures from.
        Environment.SetEnvironmentVariable("DIRECTSOUND_PLAY_FILE", played);
        Environment.SetEnvironmentVariable("DIRECTSOUND_CAPTURE_FILE", capture);
        // AudioManager listens at the address the viewer takes for its own before it connects.
        string viewerAddress = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName())[0].ToString();
        StartViewer(null, null, device =>
        {
            // The scanner's address is set to it. It also gets an active mic named Door and an
            // idle speaker named Hall, both number 1.
            device.SetAttributeValue("IP", viewerAddress);
            device.Add(new XElement("AudioChannel", new XAttribute("Type", "Mic"), new XAttribute("Number", 1), new XAttribute("Nickname", "Door"), new XAttribute("Status", "Active")),
                new XElement("AudioChannel", new XAttribute("Type", "Speaker"), new XAttribute("Number", 1), new XAttribute("Nickname", "Hall"), new XAttribute("Status", "Idle")));
        });
        // A viewer that comes after a stopped one, with a control for its sound device, and takes
        // a moment between its making and its start.
        viewer.CrtxApiStop();
        // The second viewer is the one the rest of the fact uses.
        ConnectViewer(new Control(), 500);

        CortexAPILib.CrtxApiTypes.AudioChanDesc[] mics, speakers;
        Assert.Equal(0, viewer.GetAudioChannels(Scanner, out mics, out speakers));
        Assert.Equal("Door", mics.Single().nickname);
        // The speaker's Idle status in the state file comes back through the viewer.
        Assert.Equal(CortexAPILib.CrtxApiTypes.enFeedStatus.Idle, speakers.Single().status);

        Assert.Equal(0, viewer.StartAudio(Scanner, 1, MU.enChannelType.Receive));
        Assert.Equal(0, viewer.StartAudio(Scanner, 1, MU.enChannelType.Send));
        // VideoDevice in audio mode is given the viewer's address, the file to send, the file to
        // write what it receives, and two numbers. Run waits for it to exit with 0.
        Run("mono", "\"" + Path.Combine(bin, "VideoDevice.exe") + "\" audio " + viewerAddress + " \"" + sent + "\" \"" + received + "\" 16000 4");
        Assert.Equal(0, viewer.StopAudio(Scanner, 1, MU.enChannelType.Receive));
        Assert.Equal(0, viewer.StopAudio(Scanner, 1, MU.enChannelType.Send));

        // The viewer played what the device sent, and the device got, in order, what the viewer's
        // microphone took from the time it connected.
        byte[] playedBytes = File.ReadAllBytes(played), receivedBytes = File.ReadAllBytes(received);
        // The first 16000 bytes of the device's sound, one second, must appear in order among the
        // played bytes.
        Assert.True(Contains(playedBytes, fromDevice.Take(16000).ToArray()), "the device's sound was not played");
        Assert.True(receivedBytes.Length >= 32000, "the device got " + receivedBytes.Length + " bytes");
        // The device must get at least two seconds, and those 32000 bytes must appear as one run
        // within the captured sound.
        Assert.True(Contains(captured, receivedBytes.Take(32000).ToArray()), "the device did not get the captured sound");
    }

    [Fact]
    public void FramesADevicePushesAreDrawnIntoTheViewersControl()
    {
        byte[] picture = MakePicture(Path.Combine(dir, "picture.png"));
        string m4v = EncodeMpeg4(Path.Combine(dir, "picture.png"), 10);
        StartViewer();

        Form form = null;
        Control screen = null;
        ManualResetEvent shown = new ManualResetEvent(false);
        // The form runs its message loop on its own STA thread. It has no border, sits at the
        // screen's top left, and has a client area of the picture's size, which the control fills.
        Thread ui = new Thread(() =>
        {
            form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), FormBorderStyle = FormBorderStyle.None, ClientSize = new Size(Width, Height) };
            screen = new Control { Bounds = new Rectangle(0, 0, Width, Height) };
            form.Controls.Add(screen);
            form.Shown += (s, e) => shown.Set();
            Application.Run(form);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        try
        {
            Assert.True(shown.WaitOne(20000), "the form did not show");
            int channel;
            // Live video is started with the control, so the viewer draws the frames into it.
            Assert.Equal(0, viewer.StartLiveVideo(Scanner, Feed, out channel, screen));
            PushFrames("MP4", m4v, 50, 100);
            // What the screen shows where the control is.
            double difference = double.MaxValue;
            // Up to 40 tries, 250 ms apart (about 10 seconds), until the screen under the control
            // differs from the picture by less than 8.
            for (int tries = 0; tries < 40 && difference >= 8; tries++)
            {
                Thread.Sleep(250);
                // The control is read on the form's thread, and CopyFromScreen takes the pixels at
                // the control's screen position.
                form.Invoke((Action)(() =>
                {
                    using (Bitmap shot = new Bitmap(Width, Height, PixelFormat.Format24bppRgb))
                    {
                        using (Graphics g = Graphics.FromImage(shot))
                            g.CopyFromScreen(screen.PointToScreen(Point.Empty), Point.Empty, new Size(Width, Height));
                        difference = MeanDifference(Pixels(shot), 0, picture);
                    }
                }));
            }
            Assert.True(difference < 8, "the control shows something else (mean difference " + difference + ")");
            Assert.Equal(0, viewer.StopLiveVideo(Scanner, Feed));
        }
        finally
        {
            // Closing the form through its own thread ends Application.Run, and the thread is then
            // joined for up to 5 seconds.
            if (form != null)
                form.Invoke((Action)form.Close);
            ui.Join(5000);
        }
    }
}
