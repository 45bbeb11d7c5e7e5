/*
 * Reads a settings JSON file, gets the named module's item list from GetConfigInfo, and shows one
 * ucConfigurationItem row per item, 30 pixels apart, in a scrolling form; exits with 2 on bad
 * arguments and 1 when there is no list.
 */
using System;
using System.IO;
using System.Windows.Forms;
using 设备查找工具;

// Example for part 001: shows one ucConfigurationItem row per described key of a module's JSON settings.
// Usage: PartsCatalogue.exe <module> <settings.json>
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length < 2) { Console.Error.WriteLine("usage: PartsCatalogue <module> <settings.json>"); return 2; }
        var list = GetConfigInfo.GetConfigByDirName(args[0], File.ReadAllText(args[1]));
        if (list == null) { Console.Error.WriteLine("no settings list for module " + args[0]); return 1; }
        // Height is 40 pixels plus 30 per row, so 3 items give 40 + 90 = 130; an empty list still
        // gets one row's height.
        var form = new Form { Text = args[0], Width = 640, Height = 40 + 30 * Math.Max(1, list.Count), AutoScroll = true };
        for (int i = 0; i < list.Count; i++)
        {
            var row = ucConfigurationItem.CteateUcConfigurationItem(600, list[i], args[0], i);
            row.Top = i * 30;
            form.Controls.Add(row);
            Console.WriteLine(list[i].Name + " = " + row);
        }
        Application.Run(form);
        return 0;
    }
}
