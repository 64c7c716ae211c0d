/*
 * Records a disposal of an item: a comment, who made it and when.
 */
using System;
namespace Dradarel.Models
{
    public class Disposed
    {
        public string Comment { get; set; }
        public string By { get; set; }
        public DateTime On { get; set; }
    }
}
