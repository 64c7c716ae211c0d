/*
 * Lists the source message identifiers for a retrieve-to-inbox request.
 */
using System.Collections.Generic;

namespace Dradarel.Models
{
    public class RetrieveToInboxRequest
    {
        public List<string> SourceMessageAids { get; set; }
    }
}
