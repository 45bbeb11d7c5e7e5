using System;
using System.Xml;
using CortexAPILib;
using LorbeDex;
using Microsoft.Win32;
using Xunit;

// Part 002, issue 5 (the compile and the joins): a viewer's CortexAPI made from the registry, and
// the rules the added pieces carry (XmlBuilder's escaping and nesting, a frame queue slot).
[Collection("MateRegistry")]
public class CortexAPILibCompileTests : IDisposable
{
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
            api.CrtxApiStop();
        }
    }

    [Fact]
    public void RegistrationEscapesTheDeviceName()
    {
        XmlDocument doc = new XmlDocument();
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
            xml.XML_LINE("DeviceInfo", device);
            xml.XML_END_TAG("AddDeviceToVRP");
            request = xml.ToXml();
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(request);
        Assert.Equal(device, doc.SelectSingleNode("/AddDeviceToVRP/DeviceInfo").InnerText);
    }
}
