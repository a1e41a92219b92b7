/*
 * Wraps the sled behind the Sled alias. Connect subscribes OnCodeRead to Sled.SledRead, and each
 * code read is logged and sent through the messenger as a CodeScannedMessage. Disconnect removes
 * that handler. Each state change is logged, stored in CurrentState and then passed to
 * ConnectionStatusChanged.
 */
using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Scanner.MobileApp.Model.Messaging;
using renvaZa.Scanner.MobileApp.Services;
// The sled's SDK is not served: the sled is the device stand-in of stubs/Maui
using Sled = Maui.Stubs.Host.Host;

namespace renvaZa.Scanner.MobileApp.Devices.Implementations;

/// <summary>
/// The Quantum scanner sled: its connection state, and each code it reads sent as a CodeScannedMessage
/// </summary>
public class QuantumScanner(IMessenger messenger, ILogService logService) : IQuantumScanner
{
    private readonly IMessenger _messenger = messenger.NotNull(nameof(messenger));
    private readonly ILogService _logService = logService.NotNull(nameof(logService));

    public bool IsSupported => Sled.SledAttached;

    public bool IsConnected => CurrentState == QuantumScannerConnectionStates.Connected;

    public QuantumScannerConnectionStates CurrentState { get; private set; }

    public Action<QuantumScannerConnectionStates> ConnectionStatusChanged { get; set; }

    public void Connect()
    {
        // When no sled is attached, or the scanner is already connected, nothing happens, so the
        // handler is never added twice.
        if (!IsSupported || IsConnected)
        {
            return;
        }

        // Within one call, listeners see Connecting and then Connected, because subscribing to
        // SledRead is synchronous.
        SetState(QuantumScannerConnectionStates.Connecting);
        Sled.SledRead += OnCodeRead;
        SetState(QuantumScannerConnectionStates.Connected);
    }

    public void Disconnect()
    {
        if (!IsConnected)
        {
            return;
        }

        // Once the handler is removed, Sled(code) finds no listener and returns false.
        Sled.SledRead -= OnCodeRead;
        SetState(QuantumScannerConnectionStates.Disconnected);
    }

    private void OnCodeRead(string code)
    {
        _logService.Information("Quantum scanner code read {code}", code);
        _messenger.Send(new CodeScannedMessage(code));
    }

    /// <summary>
    /// CurrentState is set before the callback runs, so a handler that reads IsConnected sees the
    /// new state.
    /// </summary>
    private void SetState(QuantumScannerConnectionStates state)
    {
        _logService.Information("Quantum scanner {state}", state);
        CurrentState = state;
        ConnectionStatusChanged?.Invoke(state);
    }
}
