using Android.Content;

namespace Dradarel.Droid.Services
{
    /// <summary>
    /// Opens a downloaded file in whichever app the phone offers for its MIME type.
    /// </summary>
    public class DocumentViewer : IDocumentViewer
    {
        public void ShowDocumentFile(string filepath, string mimeType)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(Android.Net.Uri.Parse("file://" + filepath), mimeType);
            Xamarin.Forms.Forms.Context.StartActivity(intent);
        }
    }
}
