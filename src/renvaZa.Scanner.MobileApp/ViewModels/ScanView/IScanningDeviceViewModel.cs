namespace renvaZa.Scanner.MobileApp.ViewModels.ScanView;

/// <summary>
/// View model of a scanning device view (camera, keyboard, Quantum scanner), disposed when the scan page changes device
/// </summary>
public interface IScanningDeviceViewModel : IDisposable
{
}
