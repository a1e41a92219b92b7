/*
 * A message carrying event, contact, reservation and user ids, with its kind fixed by Type.
 */
using System;

namespace renvaZa.Tuxedo.Model.Legacy.Firebase.Messages.BackendNode
{
    public class NotifyPresenceMessage
    {
        public string Id { get; set; }

        public string IdEvent { get; set; }

        public string IdContact { get; set; }

        public string IdReservation { get; set; }

        public string IdUser { get; set; }

        /// <summary>
        /// Get-only with a constant value: serializers write it so a receiver can tell the message
        /// kind, but no input can change it.
        /// </summary>
        public string Type => "notifyPresence";
    }
}
