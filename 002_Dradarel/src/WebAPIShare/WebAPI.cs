/*
 * Talks to the archive web API through HttpWebRequest and WebClient, sharing one session cookie,
 * one stored credential and the API base URL as fields. BasicLogin and SAMLLogin return a cookie
 * without storing it; SetApiUrl, SetAuthenticationCookie and SetCredential fill the fields that
 * the other calls read. GET and POST calls go through HttpGetAsync and HttpPostAsync, and files go
 * through DownloadAttachment. Each of these answers a first 403 by signing in again through
 * RenewCookie, replacing the shared cookie and retrying once. Results come back as PPResponse
 * flags and text; exceptions are thrown only by sign-in and preview failures.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Dradarel.Models;
using Dradarel.Services;
using Dradarel;
using FreshMvvm;
using Xamarin.Auth;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace WebAPIShare
{
    public class WebAPI : IWebAPI
    {
        /// <summary>
        /// Sent as adAuthCookie on authenticated calls, and replaced in place when a 403 leads to a
        /// successful renewal.
        /// </summary>
        Cookie cookie;
        /// <summary>
        /// Read only by RenewCookie; with no credential, or with a blank username or password, no
        /// renewal is tried.
        /// </summary>
        Credential credential;
        /// <summary>
        /// Empty until SetApiUrl is called.
        /// </summary>
        string apiUrl = "";
        /// <summary>
        /// Group 1 captures each img src value, quoted or not. The lazy match ends at the first
        /// space or quote, so an unquoted value must be followed by a space or a quote to match.
        /// </summary>
        const string regexImgSrc = @"<img[^>]*?src\s*=\s*[""']?([^'"" >]+?)[ '""][^>]*?>";  

        public WebAPI() { }

        public void SetAuthenticationCookie(Cookie cookie)
        {
            this.cookie = cookie;
        }

        /// <summary>
        /// bodyBlobAid takes the place of the /web.ui/api tail of apiUrl, so it is resolved against
        /// the part of the base URL before that tail.
        /// </summary>
        public async Task<PPResponse> GetBody(string bodyBlobAid)
        {
            return await HttpGetAsync(apiUrl.Replace("/web.ui/api", bodyBlobAid), cookie);
        }

        public async Task<string> GetHtmlBodyWithImages(string htmlBody)
        {
            // All matches are collected first; a body with no img tags comes back unchanged.
            var imgTags =
              from Match m in Regex.Matches(htmlBody, regexImgSrc,
                      RegexOptions.Singleline | RegexOptions.IgnoreCase)
              select m; 

            if (imgTags.Count() == 0)
            {
                return htmlBody;
            }

            foreach (Match m in imgTags)
            {
                try
                {
                    string imageTag = m.Groups[1].Value;

                    // A src containing http is treated as absolute and left as it is.
                    if (imageTag.Contains("http"))
                    {
                        continue;
                    }

                    // A relative src is fetched with the session cookie against the part of the
                    // base URL before /web.ui/api, the same way GetBody builds its URL.
                    byte[] imageData = await GetImageData(apiUrl.Replace("/web.ui/api", imageTag), cookie);

                    // A failed fetch returns null, and that src stays in the HTML as it was.
                    if (imageData != null)
                    {
                        // Replace changes every occurrence of that src text in the body, so a
                        // later tag with the same src has already been inlined.
                        htmlBody = htmlBody.Replace(imageTag, string.Format("data:image/jpg;base64,{0}", Convert.ToBase64String(imageData)));
                    }
                }
                catch (Exception ex)
                { 
                }
            }

            return htmlBody;
        }

        /// <summary>
        /// Posts the username and password as JSON to get a cookie, then reads the user's details
        /// with that cookie. GetAuthenticationCookie throws when sign-in fails, so no user is
        /// returned in that case. If the details call fails, the returned user holds the cookie but
        /// no name, email or Aid. Neither the cookie nor the credential is stored in the fields
        /// here.
        /// </summary>
        public async Task<MobileAuthenticatedUser> BasicLogin(string url, string username, string password)
        {
            //Authenticate user and get cookie
            Credential credential = new Credential
            {
                Username = username,
                Password = password
            };

            var mobileAuthenticatedUser = new MobileAuthenticatedUser();

            var cookie = await GetAuthenticationCookie(url + URLs.AuthSignin, JsonConvert.SerializeObject(credential));
            mobileAuthenticatedUser.Cookie = cookie;

            //Get User Email 
            var response = await HttpGetAsync(url + URLs.UserDetails, cookie);
            if (response.IsSuccess)
            {
                var userInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfo>(response.ResponseContent);
                mobileAuthenticatedUser.DisplayName = userInfo.DisplayName;
                mobileAuthenticatedUser.EmailAddress = userInfo.PrimarySmtp;
                mobileAuthenticatedUser.Aid = userInfo.Aid;
            }

            return mobileAuthenticatedUser;
        }

        /// <summary>
        /// Same flow as BasicLogin, but the posted JSON carries the SAML response and relay state
        /// instead of a username and password.
        /// </summary>
        public async Task<MobileAuthenticatedUser> SAMLLogin(string url, string samlResponse, string relayState)
        {
            //Authenticate user and get cookie 
            SAMLCredential credential = new SAMLCredential
            {
                SAMLResponse = samlResponse,
                RelayState = relayState
            };

            var mobileAuthenticatedUser = new MobileAuthenticatedUser();

            var cookie = await GetAuthenticationCookie(url + URLs.AuthSignin, JsonConvert.SerializeObject(credential));
            mobileAuthenticatedUser.Cookie = cookie;

            //Get User Email 
            var response = await HttpGetAsync(url + URLs.UserDetails, cookie);
            if (response.IsSuccess)
            {
                var userInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfo>(response.ResponseContent);
                mobileAuthenticatedUser.DisplayName = userInfo.DisplayName;
                mobileAuthenticatedUser.EmailAddress = userInfo.PrimarySmtp;
                mobileAuthenticatedUser.Aid = userInfo.Aid;
            }

            return mobileAuthenticatedUser;
        }

        /// <summary>
        /// postContent is sent as given, so the caller builds the search JSON.
        /// </summary>
        public async Task<PPResponse> Search(string postContent)
        {
            return await HttpPostAsync(apiUrl + URLs.ItemSearch, postContent, cookie);
        }


        /// <summary>
        /// The /api suffix is the tail that later calls replace. SetApiUrl("X/web.ui") makes apiUrl
        /// "X/web.ui/api", and replacing "/web.ui/api" with "/a/1" then gives "X/a/1". A base URL
        /// that does not end in /web.ui leaves nothing for those Replace calls to match.
        /// </summary>
        public void SetApiUrl(string url)
        {
            apiUrl = url + "/api";
        }

        public void SetCredential(Credential credential)
        {
            this.credential = credential;
        }

        /// <summary>
        /// The interface member has no renewed flag, so a call through IWebAPI always starts with
        /// one renewal still allowed.
        /// </summary>
        Task<PPResponse> IWebAPI.DownloadAttachment(AttachmentDescriptors attachment, string aid)
        {
            return DownloadAttachment(attachment, aid);
        }

        /// <summary>
        /// Downloads an attachment into its cache directory unless it is already there, and returns
        /// the local path in ResponseContent. On a 403 it renews the cookie and calls itself again,
        /// once: a renewed session that is refused too gives a failed download.
        /// </summary>
        public async Task<PPResponse> DownloadAttachment(AttachmentDescriptors attachment, string aid, bool renewed = false)
        {
            PPResponse result = new PPResponse();
            try
            {
                // The cookie in use is set on the result, so the caller can see which session
                // served the download.
                result.Cookie = cookie;

                IFileManager fileManager = FreshMvvm.FreshIOC.Container.Resolve<IFileManager>();
                var directory = fileManager.GetDirectory(attachment, aid);

                string filepath = Path.Combine(directory, attachment.Name);

                // An attachment name that is rooted or climbs out with .. would make the combined
                // path leave the cache directory; such a name gives a failed result before
                // anything is downloaded or written.
                if (!IsInsideDirectory(directory, filepath))
                {
                    result.IsSuccess = false;
                    return result;
                }

                // A file already in the cache is returned without any network call.
                if (!fileManager.IsFileDownloaded(attachment, directory))
                {
                    WebClient webClient = new WebClient();
                    Uri uri = new Uri(apiUrl.Replace("/web.ui/api", attachment.BlobAid) ?? "");

                    webClient.Headers.Add(HttpRequestHeader.Cookie, "adAuthCookie=" + cookie.Value);

                    byte[] data = await webClient.DownloadDataTaskAsync(uri);

                    // Cache to storage 
                    filepath = fileManager.GetUniqueFilename(filepath);
                    // filepath was reassigned just above from GetUniqueFilename, so the written
                    // file and ResponseContent share the same possibly changed name.
                    File.WriteAllBytes(filepath, data);
                }

                // Open file
                result.IsSuccess = true;
                result.ResponseContent = filepath;
                return result;
            }
            catch (WebException ex)
            {
                result.IsSuccess = false;
                // Any other WebException, or a 403 on the retry, leaves IsSuccess false with the
                // cookie still set and falls through to the final return.
                if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Forbidden && !renewed)
                {
                    result.Cookie = null;
                    result.Unauthorised = true;
                    var newCookie = await RenewCookie();
                    if (newCookie != null)
                    {
                        // The field is replaced, so later calls use the renewed session as well.
                        cookie = newCookie;
                        return await DownloadAttachment(attachment, aid, true);
                    }
                    else
                    {
                        return result;
                    }
                }
            }
            catch
            {
                result.IsSuccess = false;
            }

            return result;
        }

        /// <summary>
        /// Compares full paths. The base is forced to end in a separator, so a sibling such as
        /// cache2 is not taken as inside cache, and the path must be strictly longer, so the
        /// directory itself is rejected. A null or empty directory stands for the current
        /// directory. Example: base /d/cache/ with path /d/cache/../x.pdf resolves to /d/x.pdf,
        /// which fails the StartsWith check. The ordinal comparison is case-sensitive.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal) && fullPath.Length > basePath.Length;
        }

        public async Task OpenAttachment(string path)
        {
            string fileExtension = "";
            try
            {
                IDocumentViewer documentViewer = FreshMvvm.FreshIOC.Container.Resolve<IDocumentViewer>();
                string mime = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                fileExtension = Path.GetExtension(path).ToLower();
                if (fileExtension == ".pdf")
                { 
                    mime = "application/pdf";
                }
                // The MIME type passed to the viewer is Android's lookup for the extension without
                // its dot. A missing extension makes Substring throw, and an unknown one gives a
                // null that throws on ToString; both become the preview message below, as do
                // viewer failures.
                mime = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(path).ToLower().Substring(1)).ToString();
                documentViewer.ShowDocumentFile(path, mime);
            }
            catch
            {
                throw new Exception(fileExtension + " files cannot be previewed.");
            }
        }

        /// <summary>
        /// Asks the server, without a cookie, which sign-in method it uses. Only the types saml and
        /// usernamePassword set IsSuccess; any other type, a failed request or bad JSON leaves
        /// IsSuccess false.
        /// </summary>
        public async Task<LoginTypeResponse> ShouldUseSso()
        {
            var result = new LoginTypeResponse();

            try
            {
                var response = await HttpGetAsync(apiUrl + URLs.AuthMethod, null);
                if (response.IsSuccess)
                {
                    var loginType = Newtonsoft.Json.JsonConvert.DeserializeObject<AuthenticationMethod>(response.ResponseContent);
                    if (loginType != null)
                    {
                        // Equals is case-sensitive. A null LoginType throws, and the catch below
                        // turns that into a failed result.
                        if (loginType.LoginType.Equals("saml"))
                        {
                            result.IsSso = true;
                            result.IsSuccess = true;
                            result.SsoUrl = loginType.SsoUrl;
                        }
                        else if (loginType.LoginType.Equals("usernamePassword"))
                        {
                            result.IsSso = false;
                            result.IsSuccess = true;
                        }
                        else
                        {
                            result.IsSuccess = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        public async Task<PPResponse> GetMoreRecipients(string aid)
        {
            // The aid path replaces the /web.ui/api tail, and the Recipients suffix is appended to
            // it.
            var tempUrl = apiUrl.Replace("/web.ui/api", aid);
            return await HttpGetAsync(tempUrl + URLs.Recipients, cookie);
        }

        public async Task<PPResponse> GetMoreBccRecipients(string aid)
        {
            var tempUrl = apiUrl.Replace("/web.ui/api", aid);
            // Same as GetMoreRecipients, with a /bcc suffix.
            return await HttpGetAsync(tempUrl + "/bcc", cookie);
        }

        public async Task<PPResponse> RetrieveToInbox(string postContent)
        {
            return await HttpPostAsync(apiUrl + URLs.RetrieveToInbox, postContent, cookie);
        }

        /// <summary>
        /// Posts the JSON body and returns the adAuthCookie from the response. A CookieContainer is
        /// attached because HttpWebRequest fills response.Cookies only when one is set. A
        /// successful reply that carries no such cookie returns null.
        /// </summary>
        private async Task<Cookie> GetAuthenticationCookie(string url, string postContent)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers["Accept-Encoding"] = "gzip";
                httpWebRequest.Method = "POST";
                httpWebRequest.KeepAlive = true;
                httpWebRequest.Headers["X-Requested-With"] = "XMLHttpRequest";
                httpWebRequest.CookieContainer = new CookieContainer();

                UTF8Encoding encoding = new UTF8Encoding();

                using (var requestStream = new MemoryStream())
                {
                    // The MemoryStream only measures the bytes for ContentLength; the same bytes
                    // are then written to the request stream.
                    var contentBytes = encoding.GetBytes(postContent);
                    requestStream.Write(contentBytes, 0, contentBytes.Length);

                    // Set the ContentLength property of the WebRequest.  
                    httpWebRequest.ContentLength = requestStream.Length;

                    // Get the request stream.  
                    using (Stream writeStream = httpWebRequest.GetRequestStream())
                    {
                        writeStream.Write(contentBytes, 0, contentBytes.Length);
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)await httpWebRequest.GetResponseAsync())
                {
                    return response.Cookies["adAuthCookie"];
                }
            }
            catch (WebException ex) when (ex.Response != null)
            { 
                // A WebException with a response means the server rejected the sign-in. Any other
                // failure is reported as a connection or URL problem.
                throw new Exception("Authentication failure. Please check your credentials and try again.");
            }
            catch (Exception)
            {
                throw new Exception("Unable to connect to server. Please check the Archive URL and try again.");
            }
        }

        /// <summary>
        /// GETs a URL with an optional cookie. IsSuccess is true only on a 200 whose body is read. A
        /// 201 sets content "Created" but leaves IsSuccess false. A 403 renews the cookie and
        /// retries once. Other failures set content "Retry" for 503 and "Error" otherwise.
        /// </summary>
        private async Task<PPResponse> HttpGetAsync(string url, Cookie cookie, bool renewed = false)
        {
            PPResponse result = new PPResponse();
            try
            {
                bool isGzip = false;
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers["Accept-Encoding"] = "gzip";
                httpWebRequest.Method = "GET";
                httpWebRequest.KeepAlive = true;

                // Without a cookie, as in ShouldUseSso, the request goes out with no cookie
                // container and no X-Requested-With header.
                if (cookie != null)
                {
                    result.Cookie = cookie;
                    httpWebRequest.Headers["X-Requested-With"] = "XMLHttpRequest";
                    httpWebRequest.CookieContainer = new CookieContainer();
                    httpWebRequest.CookieContainer.Add(cookie);
                }

                using (HttpWebResponse response = (HttpWebResponse)await httpWebRequest.GetResponseAsync())
                {
                    // A status that does not throw and is neither 200 nor 201, such as 204, leaves
                    // IsSuccess false and the content null.
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.Created:
                            result.ResponseContent = "Created";
                            break;
                        case HttpStatusCode.OK:
                            using (var responseStream = response.GetResponseStream())
                            {
                                // Gzip is decoded by hand because the gzip Accept-Encoding header
                                // is added manually and AutomaticDecompression is not set.
                                isGzip = response.Headers["Content-Encoding"] == "gzip";
                                var retStr = GetStringFromStream(responseStream, isGzip);
                                result.ResponseContent = retStr;
                                // A body that cannot be read gives null, and so a failed result.
                                result.IsSuccess = retStr != null;
                            }
                            break;
                    }
                }
            }
            catch (WebException ex)
            {
                result.IsSuccess = false;
                var statusCode = (ex.Response as HttpWebResponse)?.StatusCode;
                if (statusCode == HttpStatusCode.Forbidden && !renewed)
                {
                    result.Cookie = null;
                    result.Unauthorised = true;
                    // RenewCookie returns null when no usable credential is stored or sign-in
                    // fails; the 403 result is then returned as failed.
                    var newCookie = await RenewCookie();
                    if (newCookie != null)
                    {
                        // The field is updated too, so later calls use the renewed session.
                        this.cookie = newCookie;
                        return await HttpGetAsync(url, newCookie, true);
                    }
                    return result;
                }
                else if (statusCode == HttpStatusCode.Unauthorized)
                {
                    result.Unauthorised = true;
                }
                try
                {
                    using (WebResponse wresponse = ex.Response)
                    {
                        if (wresponse != null)
                        {
                            using (var responseStream = wresponse.GetResponseStream())
                            {
                                bool isGzip = ex.Response.Headers["Content-Encoding"] == "gzip";

                                var retStr = GetStringFromStream(responseStream, isGzip);
                                result.ResponseContent = retStr;
                            }
                        }
                    }
                }
                catch (Exception exc)
                { }

                result.ResponseContent = (statusCode == HttpStatusCode.ServiceUnavailable) ? "Retry" : "Error";
            }
            catch (Exception ex)
            {
                // Failures outside the web layer, such as a malformed URL rejected by
                // WebRequest.Create, give the content Error.
                result.IsSuccess = false;
                result.ResponseContent = "Error";
            }
            return result;
        }

        /// <summary>
        /// POSTs JSON with the session cookie. IsSuccess is true on any non-error status whose body
        /// is read. A 403 renews the cookie and retries once. Unlike GET, an error body is kept in
        /// ResponseContent, and connection-level failures set IsConnectFailure.
        /// </summary>
        private async Task<PPResponse> HttpPostAsync(string url, string postContent, Cookie cookie, bool renewed = false)
        {
            PPResponse result = new PPResponse();
            try
            {
                result.Cookie = cookie;
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers["Accept-Encoding"] = "gzip";
                httpWebRequest.Method = "POST";
                httpWebRequest.KeepAlive = true;
                httpWebRequest.Headers["X-Requested-With"] = "XMLHttpRequest";
                httpWebRequest.CookieContainer = new CookieContainer();
                // The cookie is added to the container directly. A null cookie makes Add throw,
                // and the outer catch turns that into the content Error.
                httpWebRequest.CookieContainer.Add(cookie);

                UTF8Encoding encoding = new UTF8Encoding();

                using (var requestStream = new MemoryStream())
                {
                    var contentBytes = encoding.GetBytes(postContent);
                    requestStream.Write(contentBytes, 0, contentBytes.Length);

                    // Set the ContentLength property of the WebRequest.  
                    httpWebRequest.ContentLength = requestStream.Length;

                    // Get the request stream.  
                    using (Stream writeStream = httpWebRequest.GetRequestStream())
                    {
                        writeStream.Write(contentBytes, 0, contentBytes.Length);
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)await httpWebRequest.GetResponseAsync())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        var isGzip = response.Headers["Content-Encoding"] == "gzip";
                        var retStr = GetStringFromStream(responseStream, isGzip);
                        result.ResponseContent = retStr;
                        result.IsSuccess = retStr != null;
                    }
                }
            }
            catch (WebException ex)
            {
                result.IsSuccess = false;
                var statusCode = (ex.Response as HttpWebResponse)?.StatusCode;
                if (statusCode == HttpStatusCode.Forbidden && !renewed)
                {
                    result.Cookie = null;
                    result.Unauthorised = true;
                    var newCookie = await RenewCookie();
                    if (newCookie != null)
                    {
                        this.cookie = newCookie;
                        return await HttpPostAsync(url, postContent, newCookie, true);
                    }
                    return result;
                }
                // These statuses mean no HTTP reply arrived, so callers can tell an unreachable
                // server apart from a server error.
                if (ex.Status == WebExceptionStatus.ConnectFailure
                    || ex.Status == WebExceptionStatus.KeepAliveFailure
                    || ex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    result.IsConnectFailure = true;
                }
                // When there is no response, ex.Response is null and GetResponseStream throws
                // inside the try, which sets the content to Error.
                using (WebResponse wresponse = ex.Response)
                {
                    try
                    {
                        using (var responseStream = wresponse.GetResponseStream())
                        {
                            try
                            {
                                // GetStringFromStream returns null instead of throwing when the
                                // body cannot be read, so ResponseContent can be null here rather
                                // than Error.
                                result.ResponseContent = GetStringFromStream(responseStream, ex.Response.Headers["Content-Encoding"] == "gzip");
                            }
                            catch (Exception exc)
                            {
                                if (statusCode == HttpStatusCode.Unauthorized)
                                {
                                    result.Unauthorised = true;
                                }
                                result.ResponseContent = "Error";
                            }
                            if (statusCode == HttpStatusCode.Unauthorized)
                            {
                                result.Unauthorised = true;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        result.IsSuccess = false;
                        result.ResponseContent = "Error";
                    }
                }
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ResponseContent = "Error";
            }
            return result;
        }

        /// <summary>
        /// Reads the whole body as UTF-8, through a GZipStream when isGzip is set. The readers also
        /// dispose the response stream. Any read or decompression error returns null, which the
        /// callers turn into IsSuccess false.
        /// </summary>
        private string GetStringFromStream(Stream responseStream, bool isGzip)
        {
            try
            {
                if (isGzip)
                {
                    using (var gzipStream = new GZipStream(responseStream, CompressionMode.Decompress))
                    {
                        using (var streamReader = new StreamReader(gzipStream))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
                else
                {
                    using (var oStreamToRead = new StreamReader(responseStream, Encoding.UTF8))
                    { 
                        return oStreamToRead.ReadToEnd();
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Signs in again with the stored username and password at apiUrl plus the sign-in path.
        /// GetAuthenticationCookie throws on failure; that is caught here, so a failed renewal
        /// gives null.
        /// </summary>
        private async Task<Cookie> RenewCookie()
        {
            try
            {
                // A credential with either value missing, or no credential at all, skips renewal.
                if (!string.IsNullOrWhiteSpace(this.credential?.Username) && !string.IsNullOrWhiteSpace(this.credential?.Password))
                {
                    return await GetAuthenticationCookie(apiUrl + "/authentication/signin", JsonConvert.SerializeObject(this.credential));
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Downloads raw bytes with the session cookie sent as adAuthCookie. Any failure, a null
        /// cookie included, returns null, so GetHtmlBodyWithImages keeps the original src.
        /// </summary>
        private async Task<byte[]> GetImageData(string url, Cookie cookie)
        {
            try
            {
                WebClient webClient = new WebClient();
                webClient.Headers.Add(HttpRequestHeader.Cookie, "adAuthCookie=" + cookie.Value);
                byte[] data = await webClient.DownloadDataTaskAsync(new Uri(url));
                return data;
            }
            catch (Exception ex)
            { }
            return null;
        }
    }
}
