// Stand-in for ZXing.Net.Maui(.Controls): the barcode types and CameraBarcodeReaderView, a camera that reports a code
// the host hands it (Maui.Stubs.Host.Host.Camera) with BarcodesDetected, as the real one reports what it sees.
using Microsoft.Maui.Hosting;

namespace ZXing.Net.Maui
{
    [Flags]
    public enum BarcodeFormat
    {
        Aztec = 1, Codabar = 2, Code39 = 4, Code93 = 8, Code128 = 16, DataMatrix = 32, Ean8 = 64, Ean13 = 128, Itf = 256,
        MaxiCode = 512, Pdf417 = 1024, QrCode = 2048, Rss14 = 4096, RssExpanded = 8192, UpcA = 16384, UpcE = 32768,
        UpcEanExtension = 65536, Msi = 131072, Plessey = 262144, Imb = 524288, PharmaCode = 1048576,
    }

    public record BarcodeReaderOptions
    {
        public BarcodeFormat Formats { get; init; }
        public bool Multiple { get; init; }
        public bool AutoRotate { get; init; }
    }

    public class BarcodeResult
    {
        public string Value { get; init; } = "";
        public BarcodeFormat Format { get; init; }
    }

    public class BarcodeDetectionEventArgs(BarcodeResult[] results) : EventArgs
    {
        public BarcodeResult[] Results { get; } = results;
    }
}

namespace ZXing.Net.Maui.Controls
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged and registers nothing. The ZXing.Net.Maui extension of
        /// this name registers the handlers that render the camera and barcode views.
        /// </summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }

    public class CameraBarcodeReaderView : View
    {
        internal static readonly List<WeakReference<CameraBarcodeReaderView>> Instances = new();

        public static readonly BindableProperty IsDetectingProperty = BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(CameraBarcodeReaderView), false);

        public CameraBarcodeReaderView() { lock (Instances) Instances.Add(new(this)); }

        public BarcodeReaderOptions Options { get; set; } = new();
        public bool IsDetecting { get => (bool)GetValue(IsDetectingProperty)!; set => SetValue(IsDetectingProperty, value); }
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty)!; set => SetValue(IsTorchOnProperty, value); }

        public event EventHandler<BarcodeDetectionEventArgs>? BarcodesDetected;

        /// <summary>The camera sees a code: reported when detecting and the format is one it reads.</summary>
        internal bool See(string code, BarcodeFormat format)
        {
            if (!IsDetecting || (Options.Formats != 0 && !Options.Formats.HasFlag(format))) return false;
            BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs([new BarcodeResult { Value = code, Format = format }]));
            return true;
        }
    }
}
