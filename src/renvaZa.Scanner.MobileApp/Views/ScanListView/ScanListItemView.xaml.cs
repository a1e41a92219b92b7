/*
 * Code-behind for a XAML resource dictionary whose entries come from its paired markup.
 */
using renvaZa.Scanner.MobileApp.ViewModels.ScanListView;
using Microsoft.Maui.Controls;

namespace renvaZa.Scanner.MobileApp.Views
{
    public partial class ScanListItemView : ResourceDictionary
    {
        public ScanListItemView()
        {
		    // Loads the markup's resources; without this call the dictionary stays empty.
		    InitializeComponent();
        }
    }
}
