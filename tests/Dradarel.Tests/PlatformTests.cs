/*
 * Covers behaviour that depends on the platform: following the OS night mode, the tablet layout
 * with search and message side by side, label effects, and the file manager for downloaded
 * attachments. Most tests use PhoneTest's commands. One runs taps on the Forms main thread to race
 * two message loads against a server that holds certain requests, and one calls FileManager
 * directly with no screen.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dradarel.Droid.Services;
using Xamarin.Forms;
using Xunit;

namespace Dradarel.Tests
{
    public class PlatformTests : PhoneTest
    {
        [Fact]
        public void TheThemeFollowsTheOs()
        {
            // --night launches the app in night mode, and "night off" switches it off while the
            // app runs.
            Launch("--night");
            Expect("(background #121212)");

            Do("night off");
            Expect("(background #FFFFFF)");

            Do("pause");
            // Phone.Run is used here so that Shown keeps the paused screen. The night background
            // has to appear only after the resume.
            Phone.Run("night on");
            Do("resume");
            Expect("(background #121212)");
        }

        [Fact]
        public void ATabletShowsSearchAndMessageSideBySide()
        {
            SignIn(tablet: true);
            Expect("== Search ==");
            Expect("== Message ==");

            Search("budget");
            Tap("Row: Quarterly budget review");
            Expect("3 Results");
            Expect("From: Carl Diaz");

            // Back clears the message pane, and the search form returns in its place.
            Tap("Button \"Back\"");
            Expect("Button \"Search\"");
            Assert.DoesNotContain("From: Carl Diaz", Shown);
        }

        [Fact]
        public void ATabletShowsTheLastTappedMessageWhenAnEarlierOneAnswersLate()
        {
            // The server releases the semaphore when a held request arrives and then delays that
            // request by 1.5 s. The test can then be sure the first load is in flight before it
            // taps the second row, whose answer comes first.
            var held = new SemaphoreSlim(0);
            var server = StartServer("5099", async (c, next) =>
            {
                // The first tap in each pair must request one of these paths, because held.Wait
                // must succeed after it.
                if (c.Request.Path.Value.EndsWith("/ann-8/bcc") || c.Request.Path.Value.EndsWith("/ann-1/body"))
                {
                    held.Release();
                    await Task.Delay(1500);
                }
                await next(c);
            });
            SignIn(url: "http://127.0.0.1:5099/web.ui", tablet: true);
            Search();
            Expect("24 Results");

            // Two rows tapped in quick succession, as a finger does, before the first has loaded.
            void TapQuickly(string first, string then)
            {
                // TapRow runs on the UI thread as a real tap would. The wait allows up to 5 s for
                // the first request to reach the server.
                Device.BeginInvokeOnMainThread(() => TapRow(first));
                Assert.True(held.Wait(5000));
                Device.BeginInvokeOnMainThread(() => TapRow(then));
                // No Do command ran, so Shown is refreshed here before the Expect that follows.
                Shown = Phone.Screen();
            }

            TapQuickly("Board meeting notes", "Re: Quarterly budget review");
            Expect("Thanks Carl, the budget looks fine.");
            // The bcc list that arrives late for the first message must not appear on the second
            // one.
            Assert.DoesNotContain("Bcc:", Shown);

            TapQuickly("Quarterly budget review", "Holiday schedule");
            Expect("The holiday schedule for next year is attached.");
            server.StopAsync().Wait();
        }

        static void TapRow(string subject)
        {
            // The tablet's main page is a master-detail page whose master navigation page holds
            // the message list. The row is matched by exact subject, and First throws when no row
            // has that subject.
            var list = (MessageListViewModel)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Master).CurrentPage.BindingContext;
            list.MessageTappedCommand.Execute(list.ItemSource.First(row => row.Summary.Subject == subject));
        }

        [Fact]
        public void LabelsWithEffectsAreUnderlinedOrShrunk()
        {
            Connect();
            // The underlined URL label is view 1 and is printed between underscores.
            Expect("[1] _" + Url + "_");
            Type("Username", "ann");
            Type("Password", "ann-pass");
            Tap("Button \"Login\"");

            Search();
            // The result count is printed with a size mark, meaning it is shrunk, while the "2 of
            // 24" position label is not.
            Expect("24 Results [size ");
            Tap("Row: Quarterly budget review");
            Expect("2 of 24");
            Assert.DoesNotContain("2 of 24 [size", Shown);
        }

        [Fact]
        public void DownloadedFilesGetUniqueNamesAndAreRemoved()
        {
            // On Unix, Path.GetTempPath reads TMPDIR, so the FileManager's folders are created
            // inside this test's Data folder.
            System.Environment.SetEnvironmentVariable("TMPDIR", Data + "/");
            var files = new FileManager();
            var attachment = new Models.AttachmentDescriptors { Aid = "/web.ui/api/messages/ann-1/attachments/1", Name = "a.pdf" };
            string directory = files.GetDirectory(attachment, "/web.ui/api/messages/ann-1");
            Assert.StartsWith(Path.Combine(Path.GetTempPath(), AppConsts.DradarelFolderNameText), directory);
            Assert.False(files.IsFileDownloaded(attachment, directory));

            File.WriteAllText(Path.Combine(directory, "a.pdf"), "");
            Assert.True(files.IsFileDownloaded(attachment, directory));
            // Both a.pdf and a1.pdf exist, so the numbering skips a1 and yields a2.pdf.
            File.WriteAllText(Path.Combine(directory, "a1.pdf"), "");
            Assert.Equal(Path.Combine(directory, "a2.pdf"), files.GetUniqueFilename(Path.Combine(directory, "a.pdf")));

            // Removing the temp files must delete the whole attachment folder, not only its files.
            files.RemoveTempFilesAndFolders();
            Assert.False(Directory.Exists(directory));
        }
    }
}
