/*
 * Collects the application's merged colour and style dictionaries when constructed and wraps them
 * in ResourceColors and ResourceStyles. Custom dictionaries are folded into the group of the same
 * kind, and values from later dictionaries replace earlier ones.
 */
namespace renvaZa.Scanner.MobileApp.Utilities;

public class ResourceUtilities : IResourceUtilities
{
    public ResourceUtilities()
    {
        var mergedDictionaries = Application.Current.Resources.MergedDictionaries;

        IDictionary<string, ResourceDictionary> dictionaries = new Dictionary<string, ResourceDictionary>();

        foreach (ResourceDictionary resourceDictionary in mergedDictionaries)
        {

            // The key is the file name without its extension:
            // "Resources/Styles/Colors.xaml;assembly=App" gives "Resources/Styles/Colors.xaml",
            // then "Colors.xaml", then "Colors".
            var key = resourceDictionary.Source.OriginalString.Split(";")
                          .First()
                          .Split("/")
                          .Last()
                          .Split(".")
                          .First();

            if (key == "CustomStyles")
            {
                key = "Styles";
            }

            if (key == "CustomColors")
            {
                key = "Colors";
            }

            if (key != "Styles" && key != "Colors")
            {
                continue;
            }

            if (dictionaries.ContainsKey(key))
            {
                // The first dictionary seen for a kind is itself the target, so copying into it
                // changes that merged application dictionary in place.
                var valueDictionary = dictionaries[key];

                foreach (var resourceKey in resourceDictionary.Keys)
                {
                    var value = resourceDictionary[resourceKey];

                    if (valueDictionary.ContainsKey(resourceKey))
                    { // overwrite old value, if it exists
                        valueDictionary[resourceKey] = value;
                    }
                    else
                    { // add new value
                        valueDictionary.Add(resourceKey, value);
                    }
                }
            }
            else
            {
                dictionaries.Add(key, resourceDictionary);
            }
        }

        // If no dictionary named Colors or CustomColors was merged, this lookup throws and
        // construction fails.
        Colors = new ResourceColors(dictionaries["Colors"]);

        Styles = new ResourceStyles(dictionaries["Styles"]);
    }

    public IResourceColors Colors { get; private set; }

    public IResourceStyles Styles { get; private set; }
}
