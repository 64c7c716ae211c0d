/*
 * Code-behind for the message detail page. It reloads the web view whenever the bound view model
 * reports a change to HtmlSource, and it sends links the web view tries to follow to the system
 * browser. It also slides the attachments panel up from below and back down. OnAppearing sets the
 * panel's resting offset from the web view layout's height, and the show and close methods animate
 * between that offset and zero.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Dradarel
{
	public partial class MessageDetailPage : BasePage
	{
		static int testc;

		public MessageDetailPage()
		{
			InitializeComponent();

			webView.Navigating += WebView_Navigating;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			INotifyPropertyChanged bindingContext = BindingContext as INotifyPropertyChanged;
			if (bindingContext != null)
			{
				bindingContext.PropertyChanged += PropertyChanged_PropertyChanged;
			}
		}

		void PropertyChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HtmlSource" && (MessageDetailViewModel)BindingContext != null)
			{
				// The web view is updated on the main thread, since the property change may be
				// raised from a background task.
				Device.BeginInvokeOnMainThread(() =>
				{
					// Source is cleared before the new HtmlWebViewSource is assigned.
					webView.Source = null;
					webView.Source = new HtmlWebViewSource
					{
						Html = ((MessageDetailViewModel)BindingContext).HtmlSource
					};	
				});
			}
		}

		void WebView_Navigating(object sender, WebNavigatingEventArgs e)
		{
			// Any URL containing "http" is opened in the system browser instead, and the web view
			// stays on the message.
			if (e.Url != null && e.Url.Contains("http"))
			{
				e.Cancel = true;
				Device.OpenUri(new Uri(e.Url));
			}
		}

		public void AddRecipientsListView()
		{
			PopUpView = new RecipientsPopupView { BindingContext = BindingContext };
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Starts the panel one layout height down, below the web view area, so
			// ShowAttachmentsView can slide it to 0 in 250 ms.
			attachemntsView.TranslationY = webViewLayout.Height;
		}

		public async Task ShowAttachmentsView()
		{
			attachemntsView.IsVisible = true;
			await attachemntsView.TranslateTo(0, 0, 250);
		}

		public async Task CloseAttachmentsView()
		{
			await attachemntsView.TranslateTo(0, webViewLayout.Height, 250);
			// After the slide down, the offset is pinned to the current layout height before the
			// panel is hidden.
			attachemntsView.TranslationY = webViewLayout.Height;
			attachemntsView.IsVisible = false;
		}
	}
}
