// The phone: launches the app's MainLauncher activity on a main thread, shows its screen as text once idle and takes commands as a finger would.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Telephony;
using Xamarin.Auth;

namespace PhoneDevice
{
    public class Phone
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(400);
        static Phone running;

        readonly Looper looper = new Looper();
        readonly Android.App.Application system = new Android.App.Application();
        readonly bool tablet;
        Android.App.Activity activity;
        string opened;
        Browser browser;
        List<Func<string, string, string>> targets = new List<Func<string, string, string>>();

        public bool Closed { get; private set; }

        Phone(bool tablet)
        {
            this.tablet = tablet;
        }

        public static Phone Launch(params string[] args)
        {
            running?.Quit();
            HttpWatch.Start();
            bool tablet = args.Contains("--tablet");
            string Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            string data = Option("--data") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dradarel-phone");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(data, "files")).FullName);
            Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateDirectory(Path.Combine(data, "cache")).FullName + "/");

            var phone = running = new Phone(tablet);
            var system = phone.system;
            system.ActivityStarter = intent => phone.looper.Post(() => phone.Show(intent));
            system.AddSystemService(Context.TelephonyService, new TelephonyManager(tablet ? PhoneType.None : PhoneType.Gsm));
            var restrictions = new RestrictionsManager();
            if (Option("--url-restriction") != null)
            {
                restrictions.ApplicationRestrictions.PutString("URL", Option("--url-restriction"));
            }
            system.AddSystemService(Context.RestrictionsService, restrictions);
            system.Resources.Configuration.SmallestScreenWidthDp = tablet ? 800 : 360;
            SetNight(system, args.Contains("--night"));
            Android.App.Application.Context = system;
            Looper.MainLooper = phone.looper;

            // The app's assemblies are the projects the phone was built with.
            var deps = JsonDocument.Parse(File.ReadAllText(((string)AppContext.GetData("APP_CONTEXT_DEPS_FILES")).Split(';')[0])).RootElement.GetProperty("libraries");
            var launcher = deps.EnumerateObject().Where(l => l.Value.GetProperty("type").GetString() == "project")
                .SelectMany(l => Assembly.Load(l.Name.Split('/')[0]).GetTypes())
                .First(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            phone.looper.Send(() =>
            {
                phone.activity = (Android.App.Activity)Activator.CreateInstance(launcher);
                phone.activity.PerformLaunch();
            });
            return phone;
        }

        static void SetNight(Android.App.Application system, bool night)
        {
            system.Resources.Configuration.UiMode = UiMode.TypeNormal | (night ? UiMode.NightYes : UiMode.NightNo);
        }

        public string Screen()
        {
            WaitIdle();
            if (looper.Crash != null)
            {
                if (!Closed)
                {
                    Console.Error.WriteLine(looper.Crash);
                }
                Closed = true;
                return "The app stopped: " + looper.Crash.GetType().Name + ": " + looper.Crash.Message;
            }
            if (Closed)
            {
                return "The app has closed.";
            }
            string text = null;
            looper.Send(() =>
            {
                var screen = new ScreenWriter(tablet ? 30 : 40);
                if (browser != null)
                {
                    browser.Write(screen);
                }
                else if (opened != null)
                {
                    screen.Line(0, opened);
                }
                else
                {
                    screen.App(Xamarin.Forms.Application.Current, tablet ? 50 : 40);
                }
                targets = screen.Targets;
                text = screen.ToString();
            });
            return text;
        }

        public string Run(string command)
        {
            if (Closed)
            {
                return "The app has closed.";
            }
            var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.FirstOrDefault() ?? "";
            string arg = words.Length > 1 ? words[1] : null;
            string error = null;
            // Numbers refer to the screen as it is now, printed or not.
            Screen();
            looper.Send(() => error = Execute(verb, arg, words.Length > 2 ? words[2] : ""));
            return error == null ? Screen() : error + Environment.NewLine + Screen();
        }

        string Execute(string verb, string arg, string rest)
        {
            switch (verb)
            {
                case "back":
                    if (browser != null)
                    {
                        browser.Cancel();
                    }
                    else if (opened != null)
                    {
                        Return();
                    }
                    else
                    {
                        activity.OnBackPressed();
                        if (activity.IsFinishing)
                        {
                            activity.PerformPause();
                            Closed = true;
                        }
                    }
                    return null;
                case "night":
                    if (arg != "on" && arg != "off")
                    {
                        return "Usage: night on|off";
                    }
                    SetNight(system, arg == "on");
                    activity.OnConfigurationChanged(system.Resources.Configuration);
                    return null;
                case "pause":
                    activity.PerformPause();
                    return null;
                case "resume":
                    activity.PerformResume();
                    return null;
                case "restrict":
                    var restrictions = (RestrictionsManager)system.GetSystemService(Context.RestrictionsService);
                    restrictions.ApplicationRestrictions.PutString(arg ?? "", rest);
                    system.SendBroadcast(new Intent(Intent.ActionApplicationRestrictionsChanged));
                    return null;
                case "tap":
                case "type":
                case "pick":
                case "date":
                    if (!int.TryParse(arg, out int n) || n < 1 || n > targets.Count)
                    {
                        return "No view numbered " + arg + ".";
                    }
                    return targets[n - 1](verb, verb == "tap" ? null : rest);
                default:
                    return "Commands: type N TEXT, tap N, pick N ITEM, date N YYYY-MM-DD, back, night on|off, pause, resume, restrict URL VALUE, quit";
            }
        }

        // The OS shows what a started intent opens, once the app's code that started it has run; the app's activity is stopped behind it until back.
        void Show(Intent intent)
        {
            if (intent.Extras.Get(WebRedirectAuthenticator.Extra) is WebRedirectAuthenticator authenticator)
            {
                browser = new Browser(authenticator, Return);
            }
            else if (intent.Data?.Scheme == "file")
            {
                var file = new FileInfo(intent.Data.Path);
                opened = "Viewer: " + file.Name + " (" + intent.Type + ", " + (file.Exists ? file.Length : 0) + " bytes)";
            }
            else if (intent.Action == Intent.ActionView && intent.Data != null)
            {
                opened = "Browser: " + intent.Data;
            }
            else
            {
                // An intent none of these cases opens is dropped silently, where Android's
                // StartActivity throws ActivityNotFoundException when no activity handles it.
                return;
            }
            activity.PerformPause();
        }

        void Return()
        {
            browser = null;
            opened = null;
            activity.PerformResume();
        }

        void WaitIdle()
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            var queued = DateTime.UtcNow;
            while (DateTime.UtcNow < until && looper.Crash == null)
            {
                Thread.Sleep(25);
                // A web request is handed to the thread pool before it starts, so queued work counts as activity.
                if (ThreadPool.PendingWorkItemCount > 0)
                {
                    queued = DateTime.UtcNow;
                }
                var last = new[] { looper.LastActive, HttpWatch.LastDone, queued }.Max();
                if (looper.IsIdle && HttpWatch.InFlight == 0 && DateTime.UtcNow - last >= Quiet)
                {
                    return;
                }
            }
        }

        public void Quit()
        {
            looper.Quit();
            Xamarin.Forms.Application.ClearCurrent();
            running = null;
        }

        // Counts the app's web requests in flight, so the phone is not called idle while one is pending.
        class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            static int started;
            public static int InFlight;
            public static DateTime LastDone;

            public static void Start()
            {
                if (Interlocked.Exchange(ref started, 1) == 0)
                {
                    DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
                }
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
                }
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key.EndsWith(".Start"))
                {
                    Interlocked.Increment(ref InFlight);
                }
                else if (e.Key.EndsWith(".Stop"))
                {
                    LastDone = DateTime.UtcNow;
                    Interlocked.Decrement(ref InFlight);
                }
            }

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
