// Stand-in for FreshMvvm's FreshPageModelResolver: makes a page model and its page (XyzViewModel -> XyzPage) and binds them.
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel
        {
            var model = FreshIOC.Container.Resolve<T>();
            var pageType = typeof(T).Assembly.GetType(Regex.Replace(typeof(T).FullName, "(View|Page)Model$", "Page"), true);
            var page = (Page)FreshIOC.Container.Resolve(pageType);
            model.CurrentPage = page;
            model.CoreMethods = new PageModelCoreMethods(model);
            page.BindingContext = model;
            model.Init(initData);
            return page;
        }
    }
}
