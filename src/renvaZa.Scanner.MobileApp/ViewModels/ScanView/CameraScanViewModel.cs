/*
 * Turns camera barcode detections into app-wide scan messages, and builds from user preferences
 * the set of barcode formats the camera reader should look for. BarcodesDetected logs every
 * result, takes the first result's value, stops the attached CameraView from detecting, then
 * broadcasts a CodeScannedMessage through the messenger. CameraView has to be assigned from
 * outside before any detection can be forwarded; while it is null, detections are logged but
 * dropped. Dispose stops detection and disconnects the view's platform handler.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Model.Messaging;
using renvaZa.Scanner.MobileApp.Services;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace renvaZa.Scanner.MobileApp.ViewModels.ScanView;

public partial class CameraScanViewModel : BaseViewModel<CameraScanViewModel>, IScanningDeviceViewModel, IDisposable
{
    private readonly IMessenger _messagingCenter;
    private readonly IPreferencesService _preferenceService;
    private readonly ILogService _logService;

    private bool _disposedValue;

    [ObservableProperty] private bool _isFlashLightOn;

    /// <summary>
    /// Public field set by the owner of the view; BarcodesDetected and Dispose both skip their
    /// camera work while it is null.
    /// </summary>
    public CameraBarcodeReaderView CameraView;

    public CameraScanViewModel(IPreferencesService preferenceService, IMessenger messagingCenter, ILogService logService)
    {
        _messagingCenter = messagingCenter.NotNull();
        _logService = logService.NotNull();
        _preferenceService = preferenceService.NotNull();
    }

    /// <summary>
    /// The attribute generates BarcodesDetectedCommand, which takes the reader's
    /// BarcodeDetectionEventArgs as its parameter.
    /// </summary>
    [RelayCommand]
    private void BarcodesDetected(BarcodeDetectionEventArgs e)
    {
        for (var i = 0; i < e.Results.Length; i++)
        {
            var barcode = e.Results[i];
            _logService.Information("Camera scan barcode {barcode} format {format} index {index}/{length}",barcode.Value,barcode.Format,i+1, e.Results.Length);
        }

        // Only the first result is forwarded; for example, with two codes in one frame both are
        // logged as 1/2 and 2/2, but only the first value is sent.
        var res = e.Results?[0]?.Value;
        if (string.IsNullOrEmpty(res))
        {
            return;
        }

        if (CameraView == null)
        {
            return;
        }
        
        // Detection is switched off before the message goes out, so a code still in front of the
        // camera is not reported again; nothing in this class turns it back on.
        CameraView.IsDetecting = false;

        _messagingCenter.Send(new CodeScannedMessage(res)); 
    }

    protected virtual void Dispose(bool disposing)
    {
        _logService.Information("CameraScanViewModel dispose");
        // The flag makes repeat calls do nothing, although the log line above still runs on every
        // call.
        if (!_disposedValue)
        {
            if (disposing)
            {
                if (CameraView != null)
                {
                    CameraView.IsDetecting = false;
                    // Disconnecting the handler releases the platform camera view behind the
                    // control.
                    CameraView.Handler?.DisconnectHandler();
                }
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Builds a flags value by OR-ing in each format whose enum member name SupportedBarCodes
    /// contains; for example, "QrCode" and "Ean13" give QrCode | Ean13, and a collection with no
    /// known names gives the empty default.
    /// </summary>
    public BarcodeFormat PreferencesToBarcodeFormat()
    {
        var supported = _preferenceService.SupportedBarCodes;
        // default(BarcodeFormat) is zero, so no format is set until the checks below add one.
        var barcodeFormats = default(BarcodeFormat);

        Action<BarcodeFormat,string> addBarcodeFormatIfSupported = (BarcodeFormat barcodeFormat, string code) =>
        {
            if(supported.Contains(code)) barcodeFormats |= barcodeFormat;
        };
        addBarcodeFormatIfSupported(BarcodeFormat.Aztec,nameof(BarcodeFormat.Aztec));
        addBarcodeFormatIfSupported(BarcodeFormat.Codabar,nameof(BarcodeFormat.Codabar));
        addBarcodeFormatIfSupported(BarcodeFormat.Code39,nameof(BarcodeFormat.Code39));
        addBarcodeFormatIfSupported(BarcodeFormat.Code93,nameof(BarcodeFormat.Code93));
        addBarcodeFormatIfSupported(BarcodeFormat.Code128,nameof(BarcodeFormat.Code128));
        addBarcodeFormatIfSupported(BarcodeFormat.DataMatrix,nameof(BarcodeFormat.DataMatrix));
        addBarcodeFormatIfSupported(BarcodeFormat.Ean8,nameof(BarcodeFormat.Ean8));
        addBarcodeFormatIfSupported(BarcodeFormat.Ean13,nameof(BarcodeFormat.Ean13));
        addBarcodeFormatIfSupported(BarcodeFormat.Itf,nameof(BarcodeFormat.Itf));
        addBarcodeFormatIfSupported(BarcodeFormat.MaxiCode,nameof(BarcodeFormat.MaxiCode));
        addBarcodeFormatIfSupported(BarcodeFormat.Pdf417,nameof(BarcodeFormat.Pdf417));
        addBarcodeFormatIfSupported(BarcodeFormat.QrCode,nameof(BarcodeFormat.QrCode));
        addBarcodeFormatIfSupported(BarcodeFormat.Rss14,nameof(BarcodeFormat.Rss14));
        addBarcodeFormatIfSupported(BarcodeFormat.RssExpanded,nameof(BarcodeFormat.RssExpanded));
        addBarcodeFormatIfSupported(BarcodeFormat.UpcA,nameof(BarcodeFormat.UpcA));
        addBarcodeFormatIfSupported(BarcodeFormat.UpcE,nameof(BarcodeFormat.UpcE));
        addBarcodeFormatIfSupported(BarcodeFormat.UpcEanExtension,nameof(BarcodeFormat.UpcEanExtension));
        addBarcodeFormatIfSupported(BarcodeFormat.Msi,nameof(BarcodeFormat.Msi));
        addBarcodeFormatIfSupported(BarcodeFormat.Plessey,nameof(BarcodeFormat.Plessey));
        addBarcodeFormatIfSupported(BarcodeFormat.Imb,nameof(BarcodeFormat.Imb));
        addBarcodeFormatIfSupported(BarcodeFormat.PharmaCode,nameof(BarcodeFormat.PharmaCode));

        return barcodeFormats;
    }
}
