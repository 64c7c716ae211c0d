/*
 * A resource dictionary whose entries are loaded from its XAML when constructed.
 */
using Xamarin.Forms;

namespace Dradarel.Themes
{
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
