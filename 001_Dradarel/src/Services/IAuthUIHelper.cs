using System.Threading.Tasks;
using Xamarin.Forms;
using Dradarel.SSO;

namespace Dradarel.Services
{
    // Description: To get URL response from SSO in platform specific page instances
    public interface IAuthUIHelper
    {
        /// <summary>
        /// Shows the SSO web flow on the given page and returns its result as a string.
        /// </summary>
        Task<string> ShowUI(Page page, Saml20Authenticator authenticator);
    }
}
