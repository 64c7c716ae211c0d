/*
 * Holds the app's shared constants: picker option lists, storage keys, navigation names and
 * user-facing texts. SearchViewModel binds its two pickers to the date and attachment lists. Its
 * search command matches the chosen entry against hard-coded case labels, so the spellings here
 * and there must agree. Entry 0 of each list is treated there as the no-filter choice.
 */
using System.Collections.Generic;

namespace Dradarel
{
    public class AppConsts
    {
        /// <summary>
        /// Order matters, because SearchViewModel selects index 0 as the default and skips date
        /// filtering when it is chosen. Every other entry must equal one of its switch labels
        /// exactly, since those comparisons are case-sensitive; an entry that matches none runs the
        /// search with no date range.
        /// </summary>
        public static readonly List<string> DatePickerSource = new List<string>() { 
			"Include All Dates",
            "Between",
            "On",
            "Before",
            "After",
            "This Week",
            "This Month",
            "This Year",
            "Last 7 Days",
            "Last 30 Days",
            "Last 90 Days",
            "Last 12 Months"
		};

        /// <summary>
        /// Same rules as the date list: index 0 means no attachment filter, and each other entry
        /// maps to a fixed set of file extensions in SearchViewModel.SearchCommand.
        /// </summary>
        public static readonly List<string> AttachmentPickerSource = new List<string>() { 
			"Attachment Not Required",
			"Must Include Attachment",
            "Excel Spreadsheet",
            "Word Document",
			"Powerpoint Presentation",
            "PDF Document",
            "Images"
		};

        public static readonly List<string> KeyWordLocationSource = new List<string>() { 
            "header",
            "body",
            "subject",
            "attachment"
        };

        /// <summary>
        /// Read from the settings store, not secure storage, as the base address given to the web
        /// API; an absent entry yields an empty string.
        /// </summary>
        public const string ArchiveUrlKey = "Archive_URL";
        public const string DisplayNameKey = "Display_Name";
        public const string SSOAuthedKey = "SSO_AUTHED";
		public const string UsernameKey = "Username_Key";
		public const string PasswordKey = "Password_Key";
		/// <summary>
		/// Secure-storage key whose value is a Cookie serialized as JSON; whether it is present
		/// decides if SearchViewModel reuses the session or runs the login flow.
		/// </summary>
		public const string AuthCookieKey = "Auth_cookie";
		public const string UserAidKey = "User_Aid";
        /// <summary>
        /// These two values match the form field names used by the SAML HTTP POST binding.
        /// </summary>
        public const string SamlResponseKey = "SAMLResponse";
        public const string RelayStateKey = "RelayState";

        public const string LoginNavPageName = "LoginPage";
        public const string NavigationFromMessageListToDetails = "navigation_from_list_to_detail";

        public const string LogoutConfirmText = "Are you sure you want to logout from the application?";
        public const string YesText = "Yes";
        public const string NoText = "No";
        public const string OkText = "OK";
        public const string CloseText = "Close";

        public const string DradarelFolderNameText = "Dradarel";

        public const string ResultsText = "Results";
        public const string ResultText = "Result";
        public const string PageText = "Page";

        public const string ConnectButtonText = "Connect";
        public const string LoginButtonText = "Login";
        public const string DisposedItemBodyText = "This message has been disposed";
        public const string DisposedItemListText = "Disposed Message";
        public const string ItemListCouldNotFindText = "Could not find any messages";

        public const string FilesCannotBePreviewedText = "files cannot be previewed.";
		public const string AuthenticationFailedText = "Authentication failure. Please check your credentials and try again.";
		public const string UnableToConnectToServerText = "Unable to connect to server. Please check the Archive URL and try again.";
		public const string UrlMalformedText = "URL is malformed. Please check the Archive URL and try again.";
		public const string UsernameCannotBeEmptyText = "Username cannot be empty";
		public const string PasswordCannotBeEmptyText = "Password cannot be empty";
		public const string DownloadingText = "Downloading";
		public const string DownloadFailedText = "Download failed!";
		public const string ItemBodyErrorText = "An error has occurred when retrieving body.";
        public const string RetrieveToInboxConfirmText = "Would you like to retrieve this message to your inbox?";
		/// <summary>
		/// The CR LF pair splits the alert into two lines and the tab indents the second one.
		/// </summary>
		public const string RetrieveToInboxSuccessText = "Retrieve Success! \r\n\t Your email will be delivered shortly";
        public const string RetrieveToInboxFailedText = "Retrieve Failed.! \r\n\t Error in Retrieve to Inbox.";
        public const string SearchErrorText = "Error running search, please try again.";
        public const string SessionTimeoutText = "Session Timeout";
    }
}
