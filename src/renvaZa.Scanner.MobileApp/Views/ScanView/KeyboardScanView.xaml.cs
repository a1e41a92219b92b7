using renvaZa.Scanner.MobileApp.ViewModels.ScanView;
using Microsoft.Maui.Controls;

namespace renvaZa.Scanner.MobileApp.Views;

public partial class KeyboardScanView : ContentView
{
    public KeyboardScanView(KeyboardScanViewModel viewModel)
    {
        // Set before InitializeComponent so bindings created from the XAML already see this
        // viewmodel.
        BindingContext = viewModel;
        InitializeComponent();

        //Save search entry reference in viewmodel
        viewModel.SearchCodeEntry = SearchCodeEntry;
    }

    /// <summary>
    /// Also runs when the view is detached, so Focus is called then too.
    /// </summary>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        //Need to set focus on entry when view is shown
        (this.BindingContext as KeyboardScanViewModel)?.Focus();
    }
}
