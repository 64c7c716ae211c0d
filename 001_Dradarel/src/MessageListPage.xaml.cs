/*
 * Builds the page from its XAML; BasePage popups need a Grid as Content.
 */
namespace Dradarel
{
    public partial class MessageListPage : BasePage
    {
        public MessageListPage()
        {
            InitializeComponent();
        }
    }
}
