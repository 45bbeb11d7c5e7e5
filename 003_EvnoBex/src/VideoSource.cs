/*
 * Supplies the video source application's menu, device and feed captions, camera connection
 * labels, vendor names and failure messages as public static string fields holding English text.
 * GetLangValues passes most fields by reference to Days.GetItem so they can be overwritten in
 * place. Six fields are not passed there, so that call leaves them at their defaults. Two texts
 * are composite format strings with a {0} slot that the caller fills.
 */
using System;

namespace EvnoBex
{
	public static class VideoSource
	{
		/// <summary>
		/// This field is declared ahead of the standard captions but is passed near the end of
		/// GetLangValues, after MissingProductHelpFile.
		/// </summary>
		public static string RtcpSyncTimeout = "RTCP Synchronization timeout (seconds)";
		// standard captions
		public static string File = "&File";
		public static string Devices = "Devices";
		public static string Exit = "&Exit";
		public static string Properties = "Properties";
		public static string MinimizeMode = "Minimize Mode";
		public static string AutoLoad = "Auto Load";
		public static string Actions = "Actions";
		public static string Help = "Help";
		public static string ProductHelp = "&Product Help";
		public static string About = "About";
		public static string VideoView = "Video View";
		public static string Remove = "Remove";
		public static string Show = "Show";
		public static string Rename = "Rename";

		// failure errors
		public static string FailedPlayingFeed = "Failed playing feed";
		public static string FailedUpdatingFeedsProperties = "Failed updating feeds properties, Mvs Source not specified";
		public static string AddFeedsEventWithNoFeedsToAdd = "Add feeds event with no feeds to add";
		public static string FailedAddingCameraSource = "Failed adding camera source";
		/// <summary>
		/// GetLangValues does not pass this field to Days.GetItem, so it keeps this English text
		/// after that call. The text ends at "from" with no placeholder, so whatever follows it in
		/// a message has to be appended separately, as with FailedCreatingFeedTreeNodeFor.
		/// </summary>
		public static string FailedLoadingMvsAssemblyFrom = "Failed loading Mvs assembly from";
		public static string FailedCreatingFeedTreeNodeFor = "Failed creating feed tree node for";
		public static string FailedEmptyDeviceName = "Name cannot be empty";
		/// <summary>
		/// Unlike the "from" and "for" texts above, this one carries a {0} slot.
		/// string.Format(FailedDeviceAlreadyExists, "Cam1") gives "Device 'Cam1' already exists". A
		/// replacement from Days.GetItem that drops {0} loses the name, and one that adds {1}
		/// throws FormatException when formatted with one argument.
		/// </summary>
		public static string FailedDeviceAlreadyExists = "Device '{0}' already exists";

		// Camera detalis captions
		public static string Host = "Host";
		public static string UserName = "User Name";
		public static string Password = "Password";
		public static string Camera = "Camera";
		public static string FrameRate = "Frame Rate";
		public static string FrameSize = "Frame Size";
		public static string OK = "OK";
		public static string Cancel = "Cancel";
		public static string PingingHost = "Pinging Host";
		/// <summary>
		/// GetLangValues leaves out this field, as it does ChangeNickName, HalfFrameRate,
		/// CurrentNickName and NewNickName below, so these keep their English text after that call.
		/// </summary>
		public static string GPUIndex = "GPU Index";
		public static string AddFeed = "Add Feed";
		public static string AddFeeds = "Add Feeds";
		public static string DeleteFeed = "Delete Feed";
		public static string FailedCreatingFeed = "Failed creating feed";
		public static string FilePath = "File Path";
		public static string Replay = "Replay";
		public static string Restart = "Restart";
		public static string SelectFeeds = "Select Feeds";
		public static string ChangeNickName = "Change Nick Name";
		public static string Port = "Port";
		public static string Domain = "Domain";
		public static string DeleteIntegrationDialogHistory = "Delete all integration dialog history";
		public static string DeleteDialogHistory = "Delete all dialog history";
		public static string MissingProductHelpFile = "Missing product help file";
		public static string HalfFrameRate = "Half Frame Rate";
		public static string CurrentNickName = "Current nickname";
		public static string NewNickName = "New nickname";

		// HIK TCP Forms
		public static string AllFieldsAreRequired = "All fields are required";

		// Various Errors
		public static string CantFindHost = "Couldn't find host '{0}'";
		public static string DaHuaAddFeed = "DaHua Add Feed";
		public static string HostIPAndPort = "Host IP(:Port)";
		public static string DeviceType = "Device Type";
		public static string FeedDeleteFailed = "Feed delete failed";
		public static string ConnectionLost = "Connection is lost";
		public static string DisconnectDevice = "Disconnect The Device";

		// For SubFeed Selection
		public static string DaHua = "DaHua";
		/// <summary>
		/// The vendor names DaHua, HiK and Onssi are plain strings passed to Days.GetItem like the
		/// captions. Any comparison against them therefore sees the replaced value once
		/// GetLangValues has run.
		/// </summary>
		public static string HiK = "HiK";
		public static string Onssi = "Onssi";

		public static string OnssiFeedsSelector = "Onssi Feeds Selector";
		public static string ServerConnection = "Server Connection";
		public static string Connect = "Connect";
		public static string FeedsSelector = "Feeds Selector";
		public static string AvailableFeeds = "Available Feeds";
		public static string SelectedFeeds = "Selected Feeds";

		// for Connection Form
		public static string ConnectionFailed = "Connection Failed";
		public static string HostNameCanNotBeEmpty = "Host name can not be empty";
		public static string PortCanNotBeEmpty = "Port can not be empty";
		public static string UserNameCanNotBeEmpty = "User name can not be empty";
		public static string PasswordCanNotBeEmpty = "Password can not be empty";
		public static string LoginFailure = "Login Failure";
		public static string Feed = "Feed";

		// for Hik TCP Select Feeds
		public static string StreamType = "Stream Type";
		public static string MainStream = "Main Stream";
		public static string SubStream = "Sub Stream";

		public static string RegisteredFailureCanNotPlay = "Registered failure, cannot play";
		public static string ErrorFromHikSDK = "Error from Hik SDK";
		public static string ErrorFromDaHuaSDK = "Error from DaHua SDK";
		public static string AddVideoChannels = "Add Video Channels";

		public static string IPAddress = "IPAddress";
		public static string CanNotFindHost = "Can not find host";
		public static string PlaintextDeviceLoading = "Plaintext device loading";
		public static string SetTheConfigurationFile = "Set the configuration file";
		public static string RefreshAllChannels = "Refresh all channels";

		/// <remarks>
		/// Loads the string values
		/// </remarks>
		public static void GetLangValues ()
		{
			// Passes 80 of the 86 fields, each once, by reference to Days.GetItem. The order does
			// not strictly follow declaration; for example, Actions comes before MinimizeMode and
			// CanNotFindHost before IPAddress. Running this twice gives GetItem the already
			// replaced values rather than the literals above.
			Days.GetItem(ref File);
			Days.GetItem(ref Exit);
			Days.GetItem(ref Devices);
			Days.GetItem(ref Properties);
			Days.GetItem(ref Actions);
			Days.GetItem(ref MinimizeMode);
			Days.GetItem(ref AutoLoad);
			Days.GetItem(ref Help);
			Days.GetItem(ref ProductHelp);
			Days.GetItem(ref About);
			Days.GetItem(ref VideoView);
			Days.GetItem(ref Remove);
			Days.GetItem(ref Show);
			Days.GetItem(ref Rename);
			Days.GetItem(ref FailedPlayingFeed);
			Days.GetItem(ref FailedUpdatingFeedsProperties);
			Days.GetItem(ref AddFeedsEventWithNoFeedsToAdd);
			Days.GetItem(ref FailedAddingCameraSource);
			Days.GetItem(ref FailedCreatingFeedTreeNodeFor);
			Days.GetItem(ref FailedEmptyDeviceName);
			Days.GetItem(ref FailedDeviceAlreadyExists);
			Days.GetItem(ref Host);
			Days.GetItem(ref UserName);
			Days.GetItem(ref Password);
			Days.GetItem(ref Camera);
			Days.GetItem(ref FrameRate);
			Days.GetItem(ref FrameSize);
			Days.GetItem(ref OK);
			Days.GetItem(ref Cancel);
			Days.GetItem(ref PingingHost);
			Days.GetItem(ref AddFeed);
			Days.GetItem(ref AddFeeds);
			Days.GetItem(ref DeleteFeed);
			Days.GetItem(ref FailedCreatingFeed);
			Days.GetItem(ref FilePath);
			Days.GetItem(ref Replay);
			Days.GetItem(ref Restart);
			Days.GetItem(ref SelectFeeds);
			Days.GetItem(ref Port);
			Days.GetItem(ref Domain);
			Days.GetItem(ref DeleteIntegrationDialogHistory);
			Days.GetItem(ref DeleteDialogHistory);
			Days.GetItem(ref MissingProductHelpFile);
			Days.GetItem(ref RtcpSyncTimeout);
			Days.GetItem(ref AllFieldsAreRequired);
			Days.GetItem(ref CantFindHost);
			Days.GetItem(ref DaHuaAddFeed);
			Days.GetItem(ref HostIPAndPort);
			Days.GetItem(ref DeviceType);
			Days.GetItem(ref FeedDeleteFailed);
			Days.GetItem(ref ConnectionLost);
			Days.GetItem(ref DisconnectDevice);
			Days.GetItem(ref DaHua);
			Days.GetItem(ref HiK);
			Days.GetItem(ref Onssi);
			Days.GetItem(ref OnssiFeedsSelector);
			Days.GetItem(ref ServerConnection);
			Days.GetItem(ref Connect);
			Days.GetItem(ref FeedsSelector);
			Days.GetItem(ref AvailableFeeds);
			Days.GetItem(ref SelectedFeeds);
			Days.GetItem(ref ConnectionFailed);
			Days.GetItem(ref HostNameCanNotBeEmpty);
			Days.GetItem(ref PortCanNotBeEmpty);
			Days.GetItem(ref UserNameCanNotBeEmpty);
			Days.GetItem(ref PasswordCanNotBeEmpty);
			Days.GetItem(ref LoginFailure);
			Days.GetItem(ref Feed);
			Days.GetItem(ref StreamType);
			Days.GetItem(ref MainStream);
			Days.GetItem(ref SubStream);
			Days.GetItem(ref RegisteredFailureCanNotPlay);
			Days.GetItem(ref ErrorFromHikSDK);
			Days.GetItem(ref ErrorFromDaHuaSDK);
			Days.GetItem(ref AddVideoChannels);
			Days.GetItem(ref CanNotFindHost);
			Days.GetItem(ref IPAddress);
			Days.GetItem(ref PlaintextDeviceLoading);
			Days.GetItem(ref SetTheConfigurationFile);
			// This is the last call; a field added to the class needs its own call here, or it
			// keeps its declared text.
			Days.GetItem(ref RefreshAllChannels);
		}
	}
}
