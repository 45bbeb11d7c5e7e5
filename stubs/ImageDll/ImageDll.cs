// Stand-in for the outside ImageDll library, written from part 002's callers (CrtxApiEvents,
// Video): JPEG encoding of 24-bit BGR and of YUY2 frames, YUY2 to 24-bit BGR, and drawing a frame
// into a window. Frames are top-down rows without padding; 24-bit pixels are in GDI order (blue,
// green, red), as the MPEG-4 decoder (XVID_CSP_BGR) and Bitmap.LockBits give them. JPEG goes
// through System.Drawing (libgdiplus under Mono).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class ImageDll
{
    /// <summary>
    /// Encodes width * height 24-bit pixels of src as a JPEG of the given quality (0-100) into
    /// dest. destLength gives the room in dest and comes back as the JPEG's length, or -1 when it
    /// does not fit.
    /// </summary>
    public static void BGRRGB2JPEG(int height, int width, byte[] src, int quality, byte[] dest, ref int destLength)
    {
        using (Bitmap bmp = ToBitmap(src, width, height))
        {
            byte[] jpeg = ToJpeg(bmp, quality);
            if (jpeg.Length > Math.Min(destLength, dest.Length))
            {
                destLength = -1;
                return;
            }
            Array.Copy(jpeg, dest, jpeg.Length);
            destLength = jpeg.Length;
        }
    }

    /// <summary>
    /// Encodes a width * height YUY2 frame of src as a JPEG of the given quality into dest and
    /// returns the JPEG's length, or -1 when it does not fit.
    /// </summary>
    public static int YUY2JPEG(int height, int width, byte[] src, int quality, byte[] dest)
    {
        byte[] bgr = new byte[width * height * 3];
        Yuy2ToRgb(src, bgr);
        int destLength = dest.Length;
        BGRRGB2JPEG(height, width, bgr, quality, dest, ref destLength);
        return destLength;
    }

    /// <summary>
    /// Converts YUY2 (Y0 U Y1 V for two pixels) to 24-bit pixels, as many as both buffers hold.
    /// </summary>
    public static void Yuy2ToRgb(byte[] yuy2, byte[] rgb)
    {
        int pairs = Math.Min(yuy2.Length / 4, rgb.Length / 6);
        for (int i = 0; i < pairs; i++)
        {
            int u = yuy2[i * 4 + 1] - 128;
            int v = yuy2[i * 4 + 3] - 128;
            YuvToBgr(yuy2[i * 4], u, v, rgb, i * 6);
            YuvToBgr(yuy2[i * 4 + 2], u, v, rgb, i * 6 + 3);
        }
    }

    /// <summary>
    /// Draws a frame into the window of handle, scaled to its client area. The frame is an image
    /// file in memory (JPEG as the JPEG feeds send, or any format GDI+ reads) or else 24-bit pixels
    /// of the window's client size.
    /// </summary>
    public static void ArrayToWindow(IntPtr handle, byte[] frame)
    {
        Control ctl = Control.FromHandle(handle);
        using (Graphics g = ctl != null ? ctl.CreateGraphics() : Graphics.FromHwnd(handle))
        {
            Rectangle area = ctl != null ? ctl.ClientRectangle : Rectangle.Round(g.VisibleClipBounds);
            if (area.Width <= 0 || area.Height <= 0)
                return;
            Image image = IsImageFile(frame)
                ? Image.FromStream(new MemoryStream(frame))
                : ToBitmap(frame, area.Width, area.Height);
            using (image)
                g.DrawImage(image, area);
        }
    }

    private static bool IsImageFile(byte[] frame)
    {
        return frame.Length > 4 &&
            ((frame[0] == 0xFF && frame[1] == 0xD8) ||                    // JPEG
             (frame[0] == (byte)'B' && frame[1] == (byte)'M') ||          // BMP
             (frame[0] == 0x89 && frame[1] == (byte)'P') ||               // PNG
             (frame[0] == (byte)'G' && frame[1] == (byte)'I'));           // GIF
    }

    private static void YuvToBgr(int y, int u, int v, byte[] bgr, int offset)
    {
        int c = y - 16;
        bgr[offset] = Clip((298 * c + 516 * u + 128) >> 8);
        bgr[offset + 1] = Clip((298 * c - 100 * u - 208 * v + 128) >> 8);
        bgr[offset + 2] = Clip((298 * c + 409 * v + 128) >> 8);
    }

    private static byte Clip(int value)
    {
        return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
    }

    private static Bitmap ToBitmap(byte[] bgr, int width, int height)
    {
        Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
        int row = width * 3;
        for (int y = 0; y < height && (y + 1) * row <= bgr.Length; y++)
            Marshal.Copy(bgr, y * row, new IntPtr(bmd.Scan0.ToInt64() + (long)y * bmd.Stride), row);
        bmp.UnlockBits(bmd);
        return bmp;
    }

    private static byte[] ToJpeg(Image image, int quality)
    {
        ImageCodecInfo jpegCodec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
        using (EncoderParameters parameters = new EncoderParameters(1))
        using (MemoryStream ms = new MemoryStream())
        {
            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
            image.Save(ms, jpegCodec, parameters);
            return ms.ToArray();
        }
    }
}
