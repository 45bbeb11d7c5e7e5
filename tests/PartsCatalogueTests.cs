/*
 * Tests how per-module setting lists are built from a JSON text, and how one setting is shown as
 * an editable row. GetConfigByDirName returns the described settings found in the JSON for a known
 * module name, and null for any other name. A row built from one of those settings shows its name,
 * value and description, and gives back the edited text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;
using 设备查找工具;

public class PartsCatalogueTests
{
    /// <summary>
    /// NoSuchKey has no description, so the list built from this text holds only the first two
    /// keys, in their JSON order.
    /// </summary>
    const string Json = "{\"IsCruise\":\"True\",\"CruiseInterval\":\"30\",\"NoSuchKey\":\"x\"}";

    [Fact]
    public void ListsTheDescribedKeysOfEachModule()
    {
        var list = GetConfigInfo.GetConfigByDirName("VCAServer", Json);
        Assert.Equal(new[] { "IsCruise", "CruiseInterval" }, list.Select(c => c.Name));
        Assert.Equal("30", list[1].Value);
        Assert.False(string.IsNullOrEmpty(list[0].Description));
        Assert.NotEmpty(list[0].VerificationTypeList);
        // An empty JSON object still gives a list, not null, for each of these modules.
        foreach (var module in new[] { "exchange", "extendone", "RulesManager", "SUA", "VCAPlayer", "VCAViewer", "VideoSource", "VideoSource2" })
            Assert.NotNull(GetConfigInfo.GetConfigByDirName(module, "{}"));
        // The validation server's setting holds an address with its port, not an integer.
        var server = GetConfigInfo.GetConfigByDirName("VCAViewer", "{\"ValidaManagerProc\":\"10.1.2.3:8000\"}").Single();
        Assert.DoesNotContain(VerificationType.VerifyInt, server.VerificationTypeList);
    }

    [Fact]
    public void UnknownAndUnlistedModulesGiveNull_NamesAreCaseSensitive()
    {
        Assert.Null(GetConfigInfo.GetConfigByDirName("MvsIP", Json));
        Assert.Null(GetConfigInfo.GetConfigByDirName("QueueTester", Json));
        // Only the exact casing "VCAServer" matches, so the lower-case name gives null.
        Assert.Null(GetConfigInfo.GetConfigByDirName("vcaserver", Json));
    }

    [Fact]
    public void MalformedJsonThrows()
    {
        Assert.ThrowsAny<JsonException>(() => GetConfigInfo.GetConfigByDirName("VCAServer", "{\"IsCruise\":"));
    }

    [Fact]
    public void RowShowsTheSettingAndGivesTheEditedText()
    {
        var info = GetConfigInfo.GetConfigByDirName("VCAServer", Json)[1];
        // The last argument becomes the suffix of the text box's name, so 3 yields "param3".
        var row = ucConfigurationItem.CteateUcConfigurationItem(600, info, "VCAServer", 3);
        var box = row.Controls.Find("param3", false).Single();
        Assert.Equal("30", box.Text);
        Assert.Equal("CruiseInterval:", row.Controls.OfType<Label>().Single().Text);
        Assert.Equal(600, row.Width);
        // The tooltip field is non-public, so the test reads it by reflection.
        var tips = (ToolTip)typeof(ucConfigurationItem).GetField("ttpSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(row);
        Assert.Equal(info.Description, tips.GetToolTip(box));
        box.Text = "45";
        // ToString returns the box's current text, which is how an edited value is read back.
        Assert.Equal("45", row.ToString());
    }
}
