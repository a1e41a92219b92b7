/*
 * Turns a bound glyph string into a white FontImageSource in the MaterialDesignIcons font. As a
 * markup extension it returns itself, so XAML can use it inline without a resource entry. It
 * converts one way only.
 */
using System.Globalization;
using Microsoft.Maui.Controls.Xaml;

namespace renvaZa.Scanner.MobileApp.Converters;

/// <summary>
///   Turns a "MaterialDesignIcons" glyph into a toolbar icon.
/// </summary>
public class ToolbarIconValueConverter : IMarkupExtension, IValueConverter
{
    /// <summary>
    /// A value that is not a string leaves Glyph null.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = value as string,
            Color = Colors.White,
        };

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
