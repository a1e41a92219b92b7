/*
 * Exposes six named colors as read-only Color properties for use in code.
 */
using Microsoft.Maui.Graphics;

namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface IResourceColors
    {
        Color DarkGreen { get; }
        Color DarkRed { get; }
        Color DarkBlue { get; }
        Color DarkYellow { get; }
        Color TransparentWhite { get; }
        Color VeryLightGray { get; }
    }
}
