/*
 * Drives the login screen through three states held in bindable flags: entering the archive URL
 * (button "Connect"), entering a username and password, and signing in through a SAML web page.
 * Init restores a saved "Archive_URL" and starts an SSO probe. LoginCommand branches on
 * LoginWithSaml and ShowArchiveEntry to save the URL, run the probe with the SAML sign-in, or
 * perform a basic login. CalculateUI maps LoginWithSaml and ShowUserNamePassword onto the
 * visibility flags and button text. A successful login of either kind stores the display name and
 * user id, gives the cookie to webApi, and then shows the tablet master-detail page or pushes
 * SearchViewModel.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;
using Plugin.Settings.Abstractions;
using Dradarel.SSO;
using Plugin.SecureStorage.Abstractions;
using Newtonsoft.Json;
using Dradarel.Services;
using System.Threading.Tasks;
using Dradarel.Models;

namespace Dradarel
{
    public class LoginViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Plain settings hold the archive URL, display name and user id; secureStorage holds the
        /// cookie or the credentials.
        /// </summary>
        private ISettings settings;
        private IWebAPI webApi;
        private IAppState appState;
        private ISecureStorage secureStorage;

        /// <summary>
        /// True while an SSO probe is waiting for the server; both probe methods reset it in their
        /// finally blocks.
        /// </summary>
        private bool _sSOSearch;
        public bool SSOSearch
        {
            get
            {
                return _sSOSearch;
            }
            set
            {
                // All setters here return early on an unchanged value, so no change event fires;
                // strings are compared ordinally.
                if (_sSOSearch == value)
                    return;
                _sSOSearch = value;
                RaisePropertyChanged("SSOSearch");
            }
        }

        private string _username;
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                if (string.Equals(_username, value, StringComparison.Ordinal))
                    return;
                _username = value;
                RaisePropertyChanged("Username");
            }
        }

        private string _password;
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        private string _archiveUrl;
        public string ArchiveUrl
        {
            get
            {
                return _archiveUrl;
            }
            set
            {
                if (string.Equals(_archiveUrl, value, StringComparison.Ordinal))
                    return;
                _archiveUrl = value;
                // Also announces ChangeArchiveURLCommand so that bindings re-read it, and its
                // getter returns a new Command each time.
                RaisePropertyChanged("ChangeArchiveURLCommand");
                RaisePropertyChanged("ArchiveUrl");
            }
        }

        private bool _showUserNamePassword;
        public bool ShowUserNamePassword
        {
            get
            {
                return _showUserNamePassword;
            }
            set
            {
                if (_showUserNamePassword == value)
                    return;
                _showUserNamePassword = value;
                RaisePropertyChanged("ShowUserNamePassword");
            }
        }

        private bool _showArchiveEntry;
        public bool ShowArchiveEntry
        {
            get
            {
                return _showArchiveEntry;
            }
            set
            {
                if (_showArchiveEntry == value)
                    return;
                _showArchiveEntry = value;
                RaisePropertyChanged("ShowArchiveEntry");
            }
        }

        private bool _showArchiveLabel;
        public bool ShowArchiveLabel
        {
            get
            {
                return _showArchiveLabel;
            }
            set
            {
                if (_showArchiveLabel == value)
                    return;
                _showArchiveLabel = value;
                RaisePropertyChanged("ShowArchiveLabel");
            }
        }

        private string _buttonText;
        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                if (string.Equals(_buttonText, value, StringComparison.Ordinal))
                    return;
                _buttonText = value;
                RaisePropertyChanged("ButtonText");
            }
        }

        private bool _loginWithSaml;
        public bool LoginWithSaml
        {
            get
            {
                return _loginWithSaml;
            }
            set
            {
                if (_loginWithSaml == value)
                    return;
                _loginWithSaml = value;
                RaisePropertyChanged("LoginWithSaml");
            }
        }

        public LoginViewModel(ISettings settings, IWebAPI webApi, IAppState appState, ISecureStorage secureStorage)
        {
            this.settings = settings;
            this.webApi = webApi;
            this.appState = appState;
            this.secureStorage = secureStorage;
        }

        /// <summary>
        /// Picks the start state from whether an archive URL was saved earlier.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            //If the user has already entered a domain then show username/password 
            if (settings.Contains("Archive_URL"))
            {
                ShowArchiveEntry = false;
                ShowArchiveLabel = true;
                ArchiveUrl = settings.GetValueOrDefault("Archive_URL", string.Empty);
                // Not awaited: Init returns while the probe runs, and the probe later sets
                // LoginWithSaml and calls CalculateUI.
                UseSSOIfRequiredLogout();
            }
            else
            {
                //Prompt to enter domain
                ShowArchiveEntry = true;
                ShowArchiveLabel = false;
                ButtonText = "Connect";
            }
            // Temporary files are cleared on every Init through the file manager resolved from the
            // container.
            var fileManager = FreshIOC.Container.Resolve<IFileManager>();
            fileManager.RemoveTempFilesAndFolders();
        }

        /// <summary>
        /// Asks the archive whether SSO is required; if so, it opens the SAML sign-in UI and
        /// completes the login with the response. When ArchiveUrl is not an absolute, well-formed
        /// URI it returns before changing any flag, and finally still runs.
        /// </summary>
        private async Task UseSSOIfRequired()
        {
            try
            {
                if (!Uri.IsWellFormedUriString(ArchiveUrl, UriKind.Absolute))
                    return;
                webApi.SetApiUrl(ArchiveUrl);
                SSOSearch = true;
                var shouldUseSso = await webApi.ShouldUseSso();
                if (shouldUseSso.IsSuccess)
                {
                    if (shouldUseSso.IsSso)
                    {
                        LoginWithSaml = true;
                        var samlAuth = new Saml20Authenticator(new System.Uri(shouldUseSso.SsoUrl), new Uri(ArchiveUrl + "/login.aspx"));
                        samlAuth.ShowErrors = false;
                        var authUIHelper = FreshIOC.Container.Resolve<IAuthUIHelper>();
                        // Waits for the sign-in UI; afterwards SAMLResponse is blank if the user
                        // backed out or the login failed.
                        await authUIHelper.ShowUI(CurrentPage, samlAuth);
                        if (string.IsNullOrWhiteSpace(samlAuth.SAMLResponse)) //user hit back button, or login failed
                        {
                            // The login screen stays, and its Login button opens the web login
                            // again.
                        }
                        else
                        {
                            // Sends the SAML response and relay state to the archive; a null
                            // result leaves the user on the login page.
                            var userCookie = await webApi.SAMLLogin(ArchiveUrl, samlAuth.SAMLResponse, samlAuth.RelayState);
                            if (userCookie != null)
                            {
                                // On success the display name and user id go to settings, and the
                                // cookie goes to secure storage as indented JSON and to webApi.
                                // Username and password are not stored on this path.
                                settings.AddOrUpdateValue("Display_Name", userCookie.DisplayName);
                                settings.AddOrUpdateValue("User_Aid", userCookie.Aid);
                                //Store Cookie to secure store.
                                secureStorage.SetValue("Auth_cookie", JsonConvert.SerializeObject(userCookie.Cookie, Formatting.Indented));
                                webApi.SetAuthenticationCookie(userCookie.Cookie);
                                // "SSO_AUTHED" set to "true" records that this session came from
                                // SAML.
                                secureStorage.SetValue("SSO_AUTHED", "true");
                                if (((App)Application.Current).IsTablet)
                                {
                                    ((App)Application.Current).SetMasterDetailPage();
                                }
                                else
                                {
                                    await CoreMethods.PushPageModel<SearchViewModel>();
                                }
                            }
                        }
                    }
                    else
                    {
                        LoginWithSaml = false;
                        ShowUserNamePassword = true;
                    }
                }
                else
                {
                    // Failed probe: both flags are false, so CalculateUI below takes its last
                    // branch, which shows the fields with a "Connect" button.
                    LoginWithSaml = false;
                    ShowUserNamePassword = false;
                }
                // Runs after every completed probe, including after a successful SAML login. An
                // exception anywhere above skips it, because the empty catch discards the
                // exception.
                CalculateUI();
            }
            catch
            {
            }
            finally
            {
                SSOSearch = false;
            }
        }

        /// <summary>
        /// Probe used from Init: it sets flags from the answer but never opens the sign-in UI.
        /// </summary>
        private async Task UseSSOIfRequiredLogout()
        {
            try
            {
                if (!Uri.IsWellFormedUriString(ArchiveUrl, UriKind.Absolute))
                    return;
                webApi.SetApiUrl(ArchiveUrl);
                SSOSearch = true;
                var shouldUseSso = await webApi.ShouldUseSso();
                // SAML is chosen by whether SsoUrl is non-blank, not by IsSuccess or IsSso.
                LoginWithSaml = !string.IsNullOrWhiteSpace(shouldUseSso.SsoUrl);
                // The |= can only turn the fields on. A blank SsoUrl gives LoginWithSaml false and
                // ShowUserNamePassword true, so CalculateUI takes its "Login" branch; with SSO,
                // CalculateUI hides the fields anyway.
                ShowUserNamePassword |= !LoginWithSaml;
                CalculateUI();
            }
            catch
            {
            }
            finally
            {
                SSOSearch = false;
            }
        }

        /// <summary>
        /// The action first trims the URL, then takes one of three paths: SAML, URL entry, or basic
        /// login.
        /// </summary>
        public Command LoginCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The spinner and error popups go through this page's ICanPopupViews methods.
                    var page = CurrentPage as ICanPopupViews;
                    SanitizeArchiveUrl();
                    if (LoginWithSaml)
                    {
                        // Not awaited, so the URL is saved while the probe and SAML sign-in are
                        // still running.
                        UseSSOIfRequired();
                        settings.AddOrUpdateValue("Archive_URL", ArchiveUrl);
                    }
                    else if (ShowArchiveEntry)
                    {
                        page.ShowLoading();
                        page.HideAllPopup();
                        // A malformed URL is reported and not saved, so the screen stays in URL
                        // entry.
                        if (!Uri.IsWellFormedUriString(ArchiveUrl, UriKind.Absolute))
                        {
                            await page.ShowError("URL is malformed. Please check the Archive URL and try again.");
                            return;
                        }

                        settings.AddOrUpdateValue("Archive_URL", ArchiveUrl);
                        // Saved before the probe, which is not awaited, so a later Init finds this
                        // URL whatever the probe returns.
                        UseSSOIfRequired();
                    }
                    else
                    {

                        // When the fields are hidden, this tap only reveals them; the login itself
                        // happens on the next tap.
                        if (!ShowUserNamePassword)
                        {
                            ShowArchiveLabel = false;
                            ShowUserNamePassword = true;
                            return;
                        }
                        // With LoginWithSaml false and the fields shown, CalculateUI settles on
                        // its "Login" branch.
                        CalculateUI();

                        try
                        {
                            // Empty fields throw exceptions, and the catch below shows their
                            // messages through ShowError.
                            if (string.IsNullOrEmpty(Username))
                                throw new Exception("Username cannot be empty");
                            if (string.IsNullOrEmpty(Password))
                                throw new Exception("Password cannot be empty");
                            page.ShowLoading();

                            webApi.SetApiUrl(ArchiveUrl);
                            MobileAuthenticatedUser userCookie = await webApi.BasicLogin(ArchiveUrl, Username, Password);
                            page.HideAllPopup();
                            if (userCookie != null)
                            {
                                settings.AddOrUpdateValue("Display_Name", userCookie.DisplayName);
                                settings.AddOrUpdateValue("User_Aid", userCookie.Aid);
                                webApi.SetAuthenticationCookie(userCookie.Cookie);
                                // Basic login keeps the credentials on webApi and in secure
                                // storage under "Username_Key" and "Password_Key"; the SAML path
                                // stores the cookie instead.
                                webApi.SetCredential(new Models.Credential { Username = Username, Password = Password });
                                secureStorage.SetValue("Username_Key", Username);
                                secureStorage.SetValue("Password_Key", Password);
                                // Tablets replace the main page with the master-detail layout,
                                // while phones push the search page onto the navigation stack.
                                if (((App)Application.Current).IsTablet)
                                {
                                    ((App)Application.Current).SetMasterDetailPage();
                                }
                                else
                                {
                                    await CoreMethods.PushPageModel<SearchViewModel>();
                                }
                            }
                            else
                            {
                                // A null user is a rejected login, reported as the catch reports it.
                                throw new Exception("Authentication failure. Please check your credentials and try again.");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Removes the spinner before the error alert, and awaiting ShowError
                            // lasts until OK is tapped.
                            page.HideAllPopup();
                            await page.ShowError(ex.Message);
                            return;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Saves the current URL, then puts the screen back into URL entry with a "Connect" button
        /// and the fields hidden.
        /// </summary>
        public Command ChangeArchiveURLCommand
        {
            get
            {
                return new Command(() =>
                {
                    settings.AddOrUpdateValue("Archive_URL", ArchiveUrl);
                    ShowUserNamePassword = false;
                    ShowArchiveEntry = true;
                    ShowArchiveLabel = false;
                    ButtonText = "Connect";
                });
            }
        }

        /// <summary>
        /// Maps the two driving flags to the visible state. With SAML, the URL entry is shown, the
        /// fields are hidden and the button reads "Login". With the fields on, the label is shown
        /// and the button reads "Login". In any other case, the fields and label are switched on
        /// and the button reads "Connect".
        /// </summary>
        private void CalculateUI()
        {
            if (LoginWithSaml)
            {
                ShowUserNamePassword = false;
                ShowArchiveEntry = true;
                ShowArchiveLabel = false;
                ButtonText = "Login";
            }
            else if (ShowUserNamePassword)
            {
                ShowUserNamePassword = true;
                ShowArchiveEntry = false;
                ShowArchiveLabel = true;
                ButtonText = "Login";
            }
            else
            {
                ShowUserNamePassword = true;
                ShowArchiveEntry = false;
                ShowArchiveLabel = true;
                ButtonText = "Connect";
            }
        }

        private void SanitizeArchiveUrl()
        {
            try
            {
                if (ArchiveUrl.EndsWith("/") || ArchiveUrl.EndsWith("\\"))
                {
                    ArchiveUrl = ArchiveUrl.Remove(ArchiveUrl.Length - 1);
                }
            }
            catch { }
        }
    }
}
