/*
 * Pairs a show search filter with its localized label for a picker, exposed as observable
 * properties so bindings see later changes. The constructor accepts only None, TodayOnly,
 * FutureOnly and ThisWeek and throws ArgumentOutOfRangeException for any other value.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.DTO.Requests.Show;

namespace renvaZa.Scanner.MobileApp.ViewModels;

public partial class EventsFilterViewModel : BaseViewModel<EventsFilterViewModel>
{
    [ObservableProperty]
    private string _name;

	[ObservableProperty]
	private ShowSearchRequestFilter _value;

	public EventsFilterViewModel(ShowSearchRequestFilter eventFilter)
	{
		Name = eventFilter switch
		{
			ShowSearchRequestFilter.None => Resources.EventFilter_None,
			ShowSearchRequestFilter.TodayOnly => Resources.EventFilter_TodayOnly,
			ShowSearchRequestFilter.FutureOnly => Resources.EventFilter_FutureOnly,
			ShowSearchRequestFilter.ThisWeek => Resources.EventFilter_ThisWeek,
			_ => throw new ArgumentOutOfRangeException(nameof(eventFilter))
		};

		Value = eventFilter;
	}
}
