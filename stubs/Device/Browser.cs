// Xamarin.Auth's web sign-in on the phone: a small browser that shows the page's form fields, posts its forms and hands each one to the authenticator as a web view does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Auth;

namespace PhoneDevice
{
    class Browser
    {
        readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        readonly WebRedirectAuthenticator authenticator;
        readonly Action close;
        Uri url;
        HtmlPage page = new HtmlPage("");
        bool closed;

        public Browser(WebRedirectAuthenticator authenticator, Action close)
        {
            this.authenticator = authenticator;
            this.close = close;
            authenticator.Completed += Completed;
            Load(authenticator.InitialUrl, null);
        }

        void Completed(object sender, AuthenticatorCompletedEventArgs e)
        {
            authenticator.Completed -= Completed;
            closed = true;
            close();
        }

        public void Cancel()
        {
            authenticator.OnCancelled();
        }

        async void Load(Uri target, HtmlPage.Form form)
        {
            // Unlike a browser, this sends every named field that is not a submit button,
            // including unchecked checkboxes and radio buttons, and never sends the name and value
            // of the button that was tapped.
            var fields = form?.Fields.Where(f => f.Name != null && f.Type != "submit").ToDictionary(f => f.Name, f => f.Value);
            if (form != null && form.Method == "get")
            {
                target = new Uri(target.GetLeftPart(UriPartial.Path) + "?" + string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
                fields = null;
            }
            url = target;
            authenticator.OnPageLoading(target, fields);
            if (closed)
            {
                return;
            }
            try
            {
                var response = fields == null ? await http.GetAsync(target) : await http.PostAsync(target, new FormUrlEncodedContent(fields));
                url = response.RequestMessage.RequestUri;
                page = new HtmlPage(await response.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException e)
            {
                page = new HtmlPage("Web page not available: " + e.Message);
                authenticator.OnError(e.Message);
                return;
            }
            authenticator.OnPageLoaded(url);
        }

        public void Write(ScreenWriter screen)
        {
            screen.Line(0, "== Sign in: " + url + " ==");
            foreach (var item in page.Items)
            {
                switch (item)
                {
                    case HtmlPage.Link link:
                        screen.Line(1, "Link " + link.Href, ScreenWriter.Tap(() => Load(new Uri(url, link.Href), null)));
                        break;
                    case HtmlPage.Field field when field.Type == "submit":
                        screen.Line(1, "Button \"" + field.Label + "\"", ScreenWriter.Tap(() =>
                        {
                            if (field.Form != null)
                            {
                                Load(new Uri(url, field.Form.Action), field.Form);
                            }
                        }));
                        break;
                    case HtmlPage.Field field:
                        screen.Line(1, ScreenWriter.EntryText(field.Label, field.Value, field.Type == "password"), ScreenWriter.Input("type", s =>
                        {
                            field.Value = s;
                            return null;
                        }));
                        break;
                    default:
                        screen.Line(1, item.ToString());
                        break;
                }
            }
        }
    }
}
