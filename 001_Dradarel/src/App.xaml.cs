/*
 * Builds the application's first screen and keeps its colors in step with the operating system
 * theme. Settings, secure storage and an authentication service are registered in the FreshMvvm
 * container before any page model is resolved. A login page inside a navigation container is built
 * first. If an archive URL is stored along with saved credentials, tablets swap in a split
 * master-detail layout while phones push the search page over the login page. On start, on resume
 * and on every OS theme change, the merged resource dictionaries are swapped for a dark or light
 * theme.
 */
using System;
using System.Collections.Generic;
using FreshMvvm;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using Microsoft.Azure.Mobile;
using Microsoft.Azure.Mobile.Crashes;
using Microsoft.Azure.Mobile.Analytics;
using Dradarel.Services;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Dradarel.Models;
using Dradarel.Themes;

namespace Dradarel
{
    public partial class App : Application
    {
        private bool _isTablet;
        private bool _isDarkTheme;

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so assigning the same flag
        /// twice notifies nobody.
        /// </summary>
        public bool IsTablet
        {
            get { return _isTablet; }
            set
            {
                if (_isTablet == value)
                {
                    return;
                }
                _isTablet = value;
                OnPropertyChanged();
            }
        }

        public bool IsDarkTheme
        {
            get { return _isDarkTheme; }
            set
            {
                if (_isDarkTheme == value)
                {
                    return;
                }
                _isDarkTheme = value;
                OnPropertyChanged();
            }
        }

        public App(bool isTablet)
        {
            InitializeComponent();
            Current.RequestedThemeChanged += Current_RequestedThemeChanged;
            // Runs before the page models below are resolved, so the registrations are already in
            // place.
            SetupIOC();
            IsTablet = isTablet;
            var loginpage = FreshPageModelResolver.ResolvePageModel<LoginViewModel>();
            var nav = new FreshNavigationContainer(loginpage, "LoginPage");

            //if the url is not yet specified open the login page
            if (CrossSettings.Current.Contains("Archive_URL"))
            {
                //if already authenticated authenticates right away and displays the search page for tablet layout
                if (CrossSecureStorage.Current.HasKey("Auth_cookie") ||
                    CrossSecureStorage.Current.HasKey("Username_Key") &&
                    CrossSecureStorage.Current.HasKey("Password_Key"))
                {
                    // The && binds tighter than ||, so a stored cookie alone is enough, or else
                    // both username and password must be present.
                    if (IsTablet)
                    {
                        // SetMasterDetailPage assigns MainPage itself, so the return keeps it from
                        // being overwritten with the login container.
                        SetMasterDetailPage(true);
                        return;
                    }

                    //else display the search page for mobile
                    ((FreshBasePageModel)loginpage.BindingContext).CoreMethods.PushPageModel<SearchViewModel>(true, false, false);
                }
            }
            // Reached when no archive URL is stored, when credentials are missing, or on a phone
            // after the search page was pushed.
            MainPage = nav;
        }

        private void Current_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            SetTheme();
        }

        public void SetMasterDetailPage(bool requireLogin = false)
        {
            var detailpage = FreshPageModelResolver.ResolvePageModel<MessageDetailViewModel>();
            // requireLogin is passed as the search page model's init data; it is true on the
            // startup path.
            var searchpage = FreshPageModelResolver.ResolvePageModel<SearchViewModel>(requireLogin);
            var masterDetail = new MasterDetailPage { MasterBehavior = MasterBehavior.Split };
            masterDetail.Master = new FreshNavigationContainer(searchpage, "masterPageArea") { Title = "Search" };
            masterDetail.Detail = new FreshNavigationContainer(detailpage, "detailPageArea");
            MainPage = masterDetail;
        }

        private void SetupIOC()
        {
            //Setup settings
            FreshIOC.Container.Register(CrossSettings.Current);
            FreshIOC.Container.Register(CrossSecureStorage.Current);
            FreshIOC.Container.Register<IAuthenticationFacade, AuthenticationFacade>();
        }

        protected override void OnStart()
        {
            MobileCenter.Start("android={Your Android App secret here};" +
                   "uwp={Your UWP App secret here};" + 
                   "ios={Your iOS App secret here};",
                   typeof(Analytics), typeof(Crashes));
            SetTheme();
        }

        protected override void OnSleep() { }

        protected override void OnResume()
        {
            SetTheme();
        }
        /// <summary>
        /// Being async void, callers do not wait for it; the theme switches only after the OS theme
        /// query completes.
        /// </summary>
        async void SetTheme()
        {
            Theme osTheme = await DependencyService.Get<IMobileEnvironment>().GetOperatingSystemTheme();
            IsDarkTheme = osTheme == Theme.Dark;
            ICollection<ResourceDictionary> mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            if (mergedDictionaries != null)
            {
                // Clearing first leaves exactly one theme dictionary, but it also drops any other
                // merged dictionaries.
                mergedDictionaries.Clear();
                mergedDictionaries.Add(osTheme == Theme.Dark ? (ResourceDictionary)new DarkTheme()
                   : new LightTheme());
            }
        }
    }
}
