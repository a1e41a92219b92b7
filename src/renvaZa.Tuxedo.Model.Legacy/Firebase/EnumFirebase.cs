/*
 * Type and language enums used by the Basic* shapes and by Contact, tagged with lowercase
 * EnumMember text. A serializer that ignores EnumMember, such as System.Text.Json's built-in enum
 * handling, writes the number or the member name instead.
 */
using System.Runtime.Serialization;


namespace renvaZa.Tuxedo.Model.Legacy.Firebase
{
    public enum AddressType
    {
        [EnumMember(Value = "home")]
        Home,
        [EnumMember(Value = "work")]
        Work,
        [EnumMember(Value = "shippping")]
        Shippping
    }

    public enum EmailType
    {
        [EnumMember(Value = "home")]
        Home,
        [EnumMember(Value = "work")]
        Work
    }

    public enum Language
    {
        [EnumMember(Value = "french")]
        French,
        [EnumMember(Value = "english")]
        English,
        [EnumMember(Value = "stardish")]
        Stardish
    }

    public enum PhoneType
    {
        [EnumMember(Value = "home")]
        Home,
        [EnumMember(Value = "work")]
        Work,
        [EnumMember(Value = "fax")]
        Fax,
        [EnumMember(Value = "mobile")]
        Mobile
    }
}
