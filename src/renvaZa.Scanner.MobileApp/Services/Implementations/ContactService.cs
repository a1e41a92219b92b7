/*
 * Reads one contact and its addresses, phones and emails from a Firebase Realtime Database REST
 * endpoint whose base URL comes from preferences. Each URL template ends in an empty auth
 * parameter, which ITuxedoScannerHttpUtility.GetAuthInQuery fills with the stored ID token before
 * sending.
 */
namespace renvaZa.Scanner.MobileApp.Services;

using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Tuxedo.Model.Legacy.Firebase.Contact;
using System.Threading.Tasks;

internal class ContactService : IContactService
{
    private readonly IPreferencesService _preferencesService;
    private readonly ITuxedoScannerHttpUtility _httpUtility;
    private readonly ILogService _logService;

    /// <summary>
    /// {0} is the database URL and {1} the contact id; the auth value stays empty here so the HTTP
    /// utility inserts the token.
    /// </summary>
    private readonly string _ContactUrl = "{0}/application/contacts/contacts/{1}.json?auth=";
    /// <summary>
    /// The three dependency templates filter their collection on the idContact child, compared with
    /// the quoted contact id.
    /// </summary>
    private readonly string _ContactAddressesUrl = "{0}/application/contacts/contacts_address.json?orderBy=\"idContact\"&equalTo=\"{1}\"&auth=";
    private readonly string _ContactPhonesUrl = "{0}/application/contacts/contacts_phones.json?orderBy=\"idContact\"&equalTo=\"{1}\"&auth=";
    private readonly string _ContactEmailsUrl = "{0}/application/contacts/contacts_emails.json?orderBy=\"idContact\"&equalTo=\"{1}\"&auth=";

    public ContactService(ILogService logService, IPreferencesService preferencesService, ITuxedoScannerHttpUtility httpUtility)
    {
        _preferencesService = preferencesService.NotNull();
        _httpUtility = httpUtility.NotNull();
        _logService = logService.NotNull();
    }

    public async Task<Contact?> GetById(string id)
    {
        id.NotNullOrWhiteSpace();

        var firebaseDatabase = _preferencesService.FirebaseDatabaseUrl;
        var url = string.Format(_ContactUrl,
            firebaseDatabase,
            id);

        // Unlike the dependency lookups, errors here propagate to the caller.
        return await _httpUtility.GetAuthInQuery<Contact>(url);
    }

    public Task<IEnumerable<ContactAddress>> GetContactAddresses(string id)
    {
        return GetContactDependencies<ContactAddress>(id, _ContactAddressesUrl);
    }

    public Task<IEnumerable<ContactEmail>> GetContactEmails(string id)
    {
        return GetContactDependencies<ContactEmail>(id, _ContactEmailsUrl);
    }

    public Task<IEnumerable<ContactPhone>> GetContactPhones(string id)
    {
        return GetContactDependencies<ContactPhone>(id, _ContactPhonesUrl);
    }

    private async Task<IEnumerable<T>> GetContactDependencies<T>(string idContact, string baseUrl)
    {
        idContact.NotNullOrWhiteSpace();
        baseUrl.NotNullOrWhiteSpace();

        var firebaseDatabase = _preferencesService.FirebaseDatabaseUrl;
        var url = string.Format(baseUrl,
            firebaseDatabase,
            idContact);

        try
        {
            // The database returns matching records as an object keyed by record key, so the keys
            // are dropped and only the values are returned.
            var dependencies = await _httpUtility.GetAuthInQuery<IDictionary<string, T>>(url);
            if (dependencies is null)
            {
                return [];
            }
            return dependencies.Values;
        }
        catch(Exception ex)
        {
            // Any failure, whether HTTP or deserialization, is logged and reported as an empty
            // list, so a caller cannot tell a failure from a contact with no records.
            _logService.Error(ex, ex.Message);
            return [];
        }
    }
}
