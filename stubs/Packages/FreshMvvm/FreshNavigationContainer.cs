// Stand-in for FreshMvvm's FreshNavigationContainer: a NavigationPage registered under its name.
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page, string name) : base(page)
        {
            FreshIOC.Container.Register(this, name);
        }
    }
}
