// Stand-in for an edge device (scanner/camera) on 127.0.0.1, for running part 002's live video and
// audio without one. It is the device end of what CortexAPILib's own servers take:
//   video: connects to the viewer's video server (MvsIp.VideoServer, TCP 6970) and pushes frames as
//          MvsIp.VideoReceiver reads them: Cortex header, <JpegMsg> XML, frame, layout bytes and the
//          ManagedFrameHeader trailer. An MPEG-4 file (elementary stream, e.g. ffmpeg -f m4v) is sent
//          one VOP a frame (the configuration goes with the first); any other file is one frame of
//          the named VideoFrameFormat, sent again and again.
//   audio: connects to the viewer's AudioManager at the address it listens on (the viewer's host
//          address), sends a file's bytes to its microphone port (50152, played there) and writes what
//          comes from its speaker port (50153, captured there) to a file.
// usage: VideoDevice video CUSTOMER FEED WIDTH HEIGHT MP4|JPEG|RGB|YUY2|YCBCR422 FILE FRAMES INTERVAL_MS [GARBAGE_BYTES]
//        VideoDevice audio VIEWER_ADDRESS SEND_FILE RECEIVED_FILE BYTES_PER_SECOND SECONDS
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using LorbeDex;

namespace VideoDevice
{
    class Program
    {
        const string Host = "127.0.0.1";
        const int VideoPort = 6970;

        static int Main(string[] args)
        {
            if (args.Length >= 9 && args[0] == "video")
            {
                PushVideo(int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]), args[5], args[6],
                    int.Parse(args[7]), int.Parse(args[8]), args.Length > 9 ? int.Parse(args[9]) : 0);
                return 0;
            }
            if (args.Length == 6 && args[0] == "audio")
            {
                Audio(args[1], args[2], args[3], int.Parse(args[4]), int.Parse(args[5]));
                return 0;
            }
            Console.Error.WriteLine("usage: VideoDevice video CUSTOMER FEED WIDTH HEIGHT MP4|JPEG|RGB|YUY2|YCBCR422 FILE FRAMES INTERVAL_MS [GARBAGE_BYTES]");
            Console.Error.WriteLine("       VideoDevice audio VIEWER_ADDRESS SEND_FILE RECEIVED_FILE BYTES_PER_SECOND SECONDS");
            return 1;
        }

        /// <summary>
        /// Splits an MPEG-4 elementary stream into frames: one VOP each, with the VOS, VOL or GOV
        /// headers that come before it.
        /// </summary>
        static List<byte[]> SplitVops(byte[] stream)
        {
            List<byte[]> frames = new List<byte[]>();
            int start = 0;
            bool vopSeen = false;
            for (int i = 0; i + 3 < stream.Length; i++)
            {
                if (stream[i] != 0 || stream[i + 1] != 0 || stream[i + 2] != 1)
                    continue;
                byte code = stream[i + 3];
                if (vopSeen && (code == 0xB0 || code == 0xB3 || code == 0xB6))
                {
                    frames.Add(Slice(stream, start, i));
                    start = i;
                    vopSeen = false;
                }
                if (code == 0xB6)
                    vopSeen = true;
            }
            frames.Add(Slice(stream, start, stream.Length));
            return frames;
        }

        static byte[] Slice(byte[] data, int start, int end)
        {
            byte[] part = new byte[end - start];
            Array.Copy(data, start, part, 0, part.Length);
            return part;
        }

        static void PushVideo(int customerNumber, int feedNumber, int width, int height, string format, string file,
            int frameCount, int intervalMs, int garbageBytes)
        {
            bool mp4 = format == "MP4";
            List<byte[]> frames = mp4 ? SplitVops(File.ReadAllBytes(file)) : new List<byte[]> { File.ReadAllBytes(file) };
            using (TcpClient client = new TcpClient(Host, VideoPort))
            {
                NetworkStream stream = client.GetStream();
                for (int n = 0; n < frameCount; n++)
                {
                    byte[] frame = frames[n % frames.Count];
                    string xml = "<?xml version=\"1.0\"?><JpegMsg><CustomerNumber>" + customerNumber + "</CustomerNumber><FeedNumber>" + feedNumber +
                        "</FeedNumber><Width>" + width + "</Width><Height>" + height + "</Height><LayoutSize>0</LayoutSize><VideoFormat>" + format +
                        "</VideoFormat></JpegMsg>";
                    ManagedFrameHeader header = new ManagedFrameHeader();
                    header.FrameNumber = n;
                    header.Bpp = 3;
                    header.nWidth = width;
                    header.nHeight = height;
                    header.uLsize = frame.Length;
                    header.LayoutSize = 0;
                    header.XmlSize = xml.Length;
                    header.Format = mp4 ? 0 : (int)Enum.Parse(typeof(MU.VideoFrameFormat), format);
                    header.FileNameSize = 0;
                    header.PresetNumber = -1;
                    byte[] trailer = new byte[Marshal.SizeOf(typeof(ManagedFrameHeader))];
                    GCHandle pin = GCHandle.Alloc(trailer, GCHandleType.Pinned);
                    Marshal.StructureToPtr(header, pin.AddrOfPinnedObject(), false);
                    pin.Free();
                    byte[] binary = new byte[frame.Length + trailer.Length];
                    frame.CopyTo(binary, 0);
                    trailer.CopyTo(binary, frame.Length);
                    byte[] message = MU.PrepareMessage((int)MU.MsgType.ET_MSG_2_PC_ANALOG_VIDEO_FRAME, 0, customerNumber,
                        xml.Length, binary.Length, xml, binary);
                    if (n == 0 && garbageBytes > 0)
                    {
                        // Bytes that are no header: the receiver has to find the next one.
                        byte[] withGarbage = new byte[garbageBytes + message.Length];
                        for (int i = 0; i < garbageBytes; i++)
                            withGarbage[i] = 0xEE;
                        message.CopyTo(withGarbage, garbageBytes);
                        message = withGarbage;
                    }
                    stream.Write(message, 0, message.Length);
                    Thread.Sleep(intervalMs);
                }
            }
        }

        static void Audio(string viewer, string sendFile, string receivedFile, int bytesPerSecond, int seconds)
        {
            byte[] sound = File.ReadAllBytes(sendFile);
            DateTime end = DateTime.Now.AddSeconds(seconds);
            using (TcpClient speaker = new TcpClient(viewer, MU.AUDIO_SPEAKER_PORT))
            using (TcpClient microphone = new TcpClient(viewer, MU.AUDIO_MIC_PORT))
            using (FileStream received = File.Create(receivedFile))
            {
                Thread receiver = new Thread(() =>
                {
                    byte[] buffer = new byte[4096];
                    NetworkStream input = speaker.GetStream();
                    speaker.ReceiveTimeout = 500;
                    while (DateTime.Now < end)
                    {
                        try
                        {
                            int size = input.Read(buffer, 0, buffer.Length);
                            if (size <= 0)
                                break;
                            received.Write(buffer, 0, size);
                            received.Flush();
                        }
                        catch (IOException)
                        {
                        }
                    }
                });
                receiver.Start();
                // The sound goes out in 480-byte packets at its own rate.
                NetworkStream output = microphone.GetStream();
                for (int position = 0; position < sound.Length && DateTime.Now < end; position += 480)
                {
                    output.Write(sound, position, Math.Min(480, sound.Length - position));
                    Thread.Sleep(480 * 1000 / bytesPerSecond);
                }
                receiver.Join();
            }
        }
    }
}
