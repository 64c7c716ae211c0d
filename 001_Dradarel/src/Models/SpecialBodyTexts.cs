/*
 * English labels and sentences that MessageBodyHelper inserts into its HTML summaries without
 * encoding. The three header verbs follow the sender's name in meeting-response summaries. These
 * are writable static fields, so a change to any of them alters every later summary.
 */
namespace Dradarel.Models
{
    internal static class SpecialBodyTexts
    {
        internal static string UndeliverableHeaderText = "Your message did not reach some or all of the intended recipients.";
        internal static string TentativeHeaderText = "has tentatively accepted";
        internal static string DeclinedHeaderText = "has declined";
        internal static string AcceptedHeaderText = "has accepted";

        /// <summary>
        /// Most labels are followed by ": " in summary lines, while SMTPText and OnText are joined
        /// with single spaces before a report time.
        /// </summary>
        internal static string ToText = "To";
        internal static string CcText = "Cc";
        internal static string SubjectText = "Subject";
        internal static string SentText = "Sent";
        internal static string SMTPText = "SMTP";
        internal static string OnText = "On";
        internal static string WhenText = "When";
        internal static string LocationText = "Location";
        internal static string UndeliverableRecipientText = "The following recipients could not be reached:";
    }
}
