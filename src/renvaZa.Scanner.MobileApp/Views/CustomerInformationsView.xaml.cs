/*
 * Shows a customer information page bound to its view model. Tapping the phone label calls the
 * model's OnCall, and a hardware back press is logged before default handling.
 */
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels;

namespace renvaZa.Scanner.MobileApp.Views
{
    public partial class CustomerInformationsView : ContentPage
    {
        private readonly ILogService _logService;

        public CustomerInformationsView(CustomerInformationsViewModel viewModel, ILogService logService)
        {
            _logService = logService;
            BindingContext = ArgumentUtility.NotNull(viewModel, nameof(viewModel));
            InitializeComponent();
        }

        /// <summary>
        /// The cast assumes BindingContext is still the view model; replacing it would throw
        /// InvalidCastException.
        /// </summary>
        private void PhoneLabel_Tapped(object sender, EventArgs e)
        {
            ((CustomerInformationsViewModel)this.BindingContext).OnCall();
        }

        protected override bool OnBackButtonPressed()
        {
            _logService.Information("OnBackButtonPressed {Page})", nameof(CustomerInformationsView));
            // Returning the base result keeps the default back navigation.
            return base.OnBackButtonPressed();
        }
    }
}
