/*
 * Wraps one message summary for a Xamarin.Forms list row and exposes display strings and flags
 * that bindings read through INotifyPropertyChanged. Setting Summary re-announces every text and
 * flag computed from it, so bound labels refresh together. The row's colour is held in one field,
 * readable as either SubjectColor or TitleTextColor, and selection changes re-announce that
 * colour. Each setter returns early on an equal value, so no event fires for a no-op assignment.
 */
using System.ComponentModel;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Dradarel.Models;

namespace Dradarel
{
    public class MessageItemViewModel : INotifyPropertyChanged
    {
        private Item summary;
        private bool isSelected;
        private Command tappedCommand;
        private Color subjectColor;

        public Item Summary
        {
            get
            {
                return summary;
            }
            set
            {
                if (Equals(summary, value))
                {
                    return;
                }
                summary = value;
                // SendDate, Sender, To and HasAttachments have no setters and are computed from
                // Summary, so their names are raised here or bound views would keep the previous
                // message's text.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendDate)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Sender)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(To)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasAttachments)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Summary)));
            }
        }

        public string SendDate
        {
            // Uses local time and a two-digit "MM/dd/yy" pattern, so a message sent on 3 July 2024
            // shows "07/03/24"; a disposed message shows an empty string.
            get { return ( Summary?.Disposed == null ) ? Summary.SentDate.ToLocalTime().ToString("MM/dd/yy") : ""; }
        }
        public string Sender
        {
            get { return (Summary.Disposed == null) ? "From: " + Summary?.SenderAddress?.SmtpAddress : "Disposed Message"; }
        }

        public string To
        {
            get 
            {
                // A disposed message shows no recipients; otherwise zero recipients give "To:",
                // one gives "To: a", and two or more list the first two then ", ...", so [a, b, c]
                // gives "To: a, b, ...".
                if (Summary.Disposed != null){
                	return "";
                } else {
	                if (Summary?.RecipientAddresses == null || Summary.RecipientAddresses.Count == 0) {
	                    return "To:";
	                }
	                else if (Summary.RecipientAddresses.Count == 1){
	                    return "To: " + Summary.RecipientAddresses[0].SmtpAddress;                
	                }else {
	                	return "To: " + Summary.RecipientAddresses[0].SmtpAddress + ", " + Summary.RecipientAddresses[1].SmtpAddress + ", ...";	
	                }
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                // TitleTextColor is raised as well so anything bound to it re-reads the colour
                // when selection changes.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TitleTextColor)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public Command TappedCommand
        {
            get
            {
                return tappedCommand;
            }
            set
            {
                if (Equals(tappedCommand, value))
                {
                    return;
                }
                tappedCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TappedCommand)));
            }
        }

        public bool HasAttachments
        {
            // With a null Summary the lifted comparison is false, so no attachment flag shows.
            get { return ( Summary?.AttachmentCount > 0) ? true : false; }
        }

        public Color SubjectColor
        {
            get
            {
                return subjectColor;
            }
            set
            {
                if (subjectColor == value)
                {
                    return;
                }
                subjectColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TitleTextColor)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubjectColor)));
            }
        }


        public Color TitleTextColor
        {
            get
            {
                return SubjectColor;
            }
            set
            {
                if (TitleTextColor == value)
                {
                    return;
                }
                // Goes through the SubjectColor setter, which already raises both SubjectColor and
                // TitleTextColor.
                SubjectColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TitleTextColor)));

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the handler first keeps an unsubscribe between the null check and the call
            // from leaving a null delegate to invoke.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, eventArgs);
            }
        }
    }
}
