/*
 * Builds a short HTML summary body from a JSON response string, for meeting responses and
 * non-delivery reports. GetSpecialBody picks a builder from the message class and passes it the
 * JSON text. Each builder deserialises the text with Json.NET, writes its lines inside a styled
 * div and separates them with <br /> tags. Text taken from the JSON is HTML-encoded before
 * insertion, while the fixed labels from SpecialBodyTexts are inserted as they are. Every date is
 * converted to local time and formatted with one shared pattern.
 */
using Dradarel.Models;
using Newtonsoft.Json;
using System.Net;
using System.Text;

namespace Dradarel.Helpers
{
    public static class MessageBodyHelper
    {
        /// <summary>
        /// Opening tag of the summary; each builder appends the matching &lt;/div&gt; as its last
        /// step.
        /// </summary>
        static string headerDiv = "<div style='font-size:10.5pt;font-family:\"Arial\"'>";
        /// <summary>
        /// Pattern used for every displayed time: abbreviated month, day without a leading zero,
        /// four-digit year, then a 12-hour time with the AM/PM designator attached without a space;
        /// month names and the designator follow the current culture.
        /// </summary>
        static string dateTimeFormat = "MMM d, yyyy, h:mmtt";

        /// <summary>
        /// Each of the three meeting-response classes gets the same builder with its own header
        /// verb, and the non-delivery class gets its own builder; any other class, including null,
        /// falls to the default, and an empty result means no summary applies.
        /// </summary>
        public static string GetSpecialBody(string response, string messageClass)
        {
            switch (messageClass)
            {
                case SpecialMessageClasses.TentativelyAcceptMeetingRequests:
                    return GetMeetingRequestBodySummary(response, SpecialBodyTexts.TentativeHeaderText);
                case SpecialMessageClasses.DeclineMeetingRequests:
                    return GetMeetingRequestBodySummary(response, SpecialBodyTexts.DeclinedHeaderText);
                case SpecialMessageClasses.AcceptMeetingRequests:
                    return GetMeetingRequestBodySummary(response, SpecialBodyTexts.AcceptedHeaderText);
                case SpecialMessageClasses.UndeliverableMessage:
                    return GetUndeliverableBodySummary(response);
                default:
                    return "";
            }
        }

        /// <summary>
        /// The header sentence is written even when the response is blank, so blank input still
        /// yields the header inside the div; each optional field below is added only when present,
        /// after a blank line.
        /// </summary>
        private static string GetUndeliverableBodySummary(string response)
        {
            StringBuilder finalBodyText = new StringBuilder();
            finalBodyText.Append(headerDiv);
            finalBodyText.Append(SpecialBodyTexts.UndeliverableHeaderText + "<br />");

            if (!string.IsNullOrWhiteSpace(response))
            {
                var undeliverableMessage = JsonConvert.DeserializeObject<UndeliverableMessageResponse>(response);

                if(undeliverableMessage != null)
                {
                    finalBodyText.Append("<br />");
                    if (undeliverableMessage.To != null)
                    {
                        finalBodyText.Append(SpecialBodyTexts.ToText + ": " + WebUtility.HtmlEncode(undeliverableMessage.To)).Append("<br />");
                    }
                    if (undeliverableMessage.Cc != null)
                    {
                        finalBodyText.Append("<br />");
                        finalBodyText.Append(SpecialBodyTexts.CcText + ": " + WebUtility.HtmlEncode(undeliverableMessage.Cc)).Append("<br />");
                    }
                    if (undeliverableMessage.Subject != null)
                    {
                        finalBodyText.Append("<br />");
                        finalBodyText.Append(SpecialBodyTexts.SubjectText + ": " + WebUtility.HtmlEncode(undeliverableMessage.Subject)).Append("<br />");
                    }
                    // DateTime is a value type, so an absent time is its default value.
                    if (undeliverableMessage.SubmitTime != default)
                    {
                        finalBodyText.Append("<br />");
                        // ToLocalTime treats a time whose Kind is Unspecified as UTC, so such a
                        // time is shifted by the device's offset.
                        finalBodyText.Append(SpecialBodyTexts.SentText + ": " + undeliverableMessage.SubmitTime.ToLocalTime().ToString(dateTimeFormat)).Append("<br />");
                    }
                    if (undeliverableMessage.Recipients != null)
                    {
                        finalBodyText.Append("<br />");
                        finalBodyText.Append("<br />");
                        finalBodyText.Append(SpecialBodyTexts.UndeliverableRecipientText).Append("<br />");
                        // Each recipient has its own try block, so a failure while formatting one
                        // entry, such as a null entry in the list, drops the rest of that entry's
                        // lines but keeps any already appended, and the loop moves on to the next
                        // recipient.
                        foreach (UndeliverableRecipient recipient in undeliverableMessage.Recipients)
                        {
                            try
                            {
                                finalBodyText.Append("<br />");
                                finalBodyText.Append(SpecialBodyTexts.SMTPText + " " + SpecialBodyTexts.OnText + " " + recipient.ReportTime.ToLocalTime().ToString(dateTimeFormat)).Append("<br />");
                                // A null report text becomes an empty string, so the line break is
                                // still written and every recipient keeps the same layout.
                                finalBodyText.Append(WebUtility.HtmlEncode(recipient.ReportText ?? "")).Append("<br />");
                                finalBodyText.Append(WebUtility.HtmlEncode(recipient.SupplementaryInfo ?? "")).Append("<br />");
                            }
                            catch
                            {
                                //ignore                                           
                            }
                        }
                    }
                }
            }

            finalBodyText.Append("</div>");
            return finalBodyText.ToString();
        }

        /// <summary>
        /// Uses the same layout as the undeliverable summary; the header is the encoded sender, a
        /// space, then the verb, for example a sender name followed by "has declined".
        /// </summary>
        private static string GetMeetingRequestBodySummary(string response, string headerText)
        {
            // Deserialised before the empty check; null text yields null and an output of only the
            // closing div.
            var meetingRequestResponse = JsonConvert.DeserializeObject<MeetingResponse>(response);

            StringBuilder finalBodyText = new StringBuilder();
            if (meetingRequestResponse != null)
            {
                finalBodyText.Append(headerDiv);
                finalBodyText.Append(WebUtility.HtmlEncode(meetingRequestResponse.Sender) + " " + headerText).Append("<br />");

                // A null location still prints the label with nothing after it, because encoding
                // null gives null and string concatenation treats it as empty.
                if (!string.IsNullOrWhiteSpace(response))
                {
                    finalBodyText.Append("<br />");
                    finalBodyText.Append(SpecialBodyTexts.WhenText + ": " + meetingRequestResponse.StartDate.ToLocalTime().ToString(dateTimeFormat)).Append("<br />");
                    finalBodyText.Append("<br />");
                    finalBodyText.Append(SpecialBodyTexts.LocationText + ": " + WebUtility.HtmlEncode(meetingRequestResponse.Location)).Append("<br />");
                }
            }

            finalBodyText.Append("</div>");
            return finalBodyText.ToString();
        }
    }
}
