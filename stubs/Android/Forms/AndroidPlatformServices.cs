// Stand-in of the Xamarin.Forms Android platform services (Xamarin.Forms.Platform.Android): what Forms.Init installs
// in Device.PlatformServices / Device.Info, with the main thread being the Looper's. No renderer: native sizes are 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient s_http = new HttpClient();

        readonly Handler _handler = new Handler(Looper.MainLooper);

        public bool IsInvokeRequired => !_handler.Looper.IsCurrentThread;

        /// <summary>
        /// The theme is fixed at Light in this stub, while the Xamarin.Forms Android platform reads
        /// it from the device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _handler.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    _handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
            }
            _handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        public Ticker CreateTicker() => new AndroidTicker(_handler);

        /// <summary>The loaded assemblies, with the app's own (and what they reference) loaded by Forms.Init.</summary>
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        // Sizes (dp) of Android's text appearances
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        /// <summary>
        /// This stub throws for isolated storage, while the Xamarin.Forms Android platform returns
        /// a store for the app.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the Android stand-in.");

        /// <summary>
        /// Here the uri is only recorded in Forms.OpenedUris and printed, while the Xamarin.Forms
        /// Android platform starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Forms.OpenedUris.Add(uri);
            Console.WriteLine($"[uri] {uri}");
        }

        public void QuitApplication() => Looper.MainLooper?.Quit();

        /// <summary>
        /// With no renderer, every view measures as zero in this stub, unlike the Android platform,
        /// which asks the view's native control for its size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    /// <summary>Animation ticker driven by the main looper (one signal per 16 ms frame).</summary>
    internal class AndroidTicker : Ticker
    {
        readonly Handler _handler;
        bool _enabled;

        public AndroidTicker(Handler handler)
        {
            _handler = handler;
        }

        protected override void EnableTimer()
        {
            if (_enabled)
                return;
            _enabled = true;
            void Frame()
            {
                if (!_enabled)
                    return;
                SendSignals();
                _handler.PostDelayed(Frame, 16);
            }
            _handler.PostDelayed(Frame, 16);
        }

        protected override void DisableTimer() => _enabled = false;
    }

    /// <summary>A phone's screen (1080x2340 px, 3x density).</summary>
    internal class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Screen size and density are fixed in this stub, while the Android platform reads them
        /// from the device's display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(360, 780);

        public override double ScalingFactor => 3;
    }

    /// <summary>The system styles Device.Styles names, as the Android platform gives them.</summary>
    internal class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            Style TextStyle(double size) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = TextStyle(24),
                [Device.Styles.SubtitleStyleKey] = TextStyle(16),
                [Device.Styles.BodyStyleKey] = TextStyle(16),
                [Device.Styles.CaptionStyleKey] = TextStyle(12),
                [Device.Styles.ListItemTextStyleKey] = TextStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14),
            };
        }
    }
}
