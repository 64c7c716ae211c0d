/*
 * A resource dictionary whose entries are loaded from its XAML when constructed.
 */
using Xamarin.Forms;

namespace Dradarel.Themes
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
