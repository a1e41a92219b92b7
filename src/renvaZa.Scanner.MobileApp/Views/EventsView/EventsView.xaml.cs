/*
 * A page that takes its bindings from the injected events view model and logs each back-button
 * press before the default back handling runs.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using Microsoft.Maui.Controls;

namespace renvaZa.Scanner.MobileApp.Views;

public partial class EventsView : ContentPage
{
    private readonly ILogService _logService;

    public EventsView(EventsViewModel eventsViewModel, ILogService logService)
    {
        // Set before InitializeComponent, so XAML bindings resolve against the view model as the
        // page is built.
        BindingContext = eventsViewModel.NotNull(nameof(eventsViewModel));

        InitializeComponent();
        _logService = logService;
    }

    protected override bool OnBackButtonPressed()
    {
        _logService.Information("OnBackButtonPressed {Page})", nameof(EventsView));

        // Returning the base result leaves normal back navigation unchanged.
        return base.OnBackButtonPressed();
    }
}
