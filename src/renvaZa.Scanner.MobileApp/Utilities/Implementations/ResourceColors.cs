/*
 * Exposes named colours from one resource dictionary as typed properties, reading the dictionary
 * again on each access.
 */
namespace renvaZa.Scanner.MobileApp.Utilities;

public class ResourceColors : IResourceColors
{
    private readonly ResourceDictionary _dictionary;

    public ResourceColors(ResourceDictionary dictionary)
    {
        _dictionary = dictionary ?? throw new ArgumentNullException(nameof(dictionary));
    }

    /// <summary>
    /// A missing key, or a value that is not a Color, makes the getter throw instead of returning a
    /// default.
    /// </summary>
    public Color DarkGreen => (Color)_dictionary["DarkGreen"];
    public Color DarkRed => (Color)_dictionary["DarkRed"];
    public Color DarkBlue => (Color)_dictionary["DarkBlue"];
    public Color DarkYellow => (Color)_dictionary["DarkYellow"];
    public Color TransparentWhite => (Color)_dictionary["TransparentWhite"];
    public Color VeryLightGray => (Color)_dictionary["VeryLightGray"];
}
