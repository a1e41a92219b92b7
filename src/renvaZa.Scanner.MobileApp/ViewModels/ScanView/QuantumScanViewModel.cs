/*
 * Mirrors the hardware scanner's connection state into IsScannerInitialized for binding. The
 * constructor subscribes to ConnectionStatusChanged and seeds the value from CurrentState, so it
 * is right before the first event arrives. Dispose unsubscribes, so the scanner stops updating the
 * view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Devices;
using renvaZa.Scanner.MobileApp.Services;

namespace renvaZa.Scanner.MobileApp.ViewModels.ScanView;

public partial class QuantumScanViewModel : BaseViewModel<QuantumScanViewModel>, IScanningDeviceViewModel, IDisposable
{
    [ObservableProperty] private bool _connected;
    [ObservableProperty] private bool _isScannerInitialized;

    private readonly IQuantumScanner _quantumScanner;
    private readonly ILogService _logService;

    public QuantumScanViewModel(IQuantumScanner quantumScanner, ILogService logService)
    {
        logService.Information("QuantumScanViewModel constructor");
        _quantumScanner = quantumScanner.NotNull();
        _logService = logService.NotNull();
        quantumScanner.ConnectionStatusChanged += ConnectionStatusChanged;
        // Seeds the value, because the event only reports later changes.
        ConnectionStatusChanged(quantumScanner.CurrentState);
    }

    private void ConnectionStatusChanged(QuantumScannerConnectionStates states)
    {
        // Any state other than Connected sets the property to false.
        IsScannerInitialized = states == QuantumScannerConnectionStates.Connected;
    }

    public void Dispose()
    {
        _logService.Information("QuantumScanViewModel dispose");

        // Removes the handler, so the scanner no longer holds a reference to this instance.
        _quantumScanner.ConnectionStatusChanged -= ConnectionStatusChanged;
    }
}
