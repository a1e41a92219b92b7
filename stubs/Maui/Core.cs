// Stand-in for Microsoft.Maui (Core: IView, Easing, GridLength, handlers), Microsoft.Maui.Layouts (FlexBasis) and
// Microsoft.Maui.Hosting (MauiApp, MauiAppBuilder over a real Microsoft.Extensions.DependencyInjection container).
using Maui.Stubs.Host;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Maui
{
    public interface IView { }
    public interface ITextInput { }
    public interface IApplication { }
    public interface IActivationState { }

    public interface IElementHandler
    {
        void DisconnectHandler();
    }

    public class Easing
    {
        public static readonly Easing Linear = new(), CubicInOut = new();
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public readonly record struct GridLength(double Value, GridUnitType GridUnitType)
    {
        public static readonly GridLength Auto = new(1, GridUnitType.Auto), Star = new(1, GridUnitType.Star);
    }
}

namespace Microsoft.Maui.Handlers
{
    // App.xaml.cs imports this namespace for its Android-only EntryHandler mapping; nothing of it is used here.
    static class Namespace { }
}

namespace Microsoft.Maui.Layouts
{
    public readonly record struct FlexBasis(float Length, bool IsRelative = false);
}

namespace Microsoft.Maui.Hosting
{
    public interface IFontCollection
    {
        IFontCollection AddFont(string filename, string? alias = null);
    }

    public sealed class MauiApp : IDisposable
    {
        MauiApp(IServiceProvider services) => Services = services;

        public IServiceProvider Services { get; }

        /// <summary>The app's home folder: its Documents, and the values it keeps (Preferences, SecureStorage).</summary>
        internal static string Home => Path.Combine(AppContext.BaseDirectory, "home");

        /// <summary>As on Android, the app gets a home folder of its own (SpecialFolder.MyDocuments is its Documents).</summary>
        public static MauiAppBuilder CreateBuilder()
        {
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
            return new();
        }

        internal static MauiApp Create(IServiceCollection services)
        {
            var app = new MauiApp(services.BuildServiceProvider());
            Host.Services = app.Services;
            return app;
        }

        public void Dispose() => (Services as IDisposable)?.Dispose();
    }

    public sealed class MauiAppBuilder
    {
        public IServiceCollection Services { get; } = new ServiceCollection();

        public MauiAppBuilder UseMauiApp<TApp>() where TApp : class, IApplication
        {
            Services.TryAddSingleton<TApp>();
            Services.TryAddSingleton<IApplication>(sp => sp.GetRequiredService<TApp>());
            return this;
        }

        /// <summary>Fonts are not drawn here; the aliases are only taken.</summary>
        public MauiAppBuilder ConfigureFonts(Action<IFontCollection> configureDelegate)
        {
            configureDelegate(new Fonts());
            return this;
        }

        public MauiApp Build() => MauiApp.Create(Services);

        sealed class Fonts : IFontCollection
        {
            public IFontCollection AddFont(string filename, string? alias = null) => this;
        }
    }
}
