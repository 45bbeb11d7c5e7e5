/*
 * Holds every piece of user-facing text for the Cortex Policy Manager as public static string
 * fields, each starting out with its English wording. GetLangValues hands each field by reference
 * to Days.GetItem, which can replace the text in place. Code that reads a field before
 * GetLangValues runs gets the English initializer, and code that reads it afterwards gets whatever
 * GetItem left there. Nothing here is readonly or constant, because a readonly static field could
 * not be passed by ref from a static method.
 */
using System;

namespace EvnoBex
{
    /// <summary>
    /// Each field name doubles as the key other code uses to fetch a label or message. A field
    /// added here keeps only its English text unless a matching Days.GetItem call is also added to
    /// GetLangValues. ReporterManagerApplication declares many fields with the same names but
    /// slightly different wording. The two classes share no storage, so editing a text or adding a
    /// call in one leaves the other as it was.
    /// </summary>
    public class PolicyManagerApplication
    {
        /// <summary>
        /// Caption text ending in a colon; it carries no build number of its own, so any number has
        /// to be appended wherever the caption is shown.
        /// </summary>
        public static string PolicyManagerBuildNumber = "StartUp Application build number:";
        public static string AppName = "Cortex Policy Manager";
        public static string RemoveVDUs = "Remove VDUs";
        public static string View = "View";
        public static string AllUsers = "All Users";
        public static string LoggedInAs = "Logged In As";
        public static string Rules = "Rules";
        public static string All = "All";
        public static string None = "None";
        /// <summary>
        /// UserName and UserNameOnly start with identical text but are separate fields, each passed
        /// to Days.GetItem on its own, so they can end up different.
        /// </summary>
        public static string UserName = "User Name:";
        public static string UserNameOnly = "User Name:";
        /// <summary>
        /// Password keeps a trailing colon and PasswordOnly does not, unlike the UserName pair
        /// above, where both start the same.
        /// </summary>
        public static string Password = "Password:";
        public static string PasswordOnly = "Password";
        public static string Login = "Login";
        public static string NewSiteName = "New Site Name:";
        public static string Add = "Add";
        public static string Remove = "Remove";
        public static string RemoveSites = "Remove Sites:";
        public static string MemberOf = "Member Of";
        public static string Permissions = "Permissions";
        public static string PrivateDetails = "Private Details";
        public static string UsersInGroup = "Users In Group";
        public static string GroupName = "Group Name";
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
        /// From here through About, the menu texts begin with an ampersand, except AddNewSites. The
        /// matching ReporterManagerApplication fields mostly have no ampersand, so the same field
        /// name can hold different text in the two classes.
        /// </summary>
        public static string File = "&File";
        public static string Save = "&Save";
        public static string Refresh = "&Refresh";
        public static string Exit = "&Exit";
        public static string Profiles = "&Profiles";
        public static string User = "&User";
        public static string Group = "&Group";
        public static string AddNewUser = "&Add New User";
        public static string DeleteUser = "&Delete User";
        public static string ChangeUsersGroup = "&Change User's Group";
        /// <summary>
        /// This menu text lacks the ampersand that its neighbours here carry.
        /// </summary>
        public static string AddNewSites = "Add New Sites";
        public static string AddNewGroup = "&Add New Group";
        public static string DeleteGroup = "&Delete Group";
        public static string EditGroupPermissions = "&Edit Group Permissions";
        public static string Tools = "&Tools";
        public static string SiteTool = "&Site Tool";
        public static string RemoveVDU = "&Remove VDU";
        public static string AddSite = "&Add Site";
        public static string RemoveSite = "&Remove Site";
        public static string EditSites = "&Edit Sites";
        public static string Help = "&Help";
        public static string ProductHelp = "&Product Help";
        public static string About = "&About";
        public static string Failure = "Failure";
        public static string Pleaseenteravalidgroupname = "Please enter a valid group name";
        public static string groupnameistoolong = "Group name is too long";
        public static string GroupnamealreadyexistsinDatabase = "Group name already exists in Database, please try again";
        public static string Groupalreadyexists = "Group already exists";
        public static string PleaseonlyenterAlphanumericalcharacters = "Please enter only alphanumerical characters";
        public static string PleaseenterUserNameandPassword = "Please enter User Name and Password";
        public static string Detailsaremissing = "Details are missing";
        public static string PleaseenterUserName = "Please enter User Name";
        public static string UserNameismissing = "User Name is missing";
        public static string PleaseenterPassword = "Please enter Password";
        public static string Passwordismissing = "Password is missing";
        public static string ViewerCustomerNumberalreadyexistsinDatabase = "Viewer Customer Number already exists in Database, please try again";
        public static string ViewerCustomerNumberexists = "Viewer Customer Number exists";
        public static string UserNamealreadyexistsinDatabase = "User Name already exists in Database, please try again";
        public static string UserNamealreadyexists = "UserName already exists";
        public static string PleaseonlyenterNumericcharacters = "Please enter only numeric characters";
        public static string WrongFormat = "Wrong Format";
        /// <summary>
        /// The prompt names the Cortex Policy Manager Application inside the text. The same-named
        /// field in ReporterManagerApplication names its own application instead.
        /// </summary>
        public static string Wouldyoulikeosaveallofyourchangesbeforeexiting = "Would you like to save all of your changes before exiting the Cortex Policy Manager Application";
        public static string Exiting = "Exiting...";
        /// <summary>
        /// This field and CortexServerisdisconnected exist only in this class;
        /// ReporterManagerApplication has no counterparts.
        /// </summary>
        public static string CortexServerhasdisconnectedPolicymangerwillnowclose = "Cortex Server has disconnected, Policy Manager will now close. Last changes won't be saved";
        public static string CortexServerisdisconnected = "Cortex Server is disconnected";
        public static string Areyousureyuwanttodeletetheselecteduser = "Are you sure you want to delete the selected user?";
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
        /// A single confirmation string, including its closing question, so it is replaced as a
        /// whole by one Days.GetItem call.
        /// </summary>
        public static string ThisactionwillalsodeleteallreferencesVDU = "This action will also delete all references to the VDU in the database, including all permissions. Are you sure you want to remove the selected VDU's and all their permissions?";
        public static string RemoveVDUOnly = "Remove VDU";
        public static string Sitealreadyexists = "Site already exists";
        public static string SiteExists = "Site Exists";
        public static string WrongOperation = "Wrong Operation";
        public static string OnlyDevicescanbeDragged = "Only devices can be dragged";
        public static string SiteDeletionFailed = "Site Deletion Failed";
        public static string Sitewithdevicescantbedeleted = "A site with devices can't be deleted";
        public static string PleaseenteronlyNumericcharacters = "Please enter only numeric characters";
        public static string WrongUserName = "Wrong UserName";
        /// <summary>
        /// The message names a default user name, but this class only holds the wording and sets no
        /// user name.
        /// </summary>
        public static string UserNamecantbeemptyDefaultUserName = "UserName can't be empty, Default UserName is now DefaultName";
        public static string WrongPassword = "Wrong Password";
        /// <summary>
        /// As with the user name message above, the default password appears only inside the text;
        /// nothing here assigns a password.
        /// </summary>
        public static string PasswordcantbeemptyDefaultPassword = "Password can't be empty, Default Password is now 123";
        public static string Error = "Error";
        public static string UserAdmncnonlybeamemberofAdmingroup = "User Admin can only be a member of the Admin group";
        public static string DefaultUsercanonlybeamemberof = "DefaultUser can only be a member of the DefaultPermissions group";
        public static string UseralreadyexistinthatgroupPleasetryagain = "User already exists in that group, please try again";
        public static string UserExistIngroup = "User exists in group";
        public static string GroupTypeError = "Group Type Error";
        public static string GroupTypeandUserTypearenotfrom = "Group Type and User Type are not from the same type, please try again";
        /// <summary>
        /// Status text that only this class declares; ReporterManagerApplication has no connecting
        /// message.
        /// </summary>
        public static string ConnectingToCortexServer = "Connecting To Cortex Server...";
        public static string ViewerName = "Viewer Name:";
        /// <summary>
        /// Profiles1 holds the plain word, while Profiles above holds the ampersand menu form, so
        /// the two can be shown in different places.
        /// </summary>
        public static string Profiles1 = "Profiles";
        public static string Users = "Users";
        public static string Groups = "Groups";

        /// <summary>
        /// Walks every text field and passes it by ref to Days.GetItem, so each call receives the
        /// field's current value and can overwrite that one field in place. If GetItem leaves a
        /// field unchanged, its English initializer stays in use. Running the method a second time
        /// hands GetItem the already replaced values rather than the English ones, because the
        /// initializers are not restored.
        /// </summary>
        public static void GetLangValues()
        {
          
            // AddNewUser is passed here and again in the menu group below, so the second call
            // receives whatever the first call left in the field.
            Days.GetItem(ref AddNewSites); Days.GetItem(ref AddNewUser);
            Days.GetItem(ref PolicyManagerBuildNumber); Days.GetItem(ref AppName); Days.GetItem(ref RemoveVDUs); Days.GetItem(ref AllUsers);
            Days.GetItem(ref View); Days.GetItem(ref LoggedInAs); Days.GetItem(ref Rules); Days.GetItem(ref All); Days.GetItem(ref None);
            Days.GetItem(ref UserName); Days.GetItem(ref UserNameOnly); Days.GetItem(ref Password); Days.GetItem(ref PasswordOnly);
            Days.GetItem(ref Login); Days.GetItem(ref NewSiteName); Days.GetItem(ref Add); Days.GetItem(ref Remove); Days.GetItem(ref RemoveSites);
            Days.GetItem(ref MemberOf); Days.GetItem(ref Permissions); Days.GetItem(ref PrivateDetails); Days.GetItem(ref UsersInGroup);
            Days.GetItem(ref GroupName); Days.GetItem(ref UserGroup); Days.GetItem(ref AllGroups); Days.GetItem(ref Site); Days.GetItem(ref VDU);
            Days.GetItem(ref Feed);
            Days.GetItem(ref EnterGroupsName);
            Days.GetItem(ref AddGroup); Days.GetItem(ref Language); Days.GetItem(ref Submit); Days.GetItem(ref Main); Days.GetItem(ref AllFeeds);
            Days.GetItem(ref AllVDUs); Days.GetItem(ref File); Days.GetItem(ref Save); Days.GetItem(ref Refresh); Days.GetItem(ref Exit);
            // This second AddNewUser call sees the field's value after the call at the top of the
            // method, not its English initializer.
            Days.GetItem(ref Profiles); Days.GetItem(ref User); Days.GetItem(ref Group); Days.GetItem(ref AddNewUser); Days.GetItem(ref DeleteUser);
            Days.GetItem(ref ChangeUsersGroup); Days.GetItem(ref AddNewGroup); Days.GetItem(ref DeleteGroup);
            Days.GetItem(ref EditGroupPermissions); Days.GetItem(ref Tools); Days.GetItem(ref SiteTool); Days.GetItem(ref RemoveVDU); Days.GetItem(ref AddSite);
            Days.GetItem(ref RemoveSite); Days.GetItem(ref EditSites); Days.GetItem(ref Help); Days.GetItem(ref ProductHelp); Days.GetItem(ref About);
            Days.GetItem(ref Failure); Days.GetItem(ref Pleaseenteravalidgroupname); Days.GetItem(ref groupnameistoolong); Days.GetItem(ref GroupnamealreadyexistsinDatabase);
            Days.GetItem(ref Groupalreadyexists); Days.GetItem(ref PleaseonlyenterAlphanumericalcharacters); Days.GetItem(ref PleaseenterUserNameandPassword);
            Days.GetItem(ref Detailsaremissing); Days.GetItem(ref PleaseenterUserName); Days.GetItem(ref UserNameismissing); Days.GetItem(ref PleaseenterPassword);
            Days.GetItem(ref Passwordismissing); Days.GetItem(ref ViewerCustomerNumberalreadyexistsinDatabase); Days.GetItem(ref ViewerCustomerNumberexists);
            Days.GetItem(ref UserNamealreadyexistsinDatabase); Days.GetItem(ref UserNamealreadyexists); Days.GetItem(ref PleaseonlyenterNumericcharacters); Days.GetItem(ref WrongFormat);
            // The two Cortex Server disconnect messages are handled only in this class, matching
            // the fields declared only here.
            Days.GetItem(ref Wouldyoulikeosaveallofyourchangesbeforeexiting); Days.GetItem(ref Exiting); Days.GetItem(ref CortexServerhasdisconnectedPolicymangerwillnowclose);
            Days.GetItem(ref CortexServerisdisconnected); Days.GetItem(ref Areyousureyuwanttodeletetheselecteduser);
            Days.GetItem(ref UserDeletion); Days.GetItem(ref ThisUserCantBeDeleted); Days.GetItem(ref DeletionFailed); Days.GetItem(ref Areyousureyouwanttodeletetheselectedgroup);
            Days.GetItem(ref GroupDeletion); Days.GetItem(ref ThisGroupCantBeDeleted); Days.GetItem(ref Groupisnotempty); Days.GetItem(ref LoginFailed);
            Days.GetItem(ref WrongUserNameorPassword);
            // The long VDU removal confirmation is a single field, so it is replaced in one call.
            Days.GetItem(ref ThisactionwillalsodeleteallreferencesVDU); Days.GetItem(ref RemoveVDUOnly); Days.GetItem(ref Sitealreadyexists);
            Days.GetItem(ref SiteExists); Days.GetItem(ref WrongOperation); Days.GetItem(ref OnlyDevicescanbeDragged); Days.GetItem(ref SiteDeletionFailed);
            Days.GetItem(ref Sitewithdevicescantbedeleted); Days.GetItem(ref PleaseenteronlyNumericcharacters);
            Days.GetItem(ref WrongUserName); Days.GetItem(ref UserNamecantbeemptyDefaultUserName); Days.GetItem(ref WrongPassword); Days.GetItem(ref PasswordcantbeemptyDefaultPassword);
            Days.GetItem(ref Error); Days.GetItem(ref UserAdmncnonlybeamemberofAdmingroup); Days.GetItem(ref DefaultUsercanonlybeamemberof);
            Days.GetItem(ref UseralreadyexistinthatgroupPleasetryagain); Days.GetItem(ref GroupTypeError); Days.GetItem(ref UserExistIngroup);
            // ConnectingToCortexServer has no counterpart in ReporterManagerApplication, so this
            // call appears only here.
            Days.GetItem(ref GroupTypeandUserTypearenotfrom); Days.GetItem(ref ConnectingToCortexServer);
            Days.GetItem(ref ViewerName);
            // The last three calls cover Profiles1, Users and Groups. After this line, every field
            // declared above has been passed at least once.
            Days.GetItem(ref Profiles1); Days.GetItem(ref Users); Days.GetItem(ref Groups);
            
        }

    }
}
