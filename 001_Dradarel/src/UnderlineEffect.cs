/*
 * Attaches the platform underline effect registered under the given group-qualified name.
 */
using Xamarin.Forms;

namespace Dradarel
{
	public class UnderlineEffect : RoutingEffect
	{
		public UnderlineEffect () : base ("JalnoVik.UnderlineEffect")
		{
		}
	}
}
