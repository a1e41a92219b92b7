/*
 * Login page that receives its view model through the constructor and binds to it before the XAML
 * loads. It logs its construction and each disposal through the injected log service. Disposal
 * only sets a flag.
 */
using System;
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels;
using Microsoft.Maui.Controls;

namespace renvaZa.Scanner.MobileApp.Views;

public partial class LoginView : ContentPage, IDisposable
{
    private readonly ILogService _logService;
    private bool _disposedValue;

    public LoginView(
        LoginViewModel loginViewModel,
        ILogService logService)
    {
        _logService = logService;

        _logService.Information("LoginView - constructor");

        // The binding context is set before InitializeComponent, so bindings declared in XAML find
        // the view model as soon as they are created.
        BindingContext = loginViewModel.NotNull(nameof(loginViewModel));
        InitializeComponent();
    }

    protected virtual void Dispose(bool disposing)
    {
        _logService.Information("LoginView - dispose - disposedValue: {disposedValue}", _disposedValue);
        _logService.Information("LoginView - dispose - disposing: {disposing}", disposing);

        // The flag makes later calls do nothing beyond the two log lines above. No resources are
        // released here.
        if (!_disposedValue)
        {
            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Ne changez pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
