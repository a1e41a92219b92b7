/*
 * Gender and title choices for a contact, each member tagged with the lowercase text that a
 * serializer honoring EnumMember writes and reads in place of the member name.
 */
using System.Runtime.Serialization;

namespace renvaZa.Tuxedo.Model.Legacy.Firebase.Contact
{
    public enum ContactGender
    {
        [EnumMember(Value = "man")]
        Man,
        [EnumMember(Value = "woman")]
        Woman,
        [EnumMember(Value = "neutral")]
        Neutral,
        [EnumMember(Value = "none")]
        None
    }

    public enum ContactTitle
    {
        [EnumMember(Value = "mr")]
        Mr,
        [EnumMember(Value = "mrs")]
        Mrs
    }
}
