// Stand-in for Xamarin.Auth's WebRedirectAuthenticator: a web sign-in that the phone's browser runs (GetUI's intent) and that completes when the redirect page is reached.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Xamarin.Auth
{
    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Only a flag is carried here; Xamarin.Auth's args hold the Account, and IsAuthenticated
        /// is whether it is non-null.
        /// </summary>
        public AuthenticatorCompletedEventArgs(bool isAuthenticated)
        {
            IsAuthenticated = isAuthenticated;
        }

        public bool IsAuthenticated { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class WebRedirectAuthenticator
    {
        public const string Extra = "Xamarin.Auth.Authenticator";

        readonly Uri redirectUrl;

        public WebRedirectAuthenticator(Uri initialUrl, Uri redirectUrl)
        {
            InitialUrl = initialUrl;
            this.redirectUrl = redirectUrl;
        }

        public Uri InitialUrl { get; }

        public bool ShowErrors { get; set; } = true;

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        // The intent that opens the phone's web sign-in for this authenticator.
        public Intent GetUI(Context context)
        {
            // The intent here names this class and carries the authenticator itself in Extras,
            // whereas Xamarin.Auth's intent opens one of its own activities.
            var intent = new Intent(context, typeof(WebRedirectAuthenticator));
            intent.Extras.Put(Extra, this);
            return intent;
        }

        public virtual void OnPageLoading(Uri url, IDictionary<string, string> formParams)
        {
            OnPageEncountered(url, Query(url.Query), Query(url.Fragment));
        }

        public virtual void OnPageLoaded(Uri url)
        {
            OnPageEncountered(url, Query(url.Query), Query(url.Fragment));
        }

        protected virtual void OnPageEncountered(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {
            if (url.GetLeftPart(UriPartial.Path) == redirectUrl.GetLeftPart(UriPartial.Path))
            {
                OnRedirectPageLoaded(url, query, fragment);
            }
        }

        protected virtual void OnRedirectPageLoaded(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {
            if (query.TryGetValue("error", out var error) || fragment.TryGetValue("error", out error))
            {
                OnError(error);
            }
            else
            {
                OnSucceeded();
            }
        }

        protected virtual void OnBrowsingCompleted()
        {
        }

        public void OnSucceeded()
        {
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(true));
        }

        public void OnCancelled()
        {
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(false));
        }

        public void OnError(string message)
        {
            Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
        }

        static IDictionary<string, string> Query(string part)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in part.TrimStart('?', '#').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                values[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return values;
        }
    }
}
