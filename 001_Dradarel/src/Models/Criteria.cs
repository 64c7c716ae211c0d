/*
 * A settable holder for message search criteria: what to match, a sent-date window given as
 * strings, and paging through Limit and Offset.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dradarel.Models
{
    public class Criteria
    {
        public Keyword Keyword { get; set; }
        public string SentDateGt { get; set; }
        public string SentDateLt { get; set; }
        public List<PPUser> Users { get; set; }
        public Attachment Attachment { get; set; }
        public int Limit { get; set; }
        public int Offset { get; set; }
        public string SortCriteria { get; set; }
        public string SortOrder { get; set; }
        public string TimeZone { get; set; }
        public SearchScope SearchScope { get; set; }
    }
}
