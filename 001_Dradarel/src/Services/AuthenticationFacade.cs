/*
 * Signs in with stored credentials and, on failure, sends the user back to the login page. Login
 * reads the server URL from settings and the username and password from secure storage, sets them
 * on IWebAPI, calls BasicLogin and stores the returned cookie. Any failure, whether thrown or a
 * null user, shows a Session Timeout error when a popup host is given, then runs Logout. Logout
 * deletes the stored secrets and replaces the main page.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;
using System.Net;
using Xamarin.Auth;
using FreshMvvm;
using Xamarin.Forms;

using Plugin.SecureStorage.Abstractions;
using Plugin.Settings.Abstractions;

using Dradarel.SSO;
using Dradarel.Helpers;
using Dradarel.Models;

namespace Dradarel.Services
{
    public interface IAuthenticationFacade{
        Task Login(ICanPopupViews pagePopup, IPageModelCoreMethods pageModelCoreMethods);
        Task Logout(IPageModelCoreMethods pageModelCoreMethods);
    }

    public class AuthenticationFacade: IAuthenticationFacade {
        IWebAPI webApi;
        IAppState appState;
        ISecureStorage secureStorage;
        ISettings settings;

        public AuthenticationFacade(IWebAPI webApi, IAppState appState, ISecureStorage secureStorage, ISettings settings) {
            this.webApi = webApi;
            this.appState = appState;
            this.secureStorage = secureStorage;
            this.settings = settings;
        }

        public async Task Login(ICanPopupViews pagePopup, IPageModelCoreMethods pageModelCoreMethods){
            // A missing setting gives an empty URL; the login attempt below then decides the
            // outcome.
            string apiUrl = settings.GetValueOrDefault("Archive_URL", string.Empty);
            string username = secureStorage.GetValue("Username_Key");
            string password = secureStorage.GetValue("Password_Key");
            webApi.SetApiUrl(apiUrl);
            webApi.SetCredential(new Credential { Username=username, Password=password});

            if (pagePopup != null) { pagePopup.ShowLoading(); }

            int failCount = 0;
            try
            {
                MobileAuthenticatedUser mobileAuthenticatedUser = await webApi.BasicLogin(apiUrl, username, password);
                if (pagePopup != null) { pagePopup.HideAllPopup(); }
                if (mobileAuthenticatedUser != null)
                {
                    webApi.SetAuthenticationCookie(mobileAuthenticatedUser.Cookie);
                }
                else
                {
                    // Sends a null user into the same catch as a thrown error, so both end in the
                    // failure branch.
                    throw new Exception();
                }
            }
            catch
            {
                failCount = 1;
            }

            // Without a popup host a failed login shows no message, but still logs out.
            if(failCount == 1)
            {
                if (pagePopup != null)
                {
                    pagePopup.HideAllPopup();
                    await pagePopup.ShowError("Session Timeout");
                }
                await Logout(pageModelCoreMethods);
            }
        }

        public async Task Logout(IPageModelCoreMethods pageModelCoreMethods)
        {
            secureStorage.DeleteKey("Username_Key");
            secureStorage.DeleteKey("Password_Key");
            secureStorage.DeleteKey("Auth_cookie");

            webApi.SetCredential(null);

            var loginPage = FreshPageModelResolver.ResolvePageModel<LoginViewModel>();
			// The container is built before the switch, so a navigation named LoginPage is
			// registered for SwitchOutRootNavigation to find; it becomes the main page at the end
			// on both branches.
			var loginPageContainer = new FreshNavigationContainer(loginPage, "LoginPage");

            // Requires Application.Current to be App; tablets switch the root navigation, and
            // other devices pop the current page model, non-modal and animated.
            if (((App)Application.Current).IsTablet)
            {
                pageModelCoreMethods.SwitchOutRootNavigation("LoginPage");
            }
            else
            {
                await pageModelCoreMethods.PopPageModel(false,true);
            }

            Application.Current.MainPage = loginPageContainer;
        }
    }
}
