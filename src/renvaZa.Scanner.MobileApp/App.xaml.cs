using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Scanner.MobileApp.Factories;
using renvaZa.Scanner.MobileApp.Model.Messaging;
using renvaZa.Scanner.MobileApp.Services;
using Microsoft.Maui.Handlers;
using Serilog;
using System.Runtime.ExceptionServices;

namespace renvaZa.Scanner.MobileApp;

public partial class App : Application
{
    private readonly IMessenger _messagingCenter;
    private readonly ILogService _logService;
    private readonly IViewFactory _viewFactory;

    public App(IViewFactory viewFactory, IMessenger messagingCenter, ILogService logService, IDeviceService deviceService)
    {
        Current.UserAppTheme = AppTheme.Light;

        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

        InitializeComponent();
        _messagingCenter = messagingCenter;
        _logService = logService;
        _viewFactory = viewFactory;

        ModifyEntry();

        deviceService.MonitorNetworkConnection();
    }

    private void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
    {
        var exception = e.Exception;
        _logService.Error(exception, nameof(CurrentDomain_FirstChanceException), nameof(CurrentDomain_FirstChanceException));
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        var exception = (Exception)e.ExceptionObject;
        _logService.Error(exception, nameof(CurrentDomain_UnhandledException), nameof(CurrentDomain_UnhandledException));
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        var window = new Window(new AppShell())
        {
            Width = 700,
            Height = 850,
            X = -700,
            Y = 0
        };

        window.Activated += Window_Activated;
        window.Created += Window_Created;
        window.Backgrounding += Window_Backgrounding;
        window.Deactivated += Window_Deactivated;
        window.Destroying += Window_Destroying;
        window.Resumed += Window_Resumed;
        window.Stopped += Window_Stopped;

        return window;
    }

    private void Window_Stopped(object? sender, EventArgs e)
    {
        SendLifecycleEvent(LifecycleEvent.Stopped);
    }

    private void Window_Resumed(object? sender, EventArgs e)
    {
        SendLifecycleEvent(LifecycleEvent.Resumed);
    }

    private void Window_Destroying(object? sender, EventArgs e)
    {
        SendLifecycleEvent(LifecycleEvent.Destroying);

        if (sender is Window window)
        {
            window.Activated -= Window_Activated;
            window.Created -= Window_Created;
            window.Backgrounding -= Window_Backgrounding;
            window.Deactivated -= Window_Deactivated;
            window.Resumed -= Window_Resumed;
            window.Stopped -= Window_Stopped;
            window.Destroying -= Window_Destroying;
        }
    }

    private void Window_Deactivated(object? sender, EventArgs e)
    {
        SendLifecycleEvent(LifecycleEvent.Deactivated);
    }

    private void Window_Backgrounding(object? sender, BackgroundingEventArgs e)
    {
        SendLifecycleEvent(LifecycleEvent.Backgrounding);
    }

    private void Window_Created(object? sender, EventArgs e)
    {
        SendLifecycleEvent(LifecycleEvent.Created);
    }

    private void Window_Activated(object? sender, EventArgs e)
    {
        SendLifecycleEvent(LifecycleEvent.Activated);
    }

    public static new App Current => (App)Application.Current;

    private void SendLifecycleEvent(LifecycleEvent lifecycleEvent)
    {
        _logService.Information($"SendLifecycleEvent {lifecycleEvent.Cycle}");
        _messagingCenter.Send(lifecycleEvent);
    }

    private void ModifyEntry()
    {
#if ANDROID
        EntryHandler.Mapper.AppendToMapping("MyCustomization", (handler, view) =>
        {
            handler.PlatformView.KeyPress += (sender, e) =>
            {
                try
                {
                    if (e.KeyCode == Android.Views.Keycode.Tab || e.KeyCode == Android.Views.Keycode.Enter)
                    {
                        e.Handled = true;
                        if (e.KeyCode == Android.Views.Keycode.Enter && e.Event?.Action == Android.Views.KeyEventActions.Up)
                        {
                            ((Entry)handler.VirtualView).SendCompleted();
                        }
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
                catch (Exception ex)
                {
                    _logService.Error(ex, "Error while changing Entry behavior");
                }
            };
        });
#endif
    }
}
