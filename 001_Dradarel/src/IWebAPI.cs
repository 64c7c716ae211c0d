/*
 * Lists the calls made against the server: basic or SAML sign-in returning a
 * MobileAuthenticatedUser, search, attachment download and opening, body and recipient fetches,
 * and retrieval to the inbox. Most calls return a PPResponse that carries success flags and the
 * raw content. SetApiUrl, SetCredential and SetAuthenticationCookie hold state for later calls,
 * and AuthenticationFacade sets them around its login.
 */
using System.Net;
using System.Threading.Tasks;
using Xamarin.Auth;
using Dradarel.Models;
using Dradarel.SSO;

namespace Dradarel
{
    public interface IWebAPI
    {
        Task<MobileAuthenticatedUser> BasicLogin(string url, string username, string password);
        Task<MobileAuthenticatedUser> SAMLLogin(string url, string samlResponse, string relayState);
        Task<PPResponse> Search(string postContent);
        void SetAuthenticationCookie(Cookie cookie);
        void SetApiUrl(string url);
        Task<PPResponse> DownloadAttachment(AttachmentDescriptors attachment, string aid);
        Task OpenAttachment(string path);
        Task<LoginTypeResponse> ShouldUseSso();
        Task<PPResponse> GetBody(string bodyBlobAid);
        Task<PPResponse> GetMoreRecipients(string Aid);
        Task<PPResponse> RetrieveToInbox(string postContent);
        void SetCredential(Credential credential);
        Task<string> GetHtmlBodyWithImages(string htmlBody);
        Task<PPResponse> GetMoreBccRecipients(string Aid);
    }
}
