/*
 * Displays a CurrentlyScanningViewModel and disposes it together with the view.
 */
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;

namespace renvaZa.Scanner.MobileApp.Views;

public partial class CurrentlyScanningView : ContentView, IDisposable
{
    private CurrentlyScanningViewModel? _viewModel;

    public CurrentlyScanningView(CurrentlyScanningViewModel viewModel)
    {
        _viewModel = viewModel.NotNull(nameof(viewModel));

        // The binding context is set before InitializeComponent, so the XAML bindings resolve
        // against the view model as they load.
        BindingContext = _viewModel;

        InitializeComponent();
    }

    public void Dispose()
    {
        _viewModel?.Dispose();
        // Clearing the field makes a second Dispose call do nothing.
        _viewModel = null;
        GC.SuppressFinalize(this);
    }
}
