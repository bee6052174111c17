// Stands in for Xamarin.Forms' platform services on a phone (what Forms.Init installs): the UI thread, timers, sizes, assemblies, the screen and the system styles.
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
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    internal sealed class HostPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        readonly UiThread ui;
        readonly HashSet<Timer> timers = new HashSet<Timer>();

        public HostPlatformServices(UiThread ui)
        {
            this.ui = ui;
        }

        /// <summary>"GTK", Xamarin.Forms' name for the Linux desktop.</summary>
        public string RuntimePlatform => Device.GTK;

        public bool IsInvokeRequired => !ui.IsCurrent;

        /// <summary>
        /// Always Light in this stub, whereas the Android services follow the device's night-mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public Ticker CreateTicker() => new HostTicker(ui);

        /// <summary>
        /// The Android services return only the current AppDomain's assemblies; this also adds
        /// those given to Host.Init and the assemblies they reference.
        /// </summary>
        public Assembly[] GetAssemblies() => Host.AllAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// useOldSizes is ignored in this stub, so each NamedSize maps to one fixed value; on
        /// Android it picks between two sets of sizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Body: return 14;
                case NamedSize.Header: return 14;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        // Files, and the loopback service; nothing else is reached from here.
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            if (uri.IsFile)
                return File.OpenRead(uri.LocalPath);
            if (!uri.IsLoopback)
                return null;
            HttpResponseMessage response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        /// <summary>
        /// Throws in this stub, where the Android services return the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("The host stand-in has no isolated storage.");

        /// <summary>
        /// Only recorded here; on Android the uri is opened by starting an activity.
        /// </summary>
        public void OpenUriAction(Uri uri) => Host.RecordOpenedUri(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Post(__ =>
            {
                bool again = callback();
                lock (timers)
                {
                    if (again && timers.Contains(timer))
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                        return;
                    }
                    timers.Remove(timer);
                }
                timer.Dispose();
            }, null));
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Host.QuitRequested = true;

        // No renderer measures here: every native view is at most 100 x 20.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width = double.IsInfinity(widthConstraint) ? 100 : Math.Min(widthConstraint, 100);
            double height = double.IsInfinity(heightConstraint) ? 20 : Math.Min(heightConstraint, 20);
            return new SizeRequest(new Size(width, height));
        }
    }

    /// <summary>Animation frames every 16 ms, run on the UI thread.</summary>
    internal sealed class HostTicker : Ticker
    {
        readonly UiThread ui;
        Timer timer;

        public HostTicker(UiThread ui)
        {
            this.ui = ui;
        }

        protected override void EnableTimer()
        {
            timer = new Timer(_ => ui.Post(__ => SendSignals(-1), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>A phone screen of 1080 x 2400 pixels at density 3.</summary>
    internal sealed class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes in this stub; Android's DeviceInfo takes them from the display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2400);

        public override Size ScaledScreenSize => new Size(360, 800);

        public override double ScalingFactor => 3;
    }

    /// <summary>The platform's system styles (Device.Styles keys).</summary>
    internal sealed class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(24),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                [Device.Styles.BodyStyleKey] = LabelStyle(14),
                [Device.Styles.CaptionStyleKey] = LabelStyle(12),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
            };
        }

        static Style LabelStyle(double fontSize) =>
            new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
    }
}
