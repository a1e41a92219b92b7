/*
 * Android launcher activity that hosts the MAUI app. It handles the listed configuration changes
 * itself instead of being recreated, and it forces light mode.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;

namespace renvaZa.Scanner.MobileApp;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true,
    ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode |
                           ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Set after base.OnCreate, this keeps the app in light mode whatever the system night
        // setting is.
        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
    }
}
