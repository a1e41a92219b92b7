/*
 * Code-behind for a preferences page that binds to the injected view model and logs hardware
 * back-button presses before letting default navigation proceed.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels;

using Serilog;

namespace renvaZa.Scanner.MobileApp.Views
{
	public partial class PreferencesView : ContentPage
	{
		private readonly ILogService _logService;

		public PreferencesView(PreferencesViewModel preferencesViewModel, ILogService logService)
		{
			// Set before InitializeComponent, so XAML bindings have their source when they are
			// created.
			BindingContext = preferencesViewModel.NotNull();
			_logService = logService;

			InitializeComponent();
		}

		protected override bool OnBackButtonPressed()
		{
			_logService.Information("OnBackButtonPressed {Page})", nameof(PreferencesView));

			// Returning the base result keeps default back handling.
			return base.OnBackButtonPressed();
		}
	}
}
