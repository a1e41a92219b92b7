// Stand-in for Microsoft.Maui Essentials (ApplicationModel, Devices, Storage, Networking): a plain device. Preferences
// and SecureStorage are kept in a file each in the app's home folder and survive a restart, MainThread runs the action
// at once, app files come from the app's output folder.
using System.Text.Json;
using Maui.Stubs.Host;

namespace Microsoft.Maui.ApplicationModel
{
    public enum AppTheme { Unspecified, Light, Dark }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted, Limited }

    public static class MainThread
    {
        /// <summary>
        /// Always true here, whatever thread asks; MAUI reports whether the caller is on the UI
        /// thread.
        /// </summary>
        public static bool IsMainThread => true;

        // One main thread: what runs on it never runs at once (a hub callback and a command may both post work).
        static readonly object Gate = new();

        /// <summary>
        /// Runs the action at once on the calling thread under the gate; MAUI queues it to the UI
        /// thread when called from another thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) { lock (Gate) action(); }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            try { lock (Gate) action(); return Task.CompletedTask; }
            catch (Exception e) { return Task.FromException(e); }
        }

        /// <summary>
        /// Runs the function on the calling thread and, unlike the two overloads above, without
        /// taking the gate.
        /// </summary>
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => funcTask();
    }

    public interface IAppInfo
    {
        string VersionString { get; }
        string BuildString { get; }
        AppTheme RequestedTheme { get; }
    }

    public static class AppInfo
    {
        public static IAppInfo Current { get; } = new Info();

        sealed class Info : IAppInfo
        {
            Version Version => Microsoft.Maui.Controls.Application.Current?.GetType().Assembly.GetName().Version ?? new Version(1, 0, 0, 0);
            public string VersionString => Version.ToString(3);
            public string BuildString => Version.Revision.ToString();
            /// <summary>
            /// Fixed at Light, whatever the system theme; the build string here is the revision of
            /// the app assembly's version, not the platform's build number.
            /// </summary>
            public AppTheme RequestedTheme => AppTheme.Light;
        }
    }

    /// <summary>Every permission is granted, as on a device where the user allowed it.</summary>
    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Camera : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public static class PhoneDialer
    {
        /// <summary>
        /// Writes the number to the host's output instead of opening a dialer.
        /// </summary>
        public static void Open(string number) => Host.Output($"[phone] dialing {number}");
    }
}

namespace Microsoft.Maui.Devices
{
    public enum DeviceType { Unknown, Physical, Virtual }

    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new("Android");
        public static DevicePlatform iOS { get; } = new("iOS");
        public override string ToString() => Name;
    }

    public interface IDeviceInfo
    {
        string Name { get; }
        DevicePlatform Platform { get; }
        DeviceType DeviceType { get; }
    }

    public static class DeviceInfo
    {
        public static IDeviceInfo Current { get; } = new Info();

        sealed class Info : IDeviceInfo
        {
            public string Name => Environment.MachineName;
            /// <summary>
            /// Always Android and a physical device, named after this machine.
            /// </summary>
            public DevicePlatform Platform => DevicePlatform.Android;
            public DeviceType DeviceType => DeviceType.Physical;
        }
    }

    public interface IVibration
    {
        bool IsSupported { get; }
        void Vibrate(TimeSpan duration);
    }

    public static class Vibration
    {
        public static IVibration Default { get; } = new Device();

        sealed class Device : IVibration
        {
            public bool IsSupported => true;
            /// <summary>
            /// Reports support but does nothing.
            /// </summary>
            public void Vibrate(TimeSpan duration) { }
        }
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
        IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        public static IConnectivity Current { get; } = new Network();

        sealed class Network : IConnectivity
        {
            /// <summary>
            /// Always Internet over WiFi, whatever this machine's network.
            /// </summary>
            public NetworkAccess NetworkAccess => NetworkAccess.Internet;
            public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
        }
    }
}

namespace Microsoft.Maui.Storage
{
    public interface IPreferences
    {
        T Get<T>(string key, T defaultValue, string? sharedName = null);
        void Set<T>(string key, T value, string? sharedName = null);
        void Clear(string? sharedName = null);
    }

    /// <summary>Preferences kept in the app's home folder (preferences.json).</summary>
    public static class Preferences
    {
        public static IPreferences Default { get; } = new Store();

        public static string? Get(string key, string? defaultValue) => Default.Get(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Default.Get(key, defaultValue);
        public static int Get(string key, int defaultValue) => Default.Get(key, defaultValue);
        public static void Set(string key, string? value) => Default.Set(key, value);
        public static void Set(string key, bool value) => Default.Set(key, value);
        public static void Set(string key, int value) => Default.Set(key, value);

        sealed class Store : IPreferences
        {
            readonly KeptValues _values = new("preferences.json");

            /// <summary>
            /// sharedName is ignored: every name reads and writes the same file, where MAUI keeps a
            /// separate container per name.
            /// </summary>
            public T Get<T>(string key, T defaultValue, string? sharedName = null) => _values.Get(key, defaultValue);
            public void Set<T>(string key, T value, string? sharedName = null) => _values.Set(key, value);
            public void Clear(string? sharedName = null) => _values.Clear();
        }
    }

    /// <summary>Secure storage kept in the app's home folder (securestorage.json).</summary>
    public static class SecureStorage
    {
        /// <summary>
        /// Values sit as plain JSON text in the home folder, not in the platform's key store as in
        /// MAUI.
        /// </summary>
        static readonly KeptValues Values = new("securestorage.json");

        public static Task<string?> GetAsync(string key) => Task.FromResult(Values.Get<string?>(key, null));
        public static Task SetAsync(string key, string value) { Values.Set(key, value); return Task.CompletedTask; }
        public static bool Remove(string key) => Values.Remove(key);
        public static void RemoveAll() => Values.Clear();
    }

    /// <summary>Values the app keeps on the device: a JSON file in its home folder, read at first use and written at each
    /// change. They come back as the string, bool or int they were set as.</summary>
    sealed class KeptValues(string fileName)
    {
        readonly string _path = Path.Combine(Microsoft.Maui.Hosting.MauiApp.Home, fileName);
        Dictionary<string, object>? _values;

        Dictionary<string, object> Values => _values ??= File.Exists(_path)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_path))!.ToDictionary(p => p.Key, p => Read(p.Value))
            : [];

        static object Read(JsonElement value) => value.ValueKind switch
        {
            JsonValueKind.True or JsonValueKind.False => value.GetBoolean(),
            JsonValueKind.Number => value.GetInt32(),
            _ => value.GetString()!,
        };

        public T Get<T>(string key, T defaultValue)
        {
            lock (this) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        /// <summary>Sets the value, or removes it when null.</summary>
        public void Set(string key, object? value)
        {
            lock (this)
            {
                if (value is null) Values.Remove(key);
                else Values[key] = value;
                Save();
            }
        }

        public bool Remove(string key)
        {
            lock (this)
            {
                var removed = Values.Remove(key);
                Save();
                return removed;
            }
        }

        public void Clear()
        {
            lock (this) { Values.Clear(); Save(); }
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.WriteAllText(_path, JsonSerializer.Serialize(Values));
        }
    }

    public static class FileSystem
    {
        /// <summary>Opens a file the app ships (its Resources/Raw assets), from the app's output folder.</summary>
        public static Task<Stream> OpenAppPackageFileAsync(string filename)
            => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    }
}
