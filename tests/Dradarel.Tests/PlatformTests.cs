using System.IO;
using Dradarel.Droid.Services;
using Xunit;

namespace Dradarel.Tests
{
    public class PlatformTests : PhoneTest
    {
        [Fact]
        public void TheThemeFollowsTheOs()
        {
            Launch("--night");
            Expect("(background #121212)");

            Do("night off");
            Expect("(background #FFFFFF)");

            Do("pause");
            Phone.Run("night on");
            Do("resume");
            Expect("(background #121212)");
        }

        [Fact]
        public void ATabletShowsSearchAndMessageSideBySide()
        {
            Launch("--tablet");
            Type("Archive URL", Url);
            Tap("Button \"Connect\"");
            Type("Username", "ann");
            Type("Password", "ann-pass");
            Tap("Button \"Login\"");
            Expect("== Search ==");
            Expect("== Message ==");

            Search("budget");
            Tap("Row: Quarterly budget review");
            Expect("3 Results");
            Expect("From: Carl Diaz");

            Tap("Button \"Back\"");
            Expect("Button \"Search\"");
            Assert.DoesNotContain("From: Carl Diaz", Shown);
        }

        [Fact]
        public void LabelsWithEffectsAreUnderlinedOrShrunk()
        {
            Connect();
            Expect("[1] _" + Url + "_");
            Type("Username", "ann");
            Type("Password", "ann-pass");
            Tap("Button \"Login\"");

            Search();
            Expect("24 Results [size ");
            Tap("Row: Quarterly budget review");
            Expect("2 of 24");
            Assert.DoesNotContain("2 of 24 [size", Shown);
        }

        [Fact]
        public void DownloadedFilesGetUniqueNamesAndAreRemoved()
        {
            System.Environment.SetEnvironmentVariable("TMPDIR", Data + "/");
            var files = new FileManager();
            var attachment = new Models.AttachmentDescriptors { Aid = "/web.ui/api/messages/ann-1/attachments/1", Name = "a.pdf" };
            string directory = files.GetDirectory(attachment, "/web.ui/api/messages/ann-1");
            Assert.StartsWith(Path.Combine(Path.GetTempPath(), AppConsts.DradarelFolderNameText), directory);
            Assert.False(files.IsFileDownloaded(attachment, directory));

            File.WriteAllText(Path.Combine(directory, "a.pdf"), "");
            Assert.True(files.IsFileDownloaded(attachment, directory));
            File.WriteAllText(Path.Combine(directory, "a1.pdf"), "");
            Assert.Equal(Path.Combine(directory, "a2.pdf"), files.GetUniqueFilename(Path.Combine(directory, "a.pdf")));

            files.RemoveTempFilesAndFolders();
            Assert.False(Directory.Exists(directory));
        }
    }
}
