/*
 * File handling for downloaded attachments: a directory per attachment, a check for an existing
 * download, a unique file name, and temp cleanup.
 */
using Dradarel.Models;

namespace Dradarel.Services
{
    public interface IFileManager
    {
        string GetDirectory(AttachmentDescriptors attachment, string baseDir);
        bool IsFileDownloaded(AttachmentDescriptors attachment, string pathDirectory);
        string GetUniqueFilename(string fullPath);
        void RemoveTempFilesAndFolders();        
    }
}
