/*
 * Enumerates ways codes are read; None is the default zero value.
 */
namespace renvaZa.Scanner.MobileApp.Model
{
    public enum ScanMethod
    {
        None,
        Camera,
        QuantumScanner,
        Keyboard,
        KeyboardContinuous
    }
}
