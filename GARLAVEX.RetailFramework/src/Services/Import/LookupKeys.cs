/*
 * Holds the key definitions of a Lookup element, each optional and each a separate child element,
 * plus the NotFound and MultipleRows attributes. Validate checks only the keys that are present,
 * in a fixed order, and accepts a lookup with no keys at all.
 */
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
    [XmlType("Lookup")]
    public class LookupKeys : ImportBase
    {
        #region Fields
        /// <summary>
        /// Without a NotFound attribute this holds the enum's zero value.
        /// </summary>
        private NotFoundAction _notFound;
        /// <summary>
        /// Without a MultipleRows attribute this is MultipleRowAction.Fail rather than the enum's
        /// zero value.
        /// </summary>
        private MultipleRowAction _multipleRows = MultipleRowAction.Fail;
        private PrimaryKey _primaryKey;
        private GlobalKey _globalKey;
        private DomainKey _domainKey;
        private RemoteKey _remoteKey;
        private ExternalKey _externalKey;
        private KeySet _keySet;
        #endregion Fields

        #region Constructor
        public LookupKeys()
            :
                base("Lookup")
        {
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// The typeof argument ties each element name to its class. Because each key class sets its
        /// own KeyType in its constructor, the key type follows from which element was used.
        /// </summary>
        [XmlElement("PrimaryKey", typeof(PrimaryKey))]
        public PrimaryKey PrimaryKey
        {
            get
            {
                return this._primaryKey;
            }
            set
            {
                this._primaryKey = value;
            }
        }

        [XmlElement("GlobalKey", typeof(GlobalKey))]
        public GlobalKey GlobalKey
        {
            get
            {
                return this._globalKey;
            }
            set
            {
                this._globalKey = value;
            }
        }

        [XmlElement("DomainKey", typeof(DomainKey))]
        public DomainKey DomainKey
        {
            get
            {
                return this._domainKey;
            }
            set
            {
                this._domainKey = value;
            }
        }

        [XmlElement("RemoteKey", typeof(RemoteKey))]
        public RemoteKey RemoteKey
        {
            get
            {
                return this._remoteKey;
            }
            set
            {
                this._remoteKey = value;
            }
        }

        [XmlElement("ExternalKey", typeof(ExternalKey))]
        public ExternalKey ExternalKey
        {
            get
            {
                return this._externalKey;
            }
            set
            {
                this._externalKey = value;
            }
        }

        [XmlElement("KeySet", typeof(KeySet))]
        public KeySet KeySet
        {
            get
            {
                return this._keySet;
            }
            set
            {
                this._keySet = value;
            }
        }

        [XmlAttribute("NotFound")]
        public NotFoundAction NotFound
        {
            get
            {
                return this._notFound;
            }
            set
            {
                this._notFound = value;
            }
        }

        [XmlAttribute("MultipleRows")]
        public MultipleRowAction MultipleRows
        {
            get
            {
                return this._multipleRows;
            }
            set
            {
                this._multipleRows = value;
            }
        }
        #endregion Properties
        /// <summary>
        /// Keys are validated in this order: primary, global, domain, remote, external, then key
        /// set. The first invalid key throws, and the remaining keys are not checked.
        /// </summary>
        internal override void Validate(ImportDefinition importDefinition)
        {
            // Validate values
            if (this.PrimaryKey != null)
            {
                this.PrimaryKey.Validate(importDefinition);
            }
            if (this.GlobalKey != null)
            {
                this.GlobalKey.Validate(importDefinition);
            }
            if (this.DomainKey != null)
            {
                this.DomainKey.Validate(importDefinition);
            }
            if (this.RemoteKey != null)
            {
                this.RemoteKey.Validate(importDefinition);
            }
            if (this.ExternalKey != null)
            {
                this.ExternalKey.Validate(importDefinition);
            }
            if (this.KeySet != null)
            {
                this.KeySet.Validate(importDefinition);
            }
        }
    }
}
