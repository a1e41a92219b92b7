namespace renvaZa.Scanner.MobileApp.Views;

/// <summary>
///   Wraps a form that must stay above the soft keyboard. The form sits in a ScrollView and Android pans
///   the window to keep the focused entry visible, so no behaviour of its own is needed.
/// </summary>
public class KeyboardAwareContentView : ContentView
{
}
