/*
 * Code-behind of a XAML resource dictionary, whose resources InitializeComponent loads.
 */
namespace renvaZa.Scanner.MobileApp.Views;

public partial class EventsItemView : ResourceDictionary
{
    public EventsItemView()
    {
        InitializeComponent();
    }
}
