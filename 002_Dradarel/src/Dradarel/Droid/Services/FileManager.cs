/*
 * Stores downloaded attachments in the temp path under a fixed folder, with one subfolder per base
 * directory and one below it per attachment aid. GetDirectory creates the folder before returning
 * it, so callers can write into it at once. IsFileDownloaded checks for the attachment's name
 * there, and GetUniqueFilename picks a free name beside a taken one. RemoveTempFilesAndFolders
 * deletes the whole tree.
 */
using System.IO;
using Dradarel.Models;
using Dradarel.Services;

namespace Dradarel.Droid.Services
{
    /// <summary>
    /// Keeps downloaded attachments in the app's cache folder, one folder per message and attachment.
    /// </summary>
    public class FileManager : IFileManager
    {
        string RootDirectory => Path.Combine(Path.GetTempPath(), AppConsts.DradarelFolderNameText);

        public string GetDirectory(AttachmentDescriptors attachment, string baseDir)
        {
            string directory = Path.Combine(RootDirectory, FolderName(baseDir), FolderName(attachment.Aid));
            Directory.CreateDirectory(directory);
            return directory;
        }

        public bool IsFileDownloaded(AttachmentDescriptors attachment, string pathDirectory)
        {
            return File.Exists(Path.Combine(pathDirectory, attachment.Name));
        }

        public string GetUniqueFilename(string fullPath)
        {
            string directory = Path.GetDirectoryName(fullPath);
            string name = Path.GetFileNameWithoutExtension(fullPath);
            string extension = Path.GetExtension(fullPath);
            string path = fullPath;
            // Numbers go before the extension: if report.pdf exists it tries report1.pdf, then
            // report2.pdf, until a name is free.
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(directory, name + i + extension);
            }
            return path;
        }

        public void RemoveTempFilesAndFolders()
        {
            if (Directory.Exists(RootDirectory))
            {
                // The delete is recursive, so every message and attachment folder goes with the
                // root.
                Directory.Delete(RootDirectory, true);
            }
        }

        // Aids are server paths such as /web.ui/api/...; their slashes must not make nested or rooted folders.
        static string FolderName(string aid)
        {
            // For example, "/web.ui/api/messages/x/" becomes "web.ui_api_messages_x".
            return aid.Trim('/').Replace('/', '_');
        }
    }
}
