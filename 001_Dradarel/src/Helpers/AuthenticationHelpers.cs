/*
 * Declares a helper class whose only member is an empty parameterless constructor.
 */
using Xamarin.Auth;
using Dradarel.Models;
using Newtonsoft.Json;
using Dradarel.SSO;
using Plugin.SecureStorage.Abstractions;
using Plugin.Settings.Abstractions;


namespace Dradarel.Helpers
{
    public class AuthenticationHelpers
    {
        public AuthenticationHelpers()
        {
        }
    }
}
