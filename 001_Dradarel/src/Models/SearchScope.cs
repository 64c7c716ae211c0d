/*
 * Search scope: a list of areas to search within, plus an untyped division scope.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dradarel.Models
{
    public class SearchScope
    {
        public List<string> SearchWithIn { get; set; }
        public object DivisionScope { get; set; }
    }
}
