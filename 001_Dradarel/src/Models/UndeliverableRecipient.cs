/*
 * One failed recipient in a non-delivery report; MessageBodyHelper prints its report time, text
 * and supplementary info, but not its name or address.
 */
using System;
using Newtonsoft.Json;

namespace Dradarel.Models
{
    public class UndeliverableRecipient
    {
        public string DisplayName { get; set; }
        public string SmtpAddress { get; set; }
        public DateTime ReportTime { get; set; }
        public string ReportText { get; set; }
        public string SupplementaryInfo { get; set; }
    }
}
