/*
 * Builds the app's dependency injection container: explicit singletons for platform APIs,
 * messaging, secure storage, logging and JSON options are added first, then reflection scans the
 * executing assembly and adds transient registrations for interfaces and concrete classes in given
 * namespaces. Each scan skips a service type that is already registered, so the explicit
 * singletons keep their lifetime. An optional callback runs last, just before Build, so a caller
 * can add or replace registrations.
 */
using System.Reflection;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Scanner.MobileApp.Devices;
using renvaZa.Scanner.MobileApp.Devices.Implementations;
using renvaZa.Scanner.MobileApp.Model;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Services.Implementations;
using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Scanner.MobileApp.Utilities.Implementations;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Maui.Audio;
using ZXing.Net.Maui.Controls;

namespace renvaZa.Scanner.MobileApp;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp(Action<MauiAppBuilder>? configure)
    {
        var builder = MauiApp.CreateBuilder();

        // The order matters: RegisterOtherDependencies runs before the namespace scans, so the
        // interfaces it maps are not added again as transients.
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseBarcodeReader()
            .ConfigureFonts(fonts => fonts.AddFont("materialdesignicons-webfont.ttf", "MaterialDesignIcons"))
            .RegisterDevices()
            .RegisterOtherDependencies()
            .RegisterServices("renvaZa.Scanner.MobileApp.Services")
            .RegisterServices("renvaZa.Scanner.MobileApp.Utilities")
            .RegisterServices("renvaZa.Scanner.MobileApp.Factories")
            .RegisterUtilities()
            .RegisterViews()
            .RegisterViewModels();

        // Runs after every other registration, so a caller's entries are the latest ones for their
        // service types; a null callback is skipped.
        configure?.Invoke(builder);

        return builder.Build();
    }

    public static MauiAppBuilder RegisterDevices(this MauiAppBuilder mauiAppBuilder)
    {
        return mauiAppBuilder;
    }

    public static MauiAppBuilder RegisterOtherDependencies(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services
            .AddSingleton<IMessenger>(serviceProvider => WeakReferenceMessenger.Default);

        mauiAppBuilder.Services
            .AddSingleton<Services.ISecureStorage>(serviceProvider =>
            {
                var deviceInfo = serviceProvider.GetRequiredService<IDeviceInfo>();
                if (deviceInfo.DeviceType == DeviceType.Virtual
                    && deviceInfo.Platform == DevicePlatform.iOS)
                    return new NoSecureStorage();
                
                return new DefaultSecureStorage();
            });
        
        mauiAppBuilder.Services
            .AddSingleton<IQuantumScanner, QuantumScanner>();
        
        mauiAppBuilder.Services
            .AddSingleton(Plugin.Maui.Audio.AudioManager.Current)
            .AddSingleton(DeviceInfo.Current)
            .AddSingleton(Preferences.Default)
            .AddSingleton(Vibration.Default)
            .AddSingleton(AppInfo.Current)
            .AddSingleton(Connectivity.Current);

        mauiAppBuilder.Services
            .AddSingleton<IDeviceCacheService, DeviceCacheService>()
            .AddSingleton<ILogService, LogService>()
            .AddSingleton<IRealtimeService, RealtimeService>();

        mauiAppBuilder.Services
            .AddSingleton<DefaultBeepUtility>()
            .AddSingleton<IBeepUtility, DefaultBeepUtility>()
            .AddSingleton<IVibrationUtility, VibrationUtility>()
            .AddSingleton<IResourceUtilities, ResourceUtilities>();

        // Enums are written as their names, and property names are camelCased, so ItemCount
        // becomes itemCount.
        mauiAppBuilder.Services.AddSingleton(serviceProvider => new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter() },
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        });

        mauiAppBuilder.Services.AddHttpClient();

        // The log file scanner-log.txt is placed in the platform's MyDocuments folder.
        mauiAppBuilder.Services.AddSingleton(serviceProvider =>
            new LoggerConfigurations(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                "scanner-log.txt"));

        return mauiAppBuilder;
    }
    
    public static MauiAppBuilder RegisterViews(this MauiAppBuilder mauiAppBuilder)
    {
        return RegisterNamespace(mauiAppBuilder, "renvaZa.Scanner.MobileApp.Views");
    }
    
    public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder mauiAppBuilder)
    {
        return RegisterNamespace(mauiAppBuilder, "renvaZa.Scanner.MobileApp.ViewModels");
    }

    public static MauiAppBuilder RegisterUtilities(this MauiAppBuilder mauiAppBuilder)
    {
        return RegisterNamespace(mauiAppBuilder, "renvaZa.Scanner.MobileApp.Utilities");
    }
    
    public static MauiAppBuilder RegisterServices(this MauiAppBuilder mauiAppBuilder, string ns)
    {
        // Matches the namespace exactly, so types in sub-namespaces such as
        // Services.Implementations are not part of this scan.
        var types = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.Namespace == ns);

        foreach (var serviceType in types.Where(t => t.IsInterface))
            if (!mauiAppBuilder.Services.Any(s => s.ServiceType == serviceType))
            {
                var implementations = types.Where(t => t.IsClass && t.IsAssignableTo(serviceType));

                // Only an interface with exactly one class implementing it in the same namespace
                // is registered. For example, two implementations give a count of 2, and the
                // interface is left unregistered.
                if (implementations.Count() != 0 && implementations.Count() <= 1)
                {
                    var implementationType = types.SingleOrDefault(t => t.IsClass && t.IsAssignableTo(serviceType));
                    if (implementationType != null)
                        mauiAppBuilder.Services.AddTransient(serviceType, implementationType);
                }
            }

        return mauiAppBuilder;
    }
    
    private static MauiAppBuilder RegisterNamespace(MauiAppBuilder mauiAppBuilder, string ns)
    {
        // StartsWith also takes in sub-namespaces, so classes under Utilities.Implementations or
        // Views.* are included.
        var services = Assembly.GetExecutingAssembly().GetTypes()
            .Where(t => t.Namespace?.StartsWith(ns) == true);

        foreach (var serviceType in services)
            if (!mauiAppBuilder.Services.Any(s => s.ServiceType == serviceType))
                if (!serviceType.IsInterface && !serviceType.IsAbstract)
                    mauiAppBuilder.Services.AddTransient(serviceType);

        return mauiAppBuilder;
    }
}
