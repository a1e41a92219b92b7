/*
 * Hosts the scanning page. The constructor binds a ScanViewModel as the BindingContext, builds the
 * XAML, then hands the named child views and toolbar items to that view model so it can drive
 * them. Load, unload and back-button events are only logged. The view model is released through
 * Dispose, not on unload.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;

namespace renvaZa.Scanner.MobileApp.Views;

public partial class ScanView : ContentPage, IDisposable
{
    #region Member Variables

    // Flag to detect redundant calls
    private bool _disposedValue;

    /// <summary>
    /// Nullable so that Dispose can drop the reference after disposing it; later calls use ?. so a
    /// null value is tolerated.
    /// </summary>
    private ScanViewModel? _scanViewModel;
    private readonly ILogService _logService;
    #endregion

    #region Constructors

    public ScanView(ScanViewModel scanViewModel, ILogService logService)
    {
        // Assigned before anything else because the very next line and every handler log through
        // it.
        _logService = logService;

        _logService.Information("ScanView - constructor");

        // Save the "injection" parameter as Member Variables
        _scanViewModel = ArgumentUtility.NotNull(scanViewModel);

        // Binding the View to the ViewModel
        BindingContext = _scanViewModel;

        // XAML UI Initialization
        InitializeComponent();

        // Save the "Injection / View Association"
        _scanViewModel.CurrentlyScanningContentView = CurrentlyScanningContentView;
        // These assignments must come after InitializeComponent, which creates the named views;
        // before that call the fields would still be null.
        _scanViewModel.ScannerDeviceView = ScannerDeviceView;
        _scanViewModel.ScannerResultView = ScannerResultView;

        // Toolbar configuration
        _scanViewModel.SetToolbarItems(ToolbarItems, ToolbarItemsUseCameraScan, ToolbarItemsUseKeyboardScan, ToolbarItemsUseScannerScan);

        Unloaded += ScanView_Unloaded;
        Loaded += ScanView_Loaded;
    }

    private void ScanView_Unloaded(object? sender, EventArgs e)
    {
        _logService.Information("ScanView - ScanView_Unloaded {Page} - On ne fait plus de this._scanViewModel?.Dispose()", nameof(ScanView));
    }

    private void ScanView_Loaded(object? sender, EventArgs e)
    {
        _logService.Information("ScanView - ScanView_Loaded {Page}", nameof(ScanView));
    }

    #endregion

    #region Overrides

    protected override bool OnBackButtonPressed()
    {
        _logService.Information("ScanView - OnBackButtonPressed {Page})", nameof(ScanView));

        return base.OnBackButtonPressed();
    }

    #endregion

    #region Implementation of IDisposable

    /// <summary>
    /// When disposing is true, the view model is disposed and cleared. When it is false, only the
    /// flag is set. The _disposedValue check makes repeat calls do nothing, so the view model is
    /// disposed at most once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        _logService.Information("ScanView - dispose - disposedValue: {disposedValue}", _disposedValue);
        _logService.Information("ScanView - dispose - disposing: {disposing}", disposing);

        if (!_disposedValue)
        {
            if (disposing)
            {
                _scanViewModel?.Dispose();
                _scanViewModel = null;
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
