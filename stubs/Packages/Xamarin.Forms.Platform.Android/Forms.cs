// Stand-in for Xamarin.Forms' Android Forms class: Init sets the platform services (main thread, timers, ticker, theme, OpenUri) and registers the app's assemblies.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            int width = activity.Resources.Configuration.SmallestScreenWidthDp;
            Device.SetIdiom(width >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            // Screen size here derives from SmallestScreenWidthDp alone, unlike Xamarin.Forms,
            // which reads the display metrics: the default 360 gives 360 by 640 in portrait, and
            // 700 gives 700 by 1244 in landscape.
            Device.Info = new AndroidDeviceInfo(new Size(width, width * 16 / 9));
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Registrar.RegisterAll(new Type[0]);
        }

        class ResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary here; Xamarin.Forms fills it with the Device.Styles entries.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            public AndroidDeviceInfo(Size size)
            {
                ScaledScreenSize = PixelScreenSize = size;
                CurrentOrientation = size.Width > 600 ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            }

            public override Size PixelScreenSize { get; }
            public override Size ScaledScreenSize { get; }
            /// <summary>
            /// Density is fixed at 1 here, where Xamarin.Forms uses the display's density.
            /// </summary>
            public override double ScalingFactor => 1;
        }

        class AndroidTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                var looper = Looper.MainLooper;
                timer = new Timer(_ => looper.Post(() => SendSignals()), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme =>
                (global::Android.App.Application.Context.Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes ? OSAppTheme.Dark : OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public Ticker CreateTicker() => new AndroidTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Body:
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri)
            {
                Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                var looper = Looper.MainLooper;
                timer = new Timer(_ => looper.Post(() =>
                {
                    if (callback())
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        timer.Dispose();
                    }
                }), null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => throw new NotSupportedException();

            /// <summary>
            /// Every view measures 0 by 0 here, unlike Xamarin.Forms, which measures it through its
            /// renderer.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }
    }
}
