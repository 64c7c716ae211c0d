/*
 * JSON shape that MessageBodyHelper reads for meeting responses; of its fields it uses only
 * Sender, Location and StartDate.
 */
using System;
namespace Dradarel.Models
{
    public class MeetingResponse
    {
        public string Sender { get; set; }
        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string ResponseType { get; set; }
        public string Type { get; set; }
        public string MessageAid { get; set; }
    }
}
