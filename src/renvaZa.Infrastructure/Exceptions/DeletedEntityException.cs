/*
 * Carries the numeric or external ID of a deleted entity, plus an optional entity name, so callers
 * can tell which entity an operation hit and build the message on demand.
 */
using System;

namespace renvaZa.Infrastructure
{
    public class DeletedEntityException : Exception
    {
        /// <summary>
        /// Holds 0 when the external-ID constructor was used.
        /// </summary>
        private readonly int _id;
        /// <summary>
        /// Stays null when the numeric-ID constructor is used; IsExternal keys off this.
        /// </summary>
        private readonly string _externalId;
        private readonly string _entity;

        public DeletedEntityException(int id, string entity = null)
        {
            _entity = entity;
            _id = id;
        }

        public DeletedEntityException(string externalId, string entity = null)
        {
            _entity = entity;
            _externalId = externalId;
        }

        public int Id => _id;
        public string ExternalId => _externalId;
        public string Entity => _entity;
        /// <summary>
        /// A null externalId passed to the string constructor also leaves this false, so the
        /// message then shows ID 0.
        /// </summary>
        public bool IsExternal => _externalId != null;

        public override string Message
        {
            get
            {
                // For example, entity "Event" and id 5 give "Invalid operation on a deleted Event
                // ID 5"; a null entity leaves a double space there.
                var idText = IsExternal ? _externalId : _id.ToString();
                return $"Invalid operation on a deleted {_entity} ID {idText}";
            }
        }
    }
}
