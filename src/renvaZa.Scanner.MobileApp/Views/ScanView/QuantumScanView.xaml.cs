/*
 * XAML content view bound to the view model passed to its constructor.
 */
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;

namespace renvaZa.Scanner.MobileApp.Views;

public partial class QuantumScanView : ContentView
{
    public QuantumScanView(QuantumScanViewModel viewModel)
    {
        // Set before the XAML loads, so new bindings resolve against it immediately.
        BindingContext = viewModel;

        InitializeComponent();
    }
}
