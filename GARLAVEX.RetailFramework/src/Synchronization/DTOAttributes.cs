/*
 * Defines the attributes that DTO classes stack on themselves to describe their XML.
 * DTOXmlElementAttribute declares elements and their parent-child nesting, and the two
 * DTOPropertyMap subclasses map entity properties to elements. DTOXmlMapAttribute covers plain
 * values, with an optional nested object, named serialize and deserialize methods, a direction and
 * a TimeSync flag. PropertyIdMap covers ids that refer to another entity type and converts them
 * between local and remote form through that type's DB.DBEntityMapper.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Declares one XML element. A null parentElement marks a root, as with Coupons. childType is
	/// the entity type written at the element, or EntityCollection for a collection element.
	/// propName names a property of the parent entity, such as EventRSVPs on Customer, and is "[]"
	/// for collection items in the DTOs here.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]

	public class DTOXmlElementAttribute : Attribute {
		private string _parentElement;
		private string _propName;
		private Type _childType;
		private string _xmlElement;
		/// <summary>
		/// UniqueId and ParentUniqueId are not set by the constructor; they stay null unless given
		/// as named arguments, which no DTO here does.
		/// </summary>
		private string _uniqueId;
		private string _parentUniqueId;
		private DTOPurpose _purpose;
		private bool _strongAssociation = true;
		

		public DTOXmlElementAttribute(DTOPurpose purpose, string parentElement, string propName, Type childType, string xmlElement) {
			_purpose = purpose;
			_parentElement = parentElement;
			_propName = propName;
			_childType = childType;
			_xmlElement = xmlElement;			
		}

		public string ParentElement {
			get {
				return _parentElement;
			}
			set {
				_parentElement = value;
			}
		}

		public string PropName {
			get {
				return _propName;
			}
			set {
				_propName = value;
			}
		}

		public Type ChildType {
			get {
				return _childType;
			}
			set {
				_childType = value;
			}
		}

		public string ElementName {
			get {
				return _xmlElement;
			}
			set {
				_xmlElement = value;
			}
		}

		public bool StrongAssociation {
			get {
				return _strongAssociation;
			}
			set {
				_strongAssociation = value;
			}
		}
		
		public DTOPurpose Purpose {
			get {
				return _purpose;
			}
			set {
				_purpose = value;
			}
		}

		public string UniqueId {
			get {
				return _uniqueId;
			}
			set {
				_uniqueId = value;
			}
		}
		
		public string ParentUniqueId {
			get {
				return _parentUniqueId;
			}
			set {
				_parentUniqueId = value;
			}
		}
	}

	
	/// <summary>
	/// Shared base for property mappings: it records the entity type, property, element and purpose
	/// a mapping joins. It declares no AttributeUsage of its own; each subclass declares
	/// AllowMultiple so that one DTO can carry many mappings.
	/// </summary>
	public abstract class DTOPropertyMap : Attribute
	{
		private Type _entityType;
		private string _propertyName;
		private string _elementName;
		private DTOPurpose _purpose;
		
		public DTOPropertyMap(Type entityType,DTOPurpose purpose, string propertyName, string elementName)
		{
			// Type and element name are required, but propertyName may be null. These checks run
			// only in the constructor; the setters accept any value.
			if (entityType == null) {
				throw new ArgumentNullException("entityType");
			}

			if (elementName == null) {
				throw new ArgumentNullException("elementName");
			}

			_entityType = entityType;
			_purpose = purpose;
			_propertyName = propertyName;
			_elementName = elementName;
		}

		public Type ObjectType
		{
			get { return _entityType; }
			set { _entityType = value; }
		}

		public string PropertyName
		{
			get { return _propertyName; }
			set { _propertyName = value; }
		}

		public string ElementName
		{
			get { return _elementName; }
			set { _elementName = value; }
		}

		public DTOPurpose Purpose {
			get {
				return _purpose;
			}
			set {
				_purpose = value;
			}
		}

	}
	
	/// <summary>
	/// Maps a property that holds the id of a parentType entity, so that id can be converted
	/// between local and remote form. Required defaults to false through the five-argument
	/// constructor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class PropertyIdMap : DTOPropertyMap
	{
		private Type parentType;
		private bool required = false;
		
		public PropertyIdMap(Type entityType,DTOPurpose purpose, string propertyName, string elementName,Type parentType) : this(entityType,purpose,propertyName,elementName,parentType,false) {
		}

		public PropertyIdMap(Type entityType,DTOPurpose purpose, string propertyName, string elementName,Type parentType,bool required) : base(entityType,purpose,propertyName,elementName)
		{
			if (parentType == null) {
				throw new ArgumentNullException();
			}
			
			this.parentType = parentType;
			this.required = required;
		}
		
		public Type ParentType {
			get {
				return parentType;
			}
			set {
				parentType = value;
			}
		}
		
		public bool Required {
			get {
				return required;
			}
			set {
				required = value;
			}
		}
		
		/// <summary>
		/// Looks up the parentType mapper on each call and asks it for the local id that matches
		/// the given remote id; the result for an unknown id is up to the mapper.
		/// </summary>
		public BusinessId ConvertToLocalId(BusinessId id)
		{
			DB.DBEntityMapper parentMapper = DB.DBEntityMapper.GetMapper(parentType);
			
			BusinessId localId = parentMapper.GetLocalIdFromRemoteId(id);

			return localId;
		}
		
		public BusinessId ConvertToRemoteId(BusinessId id)
		{
			DB.DBEntityMapper parentMapper = DB.DBEntityMapper.GetMapper(parentType);
			
			BusinessId remoteId = parentMapper.GetRemoteIdFromLocalId(id);
			
			return remoteId;
		}
		
	}
	
	/// <summary>
	/// Maps a plain entity property to an element. NestedObject is null in most maps and "Address"
	/// for the address fields of Customer and Site. SerializeMethod and DeserializeMethod name
	/// methods on the DTO, as CustomerRegistrationDTO does with OnSerializeGroup.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class DTOXmlMapAttribute : DTOPropertyMap {
		private string _nestedObj;
		private string serializeMethodName;
		private string deserializeMethodName;
		/// <summary>
		/// TimeSync defaults to true and Direction to Both; the DTOs here change only TimeSync, and
		/// only through the named property.
		/// </summary>
		private bool _timeSync = true;
		private DTODirection _direction = DTODirection.Both;


		public DTOXmlMapAttribute(Type entityType, DTOPurpose purpose, string nestedObj, string propertyName, string elementName) : base(entityType,purpose,propertyName,elementName) {
			_nestedObj = nestedObj;
		}
		
		public DTOXmlMapAttribute(Type entityType, DTOPurpose purpose, string nestedObj, string propertyName, string elementName,bool timeSync) : this(entityType,purpose,nestedObj,propertyName,elementName)
		{
			_timeSync = timeSync;
		}

		public string SerializeMethod {
			get {
				return serializeMethodName;
			}
			set {
				serializeMethodName = value;
			}
		}

		public string DeserializeMethod {
			get {
				return deserializeMethodName;
			}
			set {
				deserializeMethodName = value;
			}
		}

		public DTODirection Direction {
			get {
				return _direction;
			}
			set {
				_direction = value;
			}
		}

		public string NestedObject
		{
			get { return _nestedObj; }
			set { _nestedObj = value; }
		}

		public bool TimeSync
		{
			get { return _timeSync; }
			set { _timeSync = value; }
		}

	}
}
