/*
 * Describes a show search as one filter choice plus an ordering made of a field and a direction.
 */
namespace renvaZa.Scanner.DTO.Requests.Show;

public enum ShowSearchRequestFilter
{
    /// <summary>
    /// None is 0, so a new request starts with this filter.
    /// </summary>
    None = 0,
    TodayOnly = 1,
    FutureOnly = 2,
    ThisWeek = 3
}

public enum ShowSearchRequestOrderField
{
    Date,
    Title
}

public enum ShowSearchRequestOrderDirection
{
    Ascending,
    Descending
}

public class ShowSearchRequestOrder
{
    public ShowSearchRequestOrderField Field { get; set; }
    public ShowSearchRequestOrderDirection Direction { get; set; }
}

public class ShowSearchRequest
{
    public ShowSearchRequestFilter Filter { get; set; }
    /// <summary>
    /// Order is a reference type and stays null unless a caller sets it.
    /// </summary>
    public ShowSearchRequestOrder Order { get; set; }
}
