/*
 * Shows the SAML login screen from the current Android activity and exposes its outcome as a task.
 * ShowUI stores a new completion source and the authenticator in fields that the handlers share.
 * The task gets an empty string when the GotSAML callback runs, and an "Authentication failed"
 * exception when Completed or Error fires. Either path detaches both handlers, and because the
 * results are set with TrySet calls, whichever signal comes second does nothing.
 */
using Dradarel.Services;
using Dradarel.SSO;
using System;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.App;
using System.Timers;

namespace Dradarel.Droid.Services
{
    public class AuthUIHelper : IAuthUIHelper
    {
        TaskCompletionSource<string> _tcs;

        Saml20Authenticator _authenticator;

        public AuthUIHelper()
        {

        }
        public Task<string> ShowUI(Page page, Saml20Authenticator authenticator)
        {
            _tcs = new TaskCompletionSource<string>();
            _authenticator = authenticator;
            Activity activity = Xamarin.Forms.Forms.Context as Activity;
            var ui = authenticator.GetUI(activity);
            activity.StartActivity(ui);
            authenticator.Completed += Authenticator_Completed;
            authenticator.Error += Authenticator_Error;
            // This is assigned rather than subscribed, so it replaces any earlier GotSAML callback
            // on this authenticator.
            authenticator.GotSAML = async () => 
            {
                _authenticator.Completed -= Authenticator_Completed;
                _authenticator.Error -= Authenticator_Error;
                _tcs.TrySetResult("");
            };
            return _tcs.Task;
        }

        private void Authenticator_Completed(object sender, AuthenticatorCompletedEventArgs e)
        {
            Close();
        }

        private void Authenticator_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            Close();
        }

        private void Close()
        {
            _authenticator.Completed -= Authenticator_Completed;
            _authenticator.Error -= Authenticator_Error;
            // Completed also ends up here, so it finishes the task as a failure.
            _tcs.TrySetException(new Exception("Authentication failed"));
        }
    }
}
