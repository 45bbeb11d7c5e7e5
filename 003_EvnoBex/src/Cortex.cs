using System;
using System.Runtime.CompilerServices;

namespace EvnoBex
{
    
    
    /// <summary>
    /// Holds the main viewer's display texts as public static fields, each starting with its
    /// English text. Every field is writable, so any code can replace a text at run time. Callers
    /// read the field each time they need it, so they see whatever text is there at that moment.
    /// </summary>
    public class Cortex
    {
        /// <summary>
        /// NoInlining keeps this method as its own call frame rather than letting the JIT fold it
        /// into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetLangValues()
        {
            // Each field is passed by ref so Days.GetItem can overwrite it in place. Static
            // initializers run before the first static method call, so the English text is already
            // in the field when it is passed. Any text GetItem leaves alone stays English.
            Days.GetItem(ref LogIn);
            // Each GetItem call handles one field on its own. The order only sets the sequence of
            // calls and does not tie one text to another.
            Days.GetItem(ref ChangeCredetentialsAccount);
            Days.GetItem(ref ChangeUserAccount);
            Days.GetItem(ref Camera);
            // Not every field in this class is passed here. Get_Single_Frame, PTZ_Control,
            // Set_VideoSource, Delete_VideoSource, Get_System_Information, NotFound,
            // MapListFailed, Results, Criteria, FileIsAlreadyExist and LoginFailed never go
            // through this method. This method never changes them, so they keep their English
            // text.
            Days.GetItem(ref Alarm_Type);
            Days.GetItem(ref Alarms);
            Days.GetItem(ref Connected);
            Days.GetItem(ref Date);
            Days.GetItem(ref Disconnected);
            Days.GetItem(ref End_Time);
            Days.GetItem(ref EventNumber);
            Days.GetItem(ref Rule);
            Days.GetItem(ref Location);
            Days.GetItem(ref Replay_Info);
            Days.GetItem(ref Start_Time);
            // System_Name and DeviceName both start as "Device Name" but are separate fields, each
            // fetched with its own call. They can end up with different texts.
            Days.GetItem(ref System_Name);
            Days.GetItem(ref Ack_All_ALarm);
            Days.GetItem(ref Show_Hide_Layout);
            Days.GetItem(ref Show_Layout);
            Days.GetItem(ref Hide_Layout);
            Days.GetItem(ref Start_Demo_File);
            Days.GetItem(ref Start_Live_Video);
            Days.GetItem(ref Stop_Live_Video);
            Days.GetItem(ref Play);
            Days.GetItem(ref Pause);
            Days.GetItem(ref SetManagerIp);
            Days.GetItem(ref Mapping);
            Days.GetItem(ref NodeInfo);
            // RunningManager2, RunningScanner2 and RunningManager5 end in "in" with no value after
            // it. The value shown with them has to be added by the code that displays them.
            Days.GetItem(ref RunningManager1);
            Days.GetItem(ref RunningManager2);
            Days.GetItem(ref RunningScanner1);
            Days.GetItem(ref RunningScanner2);
            // RunningManager4 holds a label for a server return code, without the code itself.
            Days.GetItem(ref RunningManager3);
            Days.GetItem(ref RunningManager4);
            Days.GetItem(ref RunningManager5);
            Days.GetItem(ref RunningManager6);
            Days.GetItem(ref ScannerListSuccess);
            Days.GetItem(ref ScannerListReturn);
            // OneScreen and TwoScreen already include their parentheses, so a caller adding them
            // again would show doubled brackets.
            Days.GetItem(ref OneScreen);
            Days.GetItem(ref TwoScreen);
            Days.GetItem(ref VideoSource);
            Days.GetItem(ref CortexSearcher);
            Days.GetItem(ref UserName);
            Days.GetItem(ref Password);
            Days.GetItem(ref AutoLogin);
            Days.GetItem(ref SwitchCameraOnAlarm);
            Days.GetItem(ref ManagerIPChanged);
            Days.GetItem(ref ResetOutCounters);
            Days.GetItem(ref ResetInCounters);
            Days.GetItem(ref InCount);
            Days.GetItem(ref OutCount);
            Days.GetItem(ref LastDay);
            Days.GetItem(ref LastHour);
            Days.GetItem(ref In);
            Days.GetItem(ref Out);
            Days.GetItem(ref Add_New_File);
            Days.GetItem(ref Build);
            // Files and FilesRoot both start as "Files" but are fetched separately, so a
            // translation may give them different texts.
            Days.GetItem(ref Files);
            Days.GetItem(ref FileDoesNotExist);
            Days.GetItem(ref CortexServerIPAddress);
            Days.GetItem(ref EventNo);
            Days.GetItem(ref OfType);
            Days.GetItem(ref UnknownAlarm);
            Days.GetItem(ref CortexViewerHelp);
            Days.GetItem(ref PleaseCloseAllToolsBeforeClosingCV);
            Days.GetItem(ref PleaseCloseAllToolsBeforeLogIn);
            Days.GetItem(ref PleaseCloseAllApplicationssBeforeLogIn);
            Days.GetItem(ref FilesRoot);
            Days.GetItem(ref CamerasView);
            Days.GetItem(ref OneCameraView);
            Days.GetItem(ref QuadView);
            Days.GetItem(ref TreeView);
            Days.GetItem(ref FrameRate);
            Days.GetItem(ref FPS);
            Days.GetItem(ref InvalidIP);
            Days.GetItem(ref StartListeningSession);
            Days.GetItem(ref StartSpeakSession);
            Days.GetItem(ref StopListeningSession);
            Days.GetItem(ref StopSpeakSession);
            Days.GetItem(ref AckAlarm);
            Days.GetItem(ref Cameras);
            Days.GetItem(ref IOInputs);
            Days.GetItem(ref IOOutputs);
            Days.GetItem(ref SessionIsAlreadyOpened);
            Days.GetItem(ref StopSessionFailed);
            Days.GetItem(ref OpenSessionFailed);
            Days.GetItem(ref StopVideo);
            Days.GetItem(ref NoVideo);
            Days.GetItem(ref ActivateRelay);
            Days.GetItem(ref Relay);
            Days.GetItem(ref DeactivateRelay);
            Days.GetItem(ref DeactivateRelayFailed);
            Days.GetItem(ref ActivateRelayFailed);
            Days.GetItem(ref ResetCountersFailed);
            Days.GetItem(ref CurrentSystem);
            Days.GetItem(ref SetVideoOverlayFailedOf);
            // OK and Cancel here are separate from MSConfigurationXML.Cancel. Translating one
            // leaves the others as they are.
            Days.GetItem(ref OK);
            Days.GetItem(ref Cancel);
            Days.GetItem(ref InsertWANIPOnFirstTime);
            Days.GetItem(ref InsertWANIPOnWANDeviceConnected);
            Days.GetItem(ref ViewerWANIPAddress);
            Days.GetItem(ref SetWANIPFailed);
            Days.GetItem(ref SaveCountingInformation);
            Days.GetItem(ref UpdateStatisticInformation);
            Days.GetItem(ref DialogIsAlreadyOpened);
            Days.GetItem(ref AutoLoginFailed);
            Days.GetItem(ref ChangeToSingleMachine);
            Days.GetItem(ref ChangeToMultipleMachine);
            Days.GetItem(ref SingleMachineViewer);
            Days.GetItem(ref SetViewerWANIPAddress);
            Days.GetItem(ref CortexViewer);
            Days.GetItem(ref DeviceName);
            Days.GetItem(ref DeviceIp);
            Days.GetItem(ref CustomerNumber);
            Days.GetItem(ref LastTimeStamp);
            Days.GetItem(ref CurrentStatus);
            Days.GetItem(ref EnableRelayOutputForSystemEvents);
            Days.GetItem(ref CurrentTime);
            Days.GetItem(ref MapListSuccess);
            Days.GetItem(ref ClosingApplicationPleaseWait);
            Days.GetItem(ref NOTICE);
            Days.GetItem(ref MSFScheduleContradictionWasFound);
            Days.GetItem(ref Contradiction);
            Days.GetItem(ref SelectFolderEnterFileNameRecording);
            Days.GetItem(ref StartRecording);
            Days.GetItem(ref StopRecording);
            Days.GetItem(ref StartRecordingFullFrame);
            Days.GetItem(ref ApplicationRestartingCriticalError);
            Days.GetItem(ref TheAlarmStrategy);
            // These four texts (the running-instance notice, close-instance, continue and cancel
            // lines) are pieces of one message. Each is translated on its own, so the pieces must
            // still read correctly when joined together.
            Days.GetItem(ref ThereIsAlreadyACortexViewerInstanceRunningOnThisComputer);
            Days.GetItem(ref CloseTheInstance);
            Days.GetItem(ref ThenClickOkToContinue);
            Days.GetItem(ref OrClickTheCancelButtonToAbortTheCreationOfThisCortexViewerInstance);
            Days.GetItem(ref ErrorReadingConfigurationFile);
            Days.GetItem(ref PleaseSelectTheSoundFileOrFillInTheConvertSoundFileInformation);
            Days.GetItem(ref PleaseAddTheSoundFile);
            Days.GetItem(ref ConfigurationSoundFileInitializationFailed);
            Days.GetItem(ref SaveSuccess);
            Days.GetItem(ref SaveFailed);
            Days.GetItem(ref ConfigurationFailed);
            Days.GetItem(ref Prompt);
            Days.GetItem(ref ItIsNotRecommendedToUseAFontLargerThan16);
            Days.GetItem(ref PleaseSelectTheSoundFile);
            Days.GetItem(ref TheFileDoesNotExistAndIsNotAutomaticallyGenerated);
            Days.GetItem(ref AudioGenerated);
            Days.GetItem(ref ConversionFailure);
            Days.GetItem(ref GenerateSuccess);
            Days.GetItem(ref PlayAudioFailed);
            Days.GetItem(ref PleaseFillInThePhoneticTextToBeGenerated);
            Days.GetItem(ref IncorrectFormatCannotContainWav);
            Days.GetItem(ref RestoreSystemSettings);
            Days.GetItem(ref DetermineTheReduction);
            Days.GetItem(ref TheSystemConfigurationWasRestoredSuccessfully);
            Days.GetItem(ref AddASuccess);
            Days.GetItem(ref YouCanJump);
            Days.GetItem(ref Error);
            Days.GetItem(ref PolicyFileNotFoundActivationPolicyFailed);
            Days.GetItem(ref Screenshots);
            Days.GetItem(ref YuntaiControl);
            Days.GetItem(ref OrganizeADefence);
            Days.GetItem(ref WithdrawAGarrison);
            Days.GetItem(ref StartPreview);
            Days.GetItem(ref StopPreview);
            Days.GetItem(ref ObtainAnalysisEquipmentInformation);
            Days.GetItem(ref SaveTheVideoSourceInformation);
            Days.GetItem(ref SetTheVideoSource);
            Days.GetItem(ref DeleteTheVideoSource);
            Days.GetItem(ref ActivationPolicyFailed);
            Days.GetItem(ref Warning);
            Days.GetItem(ref theLastStrategyWasSuccessfullyActivated);
            Days.GetItem(ref policyFiles);
            Days.GetItem(ref Find);
            Days.GetItem(ref ThePolicyFileWasNotFoundYouDoNotNeedToDisableThePolicy);
            Days.GetItem(ref DisablePolicySuccessful);
            Days.GetItem(ref DeleteFailed);
            Days.GetItem(ref SuccessfullyDelete);
            Days.GetItem(ref ThereIsCurrentlyNoWindowForPreview);
            Days.GetItem(ref TheDeviceInformationIsMissingAndCannotBePreviewed);
            Days.GetItem(ref FullScreenFailure);
            Days.GetItem(ref FailureToExitFullScreen);
            Days.GetItem(ref ConfirmTheFailure);
            Days.GetItem(ref TheReturnValue);
            Days.GetItem(ref TheExistingAlarmConfirmationHasBeenCompletedIsTheNewAlarmConfirmationLabelObtained);
            Days.GetItem(ref AddFailure);
            Days.GetItem(ref AddSuccess);
            Days.GetItem(ref FailedToSetVideoSource);
            Days.GetItem(ref FailedToGetThePictureClickingAgainBringsUpTheNextItem);
            Days.GetItem(ref ThereIsNoLatestAlarm);
            // ThereAreOnly is an unfinished phrase, and the code that displays it supplies the
            // rest.
            Days.GetItem(ref ThereAreOnly);
            Days.GetItem(ref ErrorSettingCameraName);
            Days.GetItem(ref UnconnectedServer);
            Days.GetItem(ref PleaseSelectTheOnlineDevice);
            Days.GetItem(ref PleaseSelectEquipment);
            Days.GetItem(ref ActivationPolicySuccessful);
        }
        
        /// <summary>
        /// "Camera"
        /// </summary>
        public static string Camera = "Camera";
        
        /// <summary>
        /// "Alarms"
        /// </summary>
        public static string Alarms = "Alarms";
        
        /// <summary>
        /// "Acknowledge Alarm"
        /// </summary>
        public static string AckAlarm = "Acknowledge Alarm";
        
        /// <summary>
        /// "Connected"
        /// </summary>
        public static string Connected = "Connected";
        
        /// <summary>
        /// "Disconnected"
        /// </summary>
        public static string Disconnected = "Disconnected";
        
        /// <summary>
        /// "Mapping"
        /// </summary>
        public static string Mapping = "Mapping";
        
        /// <summary>
        /// "Event #"
        /// </summary>
        public static string EventNumber = "Event #";
        
        /// <summary>
        /// "The Alarm Strategy"
        /// </summary>
        public static string TheAlarmStrategy = "The Alarm Strategy";
        
        /// <summary>
        /// "Rule"
        /// </summary>
        public static string Rule = "Rule";
        
        /// <summary>
        /// "Device Name"
        /// </summary>
        public static string System_Name = "Device Name";
        
        /// <summary>
        /// "Date"
        /// </summary>
        public static string Date = "Date";
        
        /// <summary>
        /// "Start Time"
        /// </summary>
        public static string Start_Time = "Start Time";
        
        /// <summary>
        /// "End Time"
        /// </summary>
        public static string End_Time = "End Time";
        
        /// <summary>
        /// "Location"
        /// </summary>
        public static string Location = "Location";
        
        /// <summary>
        /// "Alarm Type"
        /// </summary>
        public static string Alarm_Type = "Alarm Type";
        
        /// <summary>
        /// "Replay Info"
        /// </summary>
        public static string Replay_Info = "Replay Info";
        
        /// <summary>
        /// "Start Live Video"
        /// </summary>
        public static string Start_Live_Video = "Start Live Video";
        
        /// <summary>
        /// "Stop Live Video"
        /// </summary>
        public static string Stop_Live_Video = "Stop Live Video";
        
        /// <summary>
        /// "Get Single Frame"
        /// </summary>
        public static string Get_Single_Frame = "Get Single Frame";
        
        /// <summary>
        /// "PTZ Control"
        /// </summary>
        public static string PTZ_Control = "PTZ Control";
        
        /// <summary>
        /// "Set VideoSource"
        /// </summary>
        public static string Set_VideoSource = "Set VideoSource";
        
        /// <summary>
        /// "Delete VideoSource"
        /// </summary>
        public static string Delete_VideoSource = "Delete VideoSource";
        
        /// <summary>
        /// "Show/Hide Overlay"
        /// </summary>
        public static string Show_Hide_Layout = "Show/Hide Overlay";
        
        /// <summary>
        /// "Hide Overlay"
        /// </summary>
        public static string Hide_Layout = "Hide Overlay";
        
        /// <summary>
        /// "Show Overlay"
        /// </summary>
        public static string Show_Layout = "Show Overlay";
        
        /// <summary>
        /// "Start Demo File"
        /// </summary>
        public static string Start_Demo_File = "Start Demo File";
        
        /// <summary>
        /// "Acknowledge All Alarms"
        /// </summary>
        public static string Ack_All_ALarm = "Acknowledge All Alarms";
        
        /// <summary>
        /// "Get System Information"
        /// </summary>
        public static string Get_System_Information = "Get System Information";
        
        /// <summary>
        /// "Play"
        /// </summary>
        public static string Play = "Play";
        
        /// <summary>
        /// "Pause"
        /// </summary>
        public static string Pause = "Pause";
        
        /// <summary>
        /// "Set Server IP Address"
        /// </summary>
        public static string SetManagerIp = "Set Server IP Address";
        
        /// <summary>
        /// "Node Info :"
        /// </summary>
        public static string NodeInfo = "Node Info :";
        
        /// <summary>
        /// "Server is running. Please wait..."
        /// </summary>
        public static string RunningManager1 = "Server is running. Please wait...";
        
        /// <summary>
        /// "Start Server in"
        /// </summary>
        public static string RunningManager2 = "Start Server in";
        
        /// <summary>
        /// "Scanner is running. Please wait..."
        /// </summary>
        public static string RunningScanner1 = "Scanner is running. Please wait...";
        
        /// <summary>
        /// "Start Scanner in"
        /// </summary>
        public static string RunningScanner2 = "Start Scanner in";
        
        /// <summary>
        /// "Connecting to server. Please wait..."
        /// </summary>
        public static string RunningManager3 = "Connecting to server. Please wait...";
        
        /// <summary>
        /// "Server's return code"
        /// </summary>
        public static string RunningManager4 = "Server\'s return code";
        
        /// <summary>
        /// "Connecting to server in"
        /// </summary>
        public static string RunningManager5 = "Connecting to server in";
        
        /// <summary>
        /// "Connected to server"
        /// </summary>
        public static string RunningManager6 = "Connected to server";
        
        /// <summary>
        /// "Not found"
        /// </summary>
        public static string NotFound = "Not found";
        
        /// <summary>
        /// "Scanner list return"
        /// </summary>
        public static string ScannerListReturn = "Scanner list return";
        
        /// <summary>
        /// "Scanner list Success"
        /// </summary>
        public static string ScannerListSuccess = "Scanner list Success";
        
        /// <summary>
        /// "Current Time"
        /// </summary>
        public static string CurrentTime = "Current Time";
        
        /// <summary>
        /// "Device Name"
        /// </summary>
        public static string DeviceName = "Device Name";
        
        /// <summary>
        /// "Device IP"
        /// </summary>
        public static string DeviceIp = "Device IP";
        
        /// <summary>
        /// "Last Time Stamp"
        /// </summary>
        public static string LastTimeStamp = "Last Time Stamp";
        
        /// <summary>
        /// "Frame Rate"
        /// </summary>
        public static string FrameRate = "Frame Rate";
        
        /// <summary>
        /// "FPS"
        /// </summary>
        public static string FPS = "FPS";
        
        /// <summary>
        /// "Device ID"
        /// </summary>
        public static string CustomerNumber = "Device ID";
        
        /// <summary>
        /// "Current status"
        /// </summary>
        public static string CurrentStatus = "Current status";
        
        /// <summary>
        /// "Map list failed"
        /// </summary>
        public static string MapListFailed = "Map list failed";
        
        /// <summary>
        /// "Map list success"
        /// </summary>
        public static string MapListSuccess = "Map list success";
        
        /// <summary>
        /// "(One Screen)"
        /// </summary>
        public static string OneScreen = "(One Screen)";
        
        /// <summary>
        /// "(Two Screen)"
        /// </summary>
        public static string TwoScreen = "(Two Screen)";
        
        /// <summary>
        /// "Video Source"
        /// </summary>
        public static string VideoSource = "Video Source";
        
        /// <summary>
        /// "Cortex Searcher"
        /// </summary>
        public static string CortexSearcher = "Cortex Searcher";
        
        /// <summary>
        /// "Change User Account"
        /// </summary>
        public static string ChangeUserAccount = "Change User Account";
        
        /// <summary>
        /// "Change Credential's Account"
        /// </summary>
        public static string ChangeCredetentialsAccount = "Change Credential\'s Account";
        
        /// <summary>
        /// "Log In"
        /// </summary>
        public static string LogIn = "Log In";
        
        /// <summary>
        /// "User Name"
        /// </summary>
        public static string UserName = "User Name";
        
        /// <summary>
        /// "Password"
        /// </summary>
        public static string Password = "Password";
        
        /// <summary>
        /// "Auto Login"
        /// </summary>
        public static string AutoLogin = "Auto Login";
        
        /// <summary>
        /// "Switch Camera on Alarm"
        /// </summary>
        public static string SwitchCameraOnAlarm = "Switch Camera on Alarm";
        
        /// <summary>
        /// "Server IP changed, please restart the application"
        /// </summary>
        public static string ManagerIPChanged = "Server IP changed, please restart the application";
        
        /// <summary>
        /// "Reset In Counters"
        /// </summary>
        public static string ResetInCounters = "Reset In Counters";
        
        /// <summary>
        /// "Reset Out Counters"
        /// </summary>
        public static string ResetOutCounters = "Reset Out Counters";
        
        /// <summary>
        /// "In Count:"
        /// </summary>
        public static string InCount = "In Count:";
        
        /// <summary>
        /// "Out Count:"
        /// </summary>
        public static string OutCount = "Out Count:";
        
        /// <summary>
        /// "Last Day"
        /// </summary>
        public static string LastDay = "Last Day";
        
        /// <summary>
        /// "Last Hour"
        /// </summary>
        public static string LastHour = "Last Hour";
        
        /// <summary>
        /// "In"
        /// </summary>
        public static string In = "In";
        
        /// <summary>
        /// "Out"
        /// </summary>
        public static string Out = "Out";
        
        /// <summary>
        /// "Results:"
        /// </summary>
        public static string Results = "Results:";
        
        /// <summary>
        /// "Criteria:"
        /// </summary>
        public static string Criteria = "Criteria:";
        
        /// <summary>
        /// "Add New File"
        /// </summary>
        public static string Add_New_File = "Add New File";
        
        /// <summary>
        /// "File already exists"
        /// </summary>
        public static string FileIsAlreadyExist = "File already exists";
        
        /// <summary>
        /// "VCA Viewer"
        /// </summary>
        public static string CortexViewer = "VCA Viewer";
        
        /// <summary>
        /// "Build"
        /// </summary>
        public static string Build = "Build";
        
        /// <summary>
        /// "Files"
        /// </summary>
        public static string Files = "Files";
        
        /// <summary>
        /// "File does not exist"
        /// </summary>
        public static string FileDoesNotExist = "File does not exist";
        
        /// <summary>
        /// "Cortex Server's IP"
        /// </summary>
        public static string CortexServerIPAddress = "Cortex Server\'s IP";
        
        /// <summary>
        /// "Event No."
        /// </summary>
        public static string EventNo = "Event No.";
        
        /// <summary>
        /// "Of Type"
        /// </summary>
        public static string OfType = "Of Type";
        
        /// <summary>
        /// "Unknown Alarm"
        /// </summary>
        public static string UnknownAlarm = "Unknown Alarm";
        
        /// <summary>
        /// "VCA Viewer Help"
        /// </summary>
        public static string CortexViewerHelp = "VCA Viewer Help";
        
        /// <summary>
        /// "Please close all tools before closing Cortex Viewer"
        /// </summary>
        public static string PleaseCloseAllToolsBeforeClosingCV = "Please close all tools before closing Cortex Viewer";
        
        /// <summary>
        /// "Please close all tools before logging in as a different user"
        /// </summary>
        public static string PleaseCloseAllToolsBeforeLogIn = "Please close all tools before logging in as a different user";
        
        /// <summary>
        /// "Please close all applications before logging in as a different user"
        /// </summary>
        public static string PleaseCloseAllApplicationssBeforeLogIn = "Please close all applications before logging in as a different user";
        
        /// <summary>
        /// "Files"
        /// </summary>
        public static string FilesRoot = "Files";
        
        /// <summary>
        /// "Cameras View"
        /// </summary>
        public static string CamerasView = "Cameras View";
        
        /// <summary>
        /// "One Camera View"
        /// </summary>
        public static string OneCameraView = "One Camera View";
        
        /// <summary>
        /// "Quad View"
        /// </summary>
        public static string QuadView = "Quad View";
        
        /// <summary>
        /// "Tree View"
        /// </summary>
        public static string TreeView = "Tree View";
        
        /// <summary>
        /// "The IP is invalid"
        /// </summary>
        public static string InvalidIP = "The IP is invalid";
        
        /// <summary>
        /// "Start Listening Session to Device's Microphone"
        /// </summary>
        public static string StartListeningSession = "Start Listening Session to Device\'s Microphone";
        
        /// <summary>
        /// "Stop Listening Session to Device's Microphone"
        /// </summary>
        public static string StopListeningSession = "Stop Listening Session to Device\'s Microphone";
        
        /// <summary>
        /// "Start Speak Session to Device's Speaker"
        /// </summary>
        public static string StartSpeakSession = "Start Speak Session to Device\'s Speaker";
        
        /// <summary>
        /// "Stop Speak Session to Device's Speaker"
        /// </summary>
        public static string StopSpeakSession = "Stop Speak Session to Device\'s Speaker";
        
        /// <summary>
        /// "Cameras"
        /// </summary>
        public static string Cameras = "Cameras";
        
        /// <summary>
        /// "IO Inputs"
        /// </summary>
        public static string IOInputs = "IO Inputs";
        
        /// <summary>
        /// "IO Outputs"
        /// </summary>
        public static string IOOutputs = "IO Outputs";
        
        /// <summary>
        /// "One Audio Session is already open. Close the opened Session before trying to open a new one"
        /// </summary>
        public static string SessionIsAlreadyOpened = "One Audio Session is already open. Close the opened Session before trying to open a new one";
        
        /// <summary>
        /// "Stop Audio Session Failed"
        /// </summary>
        public static string StopSessionFailed = "Stop Audio Session Failed";
        
        /// <summary>
        /// "Open Audio Session Failed"
        /// </summary>
        public static string OpenSessionFailed = "Open Audio Session Failed";
        
        /// <summary>
        /// "Stop Video"
        /// </summary>
        public static string StopVideo = "Stop Video";
        
        /// <summary>
        /// "No Video"
        /// </summary>
        public static string NoVideo = "No Video";
        
        /// <summary>
        /// "Activate Relay"
        /// </summary>
        public static string ActivateRelay = "Activate Relay";
        
        /// <summary>
        /// "Relay"
        /// </summary>
        public static string Relay = "Relay";
        
        /// <summary>
        /// "Deactivate Relay"
        /// </summary>
        public static string DeactivateRelay = "Deactivate Relay";
        
        /// <summary>
        /// "Deactivate Relay Failed"
        /// </summary>
        public static string DeactivateRelayFailed = "Deactivate Relay Failed";
        
        /// <summary>
        /// "Activate Relay Failed"
        /// </summary>
        public static string ActivateRelayFailed = "Activate Relay Failed";
        
        /// <summary>
        /// "Reset counters Failed"
        /// </summary>
        public static string ResetCountersFailed = "Reset counters Failed";
        
        /// <summary>
        /// "Current System"
        /// </summary>
        public static string CurrentSystem = "Current System";
        
        /// <summary>
        /// "Set Video Overlay Failed"
        /// </summary>
        public static string SetVideoOverlayFailedOf = "Set Video Overlay Failed";
        
        /// <summary>
        /// "OK"
        /// </summary>
        public static string OK = "OK";
        
        /// <summary>
        /// "Cancel"
        /// </summary>
        public static string Cancel = "Cancel";
        
        /// <summary>
        /// "Please Insert the Viewer's WAN IP to enable a WAN connection. Press Cancel to ignore"
        /// </summary>
        public static string InsertWANIPOnFirstTime = "Please Insert the Viewer\'s WAN IP to enable a WAN connection. Press Cancel to ignore";
        
        /// <summary>
        /// "A New Device is trying to connect via a WAN. Please Insert the Viewer's WAN IP to enable this connection or press Cancel to ignore"
        /// </summary>
        public static string InsertWANIPOnWANDeviceConnected = "A New Device is trying to connect via a WAN. Please Insert the Viewer\'s WAN IP to enable this connection or press Cancel to ignore";
        
        /// <summary>
        /// "Viewer's WAN IP Address"
        /// </summary>
        public static string ViewerWANIPAddress = "Viewer\'s WAN IP Address";
        
        /// <summary>
        /// "Set WAN IP Failed"
        /// </summary>
        public static string SetWANIPFailed = "Set WAN IP Failed";
        
        /// <summary>
        /// "Save Counting Information"
        /// </summary>
        public static string SaveCountingInformation = "Save Counting Information";
        
        /// <summary>
        /// "Update Statistical Information:"
        /// </summary>
        public static string UpdateStatisticInformation = "Update Statistical Information:";
        
        /// <summary>
        /// "The Dialog Is Already Opened"
        /// </summary>
        public static string DialogIsAlreadyOpened = "The Dialog Is Already Opened";
        
        /// <summary>
        /// "Automatic login failed, Please login manually"
        /// </summary>
        public static string AutoLoginFailed = "Automatic login failed, Please login manually";
        
        /// <summary>
        /// "Login failed"
        /// </summary>
        public static string LoginFailed = "Login failed";
        
        /// <summary>
        /// "Are you sure you want to set this Cortex Viewer to Single Machine mode? Note: The Application will reset automatically."
        /// </summary>
        public static string ChangeToSingleMachine = "Are you sure you want to set this Cortex Viewer to Single Machine mode? Note: The Application will reset automatically.";
        
        /// <summary>
        /// "Are you sure you want to set this Cortex Viewer to Multiple Machine mode? Note: The Application will reset automatically."
        /// </summary>
        public static string ChangeToMultipleMachine = "Are you sure you want to set this Cortex Viewer to Multiple Machine mode? Note: The Application will reset automatically.";
        
        /// <summary>
        /// "Single Machine Viewer"
        /// </summary>
        public static string SingleMachineViewer = "Single Machine Viewer";
        
        /// <summary>
        /// "Set Viewer WAN IP Address"
        /// </summary>
        public static string SetViewerWANIPAddress = "Set Viewer WAN IP Address";
        
        /// <summary>
        /// "Enable Relay Output For Events"
        /// </summary>
        public static string EnableRelayOutputForSystemEvents = "Enable Relay Output For Events";
        
        /// <summary>
        /// "Closing Application, Please Wait"
        /// </summary>
        public static string ClosingApplicationPleaseWait = "Closing Application, Please Wait";
        
        /// <summary>
        /// "NOTICE"
        /// </summary>
        public static string NOTICE = "NOTICE";
        
        /// <summary>
        /// "MSF Schedule contradiction was found:"
        /// </summary>
        public static string MSFScheduleContradictionWasFound = "MSF Schedule contradiction was found:";
        
        /// <summary>
        /// "Contradiction"
        /// </summary>
        public static string Contradiction = "Contradiction";
        
        /// <summary>
        /// "Select a folder and enter a file name for recording"
        /// </summary>
        public static string SelectFolderEnterFileNameRecording = "Select a folder and enter a file name for recording";
        
        /// <summary>
        /// "Start Recording"
        /// </summary>
        public static string StartRecording = "Start Recording";
        
        /// <summary>
        /// "Stop Recording"
        /// </summary>
        public static string StopRecording = "Stop Recording";
        
        /// <summary>
        /// "Start Recording Full Frame"
        /// </summary>
        public static string StartRecordingFullFrame = "Start Recording Full Frame";
        
        /// <summary>
        /// "Application is restarting too often. There is a persistent problem in your environment. Consult a system administrator or restart computer. Exiting application."
        /// </summary>
        public static string ApplicationRestartingCriticalError = "Application is restarting too often. There is a persistent problem in your environment. Consult a system administrator or restart computer. Exiting application.";
        
        /// <summary>
        /// "There is already a CortexViewer instance running on this computer"
        /// </summary>
        public static string ThereIsAlreadyACortexViewerInstanceRunningOnThisComputer = "There is already a CortexViewer instance running on this computer";
        
        /// <summary>
        /// "Close the instance"
        /// </summary>
        public static string CloseTheInstance = "Close the instance";
        
        /// <summary>
        /// "Then click ok to continue"
        /// </summary>
        public static string ThenClickOkToContinue = "Then click ok to continue";
        
        /// <summary>
        /// "or click the cancel button to abort the creation of this CortexViewer instance"
        /// </summary>
        public static string OrClickTheCancelButtonToAbortTheCreationOfThisCortexViewerInstance = "or click the cancel button to abort the creation of this CortexViewer instance";
        
        /// <summary>
        /// "Error reading configuration file"
        /// </summary>
        public static string ErrorReadingConfigurationFile = "Error reading configuration file";
        
        /// <summary>
        /// "Please select the sound file or fill in the convert sound file information!"
        /// </summary>
        public static string PleaseSelectTheSoundFileOrFillInTheConvertSoundFileInformation = "Please select the sound file or fill in the convert sound file information!";
        
        /// <summary>
        /// "Please add the sound file"
        /// </summary>
        public static string PleaseAddTheSoundFile = "Please add the sound file";
        
        /// <summary>
        /// "Configuration sound file initialization failed"
        /// </summary>
        public static string ConfigurationSoundFileInitializationFailed = "Configuration sound file initialization failed";
        
        /// <summary>
        /// "Save success"
        /// </summary>
        public static string SaveSuccess = "Save success";
        
        /// <summary>
        /// "Save failed"
        /// </summary>
        public static string SaveFailed = "Save failed";
        
        /// <summary>
        /// "Configuration failed"
        /// </summary>
        public static string ConfigurationFailed = "Configuration failed";
        
        /// <summary>
        /// "Prompt"
        /// </summary>
        public static string Prompt = "Prompt";
        
        /// <summary>
        /// "It is not recommended to use a font larger than 16"
        /// </summary>
        public static string ItIsNotRecommendedToUseAFontLargerThan16 = "It is not recommended to use a font larger than 16";
        
        /// <summary>
        /// "Please select the sound file"
        /// </summary>
        public static string PleaseSelectTheSoundFile = "Please select the sound file";
        
        /// <summary>
        /// "The file does not exist and is not automatically generated"
        /// </summary>
        public static string TheFileDoesNotExistAndIsNotAutomaticallyGenerated = "The file does not exist and is not automatically generated";
        
        /// <summary>
        /// "Audio generated"
        /// </summary>
        public static string AudioGenerated = "Audio generated";
        
        /// <summary>
        /// "Conversion failure"
        /// </summary>
        public static string ConversionFailure = "Conversion failure";
        
        /// <summary>
        /// "Generate success"
        /// </summary>
        public static string GenerateSuccess = "Generate success";
        
        /// <summary>
        /// "Play audio failed"
        /// </summary>
        public static string PlayAudioFailed = "Play audio failed";
        
        /// <summary>
        /// "Please fill in the phonetic text to be generated"
        /// </summary>
        public static string PleaseFillInThePhoneticTextToBeGenerated = "Please fill in the phonetic text to be generated";
        
        /// <summary>
        /// "Incorrect format! Cannot contain wav"
        /// </summary>
        public static string IncorrectFormatCannotContainWav = "Incorrect format! Cannot contain wav";
        
        /// <summary>
        /// "Restore system Settings"
        /// </summary>
        public static string RestoreSystemSettings = "Restore system Settings";
        
        /// <summary>
        /// "Determine the reduction"
        /// </summary>
        public static string DetermineTheReduction = "Determine the reduction";
        
        /// <summary>
        /// "The system configuration was restored successfully"
        /// </summary>
        public static string TheSystemConfigurationWasRestoredSuccessfully = "The system configuration was restored successfully";
        
        /// <summary>
        /// "Add a success"
        /// </summary>
        public static string AddASuccess = "Add a success";
        
        /// <summary>
        /// "You can jump"
        /// </summary>
        public static string YouCanJump = "You can jump";
        
        /// <summary>
        /// "Error"
        /// </summary>
        public static string Error = "Error";
        
        /// <summary>
        /// "Policy file not found, activation policy failed!"
        /// </summary>
        public static string PolicyFileNotFoundActivationPolicyFailed = "Policy file not found, activation policy failed!";
        
        /// <summary>
        /// "Screenshots"
        /// </summary>
        public static string Screenshots = "Screenshots";
        
        /// <summary>
        /// "Yuntai Control"
        /// </summary>
        public static string YuntaiControl = "Yuntai Control";
        
        /// <summary>
        /// "Organize A Defence"
        /// </summary>
        public static string OrganizeADefence = "Organize A Defence";
        
        /// <summary>
        /// "Withdraw A Garrison"
        /// </summary>
        public static string WithdrawAGarrison = "Withdraw A Garrison";
        
        /// <summary>
        /// "Start Preview"
        /// </summary>
        public static string StartPreview = "Start Preview";
        
        /// <summary>
        /// "Stop Preview"
        /// </summary>
        public static string StopPreview = "Stop Preview";
        
        /// <summary>
        /// "Obtain analysis equipment information"
        /// </summary>
        public static string ObtainAnalysisEquipmentInformation = "Obtain analysis equipment information";
        
        /// <summary>
        /// "Save the video source information"
        /// </summary>
        public static string SaveTheVideoSourceInformation = "Save the video source information";
        
        /// <summary>
        /// "Set the video source"
        /// </summary>
        public static string SetTheVideoSource = "Set the video source";
        
        /// <summary>
        /// "Delete the video source"
        /// </summary>
        public static string DeleteTheVideoSource = "Delete the video source";
        
        /// <summary>
        /// "Activation policy failed"
        /// </summary>
        public static string ActivationPolicyFailed = "Activation policy failed";
        
        /// <summary>
        /// "Warning"
        /// </summary>
        public static string Warning = "Warning";
        
        /// <summary>
        /// "the last strategy was successfully activated"
        /// </summary>
        public static string theLastStrategyWasSuccessfullyActivated = "the last strategy was successfully activated";
        
        /// <summary>
        /// "policy files"
        /// </summary>
        public static string policyFiles = "policy files";
        
        /// <summary>
        /// "Find"
        /// </summary>
        public static string Find = "Find";
        
        /// <summary>
        /// "The policy file was not found. You do not need to disable the policy!"
        /// </summary>
        public static string ThePolicyFileWasNotFoundYouDoNotNeedToDisableThePolicy = "The policy file was not found. You do not need to disable the policy!";
        
        /// <summary>
        /// "Disable policy successful"
        /// </summary>
        public static string DisablePolicySuccessful = "Disable policy successful";
        
        /// <summary>
        /// "Delete failed"
        /// </summary>
        public static string DeleteFailed = "Delete failed";
        
        /// <summary>
        /// "successfully delete"
        /// </summary>
        public static string SuccessfullyDelete = "successfully delete";
        
        /// <summary>
        /// "There is currently no window for preview"
        /// </summary>
        public static string ThereIsCurrentlyNoWindowForPreview = "There is currently no window for preview";
        
        /// <summary>
        /// "The device information is missing and cannot be previewed"
        /// </summary>
        public static string TheDeviceInformationIsMissingAndCannotBePreviewed = "The device information is missing and cannot be previewed";
        
        /// <summary>
        /// "Full screen failure"
        /// </summary>
        public static string FullScreenFailure = "Full screen failure";
        
        /// <summary>
        /// "Failure to exit full screen"
        /// </summary>
        public static string FailureToExitFullScreen = "Failure to exit full screen";
        
        /// <summary>
        /// "Confirm the failure"
        /// </summary>
        public static string ConfirmTheFailure = "Confirm the failure";
        
        /// <summary>
        /// "The return value"
        /// </summary>
        public static string TheReturnValue = "The return value";
        
        /// <summary>
        /// "The existing alarm confirmation has been completed. Is the new alarm confirmation label obtained?"
        /// </summary>
        public static string TheExistingAlarmConfirmationHasBeenCompletedIsTheNewAlarmConfirmationLabelObtained = "The existing alarm confirmation has been completed. Is the new alarm confirmation label obtained?";
        
        /// <summary>
        /// "Add failure"
        /// </summary>
        public static string AddFailure = "Add failure";
        
        /// <summary>
        /// "Add success"
        /// </summary>
        public static string AddSuccess = "Add success";
        
        /// <summary>
        /// "Failed to set video source"
        /// </summary>
        public static string FailedToSetVideoSource = "Failed to set video source";
        
        /// <summary>
        /// "Failed to get the picture! Clicking again brings up the next item"
        /// </summary>
        public static string FailedToGetThePictureClickingAgainBringsUpTheNextItem = "Failed to get the picture! Clicking again brings up the next item";
        
        /// <summary>
        /// "There is no latest alarm"
        /// </summary>
        public static string ThereIsNoLatestAlarm = "There is no latest alarm";
        
        /// <summary>
        /// "There are only"
        /// </summary>
        public static string ThereAreOnly = "There are only";
        
        /// <summary>
        /// "Error setting camera name"
        /// </summary>
        public static string ErrorSettingCameraName = "Error setting camera name";
        
        /// <summary>
        /// "Unconnected server"
        /// </summary>
        public static string UnconnectedServer = "Unconnected server";
        
        /// <summary>
        /// "Please select the online device"
        /// </summary>
        public static string PleaseSelectTheOnlineDevice = "Please select the online device";
        
        /// <summary>
        /// "Please select equipment"
        /// </summary>
        public static string PleaseSelectEquipment = "Please select equipment";
        
        /// <summary>
        /// "Activation policy successful"
        /// </summary>
        public static string ActivationPolicySuccessful = "Activation policy successful";
    }
}
