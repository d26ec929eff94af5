/*
 * Defines the kinds of key an import definition can declare, as classes that XmlSerializer reads,
 * with element names taken from their XmlType attributes. Each key kind passes its own KeyType to
 * the KeyDef base constructor. Validation runs from the definition down: KeySet validates each of
 * its keys, and ExternalKey and ImportKey add a check that the Property attribute was given.
 */
using System.Xml;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
    /// <summary>
    /// Domain specific key
    /// </summary>
    [XmlType("DomainKey")]
    public class DomainKey : KeyDef
    {
        /// <summary>
        /// Constructor
        /// </summary>
		public DomainKey()
            : base(KeyType.DomainKey)
        {
        }
        /// <summary>
        /// Adds no rule of its own and only forwards to the base check, so any domain key that
        /// passes KeyDef validation is accepted.
        /// </summary>
        internal override void Validate(ImportDefinition importDefinition)
        {
            base.Validate(importDefinition);
        }
    }

    /// <summary>
    /// Remote key type
    /// </summary>
    [XmlType("RemoteKey")]
    public class RemoteKey : KeyDef
    {
        /// <summary>
        /// Constructor
        /// </summary>
		public RemoteKey()
            : base(KeyType.RemoteKey)
        {
        }

        internal override void Validate(ImportDefinition importDefinition)
        {
            base.Validate(importDefinition);
        }
    }

    /// <summary>
    /// External key
    /// </summary>
    [XmlType("ExternalKey")]
    public class ExternalKey : KeyDef
    {
        /// <summary>
        /// Filled from the Property attribute; it stays null when the attribute is absent, and
        /// Validate rejects that.
        /// </summary>
        private string _property;
        /// <summary>
        /// Constructor
        /// </summary>
		public ExternalKey()
            : base(KeyType.ExternalKey)
        {
        }

        /// <summary>
		/// Property associated with the external key
		/// </summary>
		[XmlAttribute("Property")]
        public string Property
        {
            get
            {
                return _property;
            }
            set
            {
                _property = value;
            }
        }

        internal override void Validate(ImportDefinition importDefinition)
        {
            base.Validate(importDefinition);
            // Only a missing attribute fails here; Property="" gives an empty string, which
            // passes.
            if (Property == null)
            {
                string message = string.Format("{0} must have a property defined.", DisplayName);
                throw new VSFApplicationException(message);
            }
        }
    }


    /// <summary>
    /// KeySet
    /// </summary>
    [XmlType("KeySet")]
    public class KeySet : ImportBase
    {
        /// <summary>
        /// Starts as an empty array so a KeySet built without keys has nothing to enumerate; the
        /// setter can still store null, which Validate allows for.
        /// </summary>
        private ImportKey[] _importKeys;
        /// <summary>
        /// Constructor
        /// </summary>
		public KeySet() : base("KeySet") { _importKeys = new ImportKey[0]; }

        /// <summary>
        /// List of import keys
        /// </summary>
        [XmlElement("Key")]
        public ImportKey[] ImportKeys
        {
            get
            {
                return _importKeys;
            }
            set
            {
                _importKeys = value;
            }
        }

        /// <summary>
        /// Checks only the contained keys and does not call base.Validate. The first key that fails
        /// throws, and the keys after it are not checked.
        /// </summary>
        internal override void Validate(ImportDefinition importDefinition)
        {
            if (ImportKeys != null)
            {
                foreach (ImportKey key in ImportKeys)
                {
                    key.Validate(importDefinition);
                }
            }
        }
    }


    /// <summary>
    /// Import key used for a keyset
    /// </summary>
    [XmlType("Key")]
    public class ImportKey : KeyDef
    {
        private string _property;
        /// <summary>
        /// Constructor
        /// </summary>
		public ImportKey() : base(KeyType.KeySet) { }

        /// <summary>
        /// Names this key by its property, so Property "Sku" gives the text Property="Sku". A null
        /// property formats as Property="".
        /// </summary>
        protected override string XmlName
        {
            get
            {
                return string.Format("Property=\"{0}\"", Property);
            }
        }

        /// <summary>
		/// Property associated with the external key
		/// </summary>
		[XmlAttribute("Property")]
        public string Property
        {
            get
            {
                return _property;
            }
            set
            {
                _property = value;
            }
        }

        internal override void Validate(ImportDefinition importDefinition)
        {
            base.Validate(importDefinition);
            // A key inside a KeySet must name the property it matches on, just as an ExternalKey
            // must.
            if (Property == null)
            {
                string message = string.Format("{0} must have a property defined.", DisplayName);
                throw new VSFApplicationException(message);
            }
        }
    }
}
