/*
 * Reports a missing object by numeric or external ID, with an optional parent given as a name/ID
 * pair. The base message comes from the type name of T in the generic subclass.
 */
using System;

namespace renvaZa.Infrastructure
{
    /// <summary>
    /// Its constructors are protected, so instances come from the generic subclass, which supplies
    /// the type name.
    /// </summary>
    public class ObjectNotFoundException : Exception
    {
        private int _id;
        private string _externalId;
        /// <summary>
        /// The parent name/ID pair is only stored and exposed; it does not appear in the message.
        /// </summary>
        private Tuple<string, int> _parent;

        protected ObjectNotFoundException(string typeName, int id, Tuple<string, int> parent) : base($"{typeName} {id} not found")
        {
            _id = id;
            _parent = parent;
        }

        /// <summary>
        /// A null externalId yields a message with two spaces and leaves IsExternal false.
        /// </summary>
        protected ObjectNotFoundException(string typeName, string externalId, Tuple<string, int> parent) : base($"{typeName} {externalId} not found")
        {
            _externalId = externalId;
            _parent = parent;
        }

        public int Id => _id;
        public string ExternalId => _externalId;
        public bool IsExternal => _externalId != null;
        public Tuple<string, int> Parent => _parent;
    }

    public class ObjectNotFoundException<T> : ObjectNotFoundException
    {
        /// <summary>
        /// With T as string and id 5, the message reads "String 5 not found".
        /// </summary>
        public ObjectNotFoundException(int id, Tuple<string, int> parent = null) : base(typeof(T).Name, id, parent)
        {
        }
        public ObjectNotFoundException(string externalId, Tuple<string, int> parent = null) : base(typeof(T).Name, externalId, parent)
        {
        }
    }
}
