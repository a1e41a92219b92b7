// Stand-in for Microsoft.Maui Essentials (ApplicationModel, Devices, Storage, Networking): a plain device. Preferences
// and SecureStorage live in memory, MainThread runs the action at once, app files come from the app's output folder.
using System.Collections.Concurrent;
using Maui.Stubs.Host;

namespace Microsoft.Maui.ApplicationModel
{
    public enum AppTheme { Unspecified, Light, Dark }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted, Limited }

    public static class MainThread
    {
        public static bool IsMainThread => true;

        // One main thread: what runs on it never runs at once (a hub callback and a command may both post work).
        static readonly object Gate = new();

        public static void BeginInvokeOnMainThread(Action action) { lock (Gate) action(); }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            try { lock (Gate) action(); return Task.CompletedTask; }
            catch (Exception e) { return Task.FromException(e); }
        }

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

    /// <summary>Preferences kept in memory for the life of the process.</summary>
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
            readonly ConcurrentDictionary<string, object> _values = new();

            public T Get<T>(string key, T defaultValue, string? sharedName = null) => _values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

            public void Set<T>(string key, T value, string? sharedName = null)
            {
                if (value is null) _values.TryRemove(key, out _);
                else _values[key] = value;
            }

            public void Clear(string? sharedName = null) => _values.Clear();
        }
    }

    /// <summary>Secure storage kept in memory for the life of the process.</summary>
    public static class SecureStorage
    {
        static readonly ConcurrentDictionary<string, string> Values = new();

        public static Task<string?> GetAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var v) ? v : null);
        public static Task SetAsync(string key, string value) { Values[key] = value; return Task.CompletedTask; }
        public static bool Remove(string key) => Values.TryRemove(key, out _);
        public static void RemoveAll() => Values.Clear();
    }

    public static class FileSystem
    {
        /// <summary>Opens a file the app ships (its Resources/Raw assets), from the app's output folder.</summary>
        public static Task<Stream> OpenAppPackageFileAsync(string filename)
            => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    }
}
