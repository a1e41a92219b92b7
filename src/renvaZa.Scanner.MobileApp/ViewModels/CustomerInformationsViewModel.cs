/*
 * Loads the contact linked to a scanned ticket and shows its name, preferred phone and preferred
 * address as bindable text. Navigation passes in the ticket through ApplyQueryAttributes. Each
 * time the page appears, the generated PageAppearingCommand runs Refresh, which fills the
 * properties and keeps the raw number that OnCall dials. If the ticket has no contact id, or no
 * contact comes back, Refresh only sets ContactNotFound.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Extensions;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.DTO;
using renvaZa.Tuxedo.Model.Legacy.Firebase;
using renvaZa.Tuxedo.Model.Legacy.Firebase.Contact;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;

namespace renvaZa.Scanner.MobileApp.ViewModels;

public partial class CustomerInformationsViewModel : BaseViewModel<CustomerInformationsViewModel>, IQueryAttributable
{
    #region Fields
    private readonly IContactService _contactService;
    
    private VMShowScanTicket? _scanShowTicket;
    /// <summary>
    /// Raw number of the chosen phone, without its extension. It is null when the contact has no
    /// phone, and then OnCall does nothing.
    /// </summary>
    private string? _phoneToDial;
    
    #endregion Fields

    #region Properties

    [ObservableProperty]
    private bool _contactNotFound;
    
    [ObservableProperty]
    private string _contactName;
    
    [ObservableProperty]
    private string _phone;
    
    [ObservableProperty]
    private string _address;

    [ObservableProperty]
    private string _city;
    
    #endregion Properties

    public CustomerInformationsViewModel(IContactService contactService)
    {
        _contactService = ArgumentUtility.NotNull(contactService, nameof(contactService));            
    }

    #region Methods

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The indexer needs a "scan" entry, and a value of any other type is stored as null.
        // Refresh dereferences this field, so a ticket must be supplied before the page appears.
        _scanShowTicket = query["scan"] as VMShowScanTicket;
    }

    [RelayCommand]
    private async Task PageAppearing()
    {
        await Refresh();
    }

    [SuppressMessage("ReSharper", "UnusedMember.Global", Justification = "Use in XAML bindings")]
    public void OnCall()
    {
        if (string.IsNullOrWhiteSpace(_phoneToDial)) return;

        PhoneDialer.Open(_phoneToDial);
    }
    
    private async Task Refresh()
    {
        if (string.IsNullOrEmpty(_scanShowTicket!.IdContact))
        {
            ContactNotFound = true;
            return;
        }

        // Awaits the contact lookup and its address, email and phone lists together, then
        // deconstructs the four results in that order.
        var (contact, addresses, emails, phones) 
           = await _contactService.GetById(_scanShowTicket.IdContact)
                                  .WhenAll(_contactService.GetContactAddresses(_scanShowTicket.IdContact),
                                           _contactService.GetContactEmails(_scanShowTicket.IdContact),
                                           _contactService.GetContactPhones(_scanShowTicket.IdContact));

        if (contact == null)
        {
            ContactNotFound = true;
            return;
        }
        
        // Default entries sort first, then by Id, so FirstOrDefault below picks the default entry
        // or else the lowest Id: ids 7 (default), 4, 2 become 7, 2, 4.
        addresses = addresses.OrderBy(a => a.IsDefault ? 0 : 1)
                             .ThenBy(a => a.Id);

        emails = emails.OrderBy(a => a.IsDefault ? 0 : 1)
                             .ThenBy(a => a.Id);

        phones = phones.OrderBy(a => a.IsDefault ? 0 : 1)
                             .ThenBy(a => a.Id);

        ContactName = $"{contact.Lastname} {contact.Firstname}".Trim();

        var phone = phones.FirstOrDefault();
        _phoneToDial = phone?.Number;
        // Number "555" with extension "12" shows as "555 #12". With no extension, Trim drops the
        // trailing space, and with no phone at all the text ends up empty.
        var extension = string.IsNullOrWhiteSpace(phone?.Extension) ? "" : $"#{phone.Extension}";
        Phone = $"{_phoneToDial} {extension}".Trim();

        var address = addresses.FirstOrDefault();
        Address = $"{address?.Number} {address?.Street} {address?.Suite}".Trim();
        City = address?.City ?? "";
    }

    #endregion Methods
}
