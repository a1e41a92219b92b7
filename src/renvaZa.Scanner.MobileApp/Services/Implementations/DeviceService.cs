/*
 * Wraps the MAUI device information, connectivity and main-thread APIs behind IDeviceService. The
 * platform and virtual-device checks combine into the camera support flag. Network state is logged
 * once on request rather than watched for changes.
 */
namespace renvaZa.Scanner.MobileApp.Services;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text.Json;

public class DeviceService : IDeviceService
{
    private readonly ILogService _logService;
    private readonly IDeviceInfo _deviceInfo;
    private readonly IConnectivity _connectivity;

    public DeviceService(IDeviceInfo deviceInfo, IConnectivity connectivity, ILogService logService)
    {
        _logService = logService.NotNull();
        _deviceInfo = deviceInfo.NotNull();
        _connectivity = connectivity.NotNull();
    }

    public bool IsVirtualDevice => _deviceInfo.DeviceType == DeviceType.Virtual;

    /// <summary>
    /// False only on an iOS virtual device; every physical device and every non-iOS emulator
    /// reports support.
    /// </summary>
    public bool CameraIsSupported =>
        // Simulateur Xamarin ne supporte pas la camera, meme s'il appel la permission. De la lib camera. Seulement en CI/CD
        GetDevicePlatform() != DevicePlatform.iOS ||
        IsVirtualDevice == false; 

    public Task<string> GetDeviceName()
    {
        try
        {
            // If reading the name throws, the exception is logged and a fixed French label for an
            // unknown device is returned instead of failing.
            return Task.FromResult(_deviceInfo.Name);
        }
        catch (System.Exception ex)
        {
            _logService.Error(ex, ex.Message);
            return Task.FromResult("Appareil inconnu");
        }
    }

    public DevicePlatform GetDevicePlatform()
    {
        return _deviceInfo.Platform;
    }

    public void MonitorNetworkConnection()
    {
        // Logs the current state once; nothing here subscribes to later connectivity changes.
        LogNetworkConnectivity(_connectivity.NetworkAccess, _connectivity.ConnectionProfiles);
    }

    public void InvokeOnMainThread(Action action)
    {
        // Queues the action and returns at once; the async overloads below let callers await its
        // completion.
        MainThread.BeginInvokeOnMainThread(action);
    }

    public Task InvokeOnMainThreadAsync(Action action)
    {
        return MainThread.InvokeOnMainThreadAsync(action);
    }

    public Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> action)
    {
        return MainThread.InvokeOnMainThreadAsync<T>(action);
    }

    private void LogNetworkConnectivity(NetworkAccess access, IEnumerable<ConnectionProfile> profiles)
    {

        var accessType = access switch
        {
            NetworkAccess.Unknown => $"Unknown",
            NetworkAccess.None => nameof(NetworkAccess.None),
            NetworkAccess.Local => nameof(NetworkAccess.Local),
            NetworkAccess.ConstrainedInternet => nameof(NetworkAccess.ConstrainedInternet),
            NetworkAccess.Internet => nameof(NetworkAccess.Internet),
            _ => $"Unknown: {access}"
        };

        // Unrecognised enum values keep their value in the label, and the labels are joined with
        // commas, so WiFi plus Cellular gives "WiFi,Cellular" and no profiles gives an empty
        // string.
        var profileTypes = profiles.Select(p => p switch
        {
            ConnectionProfile.Bluetooth => "Bluetooth",
            ConnectionProfile.Cellular => "Cellular",
            ConnectionProfile.Ethernet => "Ethernet",
            ConnectionProfile.Unknown => "Unknown",
            ConnectionProfile.WiFi => "WiFi",
            _ => $"Unknown {p}"
        });
        var profileTypesJoined = String.Join(",", profileTypes);

        _logService.Information("Network monitor: access: {access} profiles: {profileTypesJoined}", access, profileTypesJoined);
    }
}
