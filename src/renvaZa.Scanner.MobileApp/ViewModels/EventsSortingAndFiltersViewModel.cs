/*
 * Holds the sort field, sort direction and filter choices for the event list and keeps them in
 * step with IPreferencesService. The constructor builds the fixed option lists and selects the
 * entry matching each stored preference, and only after that does saving start. From then on,
 * every property change writes all three selections back to the preferences service.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.DTO.Requests.Show;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace renvaZa.Scanner.MobileApp.ViewModels;

public partial class EventsSortingAndFiltersViewModel : BaseViewModel<EventsSortingAndFiltersViewModel>
{
    #region Fields
    private bool _preferencesLoaded;
    private readonly IPreferencesService _preferencesService;
    
    #endregion Fields

    #region Properties

    [ObservableProperty]
    private ObservableCollection<EventSortPropertyNameViewModel> _sortPropertyNames;
    
    [ObservableProperty]
    private EventSortPropertyNameViewModel _selectedSortPropertyName;

    [ObservableProperty]
    private ObservableCollection<EventSortDirectionViewModel> _sortDirections;

    [ObservableProperty]
    private EventSortDirectionViewModel _selectedSortDirection;

    [ObservableProperty]
    private ObservableCollection<EventsFilterViewModel> _filters;

    [ObservableProperty]
    private EventsFilterViewModel _selectedFilter;

    #endregion Properties

    public EventsSortingAndFiltersViewModel(IPreferencesService preferencesService)
    {
        _preferencesService = ArgumentUtility.NotNull(preferencesService, nameof(preferencesService));

        SortPropertyNames = new ObservableCollection<EventSortPropertyNameViewModel>
        {
            new (ShowSearchRequestOrderField.Date), 
            new (ShowSearchRequestOrderField.Title)
        };

        // Single throws InvalidOperationException when the stored preference matches none of the
        // listed options, so every value the service can return must appear in these lists.
        SelectedSortPropertyName = SortPropertyNames.Single(spn => spn.Value == _preferencesService.SortEventsBy);

        SortDirections = new ObservableCollection<EventSortDirectionViewModel>
        {
            new (ShowSearchRequestOrderDirection.Ascending), 
            new (ShowSearchRequestOrderDirection.Descending)
        };

        SelectedSortDirection = SortDirections.Single(sd => sd.Value == _preferencesService.SortEventsDirection);

        Filters = new ObservableCollection<EventsFilterViewModel>
        {
            new (ShowSearchRequestFilter.None), 
            new (ShowSearchRequestFilter.TodayOnly), 
            new (ShowSearchRequestFilter.FutureOnly), 
            new (ShowSearchRequestFilter.ThisWeek)
        };

        SelectedFilter = Filters.Single(f => f.Value == _preferencesService.FilterEventsBy);

        // Set last because each assignment above raises PropertyChanged. Saving any earlier would
        // dereference a selection that is still null.
        _preferencesLoaded = true;
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // Any property change, including reassigning a collection, saves all three current
        // selections, not only the one that changed.
        if (_preferencesLoaded) SavePreferences();
    }

    public void SavePreferences()
    {
        _preferencesService.SortEventsBy = SelectedSortPropertyName.Value;
        _preferencesService.FilterEventsBy = SelectedFilter.Value;
        _preferencesService.SortEventsDirection = SelectedSortDirection.Value;
    }
}
