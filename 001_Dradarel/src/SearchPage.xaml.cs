/*
 * Builds the page from its XAML; BasePage popups need a Grid as Content.
 */
namespace Dradarel
{
    public partial class SearchPage : BasePage
    {
        public SearchPage()
        {
            InitializeComponent();
        }
    }
}
