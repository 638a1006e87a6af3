// Stand-in for Xamarin.Forms' Android platform (Forms.Init): it puts in place the platform
// services that the shared code needs to run as on a phone: the main thread, timers that end with
// their launch's process, the app's assemblies, named font sizes, and Application.Properties saved
// to a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        private static bool initialized;

        /// <summary>
        /// The folder of the saved Application.Properties: the environment variable ANDROID_DATA,
        /// else a folder named after the app in the user's local data.
        /// </summary>
        internal static string DataFolder { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            DataFolder = Environment.GetEnvironmentVariable("ANDROID_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), activity.GetType().Assembly.GetName().Name);
            if (initialized)
                return;
            initialized = true;

            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        private class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes of a 1080 by 1920 phone at scale 3, where Xamarin.Forms reads them from
            /// the device's display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // Empty, so no system styles such as Device.Styles.BodyStyle are found, unlike
                // Xamarin.Forms' Android provider, which fills them from the platform.
                return new ResourceDictionary();
            }
        }

        /// <summary>
        /// Application.Properties in one file, with the types of their values kept.
        /// </summary>
        private class Deserializer : IDeserializer
        {
            private static string FilePath => Path.Combine(DataFolder, "PropertyStore.forms");
            private static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!File.Exists(FilePath))
                    return Task.FromResult<IDictionary<string, object>>(null);
                using (var stream = File.OpenRead(FilePath))
                    return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                Directory.CreateDirectory(DataFolder);
                using (var stream = File.Create(FilePath))
                    serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// The app's own files (UriImageSource keeps its cache there), in the data folder.
        /// </summary>
        private class AppStorage : IIsolatedStorageFile
        {
            private static string Full(string path) => Path.Combine(DataFolder, path);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }

        private class MainThreadTicker : Ticker
        {
            private Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => Host.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Host.IsMainThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light here; on Android it follows the device's night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action)
            {
                Host.Post(action);
            }

            /// <summary>
            /// Each tick runs on the main thread; the timer goes on while the callback gives true
            /// and no later launch has replaced the process that started it.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                var launch = Host.Launches;
                Timer timer = null;
                timer = new Timer(_ => Host.Post(() =>
                {
                    if (launch == Host.Launches && callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }), null, interval, Timeout.InfiniteTimeSpan);
            }

            public Ticker CreateTicker()
            {
                return new MainThreadTicker();
            }

            /// <summary>
            /// The assemblies that can hold renderers, dependencies and XAML: those that use
            /// Xamarin.Forms.
            /// </summary>
            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && (a == typeof(Page).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "Xamarin.Forms.Core")))
                    .ToArray();
            }

            /// <summary>
            /// Android's sizes in sp.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                // Every name gives Color.Default here, while Android's platform looks up its named
                // system colours.
                return Color.Default;
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            /// <summary>
            /// Images are a renderer's to fetch, and nothing renders here: no network is used.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                return Task.FromResult<Stream>(Stream.Null);
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                return new AppStorage();
            }

            public void OpenUriAction(Uri uri)
            {
                // Only prints the address; on Android it starts an activity that opens it.
                Console.WriteLine($"[open] {uri}");
            }

            public void QuitApplication()
            {
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Every view measures 100 by 40 whatever its content and constraints; Android
                // measures the native view.
                return new SizeRequest(new Size(100, 40));
            }
        }
    }
}
