/*
 * Describes one entity that an import writes: its naming, behaviour flags, lookup keys,
 * constraints, list operations and property maps, as read from an Entity element. Validate passes
 * the enclosing definition down to the lookup keys, each constraint and each property map, so
 * constraints can check their column references.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
    [XmlType("Entity")]
    public class ImportEntity : ImportBase
    {
        public enum Action
        {
            Update,
            Refresh
        }

        #region Fields
        private string _name;
        private string _type;
        private LookupKeys _lookupKeys;
        private List<ImportConstraint> _constraints;
        private List<PropertyMap> _propertyMaps;
        private List<ImportListOp> _listOps;
        private string _saveFunction;
        private bool _updateAllowed;
        private bool _deleteAllowed;
        private bool _cache;
        #endregion Fields

        #region Constructor
        public ImportEntity()
            : base("Entity")
        {
            // The lists start empty so the Validate loops can run when the element has no such
            // children.
            this._constraints = new List<ImportConstraint>();

            this._propertyMaps = new List<PropertyMap>();

            this._listOps = new List<ImportListOp>();

            // When the attributes are absent, an entity allows updates and caching but not
            // deletes.
            this._updateAllowed = true;
            this._cache = true;
        }
        #endregion Constructor

        protected override string XmlName
        {
            get
            {
                return string.Format("Name=\"{0}\"", this.Name);
            }
        }
        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                // Type falls back to Name when no Type has been set. Name only fills a null Type,
                // while the Type setter always overwrites, so an explicit Type wins whichever
                // attribute is assigned first. For example, Name="Shipping" alone gives Type
                // "Shipping", while Name="Shipping" Type="Location" gives "Location".
                if (this._type == null)
                {
                    this._type = value;
                }
            }
        }
        [XmlAttribute("Type")]
        public string Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }
        [XmlAttribute("SaveFunction")]
        public string SaveFunction
        {
            get
            {
                return this._saveFunction;
            }
            set
            {
                this._saveFunction = value;
            }
        }
        [XmlAttribute("UpdateAllowed")]
        public bool UpdateAllowed
        {
            get
            {
                return this._updateAllowed;
            }
            set
            {
                this._updateAllowed = value;
            }
        }
        [XmlAttribute("DeleteAllowed")]
        public bool DeleteAllowed
        {
            get
            {
                return this._deleteAllowed;
            }
            set
            {
                this._deleteAllowed = value;
            }
        }
        [XmlAttribute("Cache")]
        public bool Cache
        {
            get
            {
                return this._cache;
            }
            set
            {
                this._cache = value;
            }
        }
        [XmlElement("Lookup")]
        public LookupKeys ImportLookupKeys
        {
            get
            {
                return this._lookupKeys;
            }
            set
            {
                this._lookupKeys = value;
            }
        }
        [XmlElement("Constraint")]
        public List<ImportConstraint> ImportConstraints
        {
            get
            {
                return this._constraints;
            }
            set
            {
                this._constraints = value;
            }
        }
        [XmlElement("ListOp")]
        public List<ImportListOp> ListOps
        {
            get
            {
                return this._listOps;
            }
            set
            {
                this._listOps = value;
            }
        }
        [XmlArray("PropertyMaps"), XmlArrayItem("PropertyMap")]
        public List<PropertyMap> PropertyMaps
        {
            get
            {
                return this._propertyMaps;
            }
            set
            {
                this._propertyMaps = value;
            }
        }
        /// <summary>
        /// Validate
        /// </summary>
        /// <param name="importDefinition">importDefinition</param>
        internal override void Validate(ImportDefinition importDefinition)
        {
            // Validate lookupkeys
            if (this.ImportLookupKeys != null)
            {
                // Lookup is optional; an entity without it skips the key checks.
                this.ImportLookupKeys.Validate(importDefinition);
            }

            // The constructor supplies an empty list, so this is null only if the setter replaced
            // it with null.
            if (this.ImportConstraints != null)
            {
                foreach (ImportConstraint constraint in this._constraints)
                {
                    constraint.Validate(importDefinition);
                }
            }

            // Validate our import properties.
            foreach (PropertyMap mapData in this._propertyMaps)
            {
                mapData.Validate(importDefinition);
            }
        }
    }
}
