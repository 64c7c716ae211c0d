/*
 * Builds this content view from its XAML markup when constructed.
 */
using Xamarin.Forms;

namespace Dradarel
{
    public partial class RecipientsPopupView : ContentView
    {
        public RecipientsPopupView()
        {
            InitializeComponent();
        }
    }
}
