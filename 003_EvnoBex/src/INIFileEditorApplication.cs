/*
 * Stores the IP editor's window captions, button labels and validation messages as public static
 * string fields. GetLangValues passes all fifteen, each once and in declaration order, by
 * reference to Days.GetItem so they can be replaced in place.
 */
using System;

namespace EvnoBex
{
	public class INIFileEditorApplication
	{
		public static string VideoDetectionUnitIPs = "Video Detection Unit IPs";
		public static string AddVDUIPAddresstosearcher = "Add VDU IP Address";
		/// <summary>
		/// Add, Save and Exit carry an ampersand while Remove does not. GetLangValues passes each
		/// text to Days.GetItem exactly as declared, ampersand included.
		/// </summary>
		public static string Add = "&Add";
		public static string NumberOfIPs = "Number of IPs:";
		public static string Remove = "Remove";
		public static string Save = "&Save";
		public static string Exit = "&Exit";
		public static string IfChangesweremadeRefreshaction = "If changes were made, the Refresh/Restart application action must be performed before changes will take effect";
		public static string IpEditing = "IP Editing";

		// Exception messages
		public static string Allfieldsmustbeentered = "All fields must be filled";
		public static string WrongIPnumber = "Wrong IP number";
		public static string Ipalreadyexists = "IP already exists";
		public static string Exiting = "Exiting...";
		public static string Areyousureyouwanttoexitdatawontbesaved = "Are you sure you want to exit? Data won't be saved";
		public static string PleaseenteravalidIPnumber = "Please enter a valid IP number";

		/// <remarks>
		/// Loads the string values
		/// </remarks>
		public static void GetLangValues ()
		{
			// Adding a field means adding its call here too; otherwise it stays at its English
			// default after this runs.
			Days.GetItem(ref VideoDetectionUnitIPs);
			Days.GetItem(ref AddVDUIPAddresstosearcher);
			Days.GetItem(ref Add);
			Days.GetItem(ref NumberOfIPs);
			Days.GetItem(ref Remove);
			Days.GetItem(ref Save);
			Days.GetItem(ref Exit);
			Days.GetItem(ref IfChangesweremadeRefreshaction);
			Days.GetItem(ref IpEditing);
			Days.GetItem(ref Allfieldsmustbeentered);
			Days.GetItem(ref WrongIPnumber);
			Days.GetItem(ref Ipalreadyexists);
			Days.GetItem(ref Exiting);
			Days.GetItem(ref Areyousureyouwanttoexitdatawontbesaved);
			Days.GetItem(ref PleaseenteravalidIPnumber);
		}
	}
}
