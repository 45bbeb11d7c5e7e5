/*
 * Keeps the Cortex Player's captions, panel labels, alarm, export and startup error messages and
 * screenshot-configuration texts as public static string fields initialised with English text.
 * GetLangValues passes most of them, one call per field, by reference to Days.GetItem, so each one
 * can be overwritten in place. Callers that read a field before that call get the literal shown
 * here. Four fields declared among the exception messages are not passed, so that call leaves them
 * at their defaults.
 */
using System;

namespace EvnoBex
{
	public class CortexPlayerApplication
	{
		// Standard captions
		public static string AppName = "Cortex Player";

		// Video Task Panel
		public static string DisplaySpeed = "Display Speed:";

		// 3DD events
		public static string Tailgating = "Tailgating";

		// Cameras
		public static string TopView = "TopView";
		public static string SideView = "SideView";

		// Video Exception Messages
		public static string ExportingHasFailed = "Exporting Has Failed";
		public static string FileHasAlreadyBeenExported = "File Has Already Been Exported";
		public static string CantplayrequestedAVC = "Can't Play Requested AVC";
		public static string FileCorrupted = "File Is Corrupted";
		/// <summary>
		/// This field shares its name with AVCToAVIConverterApplication.Fileismissing but is a
		/// separate field with its own text. Each class's GetLangValues handles only its own copy.
		/// </summary>
		public static string Fileismissing = "File Is Missing";
		public static string Fileisnotready = "File Is Not Ready";
		public static string StartTime = "Start Time:";
		public static string EndTime = "End Time:";

		//Alarm View Task Panel
		public static string Feed = "Feed:";
		public static string AlarmType = "Alarm Type:";

		public static string BrowseforFiles = "Browse For Files";

		// Alarm Exception Messages
		public static string FileisnotavalidjpbfilePleasetryagain = "File is not a valid JPB file. Please try again";
		public static string WrongFile = "Wrong file";
		public static string Failure = "Failure";
		public static string None = "None";

		// Startup Exception Messages
		public static string RemoteServerisprobablynotworking = "Remote Server is probably not working";
		public static string StartupFailure = "Startup Failure";
		public static string ErrorhasoccurredPleaserestarttheapplication = "Error has occurred. Please restart the application";
		public static string Serverisbusywithprocessingotherrequest = "Server is busy with processing other request, please try again in a few minutes";
		public static string ServerIsBusy = "Server Is Busy";
		public static string ExportPlayingFile = "Export Playing File...";

		/// <summary>
		/// GetLangValues does not pass this field or the three that follow to Days.GetItem, so that
		/// call leaves them holding this English text. A different value has to be assigned to them
		/// directly, or a matching call has to be added there.
		/// </summary>
		public static string AppisbusyPleasetryagaininafewseconds = "App is busy. Please try again in a few seconds";
		public static string ActionFailed = "Action Failed...";
		public static string Missingfile = "Missing file";
		public static string Nofilewasselected = "No file was selected";
		public static string AVCToAVIConverterapplicationismissing = "AVC To AVI Converter application is missing";

		public static string AlarmInformation = "Alarm Information";
		public static string VDUName = "VDU Name:";
		/// <summary>
		/// The calls in GetLangValues start with this field and do not follow declaration order.
		/// Each call receives only the field it names, so adding a field means adding its own call
		/// rather than relying on position.
		/// </summary>
		public static string Prepering = "Preparing for export...";

		public static string Unknown = "Unknown";
		public static string WrongFileName = "Wrong File name";

		/// <summary>
		/// From here to the end of the class, GetLangValues passes the fields in declaration order,
		/// directly after this one. A new field in this block can therefore get its call at the
		/// matching point.
		/// </summary>
		public static string Exit = "Exit";
		public static string TheSystemConfiguration = "The System Configuration";
		public static string NoAlarmBoxIsDisplayed = "No alarm box is displayed";
		public static string OpenScreenshotLocation = "Open screenshot location";
		public static string DisplayAlarmBox = "Display alarm box";
		public static string Screenshots = "Screenshots";
		public static string Configuration = "Configuration";
		public static string ScreenshotSavePath = "Screenshot save path";
		public static string OpenFolder = "Open folder";
		public static string Reduction = "Reduction";
		public static string Cancel = "Cancel";
		public static string Save = "Save";
		public static string CreatedSuccessfullyTheScreenshotWillBeSavedTo = "Created successfully! The screenshot will be saved to";
		public static string PathDoesNotExistIsItCreatedDirectly = "Path does not exist! Is it created directly?";
		public static string CreateFailure = "Create failure";
		public static string RestoreSystemSettings = "Restore system Settings";
		public static string TheSystemConfigurationWasRestoredSuccessfully = "The system configuration was restored successfully";
		public static string AreYouSureAboutReduction = "Are you sure about reduction?";
		public static string SaveSuccess = "Save success";
		public static string ScreenshotPathDoesNotExistCannotSave = "Screenshot path does not exist! Cannot save!";
		public static string VideoStopFailure = "Video stop failure!";
		public static string ScreenshotOfSuccess = "Screenshot of success";
		public static string ScreenshotsFailed = "Screenshots failed";

		/// <remarks>
		/// Loads the string values
		/// </remarks>
		public static void GetLangValues ()
		{
			// Passes 55 of the 59 fields, each once, by reference to Days.GetItem, which can
			// overwrite them in place. Running it again hands GetItem the values left by the
			// previous run rather than the literals above. After the first replacement these
			// fields no longer hold the English text.
			Days.GetItem(ref Prepering);
			Days.GetItem(ref ExportPlayingFile);
			Days.GetItem(ref VDUName);
			Days.GetItem(ref AppName);
			Days.GetItem(ref DisplaySpeed);
			Days.GetItem(ref Tailgating);
			Days.GetItem(ref TopView);
			Days.GetItem(ref SideView);
			Days.GetItem(ref StartTime);
			Days.GetItem(ref EndTime);
			Days.GetItem(ref Feed);
			Days.GetItem(ref AlarmType);
			Days.GetItem(ref BrowseforFiles);
			Days.GetItem(ref FileisnotavalidjpbfilePleasetryagain);
			Days.GetItem(ref WrongFile);
			Days.GetItem(ref Failure);
			Days.GetItem(ref RemoteServerisprobablynotworking);
			Days.GetItem(ref ErrorhasoccurredPleaserestarttheapplication);
			Days.GetItem(ref Serverisbusywithprocessingotherrequest);
			Days.GetItem(ref ServerIsBusy);
			Days.GetItem(ref StartupFailure);
			Days.GetItem(ref AlarmInformation);
			Days.GetItem(ref FileCorrupted);
			Days.GetItem(ref Fileismissing);
			Days.GetItem(ref Fileisnotready);
			Days.GetItem(ref CantplayrequestedAVC);
			Days.GetItem(ref ExportingHasFailed);
			Days.GetItem(ref FileHasAlreadyBeenExported);
			Days.GetItem(ref Unknown);
			Days.GetItem(ref ActionFailed);
			Days.GetItem(ref None);
			Days.GetItem(ref WrongFileName);
			Days.GetItem(ref Exit);
			Days.GetItem(ref TheSystemConfiguration);
			Days.GetItem(ref NoAlarmBoxIsDisplayed);
			Days.GetItem(ref OpenScreenshotLocation);
			Days.GetItem(ref DisplayAlarmBox);
			Days.GetItem(ref Screenshots);
			Days.GetItem(ref Configuration);
			Days.GetItem(ref ScreenshotSavePath);
			Days.GetItem(ref OpenFolder);
			Days.GetItem(ref Reduction);
			Days.GetItem(ref Cancel);
			Days.GetItem(ref Save);
			Days.GetItem(ref CreatedSuccessfullyTheScreenshotWillBeSavedTo);
			Days.GetItem(ref PathDoesNotExistIsItCreatedDirectly);
			Days.GetItem(ref CreateFailure);
			Days.GetItem(ref RestoreSystemSettings);
			Days.GetItem(ref TheSystemConfigurationWasRestoredSuccessfully);
			Days.GetItem(ref AreYouSureAboutReduction);
			Days.GetItem(ref SaveSuccess);
			Days.GetItem(ref ScreenshotPathDoesNotExistCannotSave);
			Days.GetItem(ref VideoStopFailure);
			Days.GetItem(ref ScreenshotOfSuccess);
			Days.GetItem(ref ScreenshotsFailed);
		}
	}
}
