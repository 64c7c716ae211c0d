using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Plugin.SecureStorage;
using Plugin.Settings;
using Xunit;

namespace Dradarel.Tests
{
    public class SearchTests : PhoneTest
    {
        int Results(string screen)
        {
            // The optional s also matches "1 Result". "24 Results" gives 24. A screen with no
            // count gives an empty group, so int.Parse throws and the test fails.
            return int.Parse(Regex.Match(screen, @"(\d+) Results?").Groups[1].Value);
        }

        [Fact]
        public void KeywordsDatesAndAttachmentsNarrowTheResults()
        {
            SignIn();
            // Search with no keywords gives the unfiltered total. Each row prints the sender, the
            // recipients and the attachment images.
            int all = Results(Search());
            Expect("Row: Quarterly budget review | From: carl.diaz@example.com | To: ann.archer@example.com");
            Expect("[image attachment.png]");
            Do("back");

            Assert.Equal(3, Results(Search("budget")));
            Do("back");
            // The keywords are cleared so that only the date filter narrows the next search.
            Type("Keywords", "");

            Pick("Date", "Last 7 Days");
            int lastWeek = Results(Search());
            // The last week must drop at least one message and keep at least one.
            Assert.InRange(lastWeek, 1, all - 1);
            Do("back");

            // A phone whose calendar counts other years still sends the server its dates.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("th-TH");
            try
            {
                Assert.Equal(lastWeek, Results(Search()));
            }
            finally
            {
                // Setting null restores the default culture for new threads, so later steps and
                // tests format dates normally.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
            Do("back");

            Pick("Date", "Before");
            // The date is set 300 days back. Messages before it cannot include any from the last
            // week, which bounds the count at the total minus lastWeek.
            Do("date " + N("DatePicker") + " " + DateTime.Today.AddDays(-300).ToString("yyyy-MM-dd"));
            Assert.InRange(Results(Search()), 1, all - lastWeek);
            Do("back");

            Pick("Date", "Include All Dates");
            Pick("Attachment", "PDF Document");
            Assert.Equal(2, Results(Search()));
        }

        [Fact]
        public void NothingFoundGoesBackToTheSearch()
        {
            SignIn();
            Search("zebra");
            Expect("Could not find any messages");

            Tap("Button \"OK\"");
            Expect("== Search ==");
        }

        [Fact]
        public void AFailedSearchSaysSo()
        {
            // The server stops right after sign-in, so the next search fails.
            SignInToOwnServer("5094").StopAsync().Wait();

            Search();
            Expect("Error running search, please try again.");
        }

        [Fact]
        public void PagesGoForwardAndBack()
        {
            var server = SignInToOwnServer("5097");
            Search();
            Expect("Page 1 of 2");
            Assert.DoesNotContain("Button \"<\"", Shown);
            // Page 1 has 15 rows and page 2 has 9, which is the 24 results split at 15 per page.
            // There is no "<" on the first page and no ">" on the last.
            Assert.Equal(15, Shown.Split("Row: ").Length - 1);

            Tap("Button \">\"");
            Expect("Page 2 of 2");
            Assert.DoesNotContain("Button \">\"", Shown);
            Assert.Equal(9, Shown.Split("Row: ").Length - 1);

            Tap("Button \"<\"");
            Expect("Page 1 of 2");

            // A page that fails to load leaves the list where it was.
            server.StopAsync().Wait();
            Tap("Button \">\"");
            Expect("Error running search, please try again.");
            Tap("Button \"OK\"");
            // The restarted server uses the same port. The next ">" must reach page 2, which shows
            // that the failed attempt left the list on page 1.
            server = StartServer("5097");
            Tap("Button \">\"");
            Expect("Page 2 of 2");
            server.StopAsync().Wait();
        }

        [Fact]
        public void LogoutAsksAndClearsTheSession()
        {
            SignIn();
            // No keeps the session. Yes returns to login with the URL label still shown and
            // deletes the stored username and password.
            Tap("Button \"Logout\"");
            Tap("Button \"No\"");
            Expect("== Search ==");

            Tap("Button \"Logout\"");
            Tap("Button \"Yes\"");
            Expect("== Login ==");
            Expect("_" + Url + "_");
            Assert.False(CrossSecureStorage.Current.HasKey("Username_Key"));
            Assert.False(CrossSecureStorage.Current.HasKey("Password_Key"));
        }

        [Fact]
        public void AboutShowsTheVersionAndTheUser()
        {
            SignIn();
            Tap("Button \"Info\"");

            Expect("Dradarel Mobile Archive");
            Expect("Version 1.0");
            Expect("Currently logged in : Ann Archer");
        }

        [Fact]
        public void AnExpiredSessionIsRenewedWithTheStoredCredentials()
        {
            SignIn();
            Expect("== Search ==");
            // The restart drops every session, so 24 results afterwards means the app signed in
            // again with the stored credentials.
            RestartServer();

            Search();
            Expect("24 Results");
        }

        [Fact]
        public void AnExpiredSsoSessionLogsOut()
        {
            SsoSignIn("ann", "ann-pass");
            Expect("== Search ==");
            // An SSO session has no stored password to renew it with, so the search ends on the
            // login screen and the cookie is removed.
            RestartServer(sso: true);

            Search();
            Expect("== Login ==");
            Assert.False(CrossSecureStorage.Current.HasKey("Auth_cookie"));
        }
    }
}
