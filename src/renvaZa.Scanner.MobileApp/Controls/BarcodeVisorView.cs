namespace renvaZa.Scanner.MobileApp.Controls;

/// <summary>
/// The square visor drawn over the camera preview
/// </summary>
public class BarcodeVisorView : View
{
    /// <summary>
    /// Bindable so XAML can set or bind the visor size. Defaults to 200 device-independent units.
    /// </summary>
    public static readonly BindableProperty SquareSizeProperty =
        BindableProperty.Create(nameof(SquareSize), typeof(double), typeof(BarcodeVisorView), 200d);

    public double SquareSize
    {
        get => (double)GetValue(SquareSizeProperty);
        set => SetValue(SquareSizeProperty, value);
    }
}
