/*
 * Base for lookup key definitions that record which KeyType they are. PrimaryKey and GlobalKey fix
 * the type in their constructors and pass its name to PropertyDef. Their Validate methods only run
 * the PropertyDef checks.
 */
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
    public class KeyDef : PropertyDef
    {
        #region Fields
        private KeyType _keyType;
        #endregion Fields
        /// <summary>
        /// The enum name, for example "PrimaryKey", becomes the name passed to PropertyDef.
        /// </summary>
        protected KeyDef(KeyType type)
            : base(type.ToString())
        {
            this._keyType = type;
        }

        /// <summary>
        /// Excluded from XML, so the key type comes only from the subclass constructor.
        /// </summary>
        [XmlIgnore]
        public KeyType KeyType
        {
            get
            {
                return this._keyType;
            }
            set
            {
                this._keyType = value;
            }
        }
        internal override void Validate(ImportDefinition importDefinition)
        {
            // Validate values
            base.Validate(importDefinition);
        }
    }
    /// <summary>
    /// PrimaryKey
    /// </summary>
    [XmlType("PrimaryKey")]
    public class PrimaryKey : KeyDef
    {
        public PrimaryKey()
            :
                base(KeyType.PrimaryKey)
        {
        }
        internal override void Validate(ImportDefinition importDefinition)
        {
            // Validate values
            base.Validate(importDefinition);
        }
    }
    /// <summary>
    /// GlobalKey
    /// </summary>
    [XmlType("GlobalKey")]
    public class GlobalKey : KeyDef
    {
        public GlobalKey()
            :
                base(KeyType.GlobalKey)
        {
        }
        internal override void Validate(ImportDefinition importDefinition)
        {
            // Validate values
            base.Validate(importDefinition);
        }
    }
}
