/*
 * A page that binds to an injected sorting-and-filters view model and logs each back-button press
 * before the base page handles it.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels;

namespace renvaZa.Scanner.MobileApp.Views;

public partial class
    EventsSortingAndFiltersView : ContentPage
{
    private readonly ILogService logService;

    public EventsSortingAndFiltersView(EventsSortingAndFiltersViewModel eventsSortingAndFiltersViewModel, ILogService logService)
    {
        // The binding context is set before InitializeComponent, so bindings created from the XAML
        // already resolve against this view model.
        BindingContext = eventsSortingAndFiltersViewModel.NotNull(nameof(eventsSortingAndFiltersViewModel));
        this.logService = logService;
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        logService.Information("OnBackButtonPressed {Page})", nameof(EventsSortingAndFiltersView));

        // Returning the base result leaves the default back navigation unchanged.
        return base.OnBackButtonPressed();
    }
}
