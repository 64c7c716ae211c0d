using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using PhoneDevice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dradarel.Tests
{
    /// <summary>
    /// Runs the app as a user does: the Device launches MainActivity against an archive server
    /// stand-in on loopback, and each step is a command and the screen it prints.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected const string Port = "5091";
        protected const string Url = "http://127.0.0.1:" + Port + "/web.ui";
        protected const string SsoPort = "5092";
        static readonly string TempRoot = Path.GetTempPath();
        static WebApplication archive, ssoArchive;

        // The phone points the temp folder at its own data folder, so tests keep theirs in the first one.
        protected readonly string Data = Directory.CreateDirectory(Path.Combine(TempRoot, "dradarel-test-" + Guid.NewGuid())).FullName;
        protected Phone Phone;
        protected string Shown;

        protected PhoneTest()
        {
            if (archive == null)
            {
                archive = StartServer(Port);
                ssoArchive = StartServer(SsoPort, "--saml");
            }
        }

        protected static WebApplication StartServer(string port, params string[] args)
        {
            var server = ArchiveServer.Server.Build(args.Concat(new[] { "--urls", "http://127.0.0.1:" + port }).ToArray());
            server.StartAsync().Wait();
            return server;
        }

        /// <summary>Starts a server of the test's own whose requests pass through the step first.</summary>
        protected static WebApplication StartServer(string port, Func<HttpContext, RequestDelegate, Task> step)
        {
            var server = ArchiveServer.Server.Build(new[] { "--urls", "http://127.0.0.1:" + port });
            server.Use(step);
            server.StartAsync().Wait();
            return server;
        }

        /// <summary>A restart forgets every session, as the real server's does.</summary>
        protected static void RestartServer(bool sso = false)
        {
            (sso ? ssoArchive : archive).StopAsync().Wait();
            if (sso)
            {
                ssoArchive = StartServer(SsoPort, "--saml");
            }
            else
            {
                archive = StartServer(Port);
            }
        }

        /// <summary>Signs in to a server of the test's own, which it can then stop.</summary>
        protected WebApplication SignInToOwnServer(string port)
        {
            var server = StartServer(port);
            SignIn(url: "http://127.0.0.1:" + port + "/web.ui");
            Expect("== Search ==");
            return server;
        }

        protected string Launch(params string[] args)
        {
            Phone = Phone.Launch(args.Concat(new[] { "--data", Data }).ToArray());
            return Shown = Phone.Screen();
        }

        protected string Do(string command)
        {
            return Shown = Phone.Run(command);
        }

        /// <summary>
        /// Waits, as a user looks again, until the screen shows the text; a slow answer from the
        /// server can leave the phone idle before its screen changes.
        /// </summary>
        protected void Expect(string text)
        {
            for (int i = 0; i < 20 && !Shown.Contains(text); i++)
            {
                Thread.Sleep(250);
                Shown = Phone.Screen();
            }
            Assert.True(Shown.Contains(text), "No \"" + text + "\" on:\n" + Shown);
        }

        /// <summary>The number of the first view on screen whose line holds the text, or else the first after it.</summary>
        protected string N(string text)
        {
            Expect(text);
            var line = Shown.Split('\n').SkipWhile(l => !l.Contains(text)).FirstOrDefault(l => Regex.IsMatch(l, @"\[\d+\]"));
            return Regex.Match(line ?? "", @"\[(\d+)\]").Groups[1].Value;
        }

        protected string Tap(string text) => Do("tap " + N(text));

        protected string Type(string field, string text) => Do("type " + N("Entry \"" + field + "\"") + " " + text);

        protected string Pick(string field, string item) => Do("pick " + N("Picker \"" + field + "\"") + " " + item);

        protected string Connect(string url = Url, bool tablet = false)
        {
            Launch(tablet ? new[] { "--tablet" } : new string[0]);
            Type("Archive URL", url);
            return Tap("Button \"Connect\"");
        }

        protected string SignIn(string user = "ann", string password = "ann-pass", string url = Url, bool tablet = false)
        {
            Connect(url, tablet);
            Type("Username", user);
            Type("Password", password);
            return Tap("Button \"Login\"");
        }

        /// <summary>Signs in on the identity provider's page of the server started with --saml.</summary>
        protected string SsoSignIn(string user, string password)
        {
            Connect("http://127.0.0.1:" + SsoPort + "/web.ui");
            Type("Username", user);
            Type("Password", password);
            Tap("Button \"Sign in\"");
            return Tap("Button \"Continue\"");
        }

        protected string Search(string keywords = null)
        {
            if (keywords != null)
            {
                Type("Keywords", keywords);
            }
            return Tap("Button \"Search\"");
        }

        protected string Open(string keywords, string subject)
        {
            Search(keywords);
            return Tap("Row: " + subject);
        }

        public void Dispose()
        {
            Phone?.Quit();
            Directory.Delete(Data, true);
        }
    }
}
