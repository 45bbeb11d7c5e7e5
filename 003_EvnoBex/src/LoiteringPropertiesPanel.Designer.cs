namespace EvnoBex
{
    public class Learning
    {
        public static string Secs="Secs";
        public static string TailgatingTimeFrame="Tailgating Time Frame:";
        public static string PrimaryFeedFlowDirection="Primary Feed Flow Direction:";
        public static string SecondaryFeedFlowDirection="Secondary Feed Flow Direction:";
        public static string Background="Background";
        public static string Progress="Progress";
        public static string StartLearning="Start Learning";
        public static string EndLearning="End Learning";
        public static string Learn="Learning";
        public static string Cancel="Cancel";
        public static string Finish="Finish";
        public static string Next="Next";
        public static string LearningRefImg="Learning Reference Image ...";
        public static string LearningTypicalSize="Learning Typical Size ...";
        public static string Back="Back";
        public static string Done="Done";
        public static string LearningFailed="Learning Failed";
        public static void GetLangValues()
        {
            Days.GetItem(ref Secs);
            Days.GetItem(ref TailgatingTimeFrame);
            Days.GetItem(ref PrimaryFeedFlowDirection);
            Days.GetItem(ref SecondaryFeedFlowDirection);
            Days.GetItem(ref Background);
            Days.GetItem(ref Progress);
            Days.GetItem(ref StartLearning);
            Days.GetItem(ref EndLearning);
            Days.GetItem(ref Learn);
            Days.GetItem(ref Cancel);
            Days.GetItem(ref Finish);
            Days.GetItem(ref Next);
            Days.GetItem(ref LearningRefImg);
            Days.GetItem(ref LearningTypicalSize);
            Days.GetItem(ref Back);
            Days.GetItem(ref Done);
            Days.GetItem(ref LearningFailed);

        }
    }
    public class TailgatingPropertiesPanelStrings
    {
        public static string FlowDirection="FlowDirection";
        public static string RightToLeft="Right To Left";
        public static string LeftToRight="Left To Right";
        public static string Upwards="Upwards";
        public static string Downwards="Downwards";
        public static void GetLangValues()
        {
            Days.GetItem(ref FlowDirection);
            Days.GetItem(ref RightToLeft);
            Days.GetItem(ref LeftToRight);
            Days.GetItem(ref Upwards);
            Days.GetItem(ref Downwards);

        }

    }
    public class LearningProgressStrings
    {
        public static string LearnTypicalSize="Learn Typical Size";
        public static string LearnReferenceImage="Learn Reference Image";
        public static string InProgress="In Progress";
        public static string Finished="Finished";
        public static string Progress="Progress";
        public static void GetLangValues()
        {
            Days.GetItem(ref LearnTypicalSize);
            Days.GetItem(ref LearnReferenceImage);
            Days.GetItem(ref InProgress);
            Days.GetItem(ref Finished);
            Days.GetItem(ref Progress);

        }
    }
    public class LoiteringPropertiesPanelStrings
    {
        public static string AlertWillBeActive="Alert will be activated";
        public static string TimeToAlert="Time To Alert:";
        public static string Minutes="Minutes";
        public static string Seconds="Seconds";
        public static string AfterLoiteringOf="after loitering of";
        public static void GetLangValues()
        {
            Days.GetItem(ref AfterLoiteringOf);
            Days.GetItem(ref Minutes);
            Days.GetItem(ref AlertWillBeActive);
            Days.GetItem(ref TimeToAlert);

        }
    }
    public class AreaCoveragePropertiesPanelStrings
    {
        public static string AlertWillBeActive="Alert will be activated when coverage is";
        public static string Percentage="Percentage";
        public static string Seconds="Seconds";
        public static string Or="or";
        public static string Over="Over";
        public static string Under="Under";
        public static void GetLangValues()
        {
            Days.GetItem(ref Under);
            Days.GetItem(ref Over);
            Days.GetItem(ref AlertWillBeActive);
            Days.GetItem(ref Percentage);
            Days.GetItem(ref Seconds);
            Days.GetItem(ref Or);

        }
    }
    public class ToolBarTitles
    {
        public static string ROI1Tools="ROI A Tools";
        public static string ROI="ROI";
        public static string ROIA="ROI A";
        public static string ROIB="ROI B";
        public static string MinAndMax="Object Sizes";
        public static string ObjectCapture="Object Sizes";
        public static string HumanSize="Classification";
        public static string IgnoreZone="Ignore Zone";
        public static string TypicalSize="Typical Size";
        public static string ROIIn="ROI";
        public static string ROIOut="ROI Out";
        public static string Lane="Lane";
        public static string Learning="Learning";
        public static string Line="Line";

        public static void GetLangValues()
        {
            Days.GetItem(ref ROI1Tools);
            Days.GetItem(ref ROI);
            Days.GetItem(ref ROIA);
            Days.GetItem(ref ROIB);
            Days.GetItem(ref MinAndMax);
            Days.GetItem(ref IgnoreZone);
            Days.GetItem(ref TypicalSize);
            Days.GetItem(ref ROIIn);
            Days.GetItem(ref ROIOut);
            Days.GetItem(ref Lane);
            Days.GetItem(ref Learning);
            Days.GetItem(ref Line);
            Days.GetItem(ref HumanSize);

        }

    }
    public class ProgressBarTitles
    {
        public static string Learning="Learning...";
        public static string LearningReferenceImage="Learning Reference Image...";
        public static string LearningIsCompleted="Learning Is Completed";
        public static string LearningTypicalSize="Learning Typical Size...";
        public static string LearningStageNo1IsFinished="Learning of Stage 1 Is Finished. To Complete the Typical Size Auto Learning, press the Auto Learning Button again";
        public static string Progress="Progress";
        public static void GetLangValues()
        {
            Days.GetItem(ref Learning);
            Days.GetItem(ref LearningReferenceImage);
            Days.GetItem(ref LearningIsCompleted);
            Days.GetItem(ref LearningTypicalSize);
            Days.GetItem(ref LearningStageNo1IsFinished);
            Days.GetItem(ref Progress);

        }

    }
    public class ConnectionErrorMesaage
    {
        public static string ConnectToMgrFailed="Connection to Server failed, return code:";
        public static void GetLangValues()
        {
            Days.GetItem(ref ConnectToMgrFailed);

        }

    }
    public class ComplexRules
    {
        public static string AddRule="Add Rule";
        public static string EditRule="Edit Rule";
        public static string RemoveRule="Remove Rule";
        public static string RuleView="Rule View";
        public static string UNARY="Single";
        public static string UNARYExplanation="{0}";
        public static string AND="And";
        public static string ANDExplanation="{0} events occur";
        public static string AndAfterwards="And Afterwards";
        public static string BEFORE="Then";
        public static string BEFOREExplanation="{0} events occur one after the other";
        public static string REPEAT="Repeat";
        public static string REPEATExplanation="{0} event occurred {1} times";
        public static string ATLEAST="Greater";
        public static string AppearsMoreTimes="Occurs more times than";
        public static string ATLEASTExplanation="Each instance of {0} event has a corresponding {1} event";
        public static string DependencyDialog="Dependency Dialog";
        public static string AdvancedDependencyDialog="Advanced Dependency";
        public static string ArgumentDependencyDialog="Argument Of Dependency";
        public static string AlarmType="Alarm Type";
        public static string CustomerNumber="Device ID";
        public static string Remarks="Remarks";
        public static string AlarmName="Alarm Name";
        public static string AlarmNameCaseSensitive="Alarm Name (case sensitive)";
        public static string SendToExternalSystems="Send To External Systems";
        public static string NotOperand="Reverse Logic (NOT)";
        public static string IsOnGoing="Continuous Event";
        public static string NotOperandLong="Reverse Logic (Happens when there is no event that satisfies these conditions)";
        public static string FeedNumber="Feed Number";
        public static string Arg1="Rule1:";
        public static string Arg2="Rule2:";
        public static string Within="Within";
        public static string FromAlarmStart="Seconds From Alarm Start";
        public static string DwellTime="Dwell Time:";
        public static string EventValidity="Event Validity (Dwell Time)";
        public static string Repeat="Repetitions:";
        public static string RuleName="Sequence Name:";
        public static string RuleType="Operation Type:";
        public static string Seconds="Seconds";
        public static string Apply="Apply";
        public static string OK="OK";
        public static string Cancel="Cancel";
        public static string PleaseSelectAnArgument="Please Select An Argument Before Editing Or Removing";
        public static string DependencyRules="Dependency Rules";
        public static string DependencyRuleAlreadyExistsInOperands="Dependency rule named '{0}' appears in the operand";
        public static string DependencyRuleAlreadyExists="Dependency rule named '{0}' already exists";
        public static string AdvancedDependencyRuleArgumentsMustDiffer="Dependency rule arguments must differ from each other";
        public static string DependencyRuleArgumentsMustDiffer="Dependency rule2 must differ from rule1";
        public static string DependencyRepetitionIsOutOfRange="Dependency repetition value is out of range (1-{0})";
        public static string DependencyTimeoutIsOutOfRange="Dependency timeout time is above range of {0} seconds";
        public static string DependencyOccurrenceTimeIsOutOfRange="Dependency occurrence time is out of range ({0}-{1} seconds)";
        public static string EmptySequenceName="Sequence name cannot be empty. Please insert a name";
        public static string DependencyRuleMaxNumberArguments="Maximum number of arguments for operation type {0} is {1} and you have exceeded it. Remove some arguments or change command type.";
        public static string DependencyRuleMinNumberArguments="Minimum number of arguments for operation type {0} is {1} and you are below it. Add some arguments or change command type.";

        public static string MaxLimitDependencyRule="Dependency rules are limited to 3";
        public static string MaxLimitAdvancedDependencyRules="Number of Dependency rules are limited to {0}";
        public static string PrerequisiteDependencyRule="At least one basic rule must be created before creating a dependency rule";
        public static string SendDependecyEventToExternalDevices="Send Dependency Event To External Devices";
        public static string MinTimeBeforeCreatingSimilarDependecyEvent="Minimum Time Before Creating Similar Dependency Event";
        public static string AdvancedSettings="Show Advanced Settings";
        public static string DependencyDescription="Dependency Description:";
        public static string BasicSettings="Hide Advanced Settings";
        public static string MiliSeconds="Miliseconds";
        public static string Arguments="Arguments";
        public static string InvalidRule="Invalid Rule";
        public static string CorruptInvalid="Corrupt Invalid";
        public static string TimesWithinSeconds="Times Within {0} Seconds";
        public static string WithinSeconds="Within {0} Seconds";
        public static string DependencyArgumentsDialoge="Dependency Arguments";
        public static string DontForgetToEnableMetaDataOnOtherDevice="Cross device argument. Do not forget to enable streaming of metadata from other device to this device.";
        public static string FeedNumberMustBePositiveInteger="Feed number Must Be Between 1 And 9999";
        public static string DeviceIDMustBePositiveInteger="Device ID Must Be In Between 1 And 9999";
        public static string AlarmNameMustBeAlphaNumeric="Alarm Name Can Use Only Letters And Numbers";
        public static string ValueCannotBeLeftEmpty="Value Cannot Be Left Empty";
        public static string PleaseFixErrorInRow="Please fix error in row";
        public static string Add="Add";
        public static string Edit="Edit";
        public static string Remove="Remove";
        public static string WithDeviceID="device with ID {0}";
        public static string WithDeviceIDAny="any device";
        public static string WithFeedNumber="on feed number {0}";
        public static string WithFeedNumberAny="on any feed number";
        public static string WithAlarmName="with alarm name '{0}'";
        public static string WithAlarmNameAny="with any alarm name";
        public static string WithAlarmType="with alarm type {0}";
        public static string HasAnOngoingAlarm="has an ongoing alarm";
        public static string HasAnAlarm="has an alarm";
        public static string DoesNotHaveAnAlarm="does not have an alarm";
        public static string RaiseDependencyAlarmWhen="Raise dependency alarm '{0}' WHEN ";
        public static string NoArgumentRulesDefinedYet="No argument rules defined yet. Please add an argument.";
        public static string WhenAlarmsAreActive="When Alarms Are Active";
        public static string SingleEventDuringDependecyAlarm="Single event during dependency alarm";
        public static string MultipleEventsDuringDependencyAlarm="Multiple events during dependency alarm";
        public static string ContinuousEventMode="Continuous Input Event Mode";
        public static string ThatRepeatsAtLeast="That repeats at least {0} times ";

        public static void GetLangValues()
        {
            Days.GetItem(ref PleaseSelectAnArgument);
            Days.GetItem(ref AppearsMoreTimes);
            Days.GetItem(ref ThatRepeatsAtLeast);
            Days.GetItem(ref AndAfterwards);
            Days.GetItem(ref WithDeviceID);
            Days.GetItem(ref WithDeviceIDAny);
            Days.GetItem(ref WithFeedNumber);
            Days.GetItem(ref WithFeedNumberAny);
            Days.GetItem(ref WithAlarmName);
            Days.GetItem(ref WithAlarmNameAny);
            Days.GetItem(ref WithAlarmType);
            Days.GetItem(ref HasAnOngoingAlarm);
            Days.GetItem(ref HasAnAlarm);
            Days.GetItem(ref DoesNotHaveAnAlarm);
            Days.GetItem(ref RaiseDependencyAlarmWhen);
            Days.GetItem(ref NoArgumentRulesDefinedYet);
            Days.GetItem(ref DependencyDescription);
            Days.GetItem(ref OK);
            Days.GetItem(ref AdvancedDependencyRuleArgumentsMustDiffer);
            Days.GetItem(ref AlarmNameMustBeAlphaNumeric);
            Days.GetItem(ref DeviceIDMustBePositiveInteger);
            Days.GetItem(ref FeedNumberMustBePositiveInteger);
            Days.GetItem(ref DependencyRuleMaxNumberArguments);
            Days.GetItem(ref DependencyRuleMinNumberArguments);
            Days.GetItem(ref Within);
            Days.GetItem(ref FromAlarmStart);
            Days.GetItem(ref Remove);
            Days.GetItem(ref Edit);
            Days.GetItem(ref Add);
            Days.GetItem(ref ArgumentDependencyDialog);
            Days.GetItem(ref PleaseFixErrorInRow);
            Days.GetItem(ref ValueCannotBeLeftEmpty);
            Days.GetItem(ref FeedNumberMustBePositiveInteger);
            Days.GetItem(ref DontForgetToEnableMetaDataOnOtherDevice);
            Days.GetItem(ref Remarks);
            Days.GetItem(ref MinTimeBeforeCreatingSimilarDependecyEvent);
            Days.GetItem(ref MiliSeconds);
            Days.GetItem(ref SendDependecyEventToExternalDevices);
            Days.GetItem(ref ATLEASTExplanation);
            Days.GetItem(ref ANDExplanation);
            Days.GetItem(ref BEFOREExplanation);
            Days.GetItem(ref UNARYExplanation);
            Days.GetItem(ref REPEATExplanation);
            Days.GetItem(ref TimesWithinSeconds);
            Days.GetItem(ref WithinSeconds);
            Days.GetItem(ref DependencyArgumentsDialoge);
            Days.GetItem(ref CorruptInvalid);
            Days.GetItem(ref InvalidRule);
            Days.GetItem(ref AlarmType);
            Days.GetItem(ref CustomerNumber);
            Days.GetItem(ref AlarmNameCaseSensitive);
            Days.GetItem(ref AlarmName);
            Days.GetItem(ref SendToExternalSystems);
            Days.GetItem(ref NotOperand);
            Days.GetItem(ref NotOperandLong);
            Days.GetItem(ref FeedNumber);
            Days.GetItem(ref AddRule);
            Days.GetItem(ref EditRule);
            Days.GetItem(ref RemoveRule);
            Days.GetItem(ref RuleView);
            Days.GetItem(ref RuleType);
            Days.GetItem(ref UNARY);
            Days.GetItem(ref AND);
            Days.GetItem(ref BEFORE);
            Days.GetItem(ref REPEAT);
            Days.GetItem(ref ATLEAST);
            Days.GetItem(ref DependencyDialog);
            Days.GetItem(ref AdvancedDependencyDialog);
            Days.GetItem(ref Arg1);
            Days.GetItem(ref Arg2);
            Days.GetItem(ref DwellTime);
            Days.GetItem(ref EventValidity);
            Days.GetItem(ref Repeat);
            Days.GetItem(ref RuleName);
            Days.GetItem(ref Seconds);
            Days.GetItem(ref Apply);
            Days.GetItem(ref Cancel);
            Days.GetItem(ref DependencyRules);
            Days.GetItem(ref DependencyRuleAlreadyExists);
            Days.GetItem(ref DependencyRuleArgumentsMustDiffer);
            Days.GetItem(ref DependencyRepetitionIsOutOfRange);
            Days.GetItem(ref DependencyOccurrenceTimeIsOutOfRange);
            Days.GetItem(ref EmptySequenceName);
            Days.GetItem(ref MaxLimitDependencyRule);
            Days.GetItem(ref MaxLimitAdvancedDependencyRules);
            Days.GetItem(ref PrerequisiteDependencyRule);
            Days.GetItem(ref Arguments);
            Days.GetItem(ref AdvancedSettings);
            Days.GetItem(ref IsOnGoing);
            Days.GetItem(ref WhenAlarmsAreActive);
            Days.GetItem(ref BasicSettings);
            Days.GetItem(ref SingleEventDuringDependecyAlarm);
            Days.GetItem(ref MultipleEventsDuringDependencyAlarm);
            Days.GetItem(ref ContinuousEventMode);

        }
    }
    public class AlarmPropertiesPanelStrings
    {
        public static string Low="Low";
        public static string Sensitivity="Sensitivity";
        public static string Alarm="Alarm";
        public static string Classification="Classification";
        public static string UseClassification="Use Classification";
        public static string NoClassification="No Classification";
        public static string Human="Human";
        public static string Vehicle="Vehicle";
        public static string MSFSchedule="MSF Schedule";
        public static string Indoor="Indoor";
        public static string Outdoor="Outdoor";
        public static string WithPerspective="With Perspective";
        public static string NoPerspective="No Perspective";
        public static string Perspective="Perspective";
        public static string ObjectSize="Object Sizes";
        public static string ObjectDefinitions="Size Definitions";
        public static string MinMax="Min and Max";
        public static string TypicalSize="Typical Size";
        public static string Medium="Medium";
        public static string High="High";
        public static string Type="Type:";
        public static string ActivateRelay="Activate Relay On Alarm";
        public static string SecondaryFeed="Secondary Feed:";
        public static void GetLangValues()
        {
            Days.GetItem(ref Low);
            Days.GetItem(ref Sensitivity);
            Days.GetItem(ref Alarm);
            Days.GetItem(ref MSFSchedule);
            Days.GetItem(ref Indoor);
            Days.GetItem(ref Outdoor);
            Days.GetItem(ref WithPerspective);
            Days.GetItem(ref NoPerspective);
            Days.GetItem(ref Perspective);
            Days.GetItem(ref Medium);
            Days.GetItem(ref High);
            Days.GetItem(ref Type);
            Days.GetItem(ref ActivateRelay);
            Days.GetItem(ref SecondaryFeed);
            Days.GetItem(ref ObjectDefinitions);
            Days.GetItem(ref Classification);
            Days.GetItem(ref UseClassification);
            Days.GetItem(ref NoClassification);
            Days.GetItem(ref Human);
            Days.GetItem(ref Vehicle);
        }

    }


    public class frmConfigMgrStrings
    {

        public static string RulesManagerHelp="Rules Manager Help";
        public static string BuildMapsList="Build maps list ...";
        public static string BuildScannersList="Build scanners list ...";
        public static string BuildFeedsList="Build cameras list ...";
        public static string BuildMSFsList="Build MSFs list ...";
        public static string MapsBuildsSucceeded="Maps build succeeded ...";
        public static string ScannersBuildsSucceeded="Scanners build succeeded ...";
        public static string FeedsBuildsSucceeded="Cameras list build succeeded ...";
        public static string MSFsBuildsSucceeded="MSFs build succeeded ...";
        public static string ConfigMgr="Rules Manager";
        public static string DeviceExplorer="Device Explorer";
        public static string Disconnected="Disconnected";
        public static string File="File";
        public static string Exit="Exit";
        public static string View="View";
        public static string Help="Help";
        public static string About="About";
        public static string Tools="Tools";
        public static string Settings="Settings";
        public static string Version="Version";
        public static string Build="Build";
        public static string PleaseWaitForLearningProcessCompletion="Please wait for learning process to complete";
        public static string FailedSendingInstruction2Scanner="Failed sending instruction to scanner";
        public static string LoadingMessage="Loading...";
        public static string ConnectToDefaultCortexServerIP="Connect to Devices In Default Cortex Server";
        public static string EdgeDeviceIPAddress="Connect to a specific server";
        public static string SetStandAloneCheckBox="StandAlone";
        public static string ServerIPOrStandAloneChanged="Server IP or StandAlone configuration changed please restart the application";
        public static string OpenFullScreenMode="Open Full Screen Mode";
        public static string CloseFullScreenMode="Close Full Screen Mode";
        public static string TheSystemConfiguration="The System Configuration";
        public static string OpenAllVideo="Open All Video";
        public static string CloseAllvideo="Close all video";
        public static string OneSplitScreen="One Split Screen";
        public static string FourSplitScreen="Four Split Screen";
        public static string NineSplitScreen="Nine Split Screen";
        public static string SixteenSplitScreen="Sixteen Split Screen";
        public static string VCASearcher="VCASearcher";
        public static string FaceEntryWebPage="Face Entry Web Page";
        public static string PolicyManagerWebPage="Policy Manager Web Page";
        public static string AlarmRetrievalWebPage="Alarm Retrieval Web Page";
        public static string Feedback="Feedback";
        public static string FFile="&F File";
        public static string EExit="&E Exit";
        public static string TTool="&T Tool";
        public static string HHelp="&H Help";
        public static string SSetupServer="&S Setup server";
        public static string UUsetheDatabaseToRecordAlarms="&U Use the database to record alarms";
        public static string AShowAlarms="&A Show alarms";
        public static string VCAServer="VCA Server";
        public static string DDisconnectAnalysisEquipment="&D Disconnect analysis equipment";
        public static string GDebugging="&G Debugging";
        public static string CTheSystemConfiguration="&C The system configuration";
        public static string AAbout="&A About";
        public static string DHelpDocument="&D Help document";
        public static string State="State";
        public static string DeviceName="Device Name";
        public static string Type="Type";
        public static string EquipmentNumber="Equipment number";
        public static string IPAddress="IP Address";
        public static string Status="Status .....";
        public static string ServerIP="ServerIP:";
        public static string MaxDevices="Max Devices -";
        public static string DatabaseConnection="Database connection:";
        public static string InvalidIP="Invalid IP";
        public static string ServerIPIs="Server IP is:";
        public static string MaximalNumberOfDevices="Maximal Number of Devices :";
        public static string Open="Open";
        public static string Close="Close";
        public static string Determine="Determine";
        public static string IntelligentVideoAnalysis="Intelligent Video Analysis";
        public static string Cancel="Cancel";
        public static string SetTheServerIPAddress="Set the server IP address";
        public static string Save="Save";


        public static void GetLangValues()
        {
            Days.GetItem(ref BuildMapsList);
            Days.GetItem(ref BuildScannersList);
            Days.GetItem(ref BuildFeedsList);
            Days.GetItem(ref BuildMSFsList);
            Days.GetItem(ref MapsBuildsSucceeded);
            Days.GetItem(ref ScannersBuildsSucceeded);
            Days.GetItem(ref FeedsBuildsSucceeded);
            Days.GetItem(ref MSFsBuildsSucceeded);
            Days.GetItem(ref ConfigMgr);
            Days.GetItem(ref DeviceExplorer);
            Days.GetItem(ref Disconnected);
            Days.GetItem(ref File);
            Days.GetItem(ref Exit);
            Days.GetItem(ref View);
            Days.GetItem(ref Help);
            Days.GetItem(ref About);
            Days.GetItem(ref Tools);
            Days.GetItem(ref Settings);
            Days.GetItem(ref Version);
            Days.GetItem(ref Build);
            Days.GetItem(ref RulesManagerHelp);
            Days.GetItem(ref PleaseWaitForLearningProcessCompletion);
            Days.GetItem(ref LoadingMessage);
            Days.GetItem(ref ConnectToDefaultCortexServerIP);
            Days.GetItem(ref EdgeDeviceIPAddress);
            Days.GetItem(ref SetStandAloneCheckBox);
            Days.GetItem(ref ServerIPOrStandAloneChanged);
            Days.GetItem(ref OpenFullScreenMode);
            Days.GetItem(ref CloseFullScreenMode);
            Days.GetItem(ref TheSystemConfiguration);
            Days.GetItem(ref OpenAllVideo);
            Days.GetItem(ref CloseAllvideo);
            Days.GetItem(ref OneSplitScreen);
            Days.GetItem(ref FourSplitScreen);
            Days.GetItem(ref NineSplitScreen);
            Days.GetItem(ref SixteenSplitScreen);
            Days.GetItem(ref VCASearcher);
            Days.GetItem(ref FaceEntryWebPage);
            Days.GetItem(ref PolicyManagerWebPage);
            Days.GetItem(ref AlarmRetrievalWebPage);
            Days.GetItem(ref Feedback);
            Days.GetItem(ref FFile);
            Days.GetItem(ref EExit);
            Days.GetItem(ref TTool);
            Days.GetItem(ref HHelp);
            Days.GetItem(ref SSetupServer);
            Days.GetItem(ref UUsetheDatabaseToRecordAlarms);
            Days.GetItem(ref AShowAlarms);
            Days.GetItem(ref VCAServer);
            Days.GetItem(ref DDisconnectAnalysisEquipment);
            Days.GetItem(ref GDebugging);
            Days.GetItem(ref CTheSystemConfiguration);
            Days.GetItem(ref AAbout);
            Days.GetItem(ref DHelpDocument);
            Days.GetItem(ref State);
            Days.GetItem(ref DeviceName);
            Days.GetItem(ref Type);
            Days.GetItem(ref EquipmentNumber);
            Days.GetItem(ref IPAddress);
            Days.GetItem(ref Status);
            Days.GetItem(ref ServerIP);
            Days.GetItem(ref MaxDevices);
            Days.GetItem(ref DatabaseConnection);
            Days.GetItem(ref InvalidIP);
            Days.GetItem(ref ServerIPIs);
            Days.GetItem(ref MaximalNumberOfDevices);
            Days.GetItem(ref Open);
            Days.GetItem(ref Close);
            Days.GetItem(ref Determine);
            Days.GetItem(ref IntelligentVideoAnalysis);
            Days.GetItem(ref Cancel);
            Days.GetItem(ref SetTheServerIPAddress);
            Days.GetItem(ref Save);

        }
    }
    public class DirectionalMotionPropertiesPanelStrings
    {
        public static string ForbiddenDirection="Forbidden Direction:";
        public static void GetLangValues()
        {
            Days.GetItem(ref ForbiddenDirection);

        }

    }

    public class FeedPropertiesPanelStrings
    {
        public static string Brightness="Brightness";
        public static string Contrast="Contrast";
        public static string Color="Color";
        public static string Min="Min.";
        public static string Max="Max.";
        public static void GetLangValues()
        {
            Days.GetItem(ref Brightness);
            Days.GetItem(ref Contrast);
            Days.GetItem(ref Color);
            Days.GetItem(ref Min);
            Days.GetItem(ref Max);

        }
    }
    public class MSFPropertiesPanelStrings
    {
        public static string MSFSchedule="MSF Schedule";
        public static string Alarm="Alarm";
        public static string Indoor="Indoor";
        public static string Outdoor="Outdoor";
        public static string EnableAll="Enable All";
        public static string DisableAll="Disable All";
        public static string Enabled="Enabled";
        public static string Disabled="Disabled";
        public static string PresetNumber="Preset Number:";
        public static void GetLangValues()
        {
            Days.GetItem(ref MSFSchedule);
            Days.GetItem(ref Alarm);
            Days.GetItem(ref Indoor);
            Days.GetItem(ref Outdoor);
            Days.GetItem(ref EnableAll);
            Days.GetItem(ref DisableAll);
            Days.GetItem(ref Enabled);
            Days.GetItem(ref Disabled);
            Days.GetItem(ref PresetNumber);

        }


    }
    public class SpeedPropertiesPanelStrings
    {
        public static string SpeedDetection="Speed Detection:";
        public static string BothDirections="Both Directions";
        public static string FromBToA="From B To A";
        public static string FromAToB="From A To B";
        public static string Min="Less Than";
        public static string Max="More Than";
        public static string Seconds="Seconds";
        public static string TravelTime="Alert If Travel Time:";
        public static void GetLangValues()
        {
            Days.GetItem(ref SpeedDetection);
            Days.GetItem(ref BothDirections);
            Days.GetItem(ref FromBToA);
            Days.GetItem(ref FromAToB);
            Days.GetItem(ref Min);
            Days.GetItem(ref Max);
            Days.GetItem(ref Seconds);
            Days.GetItem(ref TravelTime);

        }
    }
    public class PathDetectionPropertiesPanelStrings
    {
        public static string Both="Both";
        public static string FromBToA="From B To A";
        public static string FromAToB="From A To B";
        public static string ForbiddenDirections="Forbidden Directions:";
        public static void GetLangValues()
        {
            Days.GetItem(ref Both);
            Days.GetItem(ref FromBToA);
            Days.GetItem(ref FromAToB);
            Days.GetItem(ref ForbiddenDirections);

        }

    }
    public class StaticObjectPropertiesPanelStrings
    {
        public static string seconds="Seconds";
        public static string after="after";
        public static string AlertWillBeActive="Alert will be activated";
        public static string TimeToAlert="Time To Alert:";
        public static string TimeToAlertIsBetween10To1800SaveAs="Time to alert should be between 10 and 1800 Seconds. Time to alert will be set as:";
        public static void GetLangValues()
        {
            Days.GetItem(ref seconds);
            Days.GetItem(ref after);
            Days.GetItem(ref AlertWillBeActive);
            Days.GetItem(ref TimeToAlert);
            Days.GetItem(ref TimeToAlertIsBetween10To1800SaveAs);

        }
    }
    public class ObjectRemovalPropertiesPanelStrings
    {
        public static string seconds="Seconds";
        public static string after="after";
        public static string AlertWillBeActive="Alert will be activated";
        public static string TimeToAlertOfHiddenObjects="Hidden Objects Alert Time";
        public static void GetLangValues()
        {
            Days.GetItem(ref seconds);
            Days.GetItem(ref after);
            Days.GetItem(ref AlertWillBeActive);
            Days.GetItem(ref TimeToAlertOfHiddenObjects);

        }
    }

}
