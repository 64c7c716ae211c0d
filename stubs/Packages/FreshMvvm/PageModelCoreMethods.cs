// Stand-in for FreshMvvm's IPageModelCoreMethods: navigation of a page model within the container its page sits in.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PopPageModel(bool modal = false, bool animate = true);
        void SwitchOutRootNavigation(string navigationServiceName);
    }

    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly FreshBasePageModel model;

        public PageModelCoreMethods(FreshBasePageModel model)
        {
            this.model = model;
        }

        NavigationPage Container()
        {
            Element element = model.CurrentPage;
            while (element != null && !(element is NavigationPage))
            {
                element = element.Parent;
            }
            return (NavigationPage)element;
        }

        public Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            if (modal)
            {
                return model.CurrentPage.Navigation.PushModalAsync(page, animate);
            }
            return Container()?.PushAsync(page, animate) ?? Task.CompletedTask;
        }

        public Task PopPageModel(bool modal = false, bool animate = true)
        {
            if (modal)
            {
                return model.CurrentPage.Navigation.PopModalAsync(animate);
            }
            return Container()?.PopAsync(animate) ?? Task.CompletedTask;
        }

        public void SwitchOutRootNavigation(string navigationServiceName)
        {
            Application.Current.MainPage = FreshIOC.Container.Resolve<FreshNavigationContainer>(navigationServiceName);
        }
    }
}
