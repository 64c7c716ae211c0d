/*
 * Backs the search page: it holds the keywords, date filter and attachment filter the user picks,
 * and turns them into a query for the message list. When Init is given true, it either restores a
 * saved session cookie into the web API or runs the login flow, then resets both pickers to their
 * first, no-filter entries. SearchCommand converts the chosen date option into optional UTC start
 * and end strings and the attachment option into an extension list, then pushes
 * MessageListViewModel with them as SearchQueryData. Logout, info and back commands delegate to
 * the authentication facade, the current page's alerts and FreshMvvm navigation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using FreshMvvm;
using Newtonsoft.Json;
using Plugin.SecureStorage.Abstractions;
using Plugin.Settings.Abstractions;
using Dradarel.Services;
using Xamarin.Forms;

namespace Dradarel
{
    /// <summary>
    /// A FreshMvvm page model; CoreMethods and CurrentPage come from the base class and carry all
    /// navigation and alerts here.
    /// </summary>
    public class SearchViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Services handed in by the constructor; none is replaced afterwards.
        /// </summary>
        IWebAPI webApi;
        IAppState appState;
        ISecureStorage secureStorage;
        ISettings settings;
        IAuthenticationFacade authenticationFacade;
        DateTime selectedSingleDate = DateTime.Today;
        /// <summary>
        /// The Between range starts as yesterday to today, so both pickers show a valid span on
        /// first display.
        /// </summary>
        DateTime selectedBetweenStartDate = DateTime.Today.AddDays(-1);
        DateTime selectedBetweenEndDate = DateTime.Today;
        /// <summary>
        /// The literal 'Z' only labels the text as UTC. Every value is passed through
        /// ToUniversalTime first so that the label is true. For example, local midnight on 5 Mar at
        /// UTC+2 is sent as 2024-03-04T22:00:00Z. The invariant culture keeps the Gregorian year
        /// whatever the phone's calendar.
        /// </summary>
        const string dateFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'";
        String searchString;

        public string SearchString
        {
            get 
            {
                return searchString;
            }
            set
            {
                // The comparison ignores case, so text that differs only in letter case keeps the
                // old value and raises no change.
                if (string.Equals(searchString, value,
                       StringComparison.CurrentCultureIgnoreCase))
                    return;
                searchString = value;
                RaisePropertyChanged(nameof(SearchString));
            }
        }

        public List<string> DatePickerSource
        {
            get
            {
                return AppConsts.DatePickerSource;
            }
        }

        public List<string> AttachmentPickerSource
        {
            get
            {
                return AppConsts.AttachmentPickerSource;
            }
        }

        string selectedDateType;
        public string SelectedDateType
        {
            get { return selectedDateType; }
            set
            {
                if (string.Equals(selectedDateType, value, StringComparison.CurrentCultureIgnoreCase))
                    return;
                selectedDateType = value;
                // The two visibility flags are computed from this value and have no setter, so
                // their change notices must be raised here.
                RaisePropertyChanged(nameof(SelectedSingleDatePicker));
                RaisePropertyChanged(nameof(SelectedBetweenDatePicker));
                RaisePropertyChanged(nameof(SelectedDateType));
            }
        }

        string selectedAttachmentType;
        public string SelectedAttachmentType
        {
            get { return selectedAttachmentType; }
            set
            {
                if (string.Equals(selectedAttachmentType, value, StringComparison.CurrentCultureIgnoreCase))
                    return;
                selectedAttachmentType = value;
                RaisePropertyChanged(nameof(SelectedAttachmentType));
            }
        }

        string appVersion;
        public string AppVersion
        {
            get
            {
                return appVersion;
            }
            set
            {
                if (string.Equals(appVersion, value, StringComparison.CurrentCultureIgnoreCase))
                    return;
                appVersion = value;
                RaisePropertyChanged(nameof(AppVersion));
            }
        }

        string userFullName;
        public string UserFullName
        {
            get { return userFullName; }
            set
            {
                if (string.Equals(userFullName, value, StringComparison.CurrentCultureIgnoreCase))
                    return;
                userFullName = value;
                RaisePropertyChanged(nameof(UserFullName));
            }
        }


        public DateTime SelectedSingleDate
        {
            get { return selectedSingleDate; }
            set
            {
                // DateTime.Equals compares ticks only, so values differing only in Kind count as
                // equal and raise nothing.
                if (selectedSingleDate.Equals(value))
                    return;
                selectedSingleDate = value;
                RaisePropertyChanged(nameof(SelectedSingleDate));
            }
        }

        public DateTime SelectedBetweenStartDate
        {
            get { return selectedBetweenStartDate; }
            set
            {
                if (selectedBetweenStartDate.Equals(value))
                    return;
                selectedBetweenStartDate = value;
                RaisePropertyChanged(nameof(SelectedBetweenStartDate));
            }
        }

        public DateTime SelectedBetweenEndDate
        {
            get { return selectedBetweenEndDate; }
            set
            {
                if (selectedBetweenEndDate.Equals(value))
                    return;
                selectedBetweenEndDate = value;
                RaisePropertyChanged(nameof(SelectedBetweenEndDate));
            }
        }

        public SearchViewModel(IWebAPI webApi, IAppState appState, ISecureStorage secureStorage,
                               ISettings settings, IAuthenticationFacade authenticationFacade)
        {
            this.webApi = webApi;
            this.appState = appState;
            this.secureStorage = secureStorage;
            this.settings = settings;
            this.authenticationFacade = authenticationFacade;
        }

        /// <summary>
        /// Being async void, the caller does not wait for it; when the login flow is awaited, the
        /// assignments at the end run only after it completes.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            // Only a boxed true triggers session handling; null, false or any other type skips
            // straight to the defaults.
            if (initData is bool && (bool)initData)
            {
                if (secureStorage.HasKey(AppConsts.AuthCookieKey))
                {
                    // The URL is set before the cookie, and an absent setting gives an empty URL;
                    // the stored text is parsed as JSON into a System.Net.Cookie.
                    webApi.SetApiUrl(settings.GetValueOrDefault(AppConsts.ArchiveUrlKey, string.Empty));
                    webApi.SetAuthenticationCookie(JsonConvert.DeserializeObject<Cookie>(secureStorage.GetValue(AppConsts.AuthCookieKey)));
                }
                else
                {
                    // The cast yields null when the current page does not implement
                    // ICanPopupViews, and that null is passed on as is.
                    await authenticationFacade.Login(CurrentPage as ICanPopupViews, CoreMethods);
                }
            }

            AppVersion = appState.AppVersion;
            // Index 0 of each list is the no-filter choice, so a fresh search sends no date bounds
            // and an empty extension list.
            SelectedDateType = DatePickerSource[0];
            SelectedAttachmentType = AttachmentPickerSource[0];
        }

        public Command GoBackCommand
        {
            get
            {
                // Each read of the property builds a new Command, so every binding read gets a
                // fresh instance.
                return new Command(async () =>
                {
                    await CoreMethods.PopPageModel(modal: false, animate: true);
                });
            }
        }

        public Command LogoutCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Logout runs only when ShowAlert reports the Yes button.
                    var isYes = await (CurrentPage as BasePage).ShowAlert(AppConsts.LogoutConfirmText, AppConsts.YesText, AppConsts.NoText);
                    if (isYes)
                    {
                        await authenticationFacade.Logout(CoreMethods);
                    }
                });
            }
        }

        public bool ShowBackButton
        {
            get
            {
                return false;
            }
        }

        public Command SearchCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // A null bound leaves that side of the range open; both stay null for Include
                    // All Dates or for any text that matches no case label.
                    string startDate = null;
                    string endDate = null;

                    if (SelectedDateType != DatePickerSource[0])
                    {
                        switch (SelectedDateType)
                        {
                            case "Between":
                                // The end moves one day forward so the whole end day is covered:
                                // picking 3 Mar to 5 Mar at midnight gives 3 Mar 00:00 to 6 Mar
                                // 00:00 local before conversion to UTC.
                                startDate = SelectedBetweenStartDate.ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                endDate = SelectedBetweenEndDate.AddDays(1).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            // Uses the same one-day widening: 5 Mar gives 5 Mar 00:00 to 6 Mar
                            // 00:00 local.
                            case "On":
                                startDate = SelectedSingleDate.ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                endDate = SelectedSingleDate.AddDays(1).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            // Before and After each set one bound at the picked date and leave the
                            // other null.
                            case "Before":
                                endDate = SelectedSingleDate.ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            case "After":
                                startDate = SelectedSingleDate.ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            case "This Week":
                                // DayOfWeek numbers Sunday as 0, so ts counts the days since
                                // Sunday: on a Wednesday it is 3 and the week starts three days
                                // back; on a Sunday it is 0.
                                var ts = (int)DateTime.Now.DayOfWeek - (int)DayOfWeek.Sunday;
                                startDate = DateTime.Today.AddDays(-ts).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                // Every preset that ends today uses today at 23:59:59 local time,
                                // converted to UTC, as its end.
                                endDate = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            case "This Month":
                                // new DateTime(y, m, 1) has Kind Unspecified, which
                                // ToUniversalTime treats as local, so it converts the same way as
                                // DateTime.Today.
                                startDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                endDate = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            case "This Year":
                                startDate = new DateTime(DateTime.Today.Year, 1, 1).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                endDate = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            case "Last 7 Days":
                                // The start is seven days before today at midnight: with today 10
                                // Mar the range is 3 Mar 00:00 to 10 Mar 23:59:59, eight calendar
                                // days.
                                startDate = DateTime.Today.AddDays(-7).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                endDate = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            case "Last 30 Days":
                                startDate = DateTime.Today.AddDays(-30).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                endDate = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            case "Last 90 Days":
                                startDate = DateTime.Today.AddDays(-90).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                endDate = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                            case "Last 12 Months":
                                // AddMonths keeps the day of month where it exists and otherwise
                                // clamps to the month's last day, so 29 Feb 2024 gives 28 Feb
                                // 2023.
                                startDate = DateTime.Today.AddMonths(-12).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                endDate = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture);
                                break;
                        }
                    }

                    // An empty list means no attachment filter; it is sent as an empty list, never
                    // as null.
                    var attachmentExtensions = new List<string>();
                    if (SelectedAttachmentType != AttachmentPickerSource[0])
                    {
                        switch (SelectedAttachmentType)
                        {
                            case "Must Include Attachment":
                                // A single entry "any" is sent when an attachment of any type is
                                // required.
                                attachmentExtensions = new List<string>() { "any" };
                                break;
                            case "Excel Spreadsheet":
                                // Extensions are lower case with no leading dot, and both the xls
                                // and xlsx style forms are listed where two exist.
                                attachmentExtensions = new List<string>() { "xls", "xlsx" };
                                break;
                            case "Word Document":
                                attachmentExtensions = new List<string>() { "doc", "docx" };
                                break;
                            case "Powerpoint Presentation":
                                attachmentExtensions = new List<string>() { "ppt", "pptx" };
                                break;
                            case "PDF Document":
                                attachmentExtensions = new List<string>() { "pdf" };
                                break;
                            case "Images":
                                attachmentExtensions = new List<string>() { "gif", "jpg", "jpeg", "png" };
                                break;
                        }
                    }

                    // Keywords is passed as typed and may be null if the box was never filled;
                    // FreshMvvm hands this object to the message list's Init.
                    await CoreMethods.PushPageModel<MessageListViewModel>(new MessageListViewModel.SearchQueryData { 
                        Keywords = SearchString, 
                        AttachmentExtensions = attachmentExtensions,
                        StartDate = startDate,
                        EndDate = endDate
                    });
                });
            }
        }

        /// <summary>
        /// True for the three options that read SelectedSingleDate in SearchCommand, so the
        /// single-date picker shows only when it is used.
        /// </summary>
        public bool SelectedSingleDatePicker
        {
            get
            {
                return SelectedDateType == "On" || SelectedDateType == "After" || SelectedDateType == "Before";
            }
        }

        /// <summary>
        /// True only for Between, the one option that reads the start and end pickers.
        /// </summary>
        public bool SelectedBetweenDatePicker
        {
            get
            {
                return SelectedDateType == "Between";
            }
        }

        public Command InfoCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Nothing is shown when the current page does not implement ICanPopupViews.
                    var page = CurrentPage as ICanPopupViews;
                    if (page != null)
                    {
                        var alertMessage = new FormattedString 
                        {
                            Spans =
                            { 
                                new Span {
                                    // The display name comes from the settings store and is empty
                                    // when absent; the version is the one copied from app state in
                                    // Init.
                                    Text = "Dradarel Mobile Archive" + Environment.NewLine 
                                    + "Version " + AppVersion + Environment.NewLine 
                                    + "Currently logged in : " + settings.GetValueOrDefault(AppConsts.DisplayNameKey, string.Empty) + Environment.NewLine 
                                    + "© Dradarel Inc.", 
                                    FontSize=12 
                                }                                 
                            }
                        };
                        await page.ShowAlert(alertMessage, AppConsts.CloseText);
                    }
                });
            }
        }
    }
}
