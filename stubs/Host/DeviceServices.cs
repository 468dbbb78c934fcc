// Stand-in for the phone (the device), part of the test host: the device services MAUI Essentials asks the platform for.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace RenriRen.Host;

/// <summary>Installs the device's services through MAUI's own internal SetCurrent/SetDefault hooks.</summary>
public static class DeviceServices
{
    /// <summary>Addresses given to the browser or the launcher, oldest first.</summary>
    public static ConcurrentQueue<string> OpenedUrls { get; } = new();
    public static string DataDir { get; private set; }

    public static void Install(string dataDir)
    {
        DataDir = Directory.CreateDirectory(dataDir).FullName;
        var loop = UiLoop.Main;
        HttpInFlight.Listen();
        var dispatcher = new UiDispatcher(loop);
        DispatcherProvider.SetCurrent(dispatcher);

        Hook(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => loop.IsUiThread), (Action<Action>)loop.Post);
        Hook(typeof(Preferences), "SetDefault", new JsonPreferences(Path.Combine(DataDir, "preferences.json")));
        // A phone's secure storage encrypts its values, but this one keeps them as plain JSON text
        // in the data folder and rewrites the whole file on each change.
        Hook(typeof(SecureStorage), "SetDefault", new JsonSecureStorage(Path.Combine(DataDir, "securestorage.json")));
        Hook(typeof(FileSystem), "SetCurrent", new HostFileSystem(DataDir));
        Hook(typeof(Connectivity), "SetCurrent", new UpConnectivity());
        Hook(typeof(DeviceInfo), "SetCurrent", new AndroidDeviceInfo());
        Hook(typeof(AppInfo), "SetCurrent", new HostAppInfo());
        Hook(typeof(Browser), "SetDefault", new PrintingBrowser());
        Hook(typeof(Launcher), "SetDefault", new PrintingLauncher());
        Hook(typeof(MediaPicker), "SetDefault", new TypedPathMediaPicker());
        DevicePhotos.Install();
        Hook(typeof(VersionTracking), "SetDefault", new HostVersionTracking());
    }

    static void Hook(Type type, string method, params object[] args) =>
        (type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            ?? throw new MissingMethodException(type.FullName, method)).Invoke(null, args);

    internal static void Opened(string what, string url)
    {
        OpenedUrls.Enqueue(url);
        Screen.Print($"[{what}] {url}");
    }

    sealed class JsonPreferences(string file) : IPreferences
    {
        readonly Dictionary<string, Dictionary<string, string>> data = Load<Dictionary<string, Dictionary<string, string>>>(file);

        Dictionary<string, string> Shared(string name)
        {
            if (!data.TryGetValue(name ?? "", out var d)) data[name ?? ""] = d = new();
            return d;
        }

        public bool ContainsKey(string key, string sharedName = null) { lock (data) return Shared(sharedName).ContainsKey(key); }
        public void Remove(string key, string sharedName = null) { lock (data) { Shared(sharedName).Remove(key); Save(file, data); } }
        public void Clear(string sharedName = null) { lock (data) { Shared(sharedName).Clear(); Save(file, data); } }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (data)
            {
                if (value == null) Shared(sharedName).Remove(key);
                else Shared(sharedName)[key] = value switch
                {
                    DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                    DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => value.ToString()
                };
                Save(file, data);
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            string s;
            lock (data) if (!Shared(sharedName).TryGetValue(key, out s)) return defaultValue;
            object v = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture))
                : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(s, CultureInfo.InvariantCulture)
                : Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
            return (T)v;
        }
    }

    sealed class JsonSecureStorage(string file) : ISecureStorage
    {
        readonly Dictionary<string, string> data = Load<Dictionary<string, string>>(file);
        public Task<string> GetAsync(string key) { lock (data) return Task.FromResult(data.GetValueOrDefault(key)); }
        public Task SetAsync(string key, string value) { lock (data) { data[key] = value; Save(file, data); } return Task.CompletedTask; }
        public bool Remove(string key) { lock (data) { var r = data.Remove(key); Save(file, data); return r; } }
        public void RemoveAll() { lock (data) { data.Clear(); Save(file, data); } }
    }

    static T Load<T>(string file) where T : new() =>
        File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file)) ?? new T() : new T();

    static void Save(string file, object data) => File.WriteAllText(file, JsonSerializer.Serialize(data));

    sealed class HostFileSystem(string dataDir) : IFileSystem
    {
        public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataDir, "appdata")).FullName;
        public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataDir, "cache")).FullName;
        /// <summary>
        /// Package files are read from the host program's own folder, where a phone would read them
        /// from the installed app package.
        /// </summary>
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    sealed class UpConnectivity : IConnectivity
    {
        /// <summary>
        /// It is always online over Wi-Fi, and ConnectivityChanged drops its handlers, so the app
        /// never sees a change of network as it would on a phone.
        /// </summary>
        public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    sealed class AndroidDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// These are the fixed values of a virtual Android 14 phone, not those of the machine,
        /// except Name.
        /// </summary>
        public string Model => "Host";
        public string Manufacturer => "RenriRen test host";
        public string Name => Environment.MachineName;
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class HostAppInfo : IAppInfo
    {
        public string PackageName => "com.pellavan.pelsania";
        public string Name => "RenriRen";
        public string VersionString => "1.0";
        public Version Version => new(1, 0);
        public string BuildString => "1";
        /// <summary>
        /// This does nothing, where a phone opens the app's settings page; the theme here is always
        /// Light.
        /// </summary>
        public void ShowSettingsUI() { }
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class PrintingBrowser : IBrowser
    {
        /// <summary>
        /// No browser opens: the address is queued and printed, and success is reported.
        /// </summary>
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { Opened("browser", uri.ToString()); return Task.FromResult(true); }
    }

    sealed class PrintingLauncher : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) { Opened("browser", uri.ToString()); return Task.FromResult(true); }
        public Task<bool> OpenAsync(OpenFileRequest request) { Opened("browser", request.File.FullPath); return Task.FromResult(true); }
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    /// <summary>Picking or taking a photo asks, on the screen, for the path of a file.</summary>
    sealed class TypedPathMediaPicker : IMediaPicker
    {
        public bool IsCaptureSupported => true;
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Ask("photo");
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Ask("photo");
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Ask("video");
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Ask("video");
        /// <summary>
        /// These ask once and give at most one file, where a phone's picker can return several.
        /// </summary>
        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => await Ask("photo") is { } f ? [f] : [];
        public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => await Ask("video") is { } f ? [f] : [];

        static async Task<FileResult> Ask(string what)
        {
            var path = await Dialogs.Prompt($"Pick a {what}", $"Type the path of a {what} file", "OK", "Cancel", "file path");
            // A blank, cancelled or missing path gives null, as a phone's picker does when the
            // user cancels.
            return !string.IsNullOrWhiteSpace(path) && File.Exists(path.Trim()) ? new FileResult(Path.GetFullPath(path.Trim())) : null;
        }
    }

    /// <summary>Version history kept in the preferences, as MAUI's own does.</summary>
    sealed class HostVersionTracking : IVersionTracking
    {
        const string Key = "VersionTracking.Versions", BuildKey = "VersionTracking.Builds";
        List<string> versions, builds;
        bool firstEver;

        public void Track()
        {
            if (versions != null) return;
            firstEver = !Preferences.ContainsKey(Key);
            versions = (Preferences.Get(Key, "") ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
            builds = (Preferences.Get(BuildKey, "") ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
            IsFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
            IsFirstLaunchForCurrentBuild = !builds.Contains(CurrentBuild);
            if (IsFirstLaunchForCurrentVersion) versions.Add(CurrentVersion);
            if (IsFirstLaunchForCurrentBuild) builds.Add(CurrentBuild);
            Preferences.Set(Key, string.Join('|', versions));
            Preferences.Set(BuildKey, string.Join('|', builds));
        }

        List<string> V { get { Track(); return versions; } }
        List<string> B { get { Track(); return builds; } }
        public bool IsFirstLaunchEver { get { Track(); return firstEver; } }
        public bool IsFirstLaunchForCurrentVersion { get; private set; }
        public bool IsFirstLaunchForCurrentBuild { get; private set; }
        public string CurrentVersion => AppInfo.VersionString;
        public string CurrentBuild => AppInfo.BuildString;
        public string PreviousVersion => V.Count > 1 ? V[^2] : null;
        public string PreviousBuild => B.Count > 1 ? B[^2] : null;
        public string FirstInstalledVersion => V.FirstOrDefault();
        public string FirstInstalledBuild => B.FirstOrDefault();
        public IReadOnlyList<string> VersionHistory => V;
        public IReadOnlyList<string> BuildHistory => B;
        public bool IsFirstLaunchForVersion(string version) => CurrentVersion == version && IsFirstLaunchForCurrentVersion;
        public bool IsFirstLaunchForBuild(string build) => CurrentBuild == build && IsFirstLaunchForCurrentBuild;
    }
}
