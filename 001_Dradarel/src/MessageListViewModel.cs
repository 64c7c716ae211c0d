/*
 * Runs a paged message search and exposes the results and paging state to a list page. Init takes
 * a SearchQueryData, keeps it as lastQuery and calls DoSearch. DoSearch serializes a Criteria
 * built by GetCriteria and sends it through IWebAPI.Search; on success it turns the results into
 * MessageItemViewModel rows and updates CurrentPageIndex and ResultsNumber. The titles, page count
 * and arrow visibility are computed from ResultsNumber, PageSize and CurrentPageIndex, and each
 * setter raises change notices for the values derived from it. The left and right commands move
 * lastQuery.PageIndex and search again, and a tapped row opens the message detail.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using FreshMvvm;
using Dradarel.Models;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Auth;
using System.Linq;
using Dradarel.Services;
using Plugin.Settings.Abstractions;

namespace Dradarel
{
	public class MessageListViewModel : FreshBasePageModel
	{
		IWebAPI webApi;
		IAuthenticationFacade authenticationFacade;
		ISettings settings;
		/// <summary>
		/// True while DoSearch runs; the paging commands do nothing while it is set, so a second
		/// tap cannot move PageIndex during a search.
		/// </summary>
		bool isSearching;

		public class SearchQueryData
		{
			public string Keywords;
			public string StartDate;
			public string EndDate;
			public List<string> AttachmentExtensions = new List<string>();
			public int PageIndex;
			public int PageSize = 15;
		}

		MessageItemViewModel selectedItem;
		/// <summary>
		/// Set by Init; the paging commands change its PageIndex in place, and GetCriteria and
		/// GetKeyword read it.
		/// </summary>
		SearchQueryData lastQuery;

		#region ItemSource
		List<MessageItemViewModel> itemSource;
		public List<MessageItemViewModel> ItemSource
		{
			get { return itemSource; }
			set
			{
				if (Equals(itemSource, value))
				{
					return;
				}

				itemSource = value;
				// The MessageTappedCommand getter builds a new Command on every read, so this
				// notice makes bindings pick up a fresh one.
				RaisePropertyChanged("MessageTappedCommand");
				RaisePropertyChanged(nameof(ItemSource));
			}
		}
		#endregion

		#region CurrentPageIndex
		int _CurrentPageIndex;
		public int CurrentPageIndex
		{
			get { return _CurrentPageIndex; }
			set
			{
				if (_CurrentPageIndex == value)
				{
					return;
				}

				_CurrentPageIndex = value;
				RaisePropertyChanged(nameof(BottomTitle));
				RaisePropertyChanged(nameof(ShowLeftButton));
				RaisePropertyChanged(nameof(ShowRightButton));
				RaisePropertyChanged("MessageTappedCommand");
				RaisePropertyChanged(nameof(CurrentPageIndex));
			}
		}
		#endregion

		#region PageSize
		int _pageSize = 15;
		public int PageSize
		{
			get { return _pageSize; }
			set
			{
				if (_pageSize == value)
				{
					return;
				}

				_pageSize = value;
				RaisePropertyChanged(nameof(PageNumber));
				RaisePropertyChanged(nameof(BottomTitle));
				RaisePropertyChanged(nameof(ShowRightButton));
				RaisePropertyChanged("MessageTappedCommand");
				RaisePropertyChanged(nameof(PageSize));
			}
		}
		#endregion

		#region ResultsNumber
		int _ResultsNumber;
		public int ResultsNumber
		{
			get { return _ResultsNumber; }
			set
			{
				if (_ResultsNumber == value)
				{
					return;
				}

				_ResultsNumber = value;

				RaisePropertyChanged(nameof(RightToolbarTitle));
				RaisePropertyChanged(nameof(ShowLeftButton));
				RaisePropertyChanged(nameof(ShowRightButton));
				RaisePropertyChanged(nameof(BottomTitle));
				RaisePropertyChanged(nameof(PageNumber));
				RaisePropertyChanged("MessageTappedCommand");
				RaisePropertyChanged(nameof(ResultsNumber));
			}
		}
		#endregion

		/// <summary>
		/// Read once when the view model is created; unselected rows are reset to this color.
		/// </summary>
		Color defaultSubjectColor = (Color)Application.Current.Resources["GrayTextColor"];
		public MessageListViewModel(IWebAPI webApi, IAuthenticationFacade authenticationFacade, ISettings settings)
		{
			this.webApi = webApi;
			this.authenticationFacade = authenticationFacade;
			this.settings = settings;
		}

		async public override void Init(object initData)
		{
			base.Init(initData);

			var data = initData as SearchQueryData;
			if(data != null)
			{
				lastQuery = data;
				await DoSearch();				
			}
		}


		#region RightToolbarTitle
		public string RightToolbarTitle
		{
			get
			{
				if (ResultsNumber == 0)
					return "0 Results";

				// The "#,#" format turns 0 into an empty string, hence the separate case above;
				// 1234 gives "1,234 Results".
				return ResultsNumber.ToString("#,#")+(ResultsNumber == 1?" Result" : " Results");
			}
		}
		#endregion

		#region BottomTitle
		public string BottomTitle
		{
			get
			{
				if (ResultsNumber == 0)
					return "0 Results";
				else
					return string.Format("{0} {1} of {2}", "Page", CurrentPageIndex + 1, PageNumber.ToString("#,#"));
			}
		}
		#endregion

		#region ShowLeftButton
		public bool ShowLeftButton
		{
			get { return CurrentPageIndex > 0; }
		}
		#endregion

		#region PageNumber
		public int PageNumber
		{
			// Rounds up: 31 results at 15 per page is 31/15 = 2.07, which gives 3 pages.
			get { return (int)Math.Ceiling((decimal)ResultsNumber / (decimal)PageSize); }
		}
		#endregion

		#region ShowRightButton
		public bool ShowRightButton
		{
			// With 3 pages, the right arrow shows only on page indexes 0 and 1.
			get { return ResultsNumber != 0 && CurrentPageIndex < PageNumber - 1; }
		}
		#endregion

		#region MessageTappedCommand
		public Command MessageTappedCommand
		{
			get
			{
				return new Command((obj) =>
				{
					var next = obj as MessageItemViewModel;

					// A different row was tapped, so every row is cleared before the new one is
					// highlighted.
					if(selectedItem != next)
					{
						foreach (var item in ItemSource)
						{
							item.IsSelected = false;
							item.SubjectColor = defaultSubjectColor;
						}
					}

					selectedItem = next;

					if (selectedItem != null)
					{
						selectedItem.IsSelected = true;
						// The text is white on iOS with the dark theme and black in every other
						// case.
						selectedItem.SubjectColor = ((App)Application.Current).IsDarkTheme && Device.OS == TargetPlatform.iOS ? (Color)Application.Current.Resources["WhiteTextColor"] : (Color)Application.Current.Resources["BlackTextColor"];
						// Gives the item's position across all pages: page size 15, page index 2
						// and row 4 give 15*2+4+1 = 35, shown as "35 of 1,234".
						var selectedItemIndex = $"{PageSize * CurrentPageIndex + ItemSource.IndexOf(selectedItem) + 1} of {ResultsNumber.ToString("#,#")}";
						var detailPageMode = new Tuple<string, Item>(selectedItemIndex, selectedItem.Summary);
						if (((App) Application.Current).IsTablet)
						{
							// On a tablet the detail is shown next to the list, so the shared
							// detail view model is re-initialized instead of a page being pushed.
							MessageDetailViewModel.MessageDetailViewModelInstance.Init(detailPageMode);
						}
						else
						{
							CoreMethods.PushPageModel<MessageDetailViewModel>(detailPageMode);
						}

						// Cleared so the next tap, even on the same row, resets all rows and opens
						// the detail again.
						selectedItem = null;
					}
				});
			}
		}
		#endregion

		async Task DoSearch()
		{
			isSearching = true;

			if (lastQuery == null)
			{
				isSearching = false; 
				return;
			}

			ICanPopupViews view = CurrentPage as ICanPopupViews;

			try
			{
				view.ShowLoading();

				var result = await webApi.Search(JsonConvert.SerializeObject(GetCriteria()));
				view.HideAllPopup();

				// A response without a cookie goes to logout whatever IsSuccess says.
				if (result.Cookie != null)
				{
					if (result.IsSuccess)
					{
						var searchedItems = JsonConvert.DeserializeObject<SearchedItems>(result.ResponseContent);

						ItemSource = searchedItems.Results.Select(o => new MessageItemViewModel
						{
							Summary = o,
							TappedCommand = MessageTappedCommand,
							SubjectColor = defaultSubjectColor,
						}).ToList();

						// The page index is taken from the query only after a successful response.
						CurrentPageIndex = lastQuery.PageIndex;
						ResultsNumber = searchedItems.TotalCount;
						PageSize = PageSize;

						if(searchedItems.TotalCount == 0)
						{
							await view.ShowAlert(new FormattedString
							{
								Spans = {
									new Span
									{
										Text = "Could not find any messages"
									}
								}
							}, null, null, "OK");

							// With no results, the user is sent back to the previous page after
							// the alert.
							await CoreMethods.PopPageModel(false, true);
						}
					}
					else
					{
						isSearching = false;

						// Thrown so that the catch below shows the error message.
						throw new Exception();
					}
				}
				else
				{
					await authenticationFacade.Logout(CoreMethods);
				}
			}
			catch
			{
				isSearching = false;
				// The query goes back to the page still shown, so paging again starts from it.
				lastQuery.PageIndex = CurrentPageIndex;

				view.HideAllPopup();
				await view.ShowError("Error running search, please try again.");
			}

			isSearching = false;
		}

		private Criteria GetCriteria()
		{
			var criteria = new Criteria();

			try
			{
			criteria.Keyword = GetKeyword();
				criteria.SentDateGt = lastQuery.StartDate;
				criteria.SentDateLt = lastQuery.EndDate;
				criteria.Users = new List<PPUser>{
					new PPUser {
						Aid = settings.GetValueOrDefault("User_Aid", "", null)
					}
				};

				if (lastQuery.AttachmentExtensions.Count > 0)
				{
					var attachment = new Attachment();
					// A first entry of "any" leaves Extensions unset but still requires an
					// attachment of some kind.
					if (lastQuery.AttachmentExtensions[0] != "any")
						attachment.Extensions = lastQuery.AttachmentExtensions;
					attachment.Required = true;
					criteria.Attachment = attachment;
				}

				criteria.Limit = PageSize;
				// Limit and Offset use this view model's PageSize rather than the query's; with 15
				// and PageIndex 2, Offset is 30.
				criteria.Offset = PageSize * lastQuery.PageIndex;

				criteria.SortCriteria = "sentDate";
				criteria.SortOrder = "descending";
				criteria.TimeZone = TimeZoneInfo.Local.DisplayName;

				criteria.SearchScope = new SearchScope
				{
					SearchWithIn = new List<string> { "activeArchive" }
				};
			}
			catch { }

			return criteria;
		}

		public Keyword GetKeyword()
		{
			var keyword = new Keyword();
			try
			{
				keyword.Query = lastQuery.Keywords;
				keyword.Locations = AppConsts.KeyWordLocationSource;
			}
			catch { }

			return keyword;
		}

		public Command LeftButtonCommand
		{
			get
			{
				return new Command(async () =>
				{
					if(lastQuery.PageIndex > 0 & !isSearching)
					{
						// Decremented before the search; if it fails, the catch in DoSearch sets
						// it back to CurrentPageIndex.
						lastQuery.PageIndex--;
						
						await DoSearch();						
					}
				});
			}
		}

		public Command RightButtonCommand
		{
			get
			{
				return new Command(async () =>
				{
					if(!isSearching)
					{
						// Incremented before the search; a failed search puts it back to
						// CurrentPageIndex.
						lastQuery.PageIndex++;

						await DoSearch();						
					}
				});
			}
		}

		public Command GoBackCommand
		{
			get
			{
				return new Command(async () =>
				{
					await CoreMethods.PopPageModel(false, true);

					// On a tablet, the detail pane of the main MasterDetailPage is replaced with a
					// newly resolved message detail page.
					if (((App)Xamarin.Forms.Application.Current).IsTablet)
					{
						var detailView = FreshPageModelResolver.ResolvePageModel<MessageDetailViewModel>();
						var newMaster = Xamarin.Forms.Application.Current.MainPage as MasterDetailPage;

						newMaster.Detail = detailView;
					}
				});
			}
		}
	}
}
