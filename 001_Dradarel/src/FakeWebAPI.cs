/*
 * Implements IWebAPI without any network access. Every method either does nothing or completes
 * with a newly constructed, otherwise empty result; SAMLLogin is the only one that fills in a
 * display name and an email address. The setters for cookie, URL and credential discard their
 * argument, so no state carries over between calls and call order does not matter.
 */
using System.Net;
using System.Threading.Tasks;
using Dradarel.Models;

namespace Dradarel
{
	/// <summary>
	/// Holds a logged-in user's display name, email, session cookie and Aid; the BasicLogin below
	/// leaves all four unset.
	/// </summary>
	public class MobileAuthenticatedUser
	{
		public string DisplayName { get; set; }
		public string EmailAddress { get; set; }
		public Cookie Cookie { get; set; }
		public string Aid { get; set; }
	}

	public class FakeWebAPI : IWebAPI
	{
		public async Task<Cookie> GetAuthenticationCookie(string url, string postContent)
		{
			// The Cookie is not null but has no name or value.
			return new Cookie();
		}

		public async Task<MobileAuthenticatedUser> BasicLogin(string url, string username, string password)
		{
			var user = new MobileAuthenticatedUser();

			return user;
		}

		public void SetAuthenticationCookie(Cookie cookie)
		{
		}

		public void SetApiUrl(string url)
		{
		}

		public async Task OpenAttachment(string path)
		{
		}

		public async Task<PPResponse> DownloadAttachment(AttachmentDescriptors attachment, string aid)
		{
			return new PPResponse();
		}



		public async Task<LoginTypeResponse> ShouldUseSso()
		{
			return new LoginTypeResponse();
		}

		public async Task<MobileAuthenticatedUser> SAMLLogin(string url, string samlResponse, string relayState)
		{
			var user = new MobileAuthenticatedUser();
			user.DisplayName = "Jane Sample";
			user.EmailAddress = "test@mail.example";

			return user;
		}

		public async Task<PPResponse> Search(string postContent)
		{
			return new PPResponse();
		}

		public async Task<PPResponse> GetBody(string bodyBlobAid)
		{
			return new PPResponse();
		}

		public async Task<PPResponse> GetMoreRecipients(string aid)
		{
			return new PPResponse();
		}

		public async Task<PPResponse> RetrieveToInbox(string postContent)
		{
			return new PPResponse();
		}

		public void SetCredential(Credential credential)
		{
		}

		public async Task<string> GetHtmlBodyWithImages(string htmlBody)
		{
			// The given HTML is dropped; callers always get an empty string back.
			return "";
		}

		public async Task<PPResponse> GetMoreBccRecipients(string Aid)
		{
			return new PPResponse();
		}
	}
}
