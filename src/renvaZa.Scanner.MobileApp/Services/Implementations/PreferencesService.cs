/*
 * Stores app settings in the MAUI Preferences key-value store, and keeps the password and the
 * Firebase id token in an injected secure storage. Every preference helper takes its key from the
 * caller's member name, so a property's key is its own name and renaming it loses the stored
 * value. PreferencesService and NullablePreferencesService read the same keys: the first reads
 * strings through GetPreferenceNotNull with a null default, while the second passes null as an
 * explicit default and adds ShowEventDownloadStatus. Enums are kept as their names and string
 * arrays as comma-joined text, and secure-storage errors are logged and swallowed.
 */
using System;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Show;
using renvaZa.Scanner.MobileApp.Model;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services;

public class PreferencesService : BasePreferencesService, IPreferencesService
{
  public PreferencesService(ISecureStorage secureStorage, ILogService logService) : base(secureStorage, logService)
  {
  }

  /// <summary>
  /// Each getter and setter uses the property name, for example ApiUrl, as its key; an unset key
  /// reads back as null.
  /// </summary>
  public string UrlPrefix { get => GetPreferenceNotNull(); set => SetPreference(value); }
  public string Username { get => GetPreferenceNotNull(); set => SetPreference(value); }
  public string ApiUrl { get => GetPreferenceNotNull(); set => SetPreference(value); }
  public string SignalRUrl { get => GetPreferenceNotNull(); set => SetPreference(value); }
  public string FirebaseApiKey { get => GetPreferenceNotNull(); set => SetPreference(value); }
  public string FirebaseAuthDomain { get => GetPreferenceNotNull(); set => SetPreference(value); }
  public string FirebaseDatabaseUrl { get => GetPreferenceNotNull(); set => SetPreference(value); }
  public string ScannerName { get => GetPreferenceNotNull(); set => SetPreference(value); }

  /// <summary>
  /// The idToken from Firebase.
  /// </summary>
  public async Task<string?> GetIdToken() => await GetSecure(SecureStorageKeys.IdToken);
}

public class NullablePreferencesService : BasePreferencesService, INullablePreferencesService
{
  public NullablePreferencesService(ISecureStorage secureStorage, ILogService logService) : base(secureStorage, logService)
  {
  }

  /// <summary>
  /// Same keys as PreferencesService, so values written through either class are visible to the
  /// other.
  /// </summary>
  public string? UrlPrefix { get => GetPreference((string?)null); set => SetPreference(value); }
  public string? Username { get => GetPreference((string?)null); set => SetPreference(value); }
  public string? ApiUrl { get => GetPreference((string?)null); set => SetPreference(value); }
  public string? SignalRUrl { get => GetPreference((string?)null); set => SetPreference(value); }
  public string? FirebaseApiKey { get => GetPreference((string?)null); set => SetPreference(value); }
  public string? FirebaseAuthDomain { get => GetPreference((string?)null); set => SetPreference(value); }
  public string? FirebaseDatabaseUrl { get => GetPreference((string?)null); set => SetPreference(value); }
  public bool ShowEventDownloadStatus { get => GetPreference(false); set => SetPreference(value); }
  public string ScannerName { get => GetPreference((string?)null); set => SetPreference(value); }

  /// <summary>
  /// The idToken from Firebase.
  /// </summary>
  public Task<string?> GetIdToken() => GetSecure(SecureStorageKeys.IdToken);
}

public abstract class BasePreferencesService : IBasePreferencesService
{
  private readonly ISecureStorage _secureStorage;
  private readonly ILogService _logService;

  public BasePreferencesService(ISecureStorage secureStorage, ILogService logService)
  {
    _secureStorage = secureStorage;
    _logService = logService;
  }

  /// <summary>
  /// The default scan method.
  /// </summary>
  public ScanMethod ScanMethod { get => GetPreference(ScanMethod.Camera); set => SetPreference(value); }

  /// <summary>
  /// Controls how the events are sorted (display order) in the "Select your events" and "Edit your filter" screens
  /// </summary>
  public ShowSearchRequestOrderField SortEventsBy 
  { 
    // Goes through the generic enum overload: the name is stored as text, and an unset or
    // unparsable value yields Date.
    get => GetPreference(ShowSearchRequestOrderField.Date); 
    set => SetPreference(value); 
  }

  /// <summary>
  /// Controls the sort direction (display order) in the "Select your events" and "Edit your filter" screens
  /// </summary>
  public ShowSearchRequestOrderDirection SortEventsDirection 
  { 
    get => GetPreference(ShowSearchRequestOrderDirection.Ascending); 
    set => SetPreference(value); 
  }

  /// <summary>
  /// Controls the event types to be displayed in the "Select your events" screen
  /// </summary>
  public ShowSearchRequestFilter FilterEventsBy 
  { 
    get => GetPreference(ShowSearchRequestFilter.None); 
    set => SetPreference(value); 
  }

  /// <summary>
  /// Enables/disables the Autonomous mode (the tablet changes status every {time})
  /// </summary>
  public bool AutonomousModeEnabled { get => GetPreference(false); set => SetPreference(value); }

  /// <summary>
  /// How many seconds the tablet waits before every automatic status change
  /// </summary>
  public int AutonomousModeTimer { get => GetPreference(10); set => SetPreference(value); }

  public string[]? SupportedBarCodes
  {
    get
    {
      // Stored as comma-joined text; an unset, empty or whitespace value comes back as an empty
      // array, which triggers the default list below. Saving an empty array therefore also
      // restores these twelve defaults.
      var codes = GetPreference(Array.Empty<string>());
      if (codes.Length == 0)
      {
        return new[]
        {
          "Aztec",
          "Codabar",
          "Code39",
          "Code128",
          "DataMatrix",
          "Ean8",
          "Ean13",
          "Itf",
          "Pdf417",
          "QrCode",
          "UpcA",
          "UpcE"
        };
      }

      return codes;
    }
    set => SetPreference(value);
  }

  public bool SavePassword { get => GetPreference(false); set => SetPreference(value); }

  /// <summary>
  /// A null value removes the stored password instead of saving it; any storage error is logged,
  /// not thrown.
  /// </summary>
  public async Task SetPassword(string? value)
  {
    if (value == null)
    {
      await ClearSecure(SecureStorageKeys.Password);
    }
    else
    {
      await SaveSecure(SecureStorageKeys.Password, value);
    }
  }
  public Task<string?> GetPassword() => GetSecure(SecureStorageKeys.Password);

  public async Task SetIdToken(string? value)
  {
    if (value == null)
    {
      await ClearSecure(SecureStorageKeys.IdToken);
    }
    else
    {
      await SaveSecure(SecureStorageKeys.IdToken, value);
    }
  }

  #region Protected Preference Helpers

  /// <summary>
  /// Passes null as the default, so the result is null whenever the key has never been set.
  /// </summary>
  protected string GetPreferenceNotNull([CallerMemberName] string name = "") => Preferences.Get(name, null);

  protected string? GetPreference(string? defaultValue, [CallerMemberName] string name = "") => Preferences.Get(name, defaultValue);
  protected bool GetPreference(bool defaultValue, [CallerMemberName] string name = "") => Preferences.Get(name, defaultValue);
  protected int GetPreference(int defaultValue, [CallerMemberName] string name = "") => Preferences.Get(name, defaultValue);
  /// <summary>
  /// A missing or blank entry yields an empty array; otherwise the text is split on commas, so a
  /// stored element that itself held a comma comes back as two.
  /// </summary>
  protected string[] GetPreference(string[]? defaultValue, [CallerMemberName] string name = "")
  {
    var result = Preferences.Get(name, "");
    if (string.IsNullOrWhiteSpace(result))
    {
      return new string[] { };
    }
    return result.Split(",");
  }

  protected T GetPreference<T>(T defaultValue, [CallerMemberName] string name = "") where T : struct
  {
    // The default is stored as its name and parsed back. Enum.TryParse also accepts numeric text,
    // so a stored number parses even if no member has that value, while any other unparsable text
    // falls back to defaultValue. The bool and int overloads are picked before this one, so in
    // this class only enum properties reach it.
    var parsed = Enum.TryParse<T>(Preferences.Get(name, defaultValue.ToString()), out T result);

    return parsed ? result : defaultValue;
  }

  protected void SetPreference(string? value, [CallerMemberName] string name = "") => Preferences.Set(name, value);
  protected void SetPreference(bool value, [CallerMemberName] string name = "") => Preferences.Set(name, value);
  protected void SetPreference(int value, [CallerMemberName] string name = "") => Preferences.Set(name, value);
  protected void SetPreference(string[]? value, [CallerMemberName] string name = "") => Preferences.Set(name, string.Join(",", value!));
  /// <summary>
  /// Stores the enum by name through ToString, the form that the generic getter parses.
  /// </summary>
  protected void SetPreference<T>(T value, [CallerMemberName] string name = "") where T : struct => Preferences.Set(name, value.ToString());

  protected async Task SaveSecure(string storageKey, string value, [CallerMemberName] string origin = "")
  {
    try
    {
      await _secureStorage.Save(storageKey, value);
    }
    catch (Exception e)
    {
      _logService.Error(e, origin);
    }
  }

  /// <summary>
  /// Returns null when storage throws, after logging the error with the calling member's name.
  /// </summary>
  protected async Task<string?> GetSecure(string storageKey, [CallerMemberName] string origin = "")
  {
    try
    {
      return await _secureStorage.Get(storageKey);
    }
    catch (Exception e)
    {
      _logService.Error(e, origin);
    }

    return null;
  }

  /// <summary>
  /// Clear is called synchronously and a completed task is returned, so the Task signature matches
  /// SaveSecure and GetSecure while the work is already done on return.
  /// </summary>
  protected Task ClearSecure(string storageKey, [CallerMemberName] string origin = "")
  {
    try
    {
      _secureStorage.Clear(storageKey);
    }
    catch (Exception e)
    {
      _logService.Error(e, origin);
    }

    return Task.CompletedTask;
  }
  #endregion
}
