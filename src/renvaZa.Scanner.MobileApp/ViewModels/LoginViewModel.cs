/*
 * Drives a login screen. UrlPrefix, Username and SavePassword read and write straight through to
 * the preferences service, while Password is a generated observable field. Login finds a
 * configuration by prefix and stores its Firebase settings. It then signs in, stores the scanner
 * API URL, updates claims and checks the user's status and permissions. Every failure ends as an
 * alert, and only success saves or clears the password and navigates to the events view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Firebase.Auth;
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Model;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;
using Microsoft.Maui.ApplicationModel;

namespace renvaZa.Scanner.MobileApp.ViewModels;

public partial class LoginViewModel : BaseViewModel<LoginViewModel>
{
	private readonly ITuxedoConfigurationService _configurationService;
	private readonly IAuthenticationService _authenticationService;
	private readonly INullablePreferencesService _preferencesService;
	private readonly IUserService _userService;
	private readonly INavigationUtility _navigationUtility;
	private readonly IAlertUtility _alertUtility;
	private readonly ILogService _logService;
	private readonly IAppInfo _appInfo;

	/// <summary>
	/// Generates a Password property; setting it raises a property change, which reaches
	/// OnPropertyChanged below and re-queries CanLogin.
	/// </summary>
	[ObservableProperty]
	private string _password;

	public LoginViewModel(
		IAppInfo appInfo,
		ILogService logService,
		ITuxedoConfigurationService configurationService,
		IAuthenticationService authenticationService,
		INullablePreferencesService preferencesService,
		IUserService userService,
		INavigationUtility navigationUtility,
		IAlertUtility alertUtility)
	{
		_logService = logService.NotNull(nameof(logService));
		_configurationService = configurationService.NotNull(nameof(configurationService));
		_authenticationService = authenticationService.NotNull(nameof(authenticationService));
		_preferencesService = preferencesService.NotNull(nameof(preferencesService));
		_userService = userService.NotNull(nameof(userService));
		_navigationUtility = navigationUtility.NotNull(nameof(navigationUtility));
		_alertUtility = alertUtility.NotNull(nameof(alertUtility));
		_appInfo = appInfo.NotNull(nameof(appInfo));
	}

	public string UrlPrefix
	{
		// Values are trimmed on both read and write, so a whitespace-only entry becomes empty and
		// CanLogin treats it as missing.
		get => _preferencesService.UrlPrefix?.Trim();
		set
		{
			_preferencesService.UrlPrefix = value?.Trim();
			CustomSet();
		}
	}

	public string Username
	{
		get => _preferencesService.Username?.Trim();
		set
		{
			_preferencesService.Username = value?.Trim();
			CustomSet();
		}
	}

	public bool SavePassword
	{
		get => _preferencesService.SavePassword;
		set
		{
			_preferencesService.SavePassword = value;
			CustomSet();
		}
	}

	public string Version => $"{_appInfo.VersionString} ({_appInfo.BuildString}) {_appInfo.RequestedTheme}";

	/// <summary>
	/// Each property change raised through here re-evaluates LoginCommand's CanExecute, so the
	/// Login button follows the field values as they are edited.
	/// </summary>
	protected override void OnPropertyChanged(PropertyChangedEventArgs e)
	{
		base.OnPropertyChanged(e);
		RefreshCommands();
	}

	[RelayCommand(CanExecute = nameof(CanLogin))]
	private async Task Login()
	{
		// CanLogin returns false while IsWorking is set, which blocks a second login from starting
		// during this attempt.
		IsWorking = true;

		_logService.Information("Login from '{Username}' to prefix '{UrlPrefix}'", Username, UrlPrefix);

		string errorMessage = null;
		try
		{
			var configuration = await _configurationService.GetByPrefix(UrlPrefix);
			if(configuration is null)
			{
				throw new Exception("Cannot find configuration file");
			}

			// These preferences are overwritten before sign-in, so they keep the new prefix's
			// values even if sign-in then fails.
			_preferencesService.FirebaseApiKey = configuration.ApiKey;
			_preferencesService.FirebaseAuthDomain = configuration.AuthDomain;
			_preferencesService.FirebaseDatabaseUrl = configuration.DatabaseURL;

			var signInResult = await _authenticationService.SignInToFirebase(Username, Password);
			var scannerConfiguration = await _configurationService.GetScannerConfigurations(configuration);
			_preferencesService.ApiUrl = scannerConfiguration.ApiUrl;

			await _authenticationService.UpdateClaims(signInResult);

			var user = await _userService.GetById(signInResult.IdUser);
			// The user must be neither deleted nor inactive; a user named "renvaza" in any letter
			// case, such as "RenvaZa", skips only the CanScan check.
			if(user.Deleted || !user.Active || (user.UserName.ToLowerInvariant() != "renvaza" && !user.Permissions.CanScan))
			{
				errorMessage = Resources.InsufficientPermissions;
			}
		}
		catch(FirebaseAuthHttpException e)
		{
			errorMessage = Resources.LoginErrorMessage;

			_logService.Error(e, nameof(Login));
		}
		catch(HttpRequestException e)
		{

			// Unauthorized and NotFound both map to the generic login error; any other status
			// shows the exception's own message.
			if(e.StatusCode == HttpStatusCode.Unauthorized)
			{
				errorMessage = Resources.LoginErrorMessage;
			}
			else if(e.StatusCode == HttpStatusCode.NotFound)
			{
				errorMessage = Resources.LoginErrorMessage;
			}
			else
			{
				errorMessage = e.Message;
			}

			_logService.Error(e, nameof(Login));
		}
		catch(TaskCanceledException e)
		{
			// HttpClient reports request timeouts as TaskCanceledException, so a timeout is shown
			// as the server being unavailable.
			errorMessage = Resources.ServerUnavailable;

			_logService.Error(e, nameof(Login));
		}
		catch(KeyNotFoundException e)
		{
			errorMessage = Resources.UserNotFound;

			_logService.Error(e, nameof(Login));
		}
		catch(Exception e)
		{
			errorMessage = e.Message;

			_logService.Error(e, nameof(Login));
		}

		// A permission failure sets errorMessage without throwing, so it also ends here and blocks
		// navigation.
		if(!string.IsNullOrEmpty(errorMessage))
		{
			await _alertUtility.Display(Resources.Error, errorMessage, Resources.OK);
		}
		else
		{
			await DoSavePassword();
			await NavigateToEvents();
		}

		IsWorking = false;
	}

	[RelayCommand]
	private async Task PageAppearing()
	{
		await RetrievePassword();
	}

	private bool CanLogin()
	{
		return
			!IsWorking &&
			!string.IsNullOrWhiteSpace(UrlPrefix) &&
			!string.IsNullOrWhiteSpace(Username) &&
			!string.IsNullOrWhiteSpace(Password);
	}

	private void RefreshCommands()
	{
		LoginCommand.NotifyCanExecuteChanged();
	}

	private async Task NavigateToEvents()
	{
		await _navigationUtility.GoToEventsView();
	}

	private async Task RetrievePassword()
	{
		// Overwrites the field with the stored password each time the page appears.
		Password = await _preferencesService.GetPassword();
	}

	private async Task DoSavePassword()
	{
		// With saving turned off, any previously stored password is cleared rather than left in
		// place.
		if(!_preferencesService.SavePassword)
		{
			await _preferencesService.SetPassword(null);
			return;
		}

		await _preferencesService.SetPassword(Password);
	}
}
