/*
 * Attaches the platform effect registered under the given group-qualified name.
 */
using Xamarin.Forms;

namespace Dradarel
{
    public class SizeFontToFitEffect : RoutingEffect
    {
        public SizeFontToFitEffect() : base("JalnoVik.SizeFontToFitEffect")
        {     
        }
    }
}
