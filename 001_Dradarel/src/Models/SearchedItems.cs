/*
 * Search result holding container identifiers, a total count and the returned Items, plus code,
 * message, request id and metadata fields; TotalCount is stored on its own and need not equal
 * Results.Count.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dradarel.Models
{
    public class SearchedItems
    {
        public string Aid { get; set; }
        public string ParentAid { get; set; }
        public string Name { get; set; }
        public string ETag { get; set; }
        public int TotalCount { get; set; }
        public List<Item> Results { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
        public string RequestId { get; set; }
        public string Metadata { get; set; }

    }
}
