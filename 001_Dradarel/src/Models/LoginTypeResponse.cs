/*
 * Result of IWebAPI.ShouldUseSso: an SSO flag, a success flag and the SSO URL.
 */
namespace Dradarel.Models
{
    public class LoginTypeResponse
    {
        public bool IsSso { get; set; }
        public bool IsSuccess { get; set; }
        public string SsoUrl { get; set; }
    }
}
