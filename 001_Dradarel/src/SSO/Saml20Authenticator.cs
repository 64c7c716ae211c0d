/*
 * Watches page loads in the Xamarin.Auth web redirect flow to pick up a SAML response posted in a
 * page's form fields. When the fields arrive, it stores them, calls GotSAML once both values are
 * present and reports the redirect page as loaded. The caller reads SAMLResponse and RelayState
 * inside the callback. The remaining overrides only call the base class.
 */
using System;
using System.Collections.Generic;
using Xamarin.Auth;

namespace Dradarel.SSO
{
    public class Saml20Authenticator : WebRedirectAuthenticator
    {
        public string SAMLResponse { get; set; }
        public string RelayState { get; set; }
        /// <summary>
        /// Must be set before loading starts, because OnPageLoading calls it without a null check.
        /// </summary>
        public Action GotSAML { get; set; }

        public Saml20Authenticator(Uri initialUrl, Uri redirectUrl) : base(initialUrl, redirectUrl)
        {
        }


        public override void OnPageLoading(Uri url, IDictionary<string, string> formParams)
        {            
			if (formParams != null && formParams.ContainsKey("SAMLResponse"))
			{
                if (formParams.ContainsKey("SAMLResponse")) { SAMLResponse = formParams["SAMLResponse"]; }
                if (formParams.ContainsKey("RelayState")) { RelayState = formParams["RelayState"]; }

                // A SAMLResponse without a RelayState is stored but does not call the callback;
                // the redirect is still reported on the next line.
                if (!string.IsNullOrEmpty(SAMLResponse) && !string.IsNullOrEmpty(RelayState))
                {
                    GotSAML();
                }
                this.OnRedirectPageLoaded(url, new Dictionary<string, string>(), formParams);
			} else if(url.AbsoluteUri.Contains("archive") && string.IsNullOrEmpty(SAMLResponse) && string.IsNullOrEmpty(RelayState)){
                GotSAML();
                this.OnRedirectPageLoaded(url, new Dictionary<string, string>(), formParams);
            } else
            {
                base.OnPageLoading(url, formParams);
            }
        }

        protected override void OnBrowsingCompleted()
        {
            base.OnBrowsingCompleted();
        }

        protected override void OnPageEncountered(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {
            base.OnPageEncountered(url, query, fragment);
        }

        public override void OnPageLoaded(Uri url)
        {
            base.OnPageLoaded(url);
        }

        protected override void OnRedirectPageLoaded(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {
            base.OnRedirectPageLoaded(url, query, fragment);
        }
    }
}
