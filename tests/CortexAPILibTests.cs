/*
 * Checks that a viewer's CortexAPI reads the manager address from the registry, and that
 * CrtxApiXml and XmlBuilder escape text so their output parses back to the same strings. It also
 * checks that a frame and its header written to a CMqueue slot are read back whole through a
 * second CMqueue. The class saves the manager address value on construction and restores or
 * deletes it in Dispose, so each test may overwrite it freely.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using CortexAPILib;
using LorbeDex;
using ManagedCqueue;
using Microsoft.Win32;
using Xunit;

// Part 002: a viewer's CortexAPI made from the registry, and
// the rules the added pieces carry (XmlBuilder's escaping and nesting, a frame queue slot).
[Collection("MateRegistry")]
public class CortexAPILibCompileTests : IDisposable
{
    /// <summary>
    /// The manager address as it was before the test; null when the value did not exist, which
    /// Dispose turns into a deletion.
    /// </summary>
    readonly object savedIP;

    public CortexAPILibCompileTests()
    {
        MU.GetValueFromMateRegistery(MU.REG_MANAGER_IP, out savedIP);
    }

    public void Dispose()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(MU.GetMainPathKey()))
            if (savedIP == null) key.DeleteValue(MU.REG_MANAGER_IP, false); else key.SetValue(MU.REG_MANAGER_IP, savedIP);
    }

    [Fact]
    public void ViewerTakesTheManagerAddressFromTheRegistry()
    {
        MU.SetValueInMateRegistery(MU.REG_MANAGER_IP, "127.0.0.1");
        CortexAPI api = new CortexAPI("Viewer", MU.enDeviceType.Viewer);
        try
        {
            Assert.Equal("127.0.0.1", api.GetServerIP());
        }
        finally
        {
            // Stopped in finally so the API is shut down even when the assertion fails.
            api.CrtxApiStop();
        }
    }

    [Fact]
    public void RegistrationEscapesTheDeviceName()
    {
        XmlDocument doc = new XmlDocument();
        // The name holds <, > and &; LoadXml would throw unless RegisterToManagerMessage escapes
        // them, and InnerText undoes the escaping, so equality proves the round trip.
        doc.LoadXml(CrtxApiXml.RegisterToManagerMessage(7, 1, "Gate <1> & 2", "Viewer", "127.0.0.0"));
        Assert.Equal("Gate <1> & 2", doc.SelectSingleNode("/StatusMsg/DeviceName").InnerText);
        Assert.Equal("7", doc.SelectSingleNode("/StatusMsg/CustomerNumber").InnerText);
    }

    // As AddDeviceToVRP sends it: the serialized device document is the text of one element.
    [Fact]
    public void ADocumentNestedInAnElementComesBackWhole()
    {
        string device = System.Text.Encoding.Default.GetString(Definitions.SerializeHelper.SerializeToXml(new VRPDeviceData()));
        string request;
        using (XmlBuilder xml = new XmlBuilder())
        {
            xml.XML_DECLARATION();
            xml.XML_BEGIN_TAG("AddDeviceToVRP");
            xml.XML_LINE("SessionID", 3);
            // The whole device document, declaration and tags included, goes in as element text;
            // it parses back equal only if XmlBuilder escapes its markup instead of nesting it as
            // child elements.
            xml.XML_LINE("DeviceInfo", device);
            xml.XML_END_TAG("AddDeviceToVRP");
            request = xml.ToXml();
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(request);
        Assert.Equal(device, doc.SelectSingleNode("/AddDeviceToVRP/DeviceInfo").InnerText);
    }

    // As a video receiver writes a slot and the video thread reads it, each with its own queue.
    [Fact]
    public unsafe void AQueueSlotCarriesAFrameAndItsHeader()
    {
        // The last index below MU.MEM_QUEUE_MAX_INDEX, so the top of the slot range is exercised.
        const int slot = MU.MEM_QUEUE_MAX_INDEX - 1;
        byte[] frame = { 1, 2, 3, 4, 5, 6 };
        ManagedFrameHeader sent = new ManagedFrameHeader();
        sent.FrameNumber = 41;
        sent.Bpp = 3;
        sent.nWidth = 2;
        sent.nHeight = 1;
        sent.uLsize = frame.Length;
        sent.Format = MU.FrameFormatBGR;
        sent.PresetNumber = -1;
        byte[] sentBytes = new byte[Marshal.SizeOf(sent)], readBytes = new byte[sentBytes.Length], read = new byte[16];
        CMqueue writer = new CMqueue(), reader = new CMqueue();
        int width = 0, height = 0, bpp = 0;
        try
        {
            // Pinning keeps the header bytes in place while StructureToPtr and SetFrame1 work
            // through the raw pointer.
            fixed (byte* p = &sentBytes[0])
            {
                Marshal.StructureToPtr(sent, new IntPtr(p), false);
                writer.CreateQue(slot, frame.Length, 2, 1, 3);
                Assert.Equal(frame.Length, writer.SetFrame1(frame, slot, p));
            }
            // A separate CMqueue opens the same slot by number and must read back the 2 by 1 by 3
            // dimensions given to CreateQue.
            Assert.Equal(0, reader.OpenQue(slot, ref width, ref height, ref bpp));
            Assert.Equal(new[] { 2, 1, 3 }, new[] { width, height, bpp });
            ManagedFrameHeader got = new ManagedFrameHeader();
            fixed (byte* p = &readBytes[0])
            {
                Assert.Equal(0, reader.GetFrame1(read, slot, p, false));
                Marshal.PtrToStructure(new IntPtr(p), got);
            }
            // The read buffer is 16 bytes, larger than the 6-byte frame, so only its first
            // frame.Length bytes are compared.
            Assert.Equal(frame, new ArraySegment<byte>(read, 0, frame.Length));
            Assert.Equal(new[] { 41, 3, 2, 1, 6, MU.FrameFormatBGR, -1 }, new[] { got.FrameNumber, got.Bpp, got.nWidth, got.nHeight, got.uLsize, got.Format, got.PresetNumber });
        }
        finally
        {
            // Both queues are closed even on failure, the reader before the writer that created
            // the slot.
            reader.CloseQue(slot);
            writer.CloseQue(slot);
        }
    }
}
