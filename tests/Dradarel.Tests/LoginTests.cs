/*
 * Drives the app's login flow on the emulated phone, from the URL entry through sign-in with a
 * password or through the identity provider, to relaunches, and checks both the printed screen and
 * the values saved in settings and secure storage. Each test gets PhoneTest's fresh data folder
 * and the shared archive servers. A test that needs a connection failure starts a server of its
 * own on another port and stops it.
 */
using System.IO;
using Plugin.SecureStorage;
using Plugin.Settings;
using Xunit;

namespace Dradarel.Tests
{
    public class LoginTests : PhoneTest
    {
        [Fact]
        public void StartShowsTheUrlEntryAndRemovesTempFiles()
        {
            // This file sits in the cache's attachment folder before the app starts, and starting
            // the app must remove it.
            var old = Directory.CreateDirectory(Path.Combine(Data, "cache", AppConsts.DradarelFolderNameText, "message", "attachment")).FullName;
            File.WriteAllText(Path.Combine(old, "old.pdf"), "old");

            Launch();

            Expect("Entry \"Archive URL\"");
            Expect("Button \"Connect\"");
            Expect("(background #FFFFFF)");
            Assert.False(Directory.Exists(old));
        }

        [Fact]
        public void ConnectRejectsAMalformedUrlAndAsksForCredentials()
        {
            // Connect launches the app, types the URL and taps Connect, so a URL with spaces and
            // no scheme must produce the alert.
            Connect("archive dot example");
            Expect("URL is malformed. Please check the Archive URL and try again.");

            Tap("Button \"OK\"");
            // The trailing slash is typed on purpose: the saved Archive_URL must equal Url without
            // it.
            Type("Archive URL", Url + "/");
            Tap("Button \"Connect\"");

            Expect("Entry \"Username\"");
            Expect("Entry \"Password\"");
            Expect("Button \"Login\"");
            Assert.Equal(Url, CrossSettings.Current.GetValueOrDefault("Archive_URL", null));
        }

        [Fact]
        public void SignInChecksTheFieldsAndTheServer()
        {
            // With an empty password the alert comes before any credential check, and OK leaves
            // the form so that only the password is retyped.
            SignIn("ann", "");
            Expect("Password cannot be empty");
            Tap("Button \"OK\"");

            Type("Password", "wrong");
            Tap("Button \"Login\"");
            Expect("Authentication failure. Please check your credentials and try again.");
            Tap("Button \"OK\"");

            // The third attempt reaches Search, and the user's display name and the password are
            // then saved.
            Type("Password", "ann-pass");
            Tap("Button \"Login\"");
            Expect("== Search ==");
            Assert.Equal("Ann Archer", CrossSettings.Current.GetValueOrDefault("Display_Name", null));
            Assert.Equal("ann-pass", CrossSecureStorage.Current.GetValue("Password_Key"));
        }

        [Fact]
        public void SignInToAServerThatStoppedSaysItCannotConnect()
        {
            // This test stops its own server on 5093, so the shared server on 5091 keeps running.
            // The stop comes after Connect, so the URL is accepted and only the login request
            // fails.
            var server = StartServer("5093");
            Connect("http://127.0.0.1:5093/web.ui");
            server.StopAsync().Wait();

            Type("Username", "ann");
            Type("Password", "ann-pass");
            Tap("Button \"Login\"");

            Expect("Unable to connect to server. Please check the Archive URL and try again.");
        }

        [Fact]
        public void SsoSignsInThroughTheIdentityProvider()
        {
            // SsoSignIn goes through the --saml server on 5092, signing in on the identity
            // provider's page and tapping Continue.
            SsoSignIn("bob", "bob-pass");

            Expect("== Search ==");
            Assert.Equal("true", CrossSecureStorage.Current.GetValue("SSO_AUTHED"));
            Assert.True(CrossSecureStorage.Current.HasKey("Auth_cookie"));
        }

        [Fact]
        public void BackingOutOfSsoKeepsTheLoginScreen()
        {
            Connect("http://127.0.0.1:" + SsoPort + "/web.ui");
            Expect("Button \"Sign in\"");
            // Backing out of the identity provider's page must land on the login screen, not on a
            // blank one.
            Do("back");

            Expect("== Login ==");
            Expect("Entry \"Archive URL\"");
        }

        [Fact]
        public void TheUrlLabelGoesBackToTheUrlEntry()
        {
            Connect();
            // The URL is shown as an underlined label, which the screen prints between
            // underscores.
            Tap("_" + Url + "_");

            Expect("Entry \"Archive URL\"");
            Expect("Button \"Connect\"");
        }

        [Fact]
        public void ARelaunchResumesTheSavedSession()
        {
            SignIn();
            // Quit and Launch reuse the same Data folder, so the saved session survives the
            // restart.
            Phone.Quit();

            Launch();
            Expect("== Search ==");
        }

        [Fact]
        public void ARelaunchWithRefusedCredentialsTimesOut()
        {
            SignIn();
            Phone.Quit();
            // The stored password is replaced by one the server refuses, so the automatic sign-in
            // on relaunch fails.
            CrossSecureStorage.Current.SetValue("Password_Key", "changed-on-the-server");

            Launch();
            Expect("Session Timeout");
            Tap("Button \"OK\"");

            Expect("== Login ==");
            Assert.False(CrossSecureStorage.Current.HasKey("Password_Key"));
        }

        [Fact]
        public void TheUrlRestrictionSetsTheArchiveUrl()
        {
            // With --url-restriction the login form appears without the URL entry. The "restrict
            // URL" command then changes the restriction while the app runs, and the saved URL must
            // follow it.
            Launch("--url-restriction", Url);
            Expect("Entry \"Username\"");

            Do("restrict URL http://127.0.0.1:5099/web.ui");
            Assert.Equal("http://127.0.0.1:5099/web.ui", CrossSettings.Current.GetValueOrDefault("Archive_URL", null));
        }
    }
}
