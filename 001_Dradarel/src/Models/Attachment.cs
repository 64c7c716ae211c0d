/*
 * Describes attachments by a list of extensions and two flags, Required and NonIndexable.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dradarel.Models;

namespace Dradarel.Models
{
    public class Attachment
    {
        public List<string> Extensions { get; set; }
        public bool Required { get; set; }
        public bool NonIndexable { get; set; }
    }
}
