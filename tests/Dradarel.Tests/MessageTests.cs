/*
 * Opens messages from search results and checks how the message screen shows headers, bodies,
 * special summaries, recipient lists, attachments, retrieval to the inbox and links. Open searches
 * for the keywords and taps the row that holds the subject. A test that needs a failure signs in
 * to a server of its own on another port and stops it after the message is open, which leaves the
 * shared archive running. One test instead passes requests through a step that answers 403 for
 * chosen paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Dradarel.Tests
{
    public class MessageTests : PhoneTest
    {
        [Fact]
        public void AMessageShowsItsHeaderAndBodyWithImagesInlined()
        {
            SignIn();
            Open("logo", "Logo for the newsletter");

            Expect("From: Gina Hall");
            Expect("To: Ann Archer");
            Expect("logo.png");
            Expect("Here is the new logo:");
            // Images in the body are inlined as data URIs, and HTML tags must not reach the
            // screen.
            Expect("[image data:image/jpg;base64,");
            Assert.DoesNotContain("<p>", Shown);

            // The first back returns to the result list and the second to the search form, so the
            // next Open starts from the form.
            Do("back");
            Do("back");
            Open("offsite", "Team offsite agenda");
            // A To line with six recipients shows the first name and counts the other five.
            Expect("To: Bob Baker & 5 More");
        }

        /// <summary>
        /// Each row gives the search keywords, the subject to tap, and the text that must appear in
        /// place of an ordinary body.
        /// </summary>
        [Theory]
        [InlineData("travel", "Old travel policy", "This message has been disposed")]
        [InlineData("kickoff", "Accepted: Project kickoff", "Bob Baker has accepted")]
        [InlineData("contract", "Undeliverable: Contract draft", "The following recipients could not be reached:")]
        [InlineData("lunch", "Lunch on Friday?", "An error has occurred when retrieving body.")]
        public void SpecialMessagesShowTheirSummaries(string keywords, string subject, string shown)
        {
            SignIn();
            Open(keywords, subject);
            Expect(shown);
        }

        [Fact]
        public void AMessageWithNoToRecipientShowsTheRestOfItsHeader()
        {
            SignIn("bob", "bob-pass");
            Open("minutes", "Minutes of the review");

            // This message has no To recipients, so its header starts at Cc, which has two
            // recipients: one named and "1 More".
            Expect("Cc: Bob Baker & 1 More");
            Expect("Minutes.pdf");
        }

        [Fact]
        public void MoreRecipientsListsThemAllFromTheServer()
        {
            SignIn();
            Open("board", "Board meeting notes");
            Expect("Carl Diaz & 5 More");

            // Tapping the collapsed Bcc line fetches the full list. Close must remove that list
            // from the screen again.
            Tap("Bcc: Carl Diaz & 5 More");
            Expect("Bcc:");
            Expect("ivy.jones@example.com");

            Tap("Button \"Close\"");
            Assert.DoesNotContain("ivy.jones@example.com", Shown);
        }

        [Fact]
        public void AnAttachmentDownloadsIntoTheCacheAndOpens()
        {
            SignIn();
            Open("budget", "Quarterly budget review");
            // Two attachments collapse to "first & 1 More"; tapping the line lists both with their
            // sizes in bytes.
            Tap("Budget-Q3.xlsx & 1 More");
            Expect("Summary.pdf");
            Expect("Bytes");

            Tap("Summary.pdf");
            Expect("Viewer: Summary.pdf (application/pdf, ");
            // Exactly one Summary.pdf under the app's cache folder shows that the attachment was
            // saved there once.
            Assert.Single(Directory.GetFiles(Path.Combine(Data, "cache", AppConsts.DradarelFolderNameText), "Summary.pdf", SearchOption.AllDirectories));
        }

        [Fact]
        public void AnAttachmentOfAnUnknownTypeCannotBePreviewed()
        {
            SignIn();
            Open("plotter", "Plotter export");
            // The first tap opens the attachment list. The pattern with the bar then matches only
            // the list entry, whose line continues past the name.
            Tap("floorplan.xyz");
            Tap("floorplan.xyz |");

            Expect(".xyz files cannot be previewed.");
        }

        [Fact]
        public void AFailedDownloadSaysSo()
        {
            var server = SignInToOwnServer("5095");
            Open("plotter", "Plotter export");
            // The server stops once the message has loaded, so only the download request fails.
            server.StopAsync().Wait();
            Tap("floorplan.xyz");
            Tap("floorplan.xyz |");

            Expect("Download failed!");
        }

        [Fact]
        public void AnAttachmentNamedOutsideItsFolderIsNotSaved()
        {
            SignIn("bob", "bob-pass");
            Open("forms", "Scanned forms");
            Tap("../../forms.pdf");
            Tap("../../forms.pdf |");

            Expect("Download failed!");
            // The file must be absent from everywhere under Data, not only from the attachment
            // folder.
            Assert.Empty(Directory.GetFiles(Data, "forms.pdf", SearchOption.AllDirectories));
        }

        [Fact]
        public void RetrieveSendsTheMessageToTheInboxOnYes()
        {
            SignIn();
            Open("logo", "Logo for the newsletter");
            // The server runs in the test process, so capturing Console shows whether a retrieve
            // request went out. After No the capture must be empty, and after Yes it must name the
            // user and the subject.
            var console = Console.Out;
            var server = new StringWriter();
            Console.SetOut(server);
            try
            {
                Tap("Button \"Receive\"");
                Tap("Button \"No\"");
                Assert.Equal("", server.ToString());

                Tap("Button \"Receive\"");
                Tap("Button \"Yes\"");
            }
            finally
            {
                // Console is restored in finally, so that a failed step does not leave later tests
                // writing into this capture.
                Console.SetOut(console);
            }
            Expect("Retrieve Success!");
            Assert.Contains("for ann: ", server.ToString());
            Assert.Contains("\"Logo for the newsletter\"", server.ToString());
        }

        [Fact]
        public void ARetrieveThatFailsSaysSo()
        {
            var server = SignInToOwnServer("5096");
            Open("logo", "Logo for the newsletter");
            server.StopAsync().Wait();
            Tap("Button \"Receive\"");
            Tap("Button \"Yes\"");

            Expect("Retrieve Failed.!");
        }

        [Fact]
        public void WhatTheServerStillRefusesAfterSigningInAgainFails()
        {
            // The step answers 403 to every request for message ann-3 and for any email job,
            // whatever the session. The body, the download and the retrieve must each end in their
            // own error.
            var server = StartServer("5098", (c, next) =>
            {
                if (c.Request.Path.Value.Contains("/messages/ann-3/") || c.Request.Path.Value.Contains("/emailjobs/"))
                {
                    c.Response.StatusCode = 403;
                    return Task.CompletedTask;
                }
                return next(c);
            });
            SignIn(url: "http://127.0.0.1:5098/web.ui");
            Open("logo", "Logo for the newsletter");
            // The logo message is the one under ann-3, so its body request is refused.
            Expect("An error has occurred when retrieving body.");

            Tap("logo.png");
            Tap("logo.png |");
            Expect("Download failed!");
            Tap("Button \"OK\"");

            Tap("Button \"Receive\"");
            Tap("Button \"Yes\"");
            Expect("Retrieve Failed.!");
            server.StopAsync().Wait();
        }

        [Fact]
        public void BackReturnsToThePreviousScreen()
        {
            SignIn();
            Open("budget", "Quarterly budget review");
            // The on-screen Back returns to the budget results (3). The system back then returns
            // to the search form.
            Tap("Button \"Back\"");
            Expect("3 Results");

            Do("back");
            Expect("== Search ==");
        }

        [Fact]
        public void ALinkInTheBodyOpensInTheBrowser()
        {
            SignIn();
            Open("offsite", "Team offsite agenda");
            // The link opens in the phone's browser, which prints its URL. Back must return to the
            // same message body.
            Tap("Link https://www.example.org/offsite");

            Expect("Browser: https://www.example.org/offsite");
            Do("back");
            Expect("The agenda and directions are on the");
        }
    }
}
