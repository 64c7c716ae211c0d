/*
 * Lowercase strings for the to, cc and bcc recipient kinds.
 */
namespace Dradarel.Models
{
    public class RecipientType
    {
        public const string TO = "to";
        public const string CC = "cc";
        public const string BCC = "bcc";
    }
}
