/*
 * A generic result list paired with a total count.
 */
using System.Collections.Generic;

namespace Dradarel.Models
{
    public class MoreRecipients<T>
    {
        public int TotalCount { get; set; }
        public List<T> Results { get; set; }
    }
}
