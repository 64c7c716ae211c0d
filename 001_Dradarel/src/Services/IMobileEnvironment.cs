/*
 * Reports the device's current light or dark theme asynchronously.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Dradarel.Models;

namespace Dradarel.Services
{
    public interface IMobileEnvironment
    {
        Task<Theme> GetOperatingSystemTheme();
    }
}
