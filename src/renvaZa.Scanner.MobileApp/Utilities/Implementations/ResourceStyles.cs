/*
 * Gives typed access to two button styles in a resource dictionary, looked up on every read; a
 * missing key throws.
 */
namespace renvaZa.Scanner.MobileApp.Utilities;

public class ResourceStyles : IResourceStyles
{
    private readonly ResourceDictionary _dictionary;

    public ResourceStyles(ResourceDictionary dictionary)
    {
        _dictionary = dictionary ?? throw new ArgumentNullException(nameof(dictionary));
    }

    public Style PositiveButton => (Style)_dictionary["PositiveButton"];
    public Style NegativeButton => (Style)_dictionary["NegativeButton"];
}
