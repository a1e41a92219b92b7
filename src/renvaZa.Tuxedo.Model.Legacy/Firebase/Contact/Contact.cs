/*
 * A contact record plus address, email and phone variants that reuse the Basic* shapes and add
 * only IdContact and, for email, a newsletter flag.
 */
using System.Text.Json.Serialization;

namespace renvaZa.Tuxedo.Model.Legacy.Firebase.Contact
{
    public class Contact
    {
        public string Enterprise { get; set; }

        public string Firstname { get; set; }

        /// <summary>
        /// Gender, Language and Title are non-nullable enums, so a missing value reads as each
        /// enum's first member: Man, French and Mr.
        /// </summary>
        public ContactGender Gender { get; set; }

        /// <summary>
        /// Fixes the serialized name to lowercase id for System.Text.Json whatever naming policy is
        /// set; the other properties follow the serializer's policy.
        /// </summary>
        [JsonPropertyName("id")]
        public string Id { get; set; }

        public bool IsCorporate { get; set; }

        public Language Language { get; set; }

        public string Lastname { get; set; }

        public ContactTitle Title { get; set; }

    }

    public class ContactAddress : BasicAddress
    {
        public string IdContact { get; set; }
    }

    public class ContactEmail : BasicEmail
    {
        public string IdContact { get; set; }

        public bool NewsletterSubscription { get; set; }
    }

    public class ContactPhone : BasicPhone
    {
        public string IdContact { get; set; }
    }
}
