namespace renvaZa.Scanner.MobileApp.Utilities;

/// <summary>
///   Glyphs of the "MaterialDesignIcons" font (@mdi/font).
/// </summary>
public static class Icons
{
    // mdi-access-point-network, U+F0002
    public const string WirelessTower = "\uDB80\uDC02";
}
