/*
 * JSON shape of a non-delivery report as MessageBodyHelper reads it, where it does not use Type or
 * MessageAid; a SubmitTime left at its default counts as absent.
 */
using System;
using System.Collections.Generic;

namespace Dradarel.Models
{
    public class UndeliverableMessageResponse
    {
        public string To { get; set; }
        public string Cc { get; set; }
        public string Subject { get; set; }
        public DateTime SubmitTime { get; set; }
        public List<UndeliverableRecipient> Recipients { get; set; }
        public string Type { get; set; }
        public string MessageAid { get; set; }
    }
}
