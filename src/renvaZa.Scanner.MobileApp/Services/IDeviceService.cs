/*
 * Declares device queries and main-thread dispatch; the generic InvokeOnMainThreadAsync takes an
 * async function and returns its result, so awaited work on the UI thread can hand back a value.
 */
using Microsoft.Maui.Devices;
using System;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IDeviceService
    {
        Task<string> GetDeviceName();
        Task InvokeOnMainThreadAsync(Action action);
        Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> action);
        void InvokeOnMainThread(Action action);
        void MonitorNetworkConnection();
        bool CameraIsSupported { get; }
        bool IsVirtualDevice { get; }

        DevicePlatform GetDevicePlatform();
    }
}
