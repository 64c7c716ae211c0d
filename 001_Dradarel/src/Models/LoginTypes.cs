/*
 * String constants that name the two login types: username/password and SAML.
 */
namespace Dradarel.Models
{
    public class LoginTypes { 
        public const string UsernamePassword = "usernamePassword";
        public const string Saml = "saml";
    }
}
