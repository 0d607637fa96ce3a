// Stand-in for the Android platform that hosts the app (what MainActivity and Xamarin.Forms'
// Android platform do on a phone): Forms' platform services on one UI thread, the platform side of
// the app's interfaces, and what renderers do for each page shown. It does the host's part and no
// more; the app's own code does the rest.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dalvato;
using Dalvato.Database;
using Dalvato.View.interfaces;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DalvatoHost
{
    /// <summary>
    /// The one UI thread: runs posted work in order, and after the queue empties runs Idle (the
    /// renderers' pass).
    /// </summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        long lastBusy = DateTime.UtcNow.Ticks;

        public event Action Idle;
        public event Action<Exception> Error;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback callback, object state)
        {
            Interlocked.Exchange(ref lastBusy, DateTime.UtcNow.Ticks);
            if (!queue.IsAddingCompleted) queue.Add((callback, state));
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (IsCurrent) callback(state);
            else Invoke(() => callback(state)).Wait();
        }

        public Task<T> Invoke<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            return done.Task;
        }

        public Task Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>
        /// Waits, off the UI thread, until no work has come for the quiet time (or max has passed).
        /// </summary>
        public void Settle(int quietMs = 300, int maxMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMs);
            while (DateTime.UtcNow < end &&
                   (queue.Count > 0 || DateTime.UtcNow.Ticks - Interlocked.Read(ref lastBusy) < quietMs * TimeSpan.TicksPerMillisecond))
            {
                Thread.Sleep(20);
            }
        }

        public void Stop() => queue.CompleteAdding();

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                try { callback(state); }
                catch (Exception e) { Error?.Invoke(e); }
                Interlocked.Exchange(ref lastBusy, DateTime.UtcNow.Ticks);
                if (queue.Count == 0)
                {
                    try { Idle?.Invoke(); }
                    catch (Exception e) { Error?.Invoke(e); }
                }
            }
        }
    }

    /// <summary>
    /// Starts the app as MainActivity does and hosts it: its data folder holds the SQLite file,
    /// Application.Properties, preferences and downloads.
    /// </summary>
    public sealed class Host : IDisposable
    {
        public static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(object), typeof(Host), null);

        static readonly PropertyInfo isPlatformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        public const double Width = 360, Height = 640;

        public UiThread Ui { get; } = new UiThread();
        public string DataFolder { get; }
        public Screen Screen { get; }
        public App App { get; private set; }

        /// <summary>Addresses handed to the system (Device.OpenUri), in order.</summary>
        public List<string> OpenedUris { get; } = new List<string>();
        public List<Exception> Errors { get; } = new List<Exception>();
        public bool Quitting { get; private set; }

        public Action<string> Log { get; set; } = _ => { };

        public Host(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Screen = new Screen(this);
            Ui.Error += e => { Errors.Add(e); Log("error: " + e.GetBaseException().Message); };
            Ui.Idle += Screen.Sync;
        }

        /// <summary>
        /// What MainActivity does: the platform, the app's platform services, then new App().
        /// </summary>
        public Host Start()
        {
            Ui.Invoke(() =>
            {
                Xamarin.Essentials.Preferences.StorageFolder = DataFolder;
                Plugin.DownloadManager.CrossDownloadManager.DownloadFolder = Path.Combine(DataFolder, "downloads");
                Device.PlatformServices = new PlatformServices(this);
                Device.Info = new HostDeviceInfo();
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore(Path.Combine(DataFolder, "properties.json")));
                DependencyService.RegisterSingleton<DatabaseConnection>(new HostDatabase(Path.Combine(DataFolder, "dalvato.db3")));
                DependencyService.RegisterSingleton<IRendererResolver>(new RendererResolver());
                DependencyService.RegisterSingleton<IBaseUrl>(new BaseUrl(Path.Combine(DataFolder, "assets")));
                Screen.Subscribe();
                App = new App();
                App.SendStart();
            }).Wait();
            return this;
        }

        /// <summary>
        /// What a renderer does when it is created for an element.
        /// </summary>
        internal static void Attach(Element element)
        {
            // Unlike an Android renderer, no native view is made here: the element is only marked
            // as rendered and platform-enabled, so nothing is drawn or measured natively.
            if (element.GetValue(RendererProperty) != null) return;
            if (element is VisualElement visual) isPlatformEnabled.SetValue(visual, true);
            element.SetValue(RendererProperty, new object());
        }

        internal void OpenUri(Uri uri)
        {
            OpenedUris.Add(uri.ToString());
            Log("open: " + uri);
        }

        /// <summary>
        /// Leaves as Android does: the app goes to sleep, which saves Application.Properties.
        /// </summary>
        public void Dispose()
        {
            if (Quitting) return;
            Quitting = true;
            try
            {
                Ui.Invoke(() =>
                {
                    // The popup stack is the process's own: a new start begins without popups.
                    while (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) _ = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    App?.SendSleep();
                }).Wait(5000);
                Ui.Settle(100, 2000);
            }
            finally
            {
                Ui.Stop();
            }
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            readonly Host host;

            public PlatformServices(Host host) => this.host = host;

            public bool IsInvokeRequired => !host.Ui.IsCurrent;
            /// <summary>
            /// In this stub the theme is always Light, whereas on Android it reports Dark when the
            /// system's night mode is on.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => host.Ui.Post(_ => action(), null);
            public Ticker CreateTicker() => new HostTicker(host.Ui);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create()) return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: case NamedSize.Caption: return 12;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            /// <summary>
            /// In this stub every name gives Color.Default, unlike Android, which maps its named
            /// platform colors to system colors.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(Path.Combine(host.DataFolder, "isolated"));
            /// <summary>
            /// The address is only recorded here, whereas Android hands it to another app to open.
            /// </summary>
            public void OpenUriAction(Uri uri) => host.OpenUri(uri);
            public void QuitApplication() => host.Quitting = true;

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => host.Ui.Post(__ =>
                {
                    if (!host.Quitting && !callback()) timer.Dispose();
                }, null), null, interval, interval);
            }

            /// <summary>
            /// A text takes 7 units a character at 17 a line; anything else 40 by 40.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
                if (text == null) return new SizeRequest(new Size(Math.Min(40, widthConstraint), Math.Min(40, heightConstraint)));
                double width = Math.Max(1, text.Length * 7);
                double lines = Math.Ceiling(width / Math.Min(width, widthConstraint));
                return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * 17));
            }
        }

        /// <summary>
        /// Animations end at once (the system has them off); timers still tick on the UI thread.
        /// </summary>
        sealed class HostTicker : Ticker
        {
            readonly UiThread ui;
            Timer timer;

            public HostTicker(UiThread ui) => this.ui = ui;

            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => ui.Post(__ => SendSignals(), null), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        sealed class HostDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// In this stub the screen is a fixed 360 by 640 at scale 1, whereas Android reports
            /// the device's real size and density.
            /// </summary>
            public override Size PixelScreenSize => new Size(Width, Height);
            public override Size ScaledScreenSize => new Size(Width, Height);
            public override double ScalingFactor => 1;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// The dictionary is empty, so the Device.Styles keys resolve to no style here, whereas
            /// Android supplies those styles from its text appearances.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Application.Properties in a JSON file. Loading runs off the UI thread, since Forms reads
        /// its result with .Result there.
        /// </summary>
        sealed class PropertiesStore : IDeserializer
        {
            readonly string path;

            public PropertiesStore(string path) => this.path = path;

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                // Newtonsoft reads whole numbers back as long and objects as JObject, so a value
                // can come back with another type than the one saved; Android's own store keeps
                // the saved type.
                return Task.Run<IDictionary<string, object>>(() => System.IO.File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(path))
                    : new Dictionary<string, object>());
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                System.IO.File.WriteAllText(path, JsonConvert.SerializeObject(properties));
                return Task.CompletedTask;
            }
        }

        sealed class HostDatabase : DatabaseConnection
        {
            readonly string path;

            public HostDatabase(string path) => this.path = path;

            public SQLiteConnection DbConnection() => new SQLiteConnection(path);
        }

        sealed class RendererResolver : IRendererResolver
        {
            public bool HasRenderer(VisualElement element) => element.GetValue(RendererProperty) != null;
        }

        sealed class BaseUrl : IBaseUrl
        {
            readonly string folder;

            public BaseUrl(string folder) => this.folder = folder;

            public string Get() => new Uri(folder + Path.DirectorySeparatorChar).AbsoluteUri;
        }

        /// <summary>
        /// The app's own storage (Forms caches images from addresses here).
        /// </summary>
        sealed class FolderStore : IIsolatedStorageFile
        {
            readonly string root;

            public FolderStore(string root)
            {
                this.root = root;
                Directory.CreateDirectory(root);
            }

            string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(System.IO.File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
