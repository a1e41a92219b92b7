/*
 * Shared shapes for an address, an email and a phone entry, each with an Id and an IsDefault flag
 * that starts false; the contact types extend them by inheritance.
 */
using System;

namespace renvaZa.Tuxedo.Model.Legacy.Firebase
{
    public class BasicAddress
    {
        public string City { get; set; }

        public string Country { get; set; }

        public string Id { get; set; }

        public bool IsDefault { get; set; }

        public string Number { get; set; }

        public string Postal { get; set; }

        public string Province { get; set; }

        public string Street { get; set; }

        public string Suite { get; set; }

        /// <summary>
        /// Nullable, so an address can have no type at all, whereas BasicPhone.Type is not nullable
        /// and reads as PhoneType.Home (value 0) when unset.
        /// </summary>
        public AddressType? Type { get; set; }

        public string VerifiedOn { get; set; }
    }

    public class BasicEmail
    {
        public string Email { get; set; }

        public string Id { get; set; }

        public bool IsDefault { get; set; }

        public EmailType? Type { get; set; }
    }

    public class BasicPhone
    {
        public string Id { get; set; }

        public bool IsDefault { get; set; }

        public string Number { get; set; }

        public PhoneType Type { get; set; }

        public string Extension { get; set; }

    }
}
