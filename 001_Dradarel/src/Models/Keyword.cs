/*
 * Search keyword: the query text, the locations to search, and untyped match-type and wildcard
 * settings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dradarel.Models
{
    public class Keyword
    {
        public string Query { get; set; }
        public List<string> Locations { get; set; }
        public object MatchType { get; set; }
        public object WildCardExpansions { get; set; }
    }
}
