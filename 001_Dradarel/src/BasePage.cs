/*
 * Lays popups over a page whose Content must be a Grid, because Root casts it. ShowAlert and
 * ShowLoading build a view and pass it to Show. Show first calls HideAllPopup, then wraps the view
 * in a darkened Grid, adds it to the root and keeps that wrapper in _popup, so at most one such
 * overlay is open at a time. ShowAlert answers through a task that a button click completes, or a
 * timer when it has no buttons. PopUpView is a separate slot with one view of its own, and
 * HideAllPopup leaves it in place.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dradarel
{
    /// <summary>
    /// Pages deriving from this have a one-cell Grid as Content; popups are laid over it, one at a
    /// time, a new one replacing the last.
    /// </summary>
    public class BasePage : ContentPage, ICanPopupViews
    {
        /// <summary>
        /// The overlay added by the latest Show, or null; the timer in ShowAlert compares against
        /// it to tell whether its own alert is still shown.
        /// </summary>
        View _popup;
        View _popUpView;

        public BasePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }

        Grid Root => (Grid)Content;

        public View PopUpView
        {
            get { return _popUpView; }
            set
            {
                // Only the previous PopUpView is removed, so setting a new one swaps it without
                // touching an open overlay.
                if (_popUpView != null)
                {
                    Root.Children.Remove(_popUpView);
                }
                _popUpView = value;
                Root.Children.Add(value);
            }
        }

        public Task<bool> ShowAlert(string message, string yesButton, string noButton)
        {
            return ShowAlert((FormattedString)message, yesButton, noButton);
        }

        /// <summary>
        /// Yes and ok answer true, no answers false; with no button the alert closes itself after
        /// 3 seconds and answers true.
        /// </summary>
        public Task<bool> ShowAlert(FormattedString message, string yesButton = null, string noButton = null, string okButton = null)
        {
            var result = new TaskCompletionSource<bool>();
            var grid = new Grid { RowSpacing = 0 };
            // The message spans all three columns of row 0; AddButton places no, ok and yes in
            // columns 0, 1 and 2 of row 1.
            grid.Children.Add(new Label { FormattedText = message, HorizontalTextAlignment = TextAlignment.Center, Margin = 10 }, 0, 3, 0, 1);
            AddButton(grid, noButton, 0, false, result);
            AddButton(grid, okButton, 1, true, result);
            AddButton(grid, yesButton, 2, true, result);
            var card = new Frame { Content = grid, Padding = 0, Margin = new Thickness(5, 0), VerticalOptions = LayoutOptions.Center };
            card.SetDynamicResource(BackgroundColorProperty, "PopupBackgroundColor");
            var popup = Show(card);
            // With no buttons, as in ShowAlert(text), the task completes true after 3 seconds. If
            // another Show replaced this alert in the meantime, _popup no longer matches, so the
            // newer overlay stays while the task still completes.
            if (yesButton == null && noButton == null && okButton == null)
            {
                Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                {
                    if (_popup == popup)
                    {
                        HideAllPopup();
                    }
                    result.TrySetResult(true);
                    return false;
                });
            }
            return result.Task;
        }

        void AddButton(Grid grid, string text, int column, bool answer, TaskCompletionSource<bool> result)
        {
            // Null or empty text adds no button, so that answer cannot be chosen.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            var button = new Button { Text = text, TextColor = (Color)Application.Current.Resources["GlobalBlue"] };
            button.Clicked += (sender, e) =>
            {
                HideAllPopup();
                result.TrySetResult(answer);
            };
            grid.Children.Add(button, column, 1);
        }

        public Task ShowError(string message)
        {
            // The task completes true once Ok is tapped, since ok answers true.
            return ShowAlert("Error!" + Environment.NewLine + message, okButton: AppConsts.OkText);
        }

        public void ShowLoading(string title = null, bool grayIndicator = false)
        {
            var stack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            stack.Children.Add(new ActivityIndicator { IsRunning = true, Color = grayIndicator ? Color.Gray : Color.White });
            if (!string.IsNullOrEmpty(title))
            {
                stack.Children.Add(new Label { Text = title, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center });
            }
            Show(stack);
        }

        View Show(View view)
        {
            // Hiding first keeps a single overlay in the root; an alert with buttons that is
            // replaced this way leaves its task uncompleted.
            HideAllPopup();
            // The view is the wrapper's only child, and the half-transparent black backdrop shares
            // the root's single cell with the page content.
            _popup = new Grid { BackgroundColor = Color.Black.MultiplyAlpha(0.5), Children = { view } };
            Root.Children.Add(_popup);
            return _popup;
        }

        public void HideAllPopup()
        {
            if (_popup != null)
            {
                Root.Children.Remove(_popup);
                _popup = null;
            }
        }
    }
}
