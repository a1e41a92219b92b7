/*
 * Reports a required field that was null or empty, optionally naming the entity it belongs to.
 */
using System;

namespace renvaZa.Infrastructure
{
    public class RequiredFieldException : Exception
    {
        private readonly string _field;
        private readonly string _entity;

        public RequiredFieldException(string field, string entity = null)
        {
            _field = field;
            _entity = entity;
        }

        public string Field => _field;
        public string Entity => _entity;


        public override string Message
        {
            get
            {
                // A null, empty or whitespace entity is left out; field "Name" with entity "Event"
                // gives "Null or empty field 'Name' of entity 'Event'."
                var strEntity = string.IsNullOrWhiteSpace(_entity) ? string.Empty : " of entity '" + _entity + "'";

                return $"Null or empty field '{_field}'{strEntity}.";
            }
        }
    }
}
