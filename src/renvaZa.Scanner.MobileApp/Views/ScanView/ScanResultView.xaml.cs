/*
 * A MAUI grid showing a scan result uses the given view model as its binding context and passes it
 * the FlashingBox element once the XAML has loaded. Disposing the grid disposes that view model
 * once.
 */
namespace renvaZa.Scanner.MobileApp.Views
{
        public partial class ScanResultView : global::Microsoft.Maui.Controls.Grid, global::System.IDisposable
        {
                bool _disposedValue;

                public ScanResultView(global::renvaZa.Scanner.MobileApp.ViewModels.ScanView.ScanResultViewModel viewModel)
                {
                        this.BindingContext = viewModel;
                        this.InitializeComponent();
                        // This must run after InitializeComponent, because FlashingBox is only
                        // assigned when the XAML loads.
                        viewModel.Initialize(FlashingBox);
                }

                protected virtual void Dispose(bool disposing)
                {
                        // The flag turns repeated Dispose calls into no-ops.
                        if (!_disposedValue)
                        {
                                // If BindingContext now holds another type, the cast yields null
                                // and nothing is disposed.
                                if (disposing)
                                {
                                        (this.BindingContext as global::renvaZa.Scanner.MobileApp.ViewModels.ScanView.ScanResultViewModel)?.Dispose();
                                }
                                _disposedValue = true;
                        }
                }

                public void Dispose()
                {
                        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
                        Dispose(disposing: true);
                        global::System.GC.SuppressFinalize(this);
                }
        }
}
