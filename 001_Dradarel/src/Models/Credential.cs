/*
 * Username and password pair that AuthenticationFacade hands to IWebAPI.SetCredential.
 */
using Newtonsoft.Json;
namespace Dradarel.Models
{
    public class Credential
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
