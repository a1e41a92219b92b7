/*
 * Exposes a show's id, name and date for a row in the events list. The date is shown in local
 * time, formatted with the resource format in the current culture.
 */
using System.Globalization;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.MobileApp.Properties;

namespace renvaZa.Scanner.MobileApp.ViewModels.EventsView;

public class EventsItemViewModel(VMShow show)
{
    private readonly VMShow _show = show.NotNull(nameof(show));

    public string Id => _show.Id;

    public string Title => _show.Name;

    public string Date => _show.Date.ToLocalTime().ToString(Resources.FullDateTimeFormat, CultureInfo.CurrentCulture);
}
