// Stand-in for FreshMvvm's FreshBasePageModel and its WhenAny extension: the base of the app's page models.
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Page CurrentPage { get; set; }

        public IPageModelCoreMethods CoreMethods { get; set; }

        public virtual void Init(object initData)
        {
        }

        /// <summary>
        /// The name must be passed here; FreshMvvm's version defaults it to the caller's member
        /// name.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class PropertyChangedExtensions
    {
        public static void WhenAny<T, TProperty>(this T source, Action<string> action, params Expression<Func<T, TProperty>>[] properties) where T : INotifyPropertyChanged
        {
            var names = properties.Select(p => ((MemberExpression)p.Body).Member.Name).ToList();
            source.PropertyChanged += (sender, e) =>
            {
                if (names.Contains(e.PropertyName))
                {
                    action(e.PropertyName);
                }
            };
        }
    }
}
