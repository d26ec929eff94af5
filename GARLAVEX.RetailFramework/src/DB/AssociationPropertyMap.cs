namespace GARLAVEX.RetailFramework.DB
{
	using System;
	using System.Xml.Serialization;
	
	/// <summary>
	/// Maps an assocation between two tables based off a lock for load, 
	/// save, or load/save
	/// </summary>
	[XmlType("AssociationMap")]
	public class AssociationPropertyMap
	{
        private string _property;  // property name invoking association logic
        private string _mapper;  // associated mapper name
        private string _associationLock = EntityAssociationMap.DefaultAssociationLock;  // derived from EntityId by Default
        private string _associationKey;
        private string _associationIndex;
        private DeleteAction deleteAction;

        #region Properties
        /// <summary>
        /// Delete action performed automatically when related property deleted.
        /// </summary>
        [XmlAttribute("DeleteAction")]
        public DeleteAction DeleteAction
        {
            get { return deleteAction; }
            set { deleteAction = value; }
        }

        /// <summary>
        /// The mapped entityName for the associated database table.
        /// </summary>
        [XmlAttribute("Property")]
        public string Property
        {
            get { return _property; }
            set { _property = value; }
        }

        /// <summary>
        /// The associated mapper name to include with this associated join.
        /// </summary>
        [XmlAttribute("Mapper")]
        public string Mapper
        {
            get { return _mapper; }
            set { _mapper = value; }
        }

        /// <summary>
        /// Entity's property to use as the lock value for the association.
        /// </summary>
        [XmlAttribute("Lock")]
        public string AssociationLock
        {
            get { return _associationLock; }
            set { _associationLock = value; }
        }

        /// <summary>
        /// Primary key field for the lock value in the associated table.
        /// </summary>
        [XmlAttribute("Key")]
        public string AssociationKey
        {
            get { return _associationKey; }
            set { _associationKey = value; }
        }

        /// <summary>
        /// Index field for the lock value in the associated table.
        /// </summary>
        [XmlAttribute("Index")]
        public string AssociationIndex
        {
            get { return _associationIndex; }
            set { _associationIndex = value; }
        }
        #endregion Properties
	}
}
