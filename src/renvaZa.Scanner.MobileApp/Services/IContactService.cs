/*
 * Declares lookups for a contact and its addresses, emails and phones; each takes the same contact
 * id, and each list comes from its own async call.
 */
using renvaZa.Tuxedo.Model.Legacy.Firebase.Contact;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IContactService
    {
        Task<Contact> GetById(string id);
        Task<IEnumerable<ContactAddress>> GetContactAddresses(string id);
        Task<IEnumerable<ContactEmail>> GetContactEmails(string id);
        Task<IEnumerable<ContactPhone>> GetContactPhones(string id);
    }
}
