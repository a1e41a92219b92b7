/*
 * Groups the color and style accessors behind one read-only object.
 */
namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface IResourceUtilities
    {
        IResourceColors Colors { get; }
        IResourceStyles Styles { get; }
    }
}
