/*
 * Drives the logged-in app through its events list, the sort-and-filter page and the sections
 * page. It checks the order the shows are listed in, that sort and filter choices are kept in
 * preferences, and which page a tap on a show opens. Each test starts its own AppSession, logs in,
 * and then works on view models read from the current page. Before any list is read, it waits with
 * AppSession.Until for loading to end. The last theory builds SectionService by hand over an HTTP
 * utility that answers with a fixed array, so the sorting and dropping of section names can be
 * checked apart from the server's data.
 */
#nullable enable
using Maui.Stubs.Host;
using Microsoft.Extensions.DependencyInjection;
using renvaZa.Scanner.DTO.Requests.Show;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Scanner.MobileApp.ViewModels;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;
using renvaZa.Scanner.MobileApp.ViewModels.SectionsView;
using renvaZa.Scanner.MobileApp.Views;
using Xunit;

namespace renvaZa.Scanner.Tests;

/// <summary>Jobs 3, 4 and 5: the events list, its sort and filter, the sections page.</summary>
public class EventsSortAndSectionsTests
{
    /// <summary>
    /// Returns the ids in list order, so an assertion on them checks the exact order shown.
    /// </summary>
    static string[] Ids(EventsViewModel events) => [.. events.Events.Select(e => e.Id)];

    /// <summary>
    /// Sets the selected item and then runs the command a change of selection would fire. Single
    /// throws unless the id is in the list exactly once.
    /// </summary>
    static async Task<EventsViewModel> Tap(EventsViewModel events, string showId)
    {
        events.SelectedItem = events.Events.Single(e => e.Id == showId);
        await AppSession.Run(events, nameof(EventsViewModel.SelectionChangedCommand));
        return events;
    }

    /// <summary>The scan page on screen, and the section its header scans (null: all sections).</summary>
    static async Task<string?> ScanPageSection()
    {
        // Waits for the page first, so Vm reads the scan page's binding context and not that of
        // the page before it.
        await Host.WaitForPage<ScanView>();
        var scan = AppSession.Vm<ScanViewModel>();
        // The header content is set after the page appears; reading it earlier would dereference
        // null.
        await AppSession.Until(() => scan.CurrentlyScanningContentView?.Content != null);
        return AppSession.Header(scan).CurrentlyScanningSection;
    }

    [Fact]
    public async Task The_list_is_loaded_in_the_saved_order()
    {
        // The sort is saved before Login, because the list is loaded when the events page first
        // appears; saving it afterwards would not be seen by that first load.
        await using var session = await AppSession.Start();
        var preferences = session.App.Services.GetRequiredService<IPreferencesService>();
        preferences.SortEventsBy = ShowSearchRequestOrderField.Title;
        preferences.SortEventsDirection = ShowSearchRequestOrderDirection.Descending;

        var events = (EventsViewModel)(await AppSession.Login()).BindingContext;

        // Title descending gives an order unlike the default one checked in the next test, so the
        // saved sort is what the first load used.
        Assert.Equal(["show-jazz", "show-matinee", "show-gala", "show-cabaret"], Ids(events));
    }

    [Fact]
    public async Task Sort_and_filter_picked_are_saved_and_the_list_follows()
    {
        await using var session = await AppSession.Start();
        var events = (EventsViewModel)(await AppSession.Login()).BindingContext;
        // The order with nothing saved, kept as the baseline that the picks below must change.
        Assert.Equal(["show-matinee", "show-gala", "show-jazz", "show-cabaret"], Ids(events));

        await AppSession.Run(events, nameof(EventsViewModel.SortingAndFiltersCommand));
        await Host.WaitForPage<EventsSortingAndFiltersView>();
        var sort = AppSession.Vm<EventsSortingAndFiltersViewModel>();
        // Takes the second sort property and the second direction by index. The filter is found by
        // its value, so the test does not depend on where it sits in the list.
        sort.SelectedSortPropertyName = sort.SortPropertyNames[1];
        sort.SelectedSortDirection = sort.SortDirections[1];
        sort.SelectedFilter = sort.Filters.Single(f => f.Value == ShowSearchRequestFilter.FutureOnly);
        // Going back is what brings the picks into effect: the list reloads when the events page
        // shows again, so the test waits until it is no longer busy before reading it.
        Host.Back();
        await Host.WaitForPage<EventsView>();
        await AppSession.Until(() => !AppSession.Busy(events));

        // The new sort reorders the shows, and FutureOnly drops show-matinee, leaving three.
        Assert.Equal(["show-jazz", "show-gala", "show-cabaret"], Ids(events));
    }

    [Theory]
    [InlineData("Loge", "Loge")]
    [InlineData("All sections", null)]
    public async Task A_section_picked_opens_the_scan_page_for_it(string picked, string? scanned)
    {
        await using var session = await AppSession.Start();
        // The gala has several sections, so tapping it opens the sections page and not the scan
        // page.
        await Tap((EventsViewModel)(await AppSession.Login()).BindingContext, "show-gala");
        await Host.WaitForPage<SectionsView>();
        var sections = AppSession.Vm<SectionsViewModel>();
        await AppSession.Until(() => !sections.IsWorking && sections.Sections.Count > 0);
        // The localised all-sections entry comes first, then the gala's sections in alphabetical
        // order.
        Assert.Equal([Resources.AllSections, "Balcon", "Loge", "Parterre"], sections.Sections);

        // The picked text is passed as the command parameter, as a tapped list item would pass it.
        await AppSession.Run(sections, nameof(SectionsViewModel.SelectSectionCommand), picked);

        // Picking the all-sections entry leaves the header's section null; any other entry is
        // scanned by its name.
        Assert.Equal(scanned, await ScanPageSection());
    }

    [Theory]
    [InlineData(new[] { "show-jazz" }, null)]
    [InlineData(new[] { "show-gala", "show-jazz" }, new[] { "All sections", "Balcon", "Général", "Loge", "Parterre" })]
    public async Task One_section_goes_straight_to_scan_several_to_the_sections_page(string[] shows, string[]? sectionsListed)
    {
        await using var session = await AppSession.Start();
        var events = (EventsViewModel)(await AppSession.Login()).BindingContext;

        // A show with a single section skips the sections page, and the scan page opens for all
        // sections, so its header section is null.
        if (shows.Length == 1)
        {
            await Tap(events, shows[0]);
            Assert.Null(await ScanPageSection());
            return;
        }
        // Multiselect mode is switched on before SelectedItems is filled; the ! relies on the
        // collection existing once the mode is on.
        await AppSession.Run(events, nameof(EventsViewModel.MultiselectCommand));
        foreach (var id in shows) events.SelectedItems!.Add(events.Events.Single(e => e.Id == id));
        await AppSession.Run(events, nameof(EventsViewModel.ScanSelectionCommand));

        await Host.WaitForPage<SectionsView>();
        var sections = AppSession.Vm<SectionsViewModel>();
        await AppSession.Until(() => !sections.IsWorking && sections.Sections.Count > 0);
        // The sections of both shows are merged into one sorted list: the gala's three plus the
        // jazz show's Général.
        Assert.Equal(sectionsListed, sections.Sections);
    }

    [Fact]
    public async Task A_selection_made_while_the_list_is_loading_is_ignored()
    {
        await using var session = await AppSession.Start();
        var events = (EventsViewModel)(await AppSession.Login()).BindingContext;
        var gala = events.Events.Single(e => e.Id == "show-gala");

        // PageAppearing starts a reload, so IsLoading is still true when the command returns; the
        // selection made then is expected to be dropped.
        await AppSession.Run(events, nameof(EventsViewModel.PageAppearingCommand));
        Assert.True(events.IsLoading);
        events.SelectedItem = gala;
        await AppSession.Run(events, nameof(EventsViewModel.SelectionChangedCommand));
        await AppSession.Until(() => !AppSession.Busy(events));

        // Once loading ends, the app is still on the events page and the reloaded list again holds
        // four shows.
        Assert.IsType<EventsView>(Host.CurrentPage);
        Assert.Equal(4, events.Events.Count);
    }

    /// <summary>The sections the server answers, as ISectionService hands them on.</summary>
    sealed class SectionsAnswer(string[] sections) : ITuxedoScannerHttpUtility
    {
        /// <summary>
        /// Casts the fixed array to whatever result type is asked for, so this works only where the
        /// service asks for string[]. The other calls throw, since the service under test is not
        /// expected to use them.
        /// </summary>
        public Task<R> Post<C, R>(Uri requestUri, C content) where C : class where R : class => Task.FromResult((R)(object)sections);
        public Task<R> GetAuthInQuery<R>(string requestUri) where R : class => throw new NotSupportedException();
        public Task SendFile(Uri requestUri, string filePath, string deviceName, string scannerName) => throw new NotSupportedException();
    }

    /// <summary>
    /// An empty answer and a lone Général both list only the all-sections entry. Blank and
    /// whitespace names are dropped. Balcon 9 coming before balcon 10 shows a case-insensitive
    /// order that compares numbers by their value, and Élite coming between balcon and Parterre
    /// shows the accent does not move it out of place.
    /// </summary>
    [Theory]
    [InlineData(new string[0], new[] { "All sections" })]
    [InlineData(new[] { "Général" }, new[] { "All sections" })]
    [InlineData(new[] { "Parterre", " ", "Élite", "", "balcon 10", "Balcon 9" }, new[] { "All sections", "Balcon 9", "balcon 10", "Élite", "Parterre" })]
    public async Task Sections_come_after_all_sections_blanks_dropped_and_sorted(string[] answered, string[] listed)
    {
        await using var session = await AppSession.Start();
        var preferences = session.App.Services.GetRequiredService<IPreferencesService>();
        // Gives the preferences an API address before the service is built over them.
        preferences.ApiUrl = session.ServerUrl + "/api/";
        var service = new SectionService(new SectionsAnswer(answered), session.App.Services.GetRequiredService<ILogService>(), preferences);

        Assert.Equal(listed, await service.ListByEvents(["show-gala"]));
    }
}
