/*
 * Holds the tree view's labels as public static strings with English initial text: menu commands
 * for MSF and map items, detection and alarm type names, and status texts. GetLangValues passes
 * most of these fields by reference to Days.GetItem, which can overwrite each one in place. Seven
 * fields near the end are never passed to GetItem, so they keep their initializer text unless
 * other code assigns them. Several field names differ from their texts, so look a label up by
 * field name, not by what it reads.
 */
using System;

namespace EvnoBex
{
    public class TreeViewPanelStrings
    {
        /// <summary>
        /// Each field goes in by reference, so GetItem sees its current value. That is the
        /// initializer on the first run, or whatever an earlier run or other code stored.
        /// </summary>
        public static void GetLangValues()
        {
            // A field gets a replaceable text only if it appears in this list. A new label needs
            // both a field and a GetItem call here.
            Days.GetItem(ref ANY);
            Days.GetItem(ref PeopleCountingSideView);
            Days.GetItem(ref AddNewDependencyMSF);
            Days.GetItem(ref AddNewMSF);
            Days.GetItem(ref AddNewSystemMap);
            Days.GetItem(ref AddNewSiteMap);
            Days.GetItem(ref SaveCurrentMap);
            Days.GetItem(ref DisplayMap);
            Days.GetItem(ref RemoveMap);
            Days.GetItem(ref ShowMap);
            Days.GetItem(ref ImportMSF);
            Days.GetItem(ref AddNew);
            Days.GetItem(ref SaveMSF);
            Days.GetItem(ref SetAsActiveMSF);
            Days.GetItem(ref DeactivateMSF);
            Days.GetItem(ref ExportMSF);
            Days.GetItem(ref CopyMSF);
            Days.GetItem(ref EditEngineSettings);
            Days.GetItem(ref PasteMSF);
            Days.GetItem(ref VMD);
            Days.GetItem(ref StaticObject);
            Days.GetItem(ref Presence);
            Days.GetItem(ref PathDetection);
            Days.GetItem(ref ObjectRemoval);
            Days.GetItem(ref ObjectStarted);
            Days.GetItem(ref DirectionalMotion);
            Days.GetItem(ref ShowAllROIs);
            Days.GetItem(ref HideOtherROIs);
            Days.GetItem(ref Remove);
            Days.GetItem(ref Rename);
            Days.GetItem(ref Scene);
            Days.GetItem(ref Speed);
            Days.GetItem(ref TailgatingDetection);
            Days.GetItem(ref TailgatingPrevention);
            Days.GetItem(ref AreaCounting);
            Days.GetItem(ref FlowCounting);
            Days.GetItem(ref CarCounting);
            Days.GetItem(ref AddNewAlarm);
            Days.GetItem(ref SetMSFAsActive);
            Days.GetItem(ref SaveAllMSFs);
            Days.GetItem(ref SlipAndFall);
            Days.GetItem(ref Loitering);
            Days.GetItem(ref SetAsMultipleActiveMSF);
            Days.GetItem(ref MaxNumOfMSFsIsDefinedForThisFeed);
            Days.GetItem(ref AreaCoverage);
            Days.GetItem(ref MotionActivity);
            Days.GetItem(ref Relay);
            Days.GetItem(ref CountingEvent);
            Days.GetItem(ref Periodic);
            Days.GetItem(ref Dependency);
            Days.GetItem(ref Many);
            Days.GetItem(ref Tripwire1);
            Days.GetItem(ref Tripwire2);
            Days.GetItem(ref Tripwire3);
            Days.GetItem(ref VideoLoss);
            Days.GetItem(ref LearningReference);
            Days.GetItem(ref MISSINGMSFFILE);
            Days.GetItem(ref NoReferenceFound);
            Days.GetItem(ref SystemDisconnected);
            Days.GetItem(ref SystemConnected);
            Days.GetItem(ref Fire);
            Days.GetItem(ref SafetyHat);
            Days.GetItem(ref Script);
            Days.GetItem(ref FastMove);
            Days.GetItem(ref Rise);
        }
        public static string AddNewDependencyMSF = "Add New Dependency MSF";
        public static string AddNewMSF = "Add New MSF";
        /// <summary>
        /// AddNewSystemMap and AddNewSiteMap are distinct fields with distinct texts, so each is
        /// replaced on its own.
        /// </summary>
        public static string AddNewSystemMap = "Add New System Map";
        public static string AddNewSiteMap = "Add New Site Map";
        public static string SaveCurrentMap = "Save Current Map";
        /// <summary>
        /// ShowMap and DisplayMap hold different texts for similar commands and are looked up
        /// independently.
        /// </summary>
        public static string ShowMap = "Show Map";
        public static string DisplayMap = "Display Map";
        public static string RemoveMap = "Remove Map";
        public static string ImportMSF = "Import MSF";
        /// <summary>
        /// PasteMSF reads just "Paste", and CopyMSF below reads just "Copy", without the MSF that
        /// the other MSF commands carry.
        /// </summary>
        public static string PasteMSF = "Paste";
        public static string AddNew = "Add New";
        public static string SaveMSF = "Save MSF";
        /// <summary>
        /// SetAsActiveMSF, SetAsMultipleActiveMSF and SetMSFAsActive are three separate fields with
        /// their own texts. Replacing one leaves the others unchanged.
        /// </summary>
        public static string SetAsActiveMSF = "Set As Active MSF";
        public static string SetAsMultipleActiveMSF = "Set As Multiple Active MSF";
        public static string DeactivateMSF = "Deactivate MSF";
        public static string ExportMSF = "Export MSF";
        public static string CopyMSF = "Copy";
        /// <summary>
        /// EditEngineSettings reads "Advanced MSF Settings", so its name and its visible label
        /// differ.
        /// </summary>
        public static string EditEngineSettings = "Advanced MSF Settings";
        public static string VMD = "VMD";
        public static string StaticObject = "Static Object";
        public static string Presence = "Presence";
        public static string Loitering = "Loitering";
        public static string SlipAndFall = "Slip And Fall";
        public static string PathDetection = "Path Detection";
        public static string ObjectRemoval = "Object Removal";
        public static string ObjectStarted = "Object Started";
        public static string DirectionalMotion = "Directional Motion";
        public static string ShowAllROIs = "Show All ROIs";
        public static string HideOtherROIs = "Hide Other ROIs";
        public static string Remove = "Remove";
        public static string Rename = "Rename";
        public static string Scene = "Scene";
        public static string Speed = "Speed";
        public static string TailgatingDetection = "Tailgating Detection";
        public static string TailgatingPrevention = "Tailgating Prevention";
        public static string AreaCounting = "Area Counting";
        /// <summary>
        /// FlowCounting shows "People Counting" and PeopleCountingSideView shows "Tailgating View".
        /// Search by field name when tracing either label.
        /// </summary>
        public static string FlowCounting = "People Counting";
        public static string PeopleCountingSideView = "Tailgating View";
        public static string CarCounting = "Car Counting";
        public static string AddNewAlarm = "Add New Alarm";
        public static string SetMSFAsActive = "Set MSF As Active";
        public static string SaveAllMSFs = "Save All MSFs";
        /// <summary>
        /// The message speaks of a maximum for a feed or a scene. The number itself is not held
        /// here.
        /// </summary>
        public static string MaxNumOfMSFsIsDefinedForThisFeed = "Maximum number of MSFs is defined for this feed or scene";
        public static string AreaCoverage = "Area Coverage";
        public static string MotionActivity = "Motion Activity";
        /// <summary>
        /// Relay shows "Dry Contacts".
        /// </summary>
        public static string Relay = "Dry Contacts";
        public static string CountingEvent = "Counting Event";
        public static string Periodic = "Periodic";
        public static string Dependency = "Dependency";
        public static string Many = "Many";
        /// <summary>
        /// ANY is upper case only in its name; its text is "Any".
        /// </summary>
        public static string ANY = "Any";
        /// <summary>
        /// Tripwire1 to Tripwire3 are three separate fields that are looked up, while the plain
        /// Tripwire field further down is not.
        /// </summary>
        public static string Tripwire1 = "Tripwire1";
        public static string Tripwire2 = "Tripwire2";
        public static string Tripwire3 = "Tripwire3";
        public static string VideoLoss = "Video loss";
        public static string LearningReference = "Learning Reference";
        /// <summary>
        /// MISSINGMSFFILE keeps capital letters in its text as well as its name.
        /// </summary>
        public static string MISSINGMSFFILE = "MISSING MSF FILE";
        public static string NoReferenceFound = "No Reference Found";
        /// <summary>
        /// These repeat the texts of EventsList.SiteDisconnected and SiteConnected but are separate
        /// fields. Each is passed to GetItem only by its own class's GetLangValues.
        /// </summary>
        public static string SystemDisconnected = "System Disconnected";
        public static string SystemConnected = "System Connected";
        /// <summary>
        /// Tripwire through FallDetection have no GetItem call, so their texts stay as written
        /// here. Several of them are single joined words rather than spaced phrases.
        /// </summary>
        public static string Tripwire = "Tripwire";
        public static string SealRemoval = "SealRemoval";
        public static string WrongSealNumber = "WrongSealNumber";
        public static string Throwing = "Throwing";
        public static string DoubleTripwire = "DoubleTripwire";
        public static string ATMFaceDetection = "ATMFaceDetection";
        public static string FallDetection = "FallDetection";
        /// <summary>
        /// Fire through Rise are passed to GetItem again, even though their texts are joined words
        /// like the fields above.
        /// </summary>
        public static string Fire = "Fire";
        public static string SafetyHat = "SafetyHat";
        public static string Script = "Script";
        public static string FastMove = "FastMove";
        public static string Rise = "Rise";
    }
}
