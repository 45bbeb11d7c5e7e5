using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Mpeg4Tools;
using Xunit;

// Part 002, issue 8: live video pushed by a device and over RTSP, MPEG-4 decoding, recording and
// two-way audio, each through CortexAPI as a viewer uses it, with the stand-ins of stubs/.
public class LiveVideoTests : IDisposable
{
    const int Width = 320, Height = 240;
    readonly string dir = Path.Combine(Path.GetTempPath(), "LiveVideoTests" + Guid.NewGuid().ToString("N"));
    readonly List<Process> processes = new List<Process>();

    public LiveVideoTests()
    {
        Directory.CreateDirectory(dir);
    }

    public void Dispose()
    {
        foreach (Process p in processes)
        {
            try { if (!p.HasExited) p.Kill(); p.WaitForExit(5000); } catch { }
        }
        try { Directory.Delete(dir, true); } catch { }
    }

    // A picture of coloured blocks, as packed BGR rows (the decoder's output form).
    static byte[] MakePicture(string pngPath)
    {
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

    static byte[] Pixels(Bitmap bmp)
    {
        byte[] bgr = new byte[bmp.Width * bmp.Height * 3];
        BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
        for (int y = 0; y < bmp.Height; y++)
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, bgr, y * bmp.Width * 3, bmp.Width * 3);
        bmp.UnlockBits(data);
        return bgr;
    }

    static double MeanDifference(byte[] a, int offset, byte[] b)
    {
        long sum = 0;
        for (int i = 0; i < b.Length; i++)
            sum += Math.Abs(a[offset + i] - b[i]);
        return (double)sum / b.Length;
    }

    Process Start(string file, string arguments)
    {
        ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        Process p = Process.Start(info);
        processes.Add(p);
        p.OutputDataReceived += (s, e) => { };
        p.ErrorDataReceived += (s, e) => { };
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        return p;
    }

    void Run(string file, string arguments)
    {
        Process p = Start(file, arguments);
        Assert.True(p.WaitForExit(60000), file + " did not end");
        Assert.Equal(0, p.ExitCode);
    }

    // The picture as an MPEG-4 elementary stream (the first frame carries the configuration).
    string EncodeMpeg4(string png, int frames)
    {
        string m4v = Path.Combine(dir, "picture.m4v");
        Run("ffmpeg", "-v error -y -loop 1 -i \"" + png + "\" -frames:v " + frames + " -r 10 -c:v mpeg4 -q:v 2 -g 10 -f m4v \"" + m4v + "\"");
        return m4v;
    }

    static List<byte[]> SplitFrames(byte[] stream)
    {
        List<int> starts = new List<int>();
        for (int i = 0; i + 3 < stream.Length; i++)
            if (stream[i] == 0 && stream[i + 1] == 0 && stream[i + 2] == 1 && stream[i + 3] == 0xB6)
                starts.Add(i);
        List<byte[]> frames = new List<byte[]>();
        for (int k = 0; k < starts.Count; k++)
        {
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
        Assert.Equal(3, frames.Count);

        mpeg4Dec decoder = new mpeg4Dec();
        Assert.Equal(0, decoder.Init());
        try
        {
            byte[] output = new byte[Width * Height * 3];
            foreach (byte[] frame in frames)
            {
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
}
