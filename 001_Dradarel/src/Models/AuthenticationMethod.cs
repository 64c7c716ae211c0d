/*
 * Pairs a login type string with an SSO URL.
 */
namespace Dradarel.Models
{
    public class AuthenticationMethod
    {
        public string LoginType { get; set; }
        public string SsoUrl { get; set; }
    }
}
