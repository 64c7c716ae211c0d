/*
 * Shows overlays on the login page: alerts with up to three buttons and a loading spinner, each
 * placed over a dimming mask in pageMainLayout. Only one overlay is tracked at a time. ShowAlert
 * and ShowLoading both call HideAllPopup before storing the new view in _popUpView, and
 * HideAllPopup removes that view and hides the mask. ShowAlert returns a task that completes when
 * a button is tapped, or after three seconds if it has no buttons. ShowError builds on it for
 * error text.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshMvvm;

namespace Dradarel
{
    public partial class LoginPage : ContentPage, ICanPopupViews
    {
        /// <summary>
        /// The overlay currently on screen, or null once HideAllPopup has removed it; alerts and
        /// the spinner both overwrite it.
        /// </summary>
        ContentView _popUpView;
        /// <summary>
        /// Created on first use and then kept in the layout; afterwards it is only made visible or
        /// hidden.
        /// </summary>
        BoxView _maskView;

        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Builds a card whose grid has three rows: the message, a divider and a 40-unit button
        /// bar. Each non-empty button text adds a button in its own column. Left resolves the
        /// returned task with false; middle and right resolve it with true.
        /// </summary>
        public Task<bool> ShowAlert(FormattedString message, string rightButtonText = null, string leftButtonText = null, string middleButtonText = null)
        {

            // Three equal star columns give each possible button a third of the width; the 1-unit
            // row holds the divider.
            var mainGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = {
                            new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                            new RowDefinition {Height = new GridLength(1, GridUnitType.Absolute)},
                            new RowDefinition {Height = new GridLength(40, GridUnitType.Absolute)}
                        },
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                        }
            };

            // Children.Add(view, left, right, top, bottom): columns 0 to 3 and row 0 to 1 stretch
            // the message across the full width.
            mainGrid.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10),
                FormattedText = message
            }, 0, 3, 0, 1);

            mainGrid.Children.Add(new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1
            }, 0, 3, 1, 2);

            mainGrid.Children.Add(new BoxView
            {
                Color = Color.FromHex("#F7F7F7")
            }, 0, 3, 2, 3);

            // Each button block assigns a new source, but every click handler captures this one
            // variable, so all handlers resolve whichever source was created last. With left and
            // right texts, the returned task is the right button's source, and tapping left
            // completes it with false.
            TaskCompletionSource<bool> completionSource = null;
            if (!string.IsNullOrEmpty(leftButtonText))
            {

                //add left button
                var button = new Button()
                {
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    Text = leftButtonText,
                    TextColor = (Color)Application.Current.Resources["GlobalBlue"]
                };
                completionSource = new TaskCompletionSource<bool>();
                button.Clicked += (object sender, EventArgs e) =>
                {
                    // False marks the left button as the declining choice; the popup is then
                    // removed.
                    completionSource.SetResult(false);
                    HideAllPopup();
                };
                mainGrid.Children.Add(button, 0, 1, 2, 3);
            }
            if (!string.IsNullOrEmpty(middleButtonText))
            {
                //add middle button
                var button = new Button()
                {
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    Text = middleButtonText,
                    TextColor = (Color)Application.Current.Resources["GlobalBlue"]
                };
                completionSource = new TaskCompletionSource<bool>();
                button.Clicked += (object sender, EventArgs e) =>
                {
                    completionSource.SetResult(true);
                    HideAllPopup();
                };
                mainGrid.Children.Add(button, 1, 2, 2, 3);
            }
            if (!string.IsNullOrEmpty(rightButtonText))
            {
                var button = new Button()
                {
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    Text = rightButtonText,
                    TextColor = (Color)Application.Current.Resources["GlobalBlue"]
                };
                completionSource = new TaskCompletionSource<bool>();
                button.Clicked += (object sender, EventArgs e) =>
                {
                    completionSource.SetResult(true);
                    HideAllPopup();
                };
                mainGrid.Children.Add(button, 2, 3, 2, 3);
            }

            //this alert will be deleted after 3 seconds
            if (completionSource == null)
            {
                completionSource = new TaskCompletionSource<bool>();
                // The timer runs on the UI thread, and removes this alert only if no later popup
                // has replaced it.
                Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                {
                    // The task completes even if a newer popup has already replaced this one; only
                    // the removal depends on the check below.
                    completionSource.SetResult(true);
                    // mainGrid sits in a Frame inside the ContentView, so its grandparent equals
                    // _popUpView only while this alert is still the current overlay.
                    if (mainGrid.Parent?.Parent == _popUpView)
                    {
                        HideAllPopup();
                    }
                    // Returning false stops the timer after this single run.
                    return false;
                });
            }

            // Only the latest popup is tracked in this field, so a popup still shown is removed
            // first.
            HideAllPopup();
            _popUpView = new ContentView
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(5, 0, 5, 0),
                Content = new Frame
                {
                    Content = mainGrid,
                    IsClippedToBounds = true,
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White
                }
            };

            if (_maskView == null)
            {
                _maskView = new BoxView
                {
                    Color = Color.Black.MultiplyAlpha(0.5)
                };
                pageMainLayout.Children.Add(_maskView);
            }

            _maskView.IsVisible = true;
            // Added after the mask, so it comes later than the dimming layer in the children
            // order.
            pageMainLayout.Children.Add(_popUpView);
            // Returns at once; callers that await the task receive the button result.
            return completionSource.Task;
        }

        public void HideAllPopup()
        {
            // The field is cleared only when the view was actually a child and has been removed.
            if (_popUpView != null && pageMainLayout.Children.Contains(_popUpView))
            {
                pageMainLayout.Children.Remove(_popUpView);
                _popUpView = null;
            }

            if (_maskView != null)
            {
                // Hidden rather than removed, so the next overlay reuses the same mask.
                _maskView.IsVisible = false;
            }
        }

        /// <summary>
        /// Puts "Error!" and a new line before the message and shows one OK button in the middle
        /// column. That button resolves true, so awaiting ShowError waits until OK is tapped.
        /// </summary>
        public async Task ShowError(string message)
        {
            await ShowAlert(new FormattedString
            {
                Spans =
                    {
                        new Span { Text = "Error!"+Environment.NewLine+message }
                    }
            }, null, null, "OK");
        }

        /// <summary>
        /// Nothing here waits on this overlay; the caller must call HideAllPopup to remove it. It
        /// shares the _popUpView field with alerts, so a later alert replaces the spinner.
        /// </summary>
        public void ShowLoading(string title = null, bool grayIndicator = false)
        {
            StackLayout stackLayout = new StackLayout();
            // The indicator starts running at once and is white, like the optional title below it.
            var loadingIndicator = new ActivityIndicator() { IsRunning = true, Color = Color.White };
            stackLayout.Children.Add(loadingIndicator);

            if (!string.IsNullOrEmpty(title))
            {
                Label spinnerText = new Label
                {
                    Text = title,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White
                };
                stackLayout.Children.Add(spinnerText);
            }

            // Clears any alert or earlier spinner first, as ShowAlert does, because only one
            // overlay is tracked.
            HideAllPopup();
            // With a transparent background, only the indicator and title show over the mask.
            _popUpView = new ContentView
            {
                Content = stackLayout,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            };

            if (_maskView == null)
            {
                _maskView = new BoxView
                {
                    Color = Color.Black.MultiplyAlpha(.50)
                };
                pageMainLayout.Children.Add(_maskView);
            }
            _maskView.IsVisible = true;

            pageMainLayout.Children.Add(_popUpView);
        }
    }
}
