/*
 * Lists the popup operations a page offers: an alert with optional button labels that returns a
 * bool, an error message, a loading indicator, and hiding every popup.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dradarel
{
    public interface ICanPopupViews
    {
        Task<bool> ShowAlert(FormattedString message, string rightButtonText = null, string leftButtonText = null, string okButton = null);
        Task ShowError(string message);
        void ShowLoading(string title = null, bool grayIndicator = false);
        void HideAllPopup();        
    }
}
