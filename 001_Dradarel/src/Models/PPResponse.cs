/*
 * Outcome of an IWebAPI call: success, connection-failure and unauthorised flags, the response
 * text and a cookie.
 */
using System.Net;
namespace Dradarel.Models
{
    public class PPResponse
    {
        public bool IsSuccess { get; set; }
        public bool IsConnectFailure { get; set; }
        public bool Unauthorised { get; set; }
        public string ResponseContent { get; set; }
        public Cookie Cookie { get; set; }
    }
}
