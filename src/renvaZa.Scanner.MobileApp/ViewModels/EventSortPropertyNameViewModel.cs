/*
 * Pairs a show sort field with its localized label for a picker. Only Date and Title have labels,
 * and any other field makes the constructor throw ArgumentOutOfRangeException.
 */
using System;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.DTO.Requests.Show;

namespace renvaZa.Scanner.MobileApp.ViewModels;

public class EventSortPropertyNameViewModel
{
    public string Name { get; private set; }
    public ShowSearchRequestOrderField Value { get; private set; }

    public EventSortPropertyNameViewModel(ShowSearchRequestOrderField eventSortPropertyName)
    {
        Name = eventSortPropertyName switch
        {
            ShowSearchRequestOrderField.Date => Resources.ByDate,
            ShowSearchRequestOrderField.Title => Resources.ByTitle,
            _ => throw new ArgumentOutOfRangeException(nameof(eventSortPropertyName))
        };

        Value = eventSortPropertyName;
    }
}
