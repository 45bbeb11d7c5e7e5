/*
 * Holds the user-facing text for the Reporter Manager as public static string fields, each
 * starting out with its English wording. GetLangValues passes each field by ref to Days.GetItem,
 * so the text can be swapped in place. Readers see the initializer until that method has run. The
 * field names largely mirror PolicyManagerApplication, but the wording differs in places, and this
 * class adds feed-group menu texts and lacks the Cortex Server messages.
 */
using System;

namespace EvnoBex
{
    /// <summary>
    /// A field added here keeps only its English text unless a matching Days.GetItem call is also
    /// added to GetLangValues. This class shares no storage with PolicyManagerApplication, so edits
    /// to one do not reach the other.
    /// </summary>
    public class ReporterManagerApplication
    {
        public static string ReporterManagerBuildNumber = "Reporter Manager Application build number:";
        public static string AppName = "Reporter Manager";
        public static string RemoveVDUs = "Remove VDUs";
        public static string View = "View";
        public static string AllUsers = "All Users";		
		/// <summary>
		/// This field ends with a colon, unlike the same-named field in PolicyManagerApplication,
		/// so code that appends its own colon would show two.
		/// </summary>
		public static string LoggedInAs = "Logged In As:";		
		public static string Rules = "Rules";
        public static string All = "All";
        public static string None = "None";
		public static string UserName = "User Name:";
        public static string UserNameOnly = "User Name:";
        public static string Password = "Password:";
        public static string PasswordOnly = "Password";
        public static string Login = "Login";
        public static string NewSiteName = "New Site Name:";
        public static string Add = "Add";
        public static string Remove = "Remove";
        public static string RemoveSites = "Remove Sites:";
        /// <summary>
        /// MemberOf ends with a colon and MemberOf1 does not. They are separate fields with the
        /// same words.
        /// </summary>
        public static string MemberOf = "Member Of:";
        /// <summary>
        /// MemberOf1 is not passed to Days.GetItem in GetLangValues, so it keeps this English text
        /// even after that method runs.
        /// </summary>
        public static string MemberOf1 = "Member Of";
        public static string Permissions = "Permissions";
        public static string PrivateDetails = "Private Details";
        public static string UsersInGroup = "Users In Group";
        /// <summary>
        /// The colon here is absent from the same-named PolicyManagerApplication field.
        /// </summary>
        public static string GroupName = "Group Name:";
		public static string UserGroup = "User Group";
		public static string AllGroups = "All Groups";
        public static string Site = "Site";
        public static string VDU = "VDU";
        public static string Feed = "Feed";
        public static string EnterGroupsName = "Enter Group's Name:";
        public static string AddGroup = "Add Group";
        public static string Language = "Language:";
        public static string Submit = "Submit";
		public static string Main = "Main";
        public static string AllFeeds = "All Feeds";
        public static string AllVDUs = "All VDUs:";
        /// <summary>
        /// The menu texts from File onward have no ampersand, except Profiles and
        /// EditGroupPermissions. So they differ from the same-named fields in
        /// PolicyManagerApplication.
        /// </summary>
        public static string File = "File";
        public static string Save = "Save";
        public static string Refresh = "Refresh";
        public static string Exit = "Exit";
        /// <summary>
        /// Profiles keeps its ampersand, while Profiles1 further down holds the plain word.
        /// </summary>
        public static string Profiles = "&Profiles";
        public static string User = "User";
        public static string Group = "Group";
        public static string AddNewUser = "Add New User";
        public static string DeleteUser = "Delete User";
        public static string ChangeUsersGroup = "Change User's Group";
        public static string AddNewSites = "Add New Sites";
        /// <summary>
        /// The three feed-group menu texts exist only in this class and are the first ones
        /// GetLangValues processes.
        /// </summary>
        public static string AddNewFeedsGroup = "Add New Feeds Group";
        public static string RemoveFeedsGroup = "Remove New Feeds Group";
        public static string EditFeedsGroup = "Edit New Feeds Group";
        public static string AddNewGroup = "Add New Group";
        public static string DeleteGroup = "Delete Group";
        /// <summary>
        /// EditGroupPermissions keeps an ampersand, while the surrounding menu texts in this class
        /// have none.
        /// </summary>
        public static string EditGroupPermissions = "&Edit Group Permissions";
        public static string Tools = "Tools";
        public static string SiteTool = "Site Tool";
        public static string RemoveVDU = "Remove VDU";
        public static string AddSite = "Add Site";
        public static string RemoveSite = "Remove Site";
        public static string EditSites = "Edit Sites";
        public static string Help = "Help";
        public static string ProductHelp = "Product Help";
        public static string About = "About";
        public static string Failure = "Failure";
        public static string Pleaseenteravalidgroupname = "Please enter a valid group name";
        public static string groupnameistoolong = "Group name is too long";
        public static string GroupnamealreadyexistsinDatabase = "Group name already exists in Database, Please try again";
        public static string Groupalreadyexists = "Group already exists";
        /// <summary>
        /// Wording differs from the same-named PolicyManagerApplication field, although the field
        /// name is the same.
        /// </summary>
        public static string PleaseonlyenterAlphanumericalcharacters = "Please only enter Alphanumerical characters";		        
		public static string PleaseenterUserNameandPassword = "Please enter User Name and Password";
		public static string Detailsaremissing = "Details are missing";
		public static string PleaseenterUserName = "Please enter User Name";
        public static string UserNameismissing = "User Name is missing";
        public static string PleaseenterPassword = "Please enter Password";
        public static string Passwordismissing = "Password is missing";
		public static string ViewerCustomerNumberalreadyexistsinDatabase = "ViewerCustomerNumber already exists in Database, Please try again";
        public static string ViewerCustomerNumberexists = "ViewerCustomerNumber exists";
        /// <summary>
        /// Text differs from the PolicyManagerApplication field of the same name, which tells the
        /// user to try again rather than to enter another name.
        /// </summary>
        public static string UserNamealreadyexistsinDatabase = "UserName already exists, Please enter another UserName";
        public static string UserNamealreadyexists = "UserName already exists";
        public static string PleaseonlyenterNumericcharacters = "Please enter only numeric characters";
        public static string WrongFormat = "Wrong Format";
        /// <summary>
        /// The prompt names the Reporter Manager application inside the text, so it cannot be
        /// shared with the Policy Manager copy.
        /// </summary>
        public static string Wouldyoulikeosaveallofyourchangesbeforeexiting = "Would you like to save all of your changes before exiting the Reporter Manager application";
        public static string Exiting = "Exiting...";
        public static string Areyousureyuwanttodeletetheselecteduser = "Are you sure you want to delete the selected user";        
        public static string UserDeletion = "User Deletion";
        public static string ThisUserCantBeDeleted = "This User Can't Be Deleted";
        public static string DeletionFailed = "Deletion Failed";
        public static string Areyousureyouwanttodeletetheselectedgroup = "Are you sure you want to delete the selected group";
        public static string GroupDeletion = "Group Deletion";
        public static string ThisGroupCantBeDeleted = "This Group Can't Be Deleted";
        public static string Groupisnotempty = "Group is not empty";
        public static string LoginFailed = "Login Failed";
        public static string WrongUserNameorPassword = "Wrong User Name or Password...";
        /// <summary>
        /// A single confirmation string with no closing question mark, replaced as a whole by one
        /// Days.GetItem call.
        /// </summary>
        public static string ThisactionwillalsodeleteallreferencesVDU = "This action will also delete all references to the VDU, including all of it's permissions. Are you sure you want to remove the selected VDU's and all their permissions";
        public static string RemoveVDUOnly = "Remove VDU";
        public static string Sitealreadyexists = "Site already exists";
        public static string SiteExists = "Site Exists";
        public static string WrongOperation = "Wrong Operation";
        public static string OnlyDevicescanbeDragged = "Only devices can be dragged";
        public static string SiteDeletionFailed = "Site Deletion Failed";
        public static string Sitewithdevicescantbedeleted = "Site with devices can't be deleted";
        public static string PleaseenteronlyNumericcharacters = "Please enter only Numeric characters";
        public static string WrongUserName = "Wrong UserName";
        /// <summary>
        /// The message names a default user name, but this class only holds the wording and assigns
        /// nothing.
        /// </summary>
        public static string UserNamecantbeemptyDefaultUserName = "UserName can't be empty, Default UserName is now DefaultName";
        public static string WrongPassword = "Wrong Password";
        /// <summary>
        /// The default password appears only in the message text; no field here stores a password.
        /// </summary>
        public static string PasswordcantbeemptyDefaultPassword = "Password can't be empty, Default Password is now 123";
        public static string Error = "Error";
        public static string UserAdmncnonlybeamemberofAdmingroup = "User Admin can only be a member of Admin group";
        public static string DefaultUsercanonlybeamemberof = "DefaultUser can only be a member of DefaultPermissions group";
        public static string UseralreadyexistinthatgroupPleasetryagain = "User already exists in that group, Please try again";
        public static string GroupTypeError = "Group Type Error";
        public static string UserExistIngroup = "User exists in group";
        public static string GroupTypeandUserTypearenotfrom = "Group Type and User Type are not from the same type, Please try again";		
        public static string ViewerName = "Viewer Name:";
		public static string Profiles1 = "Profiles";
		public static string Users = "Users";
        public static string Groups = "Groups";

        /// <summary>
        /// Passes each text field by ref to Days.GetItem, one reference per call, so each call can
        /// overwrite only the field it is given. Any field GetItem leaves unchanged keeps its
        /// English initializer. Calling the method again hands GetItem the already replaced values.
        /// </summary>
        public static void GetLangValues()
        {

            // The first line handles the fields found only in this class, the three feed-group
            // texts, before the fields shared with PolicyManagerApplication.
            Days.GetItem(ref AddNewFeedsGroup); Days.GetItem(ref RemoveFeedsGroup); Days.GetItem(ref EditFeedsGroup);Days.GetItem(ref AddNewSites); 
            Days.GetItem(ref ReporterManagerBuildNumber); Days.GetItem(ref AppName); Days.GetItem(ref RemoveVDUs); Days.GetItem(ref AllUsers);
            Days.GetItem(ref View); Days.GetItem(ref LoggedInAs); Days.GetItem(ref Rules); Days.GetItem(ref All); Days.GetItem(ref None);
            Days.GetItem(ref UserName); Days.GetItem(ref UserNameOnly); Days.GetItem(ref Password); Days.GetItem(ref PasswordOnly);
            Days.GetItem(ref Login); Days.GetItem(ref NewSiteName); Days.GetItem(ref Add); Days.GetItem(ref Remove); Days.GetItem(ref RemoveSites);
            // Only MemberOf is passed here; MemberOf1 is never passed anywhere in the method.
            Days.GetItem(ref MemberOf); Days.GetItem(ref Permissions); Days.GetItem(ref PrivateDetails); Days.GetItem(ref UsersInGroup);
            Days.GetItem(ref GroupName); Days.GetItem(ref UserGroup); Days.GetItem(ref AllGroups); Days.GetItem(ref Site); Days.GetItem(ref VDU);
            Days.GetItem(ref Feed);
            Days.GetItem(ref EnterGroupsName);
            Days.GetItem(ref AddGroup); Days.GetItem(ref Language); Days.GetItem(ref Submit); Days.GetItem(ref Main); Days.GetItem(ref AllFeeds);
            Days.GetItem(ref AllVDUs); Days.GetItem(ref File); Days.GetItem(ref Save); Days.GetItem(ref Refresh); Days.GetItem(ref Exit);
            Days.GetItem(ref Profiles); Days.GetItem(ref User); Days.GetItem(ref Group); Days.GetItem(ref AddNewUser); Days.GetItem(ref DeleteUser);
            Days.GetItem(ref ChangeUsersGroup); Days.GetItem(ref AddNewGroup); Days.GetItem(ref DeleteGroup);
            Days.GetItem(ref EditGroupPermissions); Days.GetItem(ref Tools); Days.GetItem(ref SiteTool); Days.GetItem(ref RemoveVDU); Days.GetItem(ref AddSite);
            Days.GetItem(ref RemoveSite); Days.GetItem(ref EditSites); Days.GetItem(ref Help); Days.GetItem(ref ProductHelp); Days.GetItem(ref About);
            Days.GetItem(ref Failure); Days.GetItem(ref Pleaseenteravalidgroupname); Days.GetItem(ref groupnameistoolong); Days.GetItem(ref GroupnamealreadyexistsinDatabase);
            Days.GetItem(ref Groupalreadyexists); Days.GetItem(ref PleaseonlyenterAlphanumericalcharacters); Days.GetItem(ref PleaseenterUserNameandPassword);
            Days.GetItem(ref Detailsaremissing); Days.GetItem(ref PleaseenterUserName); Days.GetItem(ref UserNameismissing); Days.GetItem(ref PleaseenterPassword);
            Days.GetItem(ref Passwordismissing); Days.GetItem(ref ViewerCustomerNumberalreadyexistsinDatabase); Days.GetItem(ref ViewerCustomerNumberexists);
            Days.GetItem(ref UserNamealreadyexistsinDatabase); Days.GetItem(ref UserNamealreadyexists); Days.GetItem(ref PleaseonlyenterNumericcharacters); Days.GetItem(ref WrongFormat);
            // With no server-disconnect fields in this class, the sequence goes straight from
            // Exiting to the user deletion prompt.
            Days.GetItem(ref Wouldyoulikeosaveallofyourchangesbeforeexiting); Days.GetItem(ref Exiting); Days.GetItem(ref Areyousureyuwanttodeletetheselecteduser);
            Days.GetItem(ref UserDeletion); Days.GetItem(ref ThisUserCantBeDeleted); Days.GetItem(ref DeletionFailed); Days.GetItem(ref Areyousureyouwanttodeletetheselectedgroup);
            Days.GetItem(ref GroupDeletion); Days.GetItem(ref ThisGroupCantBeDeleted); Days.GetItem(ref Groupisnotempty); Days.GetItem(ref LoginFailed);
            Days.GetItem(ref WrongUserNameorPassword);
            Days.GetItem(ref ThisactionwillalsodeleteallreferencesVDU); Days.GetItem(ref RemoveVDUOnly); Days.GetItem(ref Sitealreadyexists);
            Days.GetItem(ref SiteExists); Days.GetItem(ref WrongOperation); Days.GetItem(ref OnlyDevicescanbeDragged); Days.GetItem(ref SiteDeletionFailed);
            Days.GetItem(ref Sitewithdevicescantbedeleted); Days.GetItem(ref PleaseenteronlyNumericcharacters);
            Days.GetItem(ref WrongUserName); Days.GetItem(ref UserNamecantbeemptyDefaultUserName); Days.GetItem(ref WrongPassword); Days.GetItem(ref PasswordcantbeemptyDefaultPassword);
            Days.GetItem(ref Error); Days.GetItem(ref UserAdmncnonlybeamemberofAdmingroup); Days.GetItem(ref DefaultUsercanonlybeamemberof);
            Days.GetItem(ref UseralreadyexistinthatgroupPleasetryagain); Days.GetItem(ref GroupTypeError); Days.GetItem(ref UserExistIngroup);
            // There is no ConnectingToCortexServer field here, so the list ends with the group
            // type message and the viewer and profile labels.
            Days.GetItem(ref GroupTypeandUserTypearenotfrom);
            Days.GetItem(ref ViewerName);
            // After these three calls, every field in the class except MemberOf1 has been passed
            // to Days.GetItem once.
            Days.GetItem(ref Profiles1); Days.GetItem(ref Users); Days.GetItem(ref Groups);

	
        }

    }
}
