/*
 * User record holding two identifiers, a display name and a text field.
 */
namespace Dradarel.Models
{
    public class PPUser
	{
		public string Aid { get; set; }
		public string Id { get; set; }
		public string DisplayName { get; set; }
		public string Text { get; set; }
	}
}
