/*
 * Page that binds an injected scan-list view model and logs back-button presses before default
 * back handling runs.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels.ScanListView;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;

namespace renvaZa.Scanner.MobileApp.Views
{
    public partial class ScanListView : ContentPage
    {
        private readonly ILogService _logService;
        public ScanListView(ScanListViewModel viewModel, ILogService logService)
        {
            _logService = logService;
            // The binding context is set before InitializeComponent, so bindings in the page's
            // markup see the view model when they are created.
            BindingContext = viewModel.NotNull();
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            _logService.Information("OnBackButtonPressed {Page})", "ScanListView");
            return base.OnBackButtonPressed();
        }
    }
}
