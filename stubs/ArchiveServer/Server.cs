// Stand-in for the mail archive server: the calls WebAPIShare/WebAPI.cs makes, answered from archive.json,
// and a plain identity provider page for --saml.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.StaticFiles;

namespace ArchiveServer
{
    public class Disposal
    {
        public string Comment, By;
        public double Days;
    }

    public class Msg
    {
        public double Days;
        public string From, Subject, Class, Body, Location, Report;
        public List<string> To = new(), Cc = new(), Bcc = new(), Files = new(), Failed = new();
        public Disposal Disposed;
    }

    public class UserData
    {
        public string Username, Password, Address;
        public List<Msg> Messages;
    }

    public class Data
    {
        public Dictionary<string, string> Images;
        public List<UserData> Users;
    }

    public record Address(string DisplayName, string SmtpAddress);
    public record SignIn(string Username, string Password, string SAMLResponse);
    public record Keyword(string Query, List<string> Locations);
    public record Attachment(List<string> Extensions, bool Required);
    public record User(string Aid);
    public record Criteria(Keyword Keyword, string SentDateGt, string SentDateLt, List<User> Users, Attachment Attachment, int Limit, int Offset);
    public record Retrieve(List<string> SourceMessageAids);

    public static class Server
    {
        const string Api = "/web.ui/api";
        const int Listed = 4;
        static readonly List<string> AllLocations = new() { "header", "body", "subject", "attachment" };

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            var urls = args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080";
            var saml = args.Contains("--saml");
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "archive.json")),
                new JsonSerializerOptions { IncludeFields = true });
            var sessions = new ConcurrentDictionary<string, UserData>();
            var assertions = new ConcurrentDictionary<string, string>();
            var types = new FileExtensionContentTypeProvider();
            var jobs = 0;

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(urls);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            app.Use(async (c, next) =>
            {
                var path = c.Request.Path.Value;
                if (path.StartsWith(Api + "/") && !path.StartsWith(Api + "/authentication/"))
                {
                    if (!sessions.TryGetValue(c.Request.Cookies["adAuthCookie"] ?? "", out var user))
                    {
                        c.Response.StatusCode = 403;
                        return;
                    }
                    c.Items["user"] = user;
                }
                await next();
            });

            app.MapGet(Api + "/authentication/method", (HttpContext c) => saml
                ? Results.Ok(new { LoginType = "saml", SsoUrl = $"{c.Request.Scheme}://{c.Request.Host}/idp/sso" })
                : Results.Ok(new { LoginType = "usernamePassword" }));

            app.MapPost(Api + "/authentication/signin", (SignIn s, HttpContext c) =>
            {
                var user = s.SAMLResponse != null ? Asserted(s.SAMLResponse)
                    : data.Users.FirstOrDefault(u => u.Username == s.Username && u.Password == s.Password);
                if (user == null)
                {
                    return Results.Unauthorized();
                }
                var key = Guid.NewGuid().ToString("N");
                sessions[key] = user;
                c.Response.Cookies.Append("adAuthCookie", key);
                return Results.Ok();
            });

            app.MapGet(Api + "/users/me", (HttpContext c) =>
            {
                var u = Me(c);
                var a = Addr(u.Address);
                return new { Aid = UserAid(u), MailboxAid = Api + "/mailboxes/" + u.Username, PrimarySmtp = a.SmtpAddress, SamAccountName = u.Username, a.DisplayName };
            });

            app.MapPost(Api + "/messages/_query", (Criteria q, HttpContext c) =>
            {
                var u = Me(c);
                if (q.Users?.FirstOrDefault()?.Aid != UserAid(u))
                {
                    return Results.BadRequest();
                }
                var gt = Date(q.SentDateGt);
                var lt = Date(q.SentDateLt);
                var terms = (q.Keyword?.Query ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var locations = q.Keyword?.Locations ?? AllLocations;
                var hits = Enumerable.Range(0, u.Messages.Count).Where(i =>
                {
                    var m = u.Messages[i];
                    var sent = Sent(m.Days);
                    return (gt == null || sent > gt) && (lt == null || sent < lt)
                        && (q.Attachment?.Required != true || m.Files.Count > 0)
                        && (q.Attachment?.Extensions == null || m.Files.Any(f => q.Attachment.Extensions.Any(e => f.EndsWith("." + e, StringComparison.OrdinalIgnoreCase))))
                        && terms.All(t => locations.Any(l => Text(m, l).Contains(t, StringComparison.OrdinalIgnoreCase)));
                }).OrderByDescending(i => Sent(u.Messages[i].Days)).ToList();
                return Results.Ok(new { TotalCount = hits.Count, Results = hits.Skip(q.Offset).Take(q.Limit).Select(i => Item(data, u, i)) });
            });

            app.MapGet(Api + "/messages/{id}/body", (string id, HttpContext c) =>
                Find(c, id)?.Body is string body ? Results.Content(body, "text/html; charset=utf-8") : Results.NotFound());

            app.MapGet(Api + "/messages/{id}/metadata", (string id, HttpContext c) =>
            {
                var m = Find(c, id);
                var aid = Api + "/messages/" + id;
                if (m?.Class == "REPORT.IPM.Note.NDR")
                {
                    var sent = Sent(m.Days);
                    var failed = m.Failed.Select(Addr).ToList();
                    return Results.Ok(new
                    {
                        To = string.Join("; ", failed.Select(a => a.DisplayName)),
                        Subject = m.Subject.Replace("Undeliverable: ", ""),
                        SubmitTime = sent.AddMinutes(-1),
                        Recipients = failed.Select(a => new { a.DisplayName, a.SmtpAddress, ReportTime = sent, ReportText = m.Report, SupplementaryInfo = "Remote server: " + a.SmtpAddress.Split('@')[1] }),
                        Type = "undeliverable",
                        MessageAid = aid
                    });
                }
                if (m?.Class?.StartsWith("IPM.Schedule.Meeting.Resp.") == true)
                {
                    var start = Sent(m.Days).AddDays(2);
                    return Results.Ok(new { Sender = Addr(m.From).DisplayName, m.Location, StartDate = start, EndDate = start.AddHours(1), ResponseType = m.Class.Split('.').Last(), Type = "meetingResponse", MessageAid = aid });
                }
                return Results.NotFound();
            });

            app.MapGet(Api + "/messages/{id}/recipients", (string id, HttpContext c) =>
                Find(c, id) is Msg m
                    ? Results.Ok(Page(new[] { ("to", m.To), ("cc", m.Cc), ("bcc", m.Bcc) }.SelectMany(k => k.Item2.Select(a => new { RecipientAddress = Addr(a), RecipientType = k.Item1 })).ToList()))
                    : Results.NotFound());

            app.MapGet(Api + "/messages/{id}/bcc", (string id, HttpContext c) =>
                Find(c, id) is Msg m ? Results.Ok(Page(m.Bcc.Select(Addr).ToList())) : Results.NotFound());

            app.MapGet(Api + "/messages/{id}/attachments/{n:int}", (string id, int n, HttpContext c) =>
                Find(c, id) is Msg m && n >= 0 && n < m.Files.Count ? Bytes(Blob(data, m, m.Files[n]), m.Files[n]) : Results.NotFound());

            app.MapGet(Api + "/images/{name}", (string name) =>
                data.Images.TryGetValue(name, out var image) ? Bytes(Convert.FromBase64String(image), name) : Results.NotFound());

            app.MapPost(Api + "/emailjobs/retrieve", (Retrieve r, HttpContext c) =>
            {
                var u = Me(c);
                var ids = (r.SourceMessageAids ?? new()).Select(a => a.StartsWith(Api + "/messages/") ? a[(Api.Length + 10)..] : "").ToList();
                var messages = ids.Select(id => Find(c, id)).ToList();
                if (ids.Count == 0 || messages.Contains(null))
                {
                    return Results.BadRequest();
                }
                var job = Interlocked.Increment(ref jobs);
                Console.WriteLine($"Retrieve job {job} for {u.Username}: " + string.Join(", ", ids.Zip(messages, (id, m) => $"{id} \"{m.Subject}\"")));
                return Results.Ok(new { Aid = $"{Api}/emailjobs/{job}", r.SourceMessageAids });
            });

            app.MapGet("/idp/sso", (HttpContext c) => SignInPage(c, ""));

            app.MapPost("/idp/sso", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                var user = data.Users.FirstOrDefault(u => u.Username == form["username"].ToString() && u.Password == form["password"].ToString());
                if (user == null)
                {
                    return SignInPage(c, "<p>Wrong username or password.</p>");
                }
                var id = Guid.NewGuid().ToString("N");
                assertions[id] = user.Username;
                // Unlike a SAML identity provider's response, this one is unsigned. Signin accepts
                // it only by removing the ID recorded here, so each response works once.
                var response = Convert.ToBase64String(Encoding.UTF8.GetBytes(
                    $"<samlp:Response ID=\"{id}\"><saml:Assertion><saml:Subject><saml:NameID>{user.Username}</saml:NameID></saml:Subject></saml:Assertion></samlp:Response>"));
                var archive = $"{c.Request.Scheme}://{c.Request.Host}/web.ui";
                return Results.Content($"<html><body><p>Signed in as {user.Username}.</p><form method=\"post\" action=\"{archive}\">" +
                    $"<input type=\"hidden\" name=\"SAMLResponse\" value=\"{response}\"><input type=\"hidden\" name=\"RelayState\" value=\"{archive}\">" +
                    "<input type=\"submit\" value=\"Continue\"></form></body></html>", "text/html");
            });

            return app;

            UserData Asserted(string samlResponse)
            {
                try
                {
                    var xml = Encoding.UTF8.GetString(Convert.FromBase64String(samlResponse));
                    var id = Regex.Match(xml, "ID=\"([^\"]+)\"").Groups[1].Value;
                    var name = Regex.Match(xml, "<saml:NameID>([^<]+)<").Groups[1].Value;
                    return assertions.TryRemove(id, out var issued) && issued == name ? data.Users.First(u => u.Username == name) : null;
                }
                catch (FormatException)
                {
                    return null;
                }
            }

            IResult Bytes(byte[] bytes, string name)
            {
                return Results.File(bytes, types.TryGetContentType(name, out var type) ? type : "application/octet-stream");
            }
        }

        static IResult SignInPage(HttpContext c, string error)
        {
            return Results.Content($"<html><body><h1>Sign in</h1>{error}<form method=\"post\" action=\"{c.Request.Scheme}://{c.Request.Host}/idp/sso\">" +
                "<input type=\"text\" name=\"username\" placeholder=\"Username\"><input type=\"password\" name=\"password\" placeholder=\"Password\"><input type=\"submit\" value=\"Sign in\"></form></body></html>", "text/html");
        }

        static UserData Me(HttpContext c)
        {
            return (UserData)c.Items["user"];
        }

        static string UserAid(UserData u)
        {
            return Api + "/users/" + u.Username;
        }

        static Msg Find(HttpContext c, string id)
        {
            var u = Me(c);
            return id.StartsWith(u.Username + "-") && int.TryParse(id[(u.Username.Length + 1)..], out var n) && n >= 1 && n <= u.Messages.Count ? u.Messages[n - 1] : null;
        }

        static Address Addr(string a)
        {
            var name = string.Join(" ", a.Split('@')[0].Split('.').Select(s => char.ToUpper(s[0]) + s[1..]));
            return new Address(name, a.Contains('@') ? a : a + "@example.com");
        }

        static object Page<T>(List<T> list)
        {
            return new { TotalCount = list.Count, Results = list };
        }

        /// <summary>
        /// The whole days are days before today; the fraction places the message within working hours.
        /// </summary>
        static DateTime Sent(double days)
        {
            return DateTime.Today.AddDays(-Math.Floor(days)).AddMinutes(480 + Math.Round(days % 1 * 600)).ToUniversalTime();
        }

        static DateTime? Date(string s)
        {
            return s == null ? null : DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        static string Text(Msg m, string location)
        {
            return location switch
            {
                "header" => string.Join(" ", m.To.Concat(m.Cc).Concat(m.Bcc).Append(m.From).Select(Addr).Select(a => a.DisplayName + " " + a.SmtpAddress)),
                "body" => Regex.Replace(m.Body ?? "", "<[^>]*>", " "),
                "subject" => m.Subject,
                "attachment" => string.Join(" ", m.Files),
                _ => ""
            };
        }

        static byte[] Blob(Data data, Msg m, string name)
        {
            return data.Images.TryGetValue(name, out var image) ? Convert.FromBase64String(image)
                : Encoding.UTF8.GetBytes($"{name}\r\nAttached to \"{m.Subject}\" from {Addr(m.From).DisplayName}.\r\n");
        }

        static object Item(Data data, UserData u, int i)
        {
            var m = u.Messages[i];
            var aid = $"{Api}/messages/{u.Username}-{i + 1}";
            return new
            {
                Aid = aid,
                Disposed = m.Disposed == null ? null : new { m.Disposed.Comment, m.Disposed.By, On = Sent(m.Disposed.Days) },
                SentDate = Sent(m.Days),
                m.Subject,
                SenderAddress = Addr(m.From),
                RecipientAddresses = m.To.Take(Listed).Select(Addr),
                MessageClass = m.Class ?? "IPM.Note",
                ToRecipientAddresses = m.To.Take(Listed).Select(Addr),
                CcRecipientAddresses = m.Cc.Take(Listed).Select(Addr),
                BccRecipientAddresses = m.Bcc.Take(Listed).Select(Addr),
                TotalToCount = m.To.Count,
                TotalCcCount = m.Cc.Count,
                TotalBccCount = m.Bcc.Count,
                HasMoreBccRecipients = m.Bcc.Count > Listed,
                AttachmentDescriptors = m.Files.Select((f, n) => new { Aid = $"{aid}/attachments/{n}", BlobAid = $"{aid}/attachments/{n}", Name = f, DisplayName = f, Size = Blob(data, m, f).Length }),
                AttachmentCount = m.Files.Count,
                BodyBlobAid = aid + "/body"
            };
        }
    }
}
