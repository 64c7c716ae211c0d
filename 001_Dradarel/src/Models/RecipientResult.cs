/*
 * A recipient address paired with a type string such as RecipientType's constants.
 */
namespace Dradarel.Models
{
    public class RecipientResult
    {
        public RecipientAddress RecipientAddress { get; set; }
        public string RecipientType { get; set; }
    }
}
