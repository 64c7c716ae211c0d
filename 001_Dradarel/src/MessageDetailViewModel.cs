/*
 * Backs the message detail screen: it takes a selected message (a title and an Item) through Init,
 * fills display properties from it, loads the HTML body and handles attachment, recipient and
 * retrieve actions. Init cancels the previous CancellationTokenSource and starts a background task
 * that runs LoadMoreBcc, then GetDetail, then GetBody. GetBody compares Detail against its own
 * snapshot after each await so that a result for an earlier message is dropped. Choosing an
 * attachment sets SelectedAttachment, and the WhenAny handler registered in the constructor
 * downloads and opens it. Every web response with a null Cookie leads to a logout through the
 * authentication facade instead of an error message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FreshMvvm;
using Newtonsoft.Json;
using Dradarel.Helpers;
using Dradarel.Models;
using Dradarel.Services;
using Xamarin.Forms;

namespace Dradarel
{
    /// <summary>
    /// FreshBasePageModel supplies Init, CurrentPage, CoreMethods and RaisePropertyChanged, which
    /// this class uses to reach the page and to navigate.
    /// </summary>
    public class MessageDetailViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Set by each new instance in the constructor, so it always refers to the most recently
        /// constructed view model.
        /// </summary>
        public static MessageDetailViewModel MessageDetailViewModelInstance { get; set; }
        IWebAPI webApi;
        IAuthenticationFacade authenticationFacade;
        /// <summary>
        /// Replaced on each Init that has a message. Its token is only passed to
        /// Task.Factory.StartNew, so cancelling it can stop the background load from being
        /// scheduled. Work that has already started relies on GetBody's comparison of Detail
        /// instead.
        /// </summary>
        CancellationTokenSource cancelToken;
        public MessageDetailViewModel(IWebAPI webApi, IAuthenticationFacade authenticationFacade)
        {
            MessageDetailViewModelInstance = this;
            this.webApi = webApi;
            this.authenticationFacade = authenticationFacade;
            // The handler is keyed on SelectedAttachment. It starts with a null check, so the
            // reset to null at its end does no further work.
            this.WhenAny(async (obj) =>
            { 
                if (SelectedAttachment != null)
                {
                    (this.CurrentPage as MessageDetailPage).CloseAttachmentsView();
                    ICanPopupViews page = (CurrentPage as ICanPopupViews);
                    page.ShowLoading("Downloading");
                    try
                    {
                        // The download needs both the chosen descriptor and the Aid of the message
                        // currently in Detail.
                        var data = await webApi.DownloadAttachment(SelectedAttachment, Detail.Aid);
                        page.HideAllPopup();
                        if (data.Cookie != null)
                        {
                            if (data.IsSuccess)
                            {
                                try
                                {
                                    // A failure while opening the file is caught here and shown
                                    // with its own message. It therefore never reaches the outer
                                    // catch and its generic "Download failed!" text.
                                    await webApi.OpenAttachment(data.ResponseContent);
                                }
                                catch (System.Exception e)
                                {
                                    page.HideAllPopup();
                                    await page.ShowAlert(new FormattedString
                                    {
                                        Spans = {
                                        new Span { Text = e.Message}
                                    }
                                    }, okButton: "OK");

                                }
                            }
                            else
                            {
                                // An unsuccessful response is turned into an exception, so it ends
                                // in the same "Download failed!" error as a network failure.
                                throw new System.Exception();
                            }
                        }
                        else
                        {
                            await authenticationFacade.Logout(CoreMethods);
                        }


                    }
                    catch
                    {
                        // The popup is hidden again because the exception may come from
                        // DownloadAttachment itself, before the HideAllPopup call after it has
                        // run.
                        page.HideAllPopup();
                        await page.ShowError("Download failed!");
                    }
                }
                // The setter ignores an unchanged value. Without this reset, tapping the same
                // attachment a second time would raise no change and nothing would download.
                SelectedAttachment = null;
            }, o => o.SelectedAttachment);


            MessagingCenter.Unsubscribe<MessageListViewModel, Tuple<string, string>>(this, "navigation_from_list_to_detail");
            // Payloads sent by MessageListViewModel under this key go through Init, the same entry
            // point that navigation uses.
            MessagingCenter.Subscribe<MessageListViewModel, Tuple<string, string>>(this, "navigation_from_list_to_detail", (sender, arg) =>
            {
                this.Init(arg);
            });
        }
        bool haveData;
        /// <summary>
        /// This property and the ones after it share one pattern: an equal value returns early
        /// without a notification, otherwise the field is stored and PropertyChanged is raised.
        /// String properties compare ordinally, so a change of case alone counts as a change.
        /// </summary>
        public bool HaveData
        {
            get { return haveData; }
            set
            {
                if (haveData == value)
                    return;
                haveData = value;
                RaisePropertyChanged(nameof(HaveData));
            }
        }

        Item detail;
        public Item Detail
        {
            get { return detail; }
            set
            {
                if (Equals(detail, value))
                    return;
                detail = value;
                RaisePropertyChanged(nameof(Detail));
            }
        }

        string sender;
        public string Sender
        {
            get { return sender; }
            set
            {
                if (String.Equals(sender, value, StringComparison.Ordinal))
                    return;
                sender = value;
                RaisePropertyChanged(nameof(Sender));
            }
        }

        string recipient;
        public string Recipient
        {
            get { return recipient; }
            set
            {
                if (String.Equals(recipient, value, StringComparison.Ordinal))
                    return;
                recipient = value;
                RaisePropertyChanged(nameof(Recipient));
            }
        }

        bool showMoreRecipients;
        public bool ShowMoreRecipients
        {
            get { return showMoreRecipients; }
            set
            {
                if (showMoreRecipients == value)
                    return;
                showMoreRecipients = value;
                RaisePropertyChanged(nameof(ShowMoreRecipients));
            }
        }

        string ccRecipient;
        public string CCRecipient
        {
            get { return ccRecipient; }
            set
            {
                if (String.Equals(ccRecipient, value, StringComparison.Ordinal))
                    return;
                ccRecipient = value;
                RaisePropertyChanged(nameof(CCRecipient));
            }
        }

        bool showMoreCCRecipients;
        public bool ShowMoreCCRecipients
        {
            get { return showMoreCCRecipients; }
            set
            {
                if (showMoreCCRecipients == value)
                    return;
                showMoreCCRecipients = value;
                RaisePropertyChanged(nameof(ShowMoreCCRecipients));
            }
        }

        string bccRecipient;
        public string BCCRecipient
        {
            get { return bccRecipient; }
            set
            {
                if (String.Equals(bccRecipient, value, StringComparison.Ordinal))
                    return;
                bccRecipient = value;
                RaisePropertyChanged(nameof(BCCRecipient));
            }
        }

        bool showMoreBCCRecipients;
        public bool ShowMoreBCCRecipients
        {
            get { return showMoreBCCRecipients; }
            set
            {
                if (showMoreBCCRecipients == value)
                    return;
                showMoreBCCRecipients = value;
                RaisePropertyChanged(nameof(ShowMoreBCCRecipients));
            }
        }

        string sendDate;
        public string SendDate
        {
            get { return sendDate; }
            set
            {
                if (String.Equals(sendDate, value, StringComparison.Ordinal))
                    return;
                sendDate = value;
                RaisePropertyChanged(nameof(SendDate));
            }
        }

        string attachments;
        public string Attachments
        {
            get { return attachments; }
            set
            {
                if (String.Equals(attachments, value, StringComparison.Ordinal))
                    return;
                attachments = value;
                RaisePropertyChanged(nameof(Attachments));
            }
        }

        bool showMoreAttachments;
        public bool ShowMoreAttachments
        {
            get { return showMoreAttachments; }
            set
            {
                if (showMoreAttachments == value)
                    return;
                showMoreAttachments = value;
                RaisePropertyChanged(nameof(ShowMoreAttachments));
            }
        }

        /// <summary>
        /// AttachmentRowHeigh is derived from this flag, so its change is raised here as well. The
        /// same applies to HaveCC with CCRowHeight and HaveBCC with BCCRowHeight.
        /// </summary>
        bool haveAttachments;
        public bool HaveAttachments
        {
            get { return haveAttachments; }
            set
            {
                if (haveAttachments == value)
                    return;
                haveAttachments = value;
                RaisePropertyChanged(nameof(AttachmentRowHeigh));
                RaisePropertyChanged(nameof(HaveAttachments));
            }
        }


        bool haveCC;
        public bool HaveCC
        {
            get { return haveCC; }
            set
            {
                if (haveCC == value)
                    return;
                haveCC = value;
                RaisePropertyChanged(nameof(CCRowHeight));
                RaisePropertyChanged(nameof(HaveCC));

            }
        }

        bool haveBCC;
        public bool HaveBCC
        {
            get { return haveBCC; }
            set
            {
                if (haveBCC == value)
                    return;
                haveBCC = value;
                RaisePropertyChanged(nameof(BCCRowHeight));
                RaisePropertyChanged(nameof(HaveBCC));
            }
        }

        List<RecipientAddress> recipientList;
        public List<RecipientAddress> RecipientList
        {
            get { return recipientList; }
            set
            {
                // List<T> compares by reference. Assigning the same list instance again raises
                // nothing, while a new list with the same contents does raise a change.
                if (Equals(recipientList, value))
                    return;
                recipientList = value;
                RaisePropertyChanged(nameof(RecipientList));
            }
        }

        string recipientPopupTitle;
        public string RecipientPopupTitle
        {
            get { return recipientPopupTitle; }
            set
            {
                if (String.Equals(recipientPopupTitle, value, StringComparison.Ordinal))
                    return;
                recipientPopupTitle = value;
                RaisePropertyChanged(nameof(RecipientPopupTitle));
            }
        }

        string htmlSource;
        public string HtmlSource
        {
            get { return htmlSource; }
            set
            {
                if (String.Equals(htmlSource, value, StringComparison.Ordinal))
                    return;
                htmlSource = value;
                RaisePropertyChanged(nameof(HtmlSource));
            }
        }

        AttachmentDescriptors selectedAttachment;
        /// <summary>
        /// Setting a different value here triggers the download handler registered in the
        /// constructor.
        /// </summary>
        public AttachmentDescriptors SelectedAttachment
        {
            get { return selectedAttachment; }
            set
            {
                if (Equals(selectedAttachment, value))
                    return;
                selectedAttachment = value;
                RaisePropertyChanged(nameof(SelectedAttachment));
            }
        }

        bool showAttachmentsView;
        public bool ShowAttachmentsView
        {
            get { return showAttachmentsView; }
            set
            {
                if (showAttachmentsView == value)
                    return;
                showAttachmentsView = value;
                RaisePropertyChanged(nameof(ShowAttachmentsView));
            }
        }

        string rightToolbarTitle;
        public string RightToolbarTitle
        {
            get { return rightToolbarTitle; }
            set
            {
                if (String.Equals(rightToolbarTitle, value, StringComparison.Ordinal))
                    return;
                rightToolbarTitle = value;
                RaisePropertyChanged(nameof(RightToolbarTitle));
            }
        }
        bool showReceive;
        public bool ShowReceive
        {
            get { return showReceive; }
            set
            {
                if (showReceive == value)
                    return;
                showReceive = value;
                RaisePropertyChanged(nameof(ShowReceive));
            }
        }

        bool loadingBody;
        public bool LoadingBody
        {
            get { return loadingBody; }
            set
            {
                if (loadingBody == value)
                    return;
                loadingBody = value;
                RaisePropertyChanged(nameof(LoadingBody));
            }
        }

        bool showPopup;
        public bool ShowPopup
        {
            get { return showPopup; }
            set
            {
                if (showPopup == value)
                    return;
                showPopup = value;
                RaisePropertyChanged(nameof(ShowPopup));
            }
        }

        /// <summary>
        /// One GetMoreRecipients call returns every recipient type. After one successful load,
        /// LoadMoreRecipients makes no further request for any type until the next Init resets this
        /// flag.
        /// </summary>
        bool isMoreRecipientsLoaded = false;

        /// <summary>
        /// Handles a Tuple&lt;string, Item&gt;: Item1 becomes the toolbar title and Item2 the
        /// message shown. Any other payload only passes through base.Init and clears Detail and the
        /// flag.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            // Clearing Detail first means a GetBody still awaiting for the previous message sees a
            // different Detail and discards its result.
            Detail = null;
            isMoreRecipientsLoaded = false;
            if (initData is Tuple<string, Item>)
            {
                // On tablets the attachments panel and any popups left open for the previous
                // message are closed here.
                if ((Application.Current as App).IsTablet)
                {
                    (CurrentPage as MessageDetailPage).CloseAttachmentsView();
                    (CurrentPage as BasePage).HideAllPopup();
                }
                var data = (Tuple<string, Item>)initData;

                RightToolbarTitle = data.Item1;
                var detail = data.Item2;
                if (detail != null)
                {
                    Detail = detail;
                    if (cancelToken != null)
                    {
                        cancelToken.Cancel(false); // cancel any pending tasks
                        cancelToken = null;
                    }
                    try
                    {
                        cancelToken = new CancellationTokenSource();
                        // The order of these calls matters. LoadMoreBcc runs first so that
                        // GetDetail builds the BCC summary from the fuller list and TotalBccCount,
                        // and GetBody comes last. All three run off the UI thread and set bound
                        // properties from there.
                        Task.Factory.StartNew(async () =>
                        {
                            await LoadMoreBcc();
                            GetDetail();
                            await GetBody();
                        }, cancelToken.Token);
                        // Stays true when the task was scheduled. It is false if creating or
                        // starting the task throws, or if the Item was null.
                        ShowReceive = true;
                    }
                    catch
                    {
                        ShowReceive = false;
                    }
                }
                else
                {
                    ShowReceive = false;
                }
                // Set for every Tuple<string, Item> payload, including one whose Item is null.
                HaveData = true;
            }

        }

        /// <summary>
        /// Rows collapse rather than hide: HaveCC false gives a CCRowHeight of 0, and true gives
        /// 20. The BCC and attachment rows work the same way.
        /// </summary>
        const double RowHeigh = 20;
        public double CCRowHeight
        {
            get
            {
                if (!HaveCC)
                    return 0;
                return RowHeigh;
            }
        }

        public double BCCRowHeight
        {
            get
            {
                if (!HaveBCC)
                    return 0;
                return RowHeigh;
            }
        }

        public double AttachmentRowHeigh
        {
            get
            {
                if (!HaveAttachments)
                    return 0;
                return RowHeigh;
            }
        }

        public bool ShowBackButton
        {
            get
            {
                // The back button is shown only on devices that are not tablets.
                return !(Application.Current as App).IsTablet;
            }
        }

        /// <summary>
        /// Builds the header summaries from Detail. Any exception is swallowed, so the reset values
        /// and whatever was set before the failure stay on screen. For example, a null
        /// SenderAddress leaves every field empty.
        /// </summary>
        void GetDetail()
        {
            try
            {
                // The fields are reset first, so a message without CC or attachments does not show
                // values left over from the previous one.
                Sender = string.Empty;
                Recipient = string.Empty;
                CCRecipient = string.Empty;
                SendDate = null;
                ShowMoreAttachments = false;
                HaveAttachments = false;
                if (Detail != null)
                {

                    Sender = Detail.SenderAddress.DisplayName;
                    // A message sent only to Cc or Bcc has no To recipient, and shows none.
                    if (Detail.ToRecipientAddresses.Count <= 1)
                    {
                        Recipient = Detail.ToRecipientAddresses.FirstOrDefault()?.DisplayName;
                        ShowMoreRecipients = false;
                    }
                    else
                    {
                        // The count comes from TotalToCount, not from the list length. With 2
                        // addresses loaded and TotalToCount 5, the text reads "first name & 4
                        // More".
                        Recipient = $"{Detail.ToRecipientAddresses[0].DisplayName} & {Detail.TotalToCount-1} More";
                        ShowMoreRecipients = true;
                    }

                    HaveCC = false;
                    // A null or empty CC list leaves HaveCC false, which gives the CC row a height
                    // of 0.
                    if (Detail.CcRecipientAddresses != null && Detail.CcRecipientAddresses.Count > 0)
                    {
                        if (Detail.CcRecipientAddresses.Count == 1)
                        {
                            CCRecipient = Detail.CcRecipientAddresses[0].DisplayName;
                            ShowMoreCCRecipients = false;
                        }
                        else
                        {
                            CCRecipient = $"{Detail.CcRecipientAddresses[0].DisplayName} & {Detail.TotalCcCount - 1} More";
                            ShowMoreCCRecipients = true;
                        }
                        HaveCC = true;

                    }
                    HaveBCC = false;
                    // Here BccRecipientAddresses and TotalBccCount may already have been replaced
                    // by LoadMoreBcc.
                    if (Detail.BccRecipientAddresses != null && Detail.BccRecipientAddresses.Count > 0)
                    {
                        if (Detail.BccRecipientAddresses.Count == 1)
                        {
                            BCCRecipient = Detail.BccRecipientAddresses[0].DisplayName;
                            ShowMoreBCCRecipients = false;
                        }
                        else
                        {
                            BCCRecipient = $"{Detail.BccRecipientAddresses[0].DisplayName} & {Detail.TotalBccCount - 1} More";
                            ShowMoreBCCRecipients = true;
                        }
                        HaveBCC = true;

                    }
                    var date = Detail.SentDate;
                    // The sent time is converted to local time and formatted with the current
                    // culture, for example as an abbreviated weekday, month, day, year and 12-hour
                    // time with AM/PM.
                    date = date.ToLocalTime();
                    SendDate = date.ToString("ddd, MMM d, yyyy, h:mmtt");
                    // The "More" count uses AttachmentCount, not the length of the descriptor
                    // list.
                    if (Detail.AttachmentDescriptors != null && Detail.AttachmentCount > 0)
                    {
                        var fileName = Detail.AttachmentDescriptors[0].Name;
                        // A name longer than 15 characters is cut to 12 characters plus "...",
                        // which keeps 15. For example, "QuarterlyReport.xlsx" (20 characters)
                        // becomes "QuarterlyRep...".
                        if (fileName.Length > 15)
                        {
                            fileName = fileName.Substring(0, 12);
                            fileName += "...";
                        }
                        if (Detail.AttachmentCount == 1)
                        {
                            Attachments = fileName;
                        }
                        else
                        {
                            Attachments = $"{fileName} & {Detail.AttachmentCount-1} More";
                        }
                        // Unlike the recipient rows, the attachment row is expandable even when
                        // there is only one attachment.
                        ShowMoreAttachments = true;
                        HaveAttachments = true;
                        foreach (var item in Detail.AttachmentDescriptors)
                        {
                            // The extension is lowercased, so ".PDF" matches ".pdf". A name
                            // without an extension gives an empty string and falls to file_icon. A
                            // null Name throws here, and the outer catch then ends the loop.
                            string ext = Path.GetExtension(item.Name).ToLower();
                            switch (ext)
                            {
                                case ".png":
                                case ".jpg":
                                case ".jpeg":
                                case ".gif":
                                case ".fli":
                                case ".flc":
                                case ".jpe":
                                case ".ico":
                                case ".tiff":
                                case ".tif":
                                case ".bmp":
                                    item.FileTypeIcon = "image_icon";
                                    break;


                                case ".pdf":
                                    item.FileTypeIcon = "pdf_icon";
                                    break;

                                case ".doc":
                                case ".docx":
                                    item.FileTypeIcon = "word_icon";
                                    break;

                                case ".xls":
                                case ".xlsx":
                                    item.FileTypeIcon = "excel_icon";
                                    break;

                                case ".ppt":
                                case ".pptx":
                                    item.FileTypeIcon = "powerpoint_icon";
                                    break;

                                case ".msg":
                                    item.FileTypeIcon = "msg_icon";
                                    break;

                                default:
                                    item.FileTypeIcon = "file_icon";
                                    break;
                            }

                            // The icon and the size are written onto each descriptor, which is
                            // what the attachment list shows.
                            item.FileSize = FileSize(item.Size);
                        }
                    }
                    else
                    {
                        HaveAttachments = false;
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Formats a byte count in the binary units Bytes, KB and MB with up to two decimals. The
        /// MB figure is computed from the already rounded KB figure. For example, 5,000,000 bytes
        /// gives 4882.81 KB, which becomes 4.77 MB, and 1023 gives "1023 Bytes".
        /// </summary>
        string FileSize(double fileInBytes)
        {
            string sizeString = "";
            double fileSize = 0;
            double fileSizeInKB = 0;

            if (fileInBytes >= 1024)
            {
                fileSizeInKB = Math.Round((fileInBytes / 1024), 2, MidpointRounding.AwayFromZero);

                // The test runs on the rounded value. 1,048,571 bytes gives 1023.9951 KB, which
                // rounds to 1024, so the result is "1 MB" rather than a KB figure.
                if (fileSizeInKB >= 1024)
                {
                    fileSize = Math.Round((fileSizeInKB / 1024), 2, MidpointRounding.AwayFromZero);
                    sizeString = $"{fileSize} MB";
                }
                else
                {
                    sizeString = $"{fileSizeInKB} KB";
                }
            }
            else
            {
                sizeString = $"{fileInBytes} Bytes";
            }


            return sizeString;
        }

        /// <summary>
        /// Loads the message body into HtmlSource. Every failure path ends with an error text
        /// instead of an exception. A body that comes back after another message has been
        /// selected is not shown.
        /// </summary>
        async Task GetBody()
        {
            // A snapshot of Detail, compared with the live property after each await.
            var detail = Detail;
            if (Detail != null)
            {
                try
                {
                    // Only a message whose Disposed value is null has its body fetched. Any other
                    // value shows the disposed text instead.
                    if (Detail.Disposed == null)
                    {
                        LoadingBody = true;
                        // The special message classes are fetched from their "/metadata" resource
                        // and rendered by MessageBodyHelper. Others are fetched through
                        // BodyBlobAid, and GetHtmlBodyWithImages then produces the HTML.
                        var isSpecialBody = IsSpecialBody(Detail.MessageClass);
                        var response = await webApi.GetBody(isSpecialBody ? Detail.Aid + "/metadata" : Detail.BodyBlobAid);
                        if (detail != Detail)
                        {
                            return;
                        }

                        if (response.Cookie != null)
                        {
                            if (response.IsSuccess)
                            {
                                string metaData = response.ResponseContent;
                                if (isSpecialBody)
                                {
                                    HtmlSource = MessageBodyHelper.GetSpecialBody(metaData, Detail.MessageClass);
                                }
                                else
                                {
                                    string body = await webApi.GetHtmlBodyWithImages(response.IsSuccess ? metaData : "An error has occurred when retrieving body.");
                                    if (detail != Detail)
                                    {
                                        return;
                                    }
                                    HtmlSource = body;
                                }
                            }
                            else
                            {
                                HtmlSource = "An error has occurred when retrieving body.";
                            }
                        }
                        else
                        {
                            await authenticationFacade.Logout(CoreMethods);
                        }

                        // Also reached after a logout, so the loading indicator is cleared on
                        // every non-exception path, but for a message no longer shown.
                        LoadingBody = false;
                    }
                    else
                    {
                        HtmlSource = "This message has been disposed";
                        // A body still loading for the message shown before leaves its spinner
                        // on, so it is cleared here.
                        LoadingBody = false;
                    }
                }
                catch
                {
                    // An error is shown only if the failed message is still the one displayed.
                    // Otherwise the newer message's load owns HtmlSource and LoadingBody.
                    if (detail == Detail)
                    {
                        HtmlSource = "An error has occurred when retrieving body.";
                        LoadingBody = false;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the BCC list and its total with the server's fuller list. Failures and
        /// unsuccessful responses leave Detail unchanged. The list goes to the message it was
        /// fetched for, even if another message has been selected meanwhile.
        /// </summary>
        async Task LoadMoreBcc()
        {
            // The Item is captured first, so the list fetched is written to that Item even if
            // Detail changes during the await.
            var detail = Detail;
            try
            {
                // Nothing is fetched unless the Item reports that it has more BCC recipients than
                // were sent with it.
                if (detail != null && detail.HasMoreBccRecipients)
                {
                    var response = await webApi.GetMoreBccRecipients(detail.Aid);

                    if (response.Cookie != null)
                    {
                        if (response.IsSuccess)
                        {
                            // The response is a MoreRecipients wrapper. Its Results replace the
                            // list and its TotalCount replaces the total that GetDetail uses for
                            // the "More" count.
                            var data = (JsonConvert.DeserializeObject<MoreRecipients<RecipientAddress>>(response.ResponseContent));
                            detail.BccRecipientAddresses = data.Results;
                            detail.TotalBccCount = data.TotalCount;
                        }
                    }
                    else
                    {
                        await authenticationFacade.Logout(CoreMethods);
                    }
                }
            }
            catch
            {
            }
        }



        /// <summary>
        /// Exact, case-sensitive comparisons against four message classes. A null messageClass
        /// throws, and in GetBody that ends in the error text.
        /// </summary>
        bool IsSpecialBody(string messageClass)
        {
            return messageClass.Equals("IPM.Schedule.Meeting.Resp.Pos") ||
                messageClass.Equals("IPM.Schedule.Meeting.Resp.Neg") ||
                messageClass.Equals("IPM.Schedule.Meeting.Resp.Tent") ||
                messageClass.Equals("REPORT.IPM.Note.NDR");
        }

        /// <summary>
        /// Fetches the full recipient set for Detail, but only when the requested type has fewer
        /// loaded addresses than its total. For example, "to" with TotalToCount 5 and 2 loaded
        /// addresses makes the request, while 5 of 5 does not.
        /// </summary>
        async Task LoadMoreRecipients(string type)
        {
            var page = CurrentPage as ICanPopupViews;
            try
            {
               
                if (!isMoreRecipientsLoaded)
                {
                    bool hasMore = false;

                    if (type == "to" && Detail.TotalToCount > Detail.ToRecipientAddresses.Count)
                    {
                        hasMore = true;

                    }
                    if (type == "cc" && Detail.TotalCcCount > Detail.CcRecipientAddresses.Count)
                    {
                        hasMore = true;

                    }
                    if (type == "bcc" && Detail.TotalBccCount > Detail.BccRecipientAddresses.Count)
                    {
                        hasMore = true;

                    }

                    if (hasMore)
                    {
                        page.ShowLoading();
                        // One request returns recipients of every type, each tagged with a
                        // RecipientType.
                        var response = await webApi.GetMoreRecipients(Detail.Aid);
                        page.HideAllPopup();
                        if (response.Cookie != null)
                        {
                            if (response.IsSuccess)
                            {
                                var data = JsonConvert.DeserializeObject<MoreRecipients<RecipientResult>>(response.ResponseContent);
                                List<RecipientAddress> to = new List<RecipientAddress>();
                                List<RecipientAddress> cc =  new List<RecipientAddress>();
                                List<RecipientAddress> bcc =  new List<RecipientAddress>();

                                // Null entries and unknown RecipientType values are skipped.
                                foreach (var item in data.Results)
                                {
                                    if(item != null)
                                    {
                                        if(item.RecipientType == "to")
                                        {to.Add(item.RecipientAddress);}
                                        else if(item.RecipientType == "cc")
                                        {cc.Add(item.RecipientAddress);}
                                        else if(item.RecipientType == "bcc")
                                        {bcc.Add(item.RecipientAddress);}
                                    }
                                }
                                // Only a type that received addresses replaces its list. A type
                                // missing from the response keeps its current list.
                                if(to.Count > 0)
                                {
                                    Detail.ToRecipientAddresses = to;
                                }
                                if(cc.Count > 0)
                                {
                                    Detail.CcRecipientAddresses = cc;
                                }
                                if(bcc.Count > 0)
                                {
                                    Detail.BccRecipientAddresses = bcc;
                                }
                                // The flag is set only after a successful response. A null Cookie
                                // or a failed response leaves it false, so the next request tries
                                // again.
                                isMoreRecipientsLoaded = true;
                            }
                        }
                        else
                        {
                            await authenticationFacade.Logout(CoreMethods);
                        }
                        
                    }
                }
            }
            catch
            {
                // A thrown exception can skip the HideAllPopup call after the request, so the
                // loading popup is hidden here.
                page.HideAllPopup();
            }
        }

        #region Commands
        public Command GoBackCommand
        {
            get
            {
                // A new Command is built every time this property is read. The same holds for the
                // other commands below.
                return new Command(async () =>
                {
                    await CoreMethods.PopPageModel();
                });
            }
        }

        public Command ReceiveButtonCommand
        {
            get
            {
                return new Command(async () =>
                {
                    BasePage page = CurrentPage as BasePage;
                    // The alert's result decides whether to continue, and the request is sent only
                    // when the user chooses "Yes".
                    if (await page.ShowAlert(new FormattedString
                    {
                        Spans = {
                        new Span { Text = "Would you like to retrieve this message to your inbox?"}
                    }
                    }, "Yes", "No"))
                    {
                        // The request body is JSON holding a single source Aid, the message
                        // currently in Detail.
                        var retrieveData = new RetrieveToInboxRequest { SourceMessageAids = new List<string> { Detail.Aid } };
                        var response = await webApi.RetrieveToInbox(JsonConvert.SerializeObject(retrieveData));
                        if (response.Cookie != null)
                        {
                            if (response.IsSuccess)
                            {
                                BasePage page1 = CurrentPage as BasePage;
                                await page1.ShowAlert(new FormattedString
                                {
                                    Spans = {
                            new Span { Text = "Retrieve Success! \r\n\t Your email will be delivered shortly"}
                        }
                                }, okButton: "OK");

                            }
                            else
                            {
                                BasePage page1 = CurrentPage as BasePage;
                                await page1.ShowAlert(new FormattedString
                                {
                                    Spans = {
                            new Span { Text = "Retrieve Failed.! \r\n\t Error in Retrieve to Inbox."}
                        }
                                }, okButton: "OK");
                            }
                        }
                        else
                        {
                            await authenticationFacade.Logout(CoreMethods);
                        }
                    }
                });
            }
        }

        public Command ShowMoreReciptientsCommand
        {
            get
            {
                // The parameters "To", "CC" and "BCC" map to the lowercase types
                // LoadMoreRecipients expects, along with the list and title shown. Any other value
                // leaves RecipientList and the title unchanged, but the popup still opens.
                return new Command<string>(async (type) =>
                {
                    if (type == "To")
                    {
                        await LoadMoreRecipients("to");
                        // The list is read after the load. If the load replaced it, the new list
                        // instance raises a change, otherwise the same instance raises nothing.
                        RecipientList = Detail.ToRecipientAddresses;
                        RecipientPopupTitle = "Sent to:";
                    }
                    if (type == "CC")
                    {
                        await LoadMoreRecipients("cc");
                        RecipientList = Detail.CcRecipientAddresses;
                        RecipientPopupTitle = "Cc:";
                    }
                    if (type == "BCC")
                    {
                        await LoadMoreRecipients("bcc");
                        RecipientList = Detail.BccRecipientAddresses;
                        RecipientPopupTitle = "Bcc:";
                    }
                    (CurrentPage as MessageDetailPage).AddRecipientsListView();
                    ShowPopup = true;
                });
            }
        }

        public Command CloseMoreRecipientsCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Only the popup flag is reset. RecipientList and its title keep their last
                    // values until the next request.
                    ShowPopup = false;
                });

            }
        }

        public Command ShowAttachmentsViewCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The selection is cleared first, so any later tap, including on the
                    // attachment chosen before, counts as a change and starts a download.
                    SelectedAttachment = null;
                    // Toggles the panel: it closes when ShowAttachmentsView is true and opens
                    // otherwise.
                    if (ShowAttachmentsView)
                    {
                        await (CurrentPage as MessageDetailPage).CloseAttachmentsView();
                    }
                    else
                    {
                        await (CurrentPage as MessageDetailPage).ShowAttachmentsView();
                    }
                });
            }
        }
        #endregion        
    }
}
