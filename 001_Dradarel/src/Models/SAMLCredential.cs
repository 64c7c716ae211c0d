/*
 * SAML response and relay state, the pair that Saml20Authenticator captures and IWebAPI.SAMLLogin
 * accepts.
 */
namespace Dradarel.Models
{
    public class SAMLCredential
    {
        public string SAMLResponse { get; set; }
        public string RelayState { get; set; }
    }
}
