/*
 * Code-behind for a page that takes its bindings from the injected sections view model and logs
 * each back-button press.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels.SectionsView;
using Microsoft.Maui.Controls;

namespace renvaZa.Scanner.MobileApp.Views;

public partial class SectionsView
{
    private readonly ILogService _logService;

    public SectionsView(SectionsViewModel sectionsViewModel, ILogService logService)
    {
        BindingContext = ArgumentUtility.NotNull(sectionsViewModel);
        _logService = logService;
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        // The press is only logged; returning the base result keeps the default back-navigation
        // behaviour.
        _logService.Information("OnBackButtonPressed {Page})", nameof(SectionsView));
        return base.OnBackButtonPressed();
    }
}
