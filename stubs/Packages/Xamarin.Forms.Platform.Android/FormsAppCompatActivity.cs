// Stand-in for Xamarin.Forms' Android FormsAppCompatActivity: hosts the Forms Application, shows its MainPage and passes the activity's lifecycle on to it.
using System.ComponentModel;
using global::Android.Content.Res;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        Page shownPage;
        bool started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// LoadApplication in this stub only stores the application, makes it current and sends
        /// Appearing to its MainPage, with no native views; the Xamarin.Forms activity also renders
        /// the page into Android views.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
            application.PropertyChanged += ApplicationPropertyChanged;
            ShowMainPage();
        }

        void ApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                ShowMainPage();
            }
        }

        void ShowMainPage()
        {
            if (shownPage == application.MainPage)
            {
                return;
            }
            shownPage?.SendDisappearing();
            shownPage = application.MainPage;
            shownPage?.SendAppearing();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (started)
            {
                application?.SendResume();
            }
            else
            {
                application?.SendStart();
            }
            started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() == true)
            {
                return;
            }
            base.OnBackPressed();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            Application.Current?.TriggerThemeChanged(new AppThemeChangedEventArgs(Application.Current.RequestedTheme));
        }
    }
}
