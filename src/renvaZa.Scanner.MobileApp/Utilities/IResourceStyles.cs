/*
 * Exposes the positive and negative button styles as read-only properties.
 */
using Microsoft.Maui.Controls;

namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface IResourceStyles
    {
        Style PositiveButton { get; }
        Style NegativeButton { get; }
    }
}
