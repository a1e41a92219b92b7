/*
 * Pairs a sort direction with its localized label for a picker. Only Ascending and Descending are
 * accepted, and any other value makes the constructor throw ArgumentOutOfRangeException.
 */
using System;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.DTO.Requests.Show;

namespace renvaZa.Scanner.MobileApp.ViewModels;

public class EventSortDirectionViewModel
{
	public string Name { get; private set; }
	public ShowSearchRequestOrderDirection Value { get; private set; }
	
	public EventSortDirectionViewModel(ShowSearchRequestOrderDirection sortDirection)
	{
		Name = sortDirection switch
		{
			ShowSearchRequestOrderDirection.Ascending => Resources.InAscendingOrder,
			ShowSearchRequestOrderDirection.Descending => Resources.InDescendingOrder,
			_ => throw new ArgumentOutOfRangeException(nameof(sortDirection))
		};

		Value = sortDirection;
	}
}
