using System.Runtime.CompilerServices;

namespace EvnoBex
{
    /// <summary>
    /// Holds the display texts for the system configuration screens, starting in English.
    /// </summary>
    public class MSConfigurationXML
    {
        /// <summary>
        /// NoInlining keeps this method as its own call frame. Each field goes by ref to
        /// Days.GetItem, which may overwrite it, and any field not overwritten stays English.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetLangValues()
        {
            // ConfigurationXMLText and TheSystemConfiguration both start as "The System
            // Configuration" but are separate fields fetched separately, so their translated texts
            // can differ.
            Days.GetItem(ref ConfigurationXMLText);
            Days.GetItem(ref ConfigureSoundFiles);
            Days.GetItem(ref ConfigureDisplayParameters);
            Days.GetItem(ref TheSystemConfiguration);
            Days.GetItem(ref Nameofstrategy);
            Days.GetItem(ref Soundfile);
            Days.GetItem(ref Texttosound);
            // MacrosChannel shows the literal placeholders %FEED% and %ALARM%. A translation
            // should keep those tokens unchanged so users still see the right macro names.
            Days.GetItem(ref MacrosChannel);
            Days.GetItem(ref Use);
            Days.GetItem(ref Determine);
            // This Cancel is this class's own field and does not share its text with
            // Cortex.Cancel.
            Days.GetItem(ref Cancel);
            Days.GetItem(ref Save);
            Days.GetItem(ref Delete);
            Days.GetItem(ref Equipmentnumber);
            Days.GetItem(ref OSDShow);
            Days.GetItem(ref Font);
            Days.GetItem(ref Color);
            Days.GetItem(ref XCoordinates);
            Days.GetItem(ref YCoordinates);
            Days.GetItem(ref Reduction);
            Days.GetItem(ref FullScreenConfiguration);
            Days.GetItem(ref IsShowExitTheFullScreenButton);
            Days.GetItem(ref InitializesTheSplitScreenCount);
            Days.GetItem(ref AlarmBox);
            Days.GetItem(ref AlarmVoiceMode);
            Days.GetItem(ref AlarmPauseReminderMode);
            Days.GetItem(ref AlarmScreenWaitingTimeInterval);
            Days.GetItem(ref AlarmInfoCount);
            Days.GetItem(ref GlobalFont);
            Days.GetItem(ref GlobalFontColor);
            Days.GetItem(ref GlobalBackgroundColor);
            Days.GetItem(ref TableFontColor);
            Days.GetItem(ref DeviceFontColor);
            Days.GetItem(ref FontColorOfYuntai);
            Days.GetItem(ref TableBackgroundColor);
            Days.GetItem(ref DeviceBackgroundColor);
            Days.GetItem(ref CradleHeadBackgroundColor);
            Days.GetItem(ref CradleHeadControlMs);
            Days.GetItem(ref VerifyTheRequiredPortsForTheServerIP);
            Days.GetItem(ref VideoFetchMode);
            Days.GetItem(ref ResourcePoolPath);
            Days.GetItem(ref Validation);
            Days.GetItem(ref IsValidation);
            Days.GetItem(ref ShowButton);
            Days.GetItem(ref NoShowButton);
            Days.GetItem(ref TheSolidLine);
            Days.GetItem(ref DottedLine);
            Days.GetItem(ref ActualTime);
            // WaitingForThe and TheAccumulationOf are unfinished phrases. The code that displays
            // them supplies whatever follows.
            Days.GetItem(ref WaitingForThe);
            Days.GetItem(ref TheAccumulationOf);
            Days.GetItem(ref CortexApiPullFlow);
            Days.GetItem(ref VCAViewerPullFlow);
            Days.GetItem(ref NoValidation);
        }
        
        /// <summary>
        /// "The System Configuration"
        /// </summary>
        public static string ConfigurationXMLText = "The System Configuration";
        
        /// <summary>
        /// "Configure Sound Files"
        /// </summary>
        public static string ConfigureSoundFiles = "Configure Sound Files";
        
        /// <summary>
        /// "Configure Display Parameters"
        /// </summary>
        public static string ConfigureDisplayParameters = "Configure Display Parameters";
        
        /// <summary>
        /// "The System Configuration"
        /// </summary>
        public static string TheSystemConfiguration = "The System Configuration";
        
        /// <summary>
        /// "Name of strategy"
        /// </summary>
        public static string Nameofstrategy = "Name of strategy";
        
        /// <summary>
        /// "Sound file"
        /// </summary>
        public static string Soundfile = "Sound file";
        
        /// <summary>
        /// "Text to sound"
        /// </summary>
        public static string Texttosound = "Text to sound";
        
        /// <summary>
        /// "Macros: channel name (%FEED%) ALARM name (%ALARM%)"
        /// </summary>
        public static string MacrosChannel = "Macros: channel name (%FEED%) ALARM name (%ALARM%)";
        
        /// <summary>
        /// "Use"
        /// </summary>
        public static string Use = "Use";
        
        /// <summary>
        /// "Determine"
        /// </summary>
        public static string Determine = "Determine";
        
        /// <summary>
        /// "Cancel"
        /// </summary>
        public static string Cancel = "Cancel";
        
        /// <summary>
        /// "Save"
        /// </summary>
        public static string Save = "Save";
        
        /// <summary>
        /// "Delete"
        /// </summary>
        public static string Delete = "Delete";
        
        /// <summary>
        /// "Equipment number"
        /// </summary>
        public static string Equipmentnumber = "Equipment number";
        
        /// <summary>
        /// "OSD Show"
        /// </summary>
        public static string OSDShow = "OSD Show";
        
        /// <summary>
        /// "Font"
        /// </summary>
        public static string Font = "Font";
        
        /// <summary>
        /// "Color"
        /// </summary>
        public static string Color = "Color";
        
        /// <summary>
        /// "X Coordinates"
        /// </summary>
        public static string XCoordinates = "X Coordinates";
        
        /// <summary>
        /// "Y Coordinates"
        /// </summary>
        public static string YCoordinates = "Y Coordinates";
        
        /// <summary>
        /// "Reduction"
        /// </summary>
        public static string Reduction = "Reduction";
        
        /// <summary>
        /// "Full screen configuration"
        /// </summary>
        public static string FullScreenConfiguration = "Full screen configuration";
        
        /// <summary>
        /// "Is ShowExit the full screen button"
        /// </summary>
        public static string IsShowExitTheFullScreenButton = "Is ShowExit the full screen button";
        
        /// <summary>
        /// "Initializes the split screen Count"
        /// </summary>
        public static string InitializesTheSplitScreenCount = "Initializes the split screen Count";
        
        /// <summary>
        /// "Alarm box"
        /// </summary>
        public static string AlarmBox = "Alarm box";
        
        /// <summary>
        /// "Alarm voice mode"
        /// </summary>
        public static string AlarmVoiceMode = "Alarm voice mode";
        
        /// <summary>
        /// "Alarm pause reminder mode"
        /// </summary>
        public static string AlarmPauseReminderMode = "Alarm pause reminder mode";
        
        /// <summary>
        /// "Alarm screen waiting time interval"
        /// </summary>
        public static string AlarmScreenWaitingTimeInterval = "Alarm screen waiting time interval";
        
        /// <summary>
        /// "Alarm info count"
        /// </summary>
        public static string AlarmInfoCount = "Alarm info count";
        
        /// <summary>
        /// "Global font"
        /// </summary>
        public static string GlobalFont = "Global font";
        
        /// <summary>
        /// "Global font color"
        /// </summary>
        public static string GlobalFontColor = "Global font color";
        
        /// <summary>
        /// "Global background color"
        /// </summary>
        public static string GlobalBackgroundColor = "Global background color";
        
        /// <summary>
        /// "Table font color"
        /// </summary>
        public static string TableFontColor = "Table font color";
        
        /// <summary>
        /// "Device font color"
        /// </summary>
        public static string DeviceFontColor = "Device font color";
        
        /// <summary>
        /// "Font color of yuntai"
        /// </summary>
        public static string FontColorOfYuntai = "Font color of yuntai";
        
        /// <summary>
        /// "Table background color"
        /// </summary>
        public static string TableBackgroundColor = "Table background color";
        
        /// <summary>
        /// "Device background color"
        /// </summary>
        public static string DeviceBackgroundColor = "Device background color";
        
        /// <summary>
        /// "Cradle head background color"
        /// </summary>
        public static string CradleHeadBackgroundColor = "Cradle head background color";
        
        /// <summary>
        /// "Cradle head control (ms)"
        /// </summary>
        public static string CradleHeadControlMs = "Cradle head control (ms)";
        
        /// <summary>
        /// "Verify the required ports for the server IP"
        /// </summary>
        public static string VerifyTheRequiredPortsForTheServerIP = "Verify the required ports for the server IP";
        
        /// <summary>
        /// "Video fetch mode"
        /// </summary>
        public static string VideoFetchMode = "Video fetch mode";
        
        /// <summary>
        /// "Resource pool path"
        /// </summary>
        public static string ResourcePoolPath = "Resource pool path";
        
        /// <summary>
        /// "Validation"
        /// </summary>
        public static string Validation = "Validation";
        
        /// <summary>
        /// "Is Validation"
        /// </summary>
        public static string IsValidation = "Is Validation";
        
        /// <summary>
        /// "Show Button"
        /// </summary>
        public static string ShowButton = "Show Button";
        
        /// <summary>
        /// "No Show Button"
        /// </summary>
        public static string NoShowButton = "No Show Button";
        
        /// <summary>
        /// "The Solid Line"
        /// </summary>
        public static string TheSolidLine = "The Solid Line";
        
        /// <summary>
        /// "Dotted Line"
        /// </summary>
        public static string DottedLine = "Dotted Line";
        
        /// <summary>
        /// "Actual Time"
        /// </summary>
        public static string ActualTime = "Actual Time";
        
        /// <summary>
        /// "Waiting For The"
        /// </summary>
        public static string WaitingForThe = "Waiting For The";
        
        /// <summary>
        /// "The Accumulation Of"
        /// </summary>
        public static string TheAccumulationOf = "The Accumulation Of";
        
        /// <summary>
        /// "CortexApi Pull Flow"
        /// </summary>
        public static string CortexApiPullFlow = "CortexApi Pull Flow";
        
        /// <summary>
        /// "VCAViewer Pull Flow"
        /// </summary>
        public static string VCAViewerPullFlow = "VCAViewer Pull Flow";
        
        /// <summary>
        /// "No Validation"
        /// </summary>
        public static string NoValidation = "No Validation";
    }
}
