/*
 * Opens the file at a local path for display, using the given MIME type.
 */
namespace Dradarel
{
    public interface IDocumentViewer
    {
        void ShowDocumentFile(string filepath, string mimeType);
    }
}
