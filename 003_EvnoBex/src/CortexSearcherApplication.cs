/*
 * Provides the Cortex Searcher's English captions, report and graph names, tree, menu and popup
 * labels, list column headers and error texts as public static string fields. GetLangValues passes
 * all 100 of them, each once, by reference to Days.GetItem so they can be replaced in place.
 * Readers must therefore run after it to see replaced text. Several names here also exist in other
 * classes of the namespace, such as Exit or TopView. Those are separate fields, and each class's
 * GetLangValues touches only its own.
 */
using System;

namespace EvnoBex
{
	public class CortexSearcherApplication
	{
		// Standard captions
		public static string DefaultSite = "Default Site";
		public static string CortexSearcher = "Cortex Searcher";
		public static string EventsListReport = "Events List Report";
		public static string HourlyReport = "Hourly Report";
		public static string EventTypeReport = "Event Type Report";
		public static string SpecificFeedReport = "Specific Feed Report";
		public static string Bar = "Bar";
		public static string Pie = "Pie";
		public static string Table = "Table";
		public static string DisplaySpeed = "Display Speed:";
		public static string Exiting = "Exiting...";
		public static string AreyousureyuwanttoexitCortexSearcherapplication = "Are you sure you want to exit the Cortex Searcher application?";
		public static string Results = "Results:";
		/// <summary>
		/// This is the only caption in the class that carries an ampersand. It is stored, and
		/// passed to Days.GetItem, with the ampersand included.
		/// </summary>
		public static string Tools = "&Tools";
		public static string None = "None";
		public static string EventsView = "Events View";
		public static string DeviceName = "Device Name:";
		/// <summary>
		/// This labelled caption ends with a colon. FeedName, declared under the column headers, is
		/// a separate field with no space or colon, so the two are replaced independently.
		/// </summary>
		public static string FeedName1 = "Feed Name:";

		// World Options
		public static string TopView = "TopView";
		/// <summary>
		/// TopView and SideView hold text without spaces, identical to the fields of the same names
		/// in CortexPlayerApplication. The classes still keep separate copies.
		/// </summary>
		public static string SideView = "SideView";

		public static string ReportName = "Report Name:";
		public static string GraphType = "Graph Type:";

		// 3Dd events
		public static string Tailgating = "Tailgating";

		// Display modes
		public static string DisplayMode = "Display Mode";

		// Explorer header
		public static string AlarmsView = "Alarms View";
		public static string ReportsView = "Reports View";

		// Tree Errors
		public static string AlarmsDirectoryIsMissing = "Alarms Directory Is Missing";
		public static string IsDisconnected = "Is Disconnected";

		// Popup Menus
		public static string RefreshDevices = "Refresh Devices";
		public static string PlayAlarm = "Play Alarm";
		public static string DeleteFile = "Delete File";
		public static string ExportFile = "Export File";

		// Menu Items

		public static string ProductHelp = "Product Help";
		public static string Search = "Search";

		// Exception messages
		public static string AVCToAVIConverterapplication = "AVC To AVI Converter application is missing";
		public static string Information = "Information...";
		public static string AppisbusyPleasetryagain = "App is busy. Please try again in a few seconds";
		public static string ActionFailed = "Action Failed...";
		public static string Changeswilltakeplaceafterrefreshingthe = "Changes will take place after refreshing the tree node";
		public static string CortexSearcherbuildnumber = "Cortex Searcher build number:";
		public static string PleasewaitLoadingmaytakeafewminutes = "Please wait, loading may take a few minutes...";

		// Menu Items
		public static string Help = "Help";
		public static string IPEditor = "IP Editor...";

		public static string About = "About";

		public static string SpecificTime = "Specific Time";
		public static string Date = "Date";
		public static string Hr = "Hr";
		public static string Min = "Min";

		public static string StartTime = "Start Time:";
		public static string EndTime = "End Time:";
		public static string AlarmType = "Alarm Type:";
		public static string LastDay = "Last Day";
		public static string LastHour = "Last Hour";

		public static string Criteria = "Criteria:";
		public static string Cancel = "Cancel";

		public static string LoadingFiles = "Loading Files...";

		public static string NumberOfJPBFiles = "Number Of JPB Files:";
		public static string NumberOfAlarms = "Number Of Alarms:";

		// For column header
		public static string ScannerName = "ScannerName";
		public static string FeedName = "FeedName";
		/// <summary>
		/// The column-header group uses the same words as labels elsewhere in the class, but
		/// without spaces or colons. The Only suffix keeps these fields distinct from the
		/// colon-bearing StartTime, EndTime and AlarmType fields, and each of the two sets gets its
		/// own call in GetLangValues.
		/// </summary>
		public static string StartTimeOnly = "StartTime";
		public static string EndTimeOnly = "EndTime";
		public static string AlarmTypeOnly = "AlarmType";

		// messages
		public static string ErroroccurredwhileOpeningthefile = "Error occurred while opening the file, please perform a refresh action";
		public static string Error = "Error";
		public static string Exit = "Exit";
		public static string SnapShot = "Snapshot";
		public static string Video = "Video";
		public static string NoIPsExist = "No IPs Exist";
		public static string PreparingForExport = "Preparing for export";
		public static string Stop = "Stop";
		public static string FilecontainingRemoteIPaddressesismissing = "The file containing the Remote IP addresses is missing!!! Please update the requested IPs.";
		public static string MissingIPFile = "Missing IP File...";
		public static string WrongDates = "Wrong Dates";
		public static string Pleasemakesuretheselected = "Please make sure the selected date/time is correct";
		public static string WrongSelection = "Wrong Selection";
		public static string Pleaseselectacorrectnode = "Please select a correct node";
		public static string Areyousureyouwanttodelete = "Are you sure you want to delete the selected files and all their alarms";
		public static string FileDeletion = "File Deletion";
		public static string Analarmiscurrentlyplaying = "An alarm is currently playing, would you like to continue with the deletion?";
		public static string StartupFailure = "Startup Failure";
		/// <summary>
		/// This is the same wording as
		/// CortexPlayerApplication.ErrorhasoccurredPleaserestarttheapplication, but with a comma
		/// where that one has a full stop. The two fields are not linked.
		/// </summary>
		public static string Errorhasoccurred = "Error has occurred, Please restart the application";
		public static string ServerIsBusy = "Server Is Busy";
		public static string Serverisbusywithprocessing = "Server is busy with processing other request, please try again in a few minutes";
		/// <summary>
		/// This message differs from ErroroccurredwhileOpeningthefile above by also offering to
		/// choose another file. Both are passed separately and can be replaced independently.
		/// </summary>
		public static string ErroroccurredwhileOpeningthefilepleaseperform = "An error occurred while opening the file. Please perform a refresh action or choose another file";

		/// <summary>
		/// This is a composite format string whose {0:D} slot takes an integer.
		/// string.Format(TooManyResults, 500) yields "Too many (more than 500) alarms found...",
		/// and the \n puts the second sentence on a new line. A double as the argument makes the D
		/// specifier throw FormatException. A replacement text from Days.GetItem that adds a {1}
		/// placeholder would throw when formatted with one argument.
		/// </summary>
		public static string TooManyResults = "Too many (more than {0:D}) alarms found. Not all of them could be displayed.\nPlease redefine your search to narrow result set.";
		public static string Play = "Play";
		public static string Pause = "Pause";
		public static string Resume = "Resume";
		public static string Classification = "Classification:";
		public static string All = "All";
		public static string Human = "Human";
		public static string Vehicle = "Vehicle";
		public static string Other = "Other";

		public static string TheSystemConfiguration = "The System Configuration";
		public static string Configuration = "Configuration";
		public static string CrystalReportFile = "Crystal report file:";
		public static string OpenThePath = "Open the path";
		public static string Reduction = "Reduction";
		public static string Save = "Save";

		/// <remarks>
		/// Loads the string values
		/// </remarks>
		public static void GetLangValues ()
		{
			// Passes all 100 fields, each once, by reference to Days.GetItem. The call order
			// differs from the declaration order, so when adding a field, check this list rather
			// than relying on position. A field left out of this list keeps its English literal
			// after the call. Running this again hands GetItem the previously replaced values, not
			// the literals.
			Days.GetItem(ref Video);
			Days.GetItem(ref SnapShot);
			Days.GetItem(ref Exit);
			Days.GetItem(ref DefaultSite);
			Days.GetItem(ref LoadingFiles);
			Days.GetItem(ref CortexSearcher);
			Days.GetItem(ref EventsListReport);
			Days.GetItem(ref Criteria);
			Days.GetItem(ref Results);
			Days.GetItem(ref DisplaySpeed);
			Days.GetItem(ref Exiting);
			Days.GetItem(ref AreyousureyuwanttoexitCortexSearcherapplication);
			Days.GetItem(ref Bar);
			Days.GetItem(ref Pie);
			Days.GetItem(ref Table);
			Days.GetItem(ref SpecificFeedReport);
			Days.GetItem(ref EventTypeReport);
			Days.GetItem(ref HourlyReport);
			Days.GetItem(ref Tools);
			Days.GetItem(ref AlarmsView);
			Days.GetItem(ref ReportsView);
			Days.GetItem(ref Changeswilltakeplaceafterrefreshingthe);
			Days.GetItem(ref ActionFailed);
			Days.GetItem(ref CortexSearcherbuildnumber);
			Days.GetItem(ref PleasewaitLoadingmaytakeafewminutes);
			Days.GetItem(ref Help);
			Days.GetItem(ref IPEditor);
			Days.GetItem(ref SpecificTime);
			Days.GetItem(ref Date);
			Days.GetItem(ref Hr);
			Days.GetItem(ref Min);
			Days.GetItem(ref StartTime);
			Days.GetItem(ref EndTime);
			Days.GetItem(ref AlarmType);
			Days.GetItem(ref LastDay);
			Days.GetItem(ref LastHour);
			Days.GetItem(ref Cancel);
			Days.GetItem(ref NumberOfJPBFiles);
			Days.GetItem(ref NumberOfAlarms);
			Days.GetItem(ref ScannerName);
			Days.GetItem(ref FeedName);
			Days.GetItem(ref StartTimeOnly);
			Days.GetItem(ref EndTimeOnly);
			Days.GetItem(ref AlarmTypeOnly);
			Days.GetItem(ref ErroroccurredwhileOpeningthefile);
			Days.GetItem(ref Error);
			Days.GetItem(ref FilecontainingRemoteIPaddressesismissing);
			Days.GetItem(ref MissingIPFile);
			Days.GetItem(ref WrongDates);
			Days.GetItem(ref Pleasemakesuretheselected);
			Days.GetItem(ref WrongSelection);
			Days.GetItem(ref Pleaseselectacorrectnode);
			Days.GetItem(ref Areyousureyouwanttodelete);
			Days.GetItem(ref FileDeletion);
			Days.GetItem(ref Analarmiscurrentlyplaying);
			Days.GetItem(ref StartupFailure);
			Days.GetItem(ref Errorhasoccurred);
			Days.GetItem(ref ServerIsBusy);
			Days.GetItem(ref Serverisbusywithprocessing);
			Days.GetItem(ref ErroroccurredwhileOpeningthefilepleaseperform);
			Days.GetItem(ref AlarmsDirectoryIsMissing);
			Days.GetItem(ref IsDisconnected);
			Days.GetItem(ref RefreshDevices);
			Days.GetItem(ref PlayAlarm);
			Days.GetItem(ref DeleteFile);
			Days.GetItem(ref ExportFile);
			Days.GetItem(ref ProductHelp);
			Days.GetItem(ref Search);
			Days.GetItem(ref AVCToAVIConverterapplication);
			Days.GetItem(ref Information);
			Days.GetItem(ref AppisbusyPleasetryagain);
			Days.GetItem(ref About);
			Days.GetItem(ref None);
			Days.GetItem(ref EventsView);
			Days.GetItem(ref DeviceName);
			Days.GetItem(ref FeedName1);
			Days.GetItem(ref TopView);
			Days.GetItem(ref SideView);
			Days.GetItem(ref ReportName);
			Days.GetItem(ref GraphType);
			Days.GetItem(ref Tailgating);
			Days.GetItem(ref DisplayMode);
			Days.GetItem(ref NoIPsExist);
			Days.GetItem(ref PreparingForExport);
			Days.GetItem(ref Stop);
			Days.GetItem(ref Play);
			Days.GetItem(ref Pause);
			Days.GetItem(ref Resume);
			Days.GetItem(ref TooManyResults);
			Days.GetItem(ref Classification);
			Days.GetItem(ref All);
			Days.GetItem(ref Human);
			Days.GetItem(ref Vehicle);
			Days.GetItem(ref Other);
			Days.GetItem(ref TheSystemConfiguration);
			Days.GetItem(ref Configuration);
			Days.GetItem(ref CrystalReportFile);
			Days.GetItem(ref OpenThePath);
			Days.GetItem(ref Reduction);
			Days.GetItem(ref Save);
		}
	}
}
