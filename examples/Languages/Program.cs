using System;
using EvnoBex;
using LorbeDex;

// Example for part 003: loads the text tables in the culture given (zh-CN ships), or in English
// without one. The culture and the working directory (where zh-CN.ini lies) are set in the registry.
// Usage: Languages.exe [culture]
static class Program
{
    static void Print(string when)
    {
        Console.WriteLine(when + ": " + Cortex.LogIn + " | " + Cortex.Camera + " | " + ReporterManagerApplication.UserName
            + " | " + ReporterManagerApplication.UserNameOnly + " | " + MSConfigurationXML.Cancel + " | " + Cortex.Cancel);
    }

    static int Main(string[] args)
    {
        MU.SetValueInMateRegistery(MU.REG_WORKING_DIRECTORY, AppDomain.CurrentDomain.BaseDirectory);
        MU.SetValueInMateRegistery(MU.REG_CULTURE_INFO, args.Length > 0 ? args[0] : string.Empty);
        Print("before");
        Cortex.GetLangValues();
        ReporterManagerApplication.GetLangValues();
        MSConfigurationXML.GetLangValues();
        Print("after");
        return 0;
    }
}
