/*
 * Describes entities that should share a venue but do not. It names the main entity, a first
 * entity with its ID, and optionally a second entity and ID, and composes the message when it is
 * read.
 */
using System;

namespace renvaZa.Infrastructure
{
    public class VenueMismatchException : Exception
    {
        private readonly string _mainEntity;
        private readonly string _firstEntity;
        private readonly string _secondEntity;
        private readonly int _firstId;
        /// <summary>
        /// Nullable because the second side of the mismatch is optional.
        /// </summary>
        private readonly int? _secondId;

        public VenueMismatchException(string main, string first, int firstId, string second = null, int? secondId = null)
        {
            _mainEntity = main;
            _firstEntity = first;
            _secondEntity = second;
            _firstId = firstId;
            _secondId = secondId;
        }

        public string Main => _mainEntity;
        public string First => _firstEntity;
        public string Second => _secondEntity;
        public int FirstId => _firstId;
        public int? SecondId => _secondId;

        public override string Message
        {
            get
            {
                // The second ID and the second entity name are each checked on their own, so
                // either can appear without the other.
                var strSecondId = !_secondId.HasValue ? string.Empty : $" (ID={_secondId})";
                var strSecondEntity = string.IsNullOrWhiteSpace(_secondEntity) ? string.Empty : " " + _secondEntity;

                // With main "Event", first "Shape" and ID 4, and second "Layout" with ID 9, this
                // gives "Venue mismatch between Shape (ID=4) and Event's Layout (ID=9)."; without
                // the second parts it ends in "Event's."
                return $"Venue mismatch between {_firstEntity} (ID={_firstId}) and {_mainEntity}'s{strSecondEntity}{strSecondId}.";
            }
        }
    }
}
