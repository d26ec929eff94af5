/*
 * Gives every stored retail record a shared base of local, central and global identifiers and
 * three timestamps, with load, save and delete calls that all go through the mapper returned by
 * EntityMapper. Property reads go through GetPropertyValue, which splits a dotted name such as
 * ProductClass.Id at its first dot, reads the first part on this object and hands the rest to the
 * sub-entity it gets back, so nested reads recurse one dot at a time. PropertyExists and
 * IsEntityProperty use the same split to check names without reading them. DependentEntitiesOk
 * walks the DependsOnEntity attributes of the concrete type, caching them per type in a static
 * dictionary, and fails at the first referenced record that has no positive central identifier.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using System.Xml.Serialization;
using System.Xml.Schema;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework
{
    [DebuggerDisplay("{EntityName} (Id={id.Value}, GarlavexId={garlavexId.Value}, GlobalId={globalId.Value})")]
    public abstract class Entity : BusinessObject, ICloneable
    {
        #region constants
        //
        // Constants for util data (we need to consolidate this with flags)
        //
        public const string ReasonInternalError = "Internal Error";
        /// <summary>
        /// Callers pass these reason texts as plain strings. ReasonDependentEntity ends with a
        /// colon and a space so that a name can be appended to it.
        /// </summary>
        public const string ReasonInsertNotSupported = "Inserts not supported for local entity";
        public const string ReasonGARLAVEXOnly = "Locally owned data. Only GARLAVEX data updated.";
        /// <summary>
        /// The retry and no-retry not-found reasons share their opening words and differ only by
        /// the trailing text, so code that compares them must match the whole string.
        /// </summary>
        public const string ReasonNotFound_Retry = "Local entity not found.";
        public const string ReasonNotFound_NoRetry = "Local entity not found.  No Retry";
        public const string ReasonOlderData = "Older data.";
        public const string ReasonOlderData_GARLAVEXOnly = "Older data.  Only GARLAVEX data updated.";
        public const string ReasonDependentEntity = "Dependent entity not found: ";

        public const string ReasonCrossCheckFailure = "Id Cross Check Failed. Possible duplicate";
        public const string ReasonDeleted = "Entity already deleted locally";
        #endregion

        #region constants
        /// <summary>
        /// SplitNamespace splits only at the first occurrence of this separator, so A.B.C gives the
        /// prefix A and the suffix B.C.
        /// </summary>
        private const string NamespaceSeparator = ".";
        #endregion

        #region properties
        /// <summary>
        /// The modified flag is left out of XML serialization. Only derived classes can raise it,
        /// and Reset clears it.
        /// </summary>
        [XmlIgnore]
        public bool Modified
        {
            get { return modified; }
            protected set { modified = value; }
        }

        /// <summary>
        /// Clears the flag only and leaves all data untouched. It is internal, so only code in this
        /// assembly can mark an entity as clean.
        /// </summary>
        internal void Reset()
        {
            modified = false;
        }

        /// <summary>
        /// Leaves every identifier and timestamp field null. XmlSerializer needs a public
        /// parameterless constructor on the concrete types it creates.
        /// </summary>
        public Entity()
        { 
        }

        // Do *not* remove the virtual modifier!
        // Expected behavior is that subentities will override EntityMapper, and create their own mapper
        [XmlIgnore]
        public virtual DBEntityMapper EntityMapper
        {
            // The mapper is looked up by runtime type on every access, so a call made through an
            // Entity reference still gets the derived type's mapper. Methods that use EntityMapper
            // more than once do a fresh lookup each time.
            get { return DBEntityMapper.GetMapper(this.GetType()); }
        }
        #endregion

        #region Namespace methods
        /// <summary>
        /// Parse a namespace from the beginning of a property name
        /// </summary>
        /// <param name="property">Property name, e.g.  <code>ProductClass.Id</code></param>
        /// <returns>Returns the namespace, e.g <code>ProductClass</code></returns>
        protected string PropNamespaceBegin(ref string property)
        {
            // A null name is returned unchanged as null, and there is no remainder to traverse.
            if (property == null)
                return null;

            string nsBegin, nsEnd;

            SplitNamespace(property, out nsBegin, out nsEnd);

            // For ProductClass.Id, property becomes ProductClass and Id is returned. For Price,
            // property stays Price and null is returned, which PropNamespaceEnd treats as no
            // traversal.
            property = nsBegin;
            return nsEnd;
        }

        /// <summary>
        /// Retrieve a subentity property using the namespace
        /// 
        /// e.g. - <code>ProductClass.Id</code> will be retrieved as <code>productClass.GetPropertyValue(Id)</code>
        /// </summary>
        protected void PropNamespaceEnd(string NamespaceTraverse, string propName, ref object propValue)
        {
            // A null remainder or a null value leaves propValue as it is, so a dotted read through
            // a null sub-entity yields null rather than an error.
            if (NamespaceTraverse != null && propValue != null)
            {
                Entity subEntity = propValue as Entity;
                if (subEntity != null)
                {
                    // The sub-entity resolves the remainder with its own GetPropertyValue, which
                    // splits again, so deeper paths recurse one level per dot.
                    propValue = subEntity.GetPropertyValue(NamespaceTraverse);
                }
                else
                {
                    // A non-null value that is not an Entity cannot take a remainder, so the read
                    // fails with InvalidPropertyException naming the first part.
                    throw new InvalidPropertyException("BusinessObject.PropNamespaceEnd", null, this, propName);
                }
            }
        }

        protected void SplitNamespace(string property, out string prefix, out string suffix)
        {
            if (property == null)
            {
                prefix = null;
                suffix = null;
                return;
            }

            // With no separator the whole name is the prefix and the suffix is null.
            int prfxIdx = property.IndexOf(NamespaceSeparator);
            if (prfxIdx < 0)
            {
                prefix = property;
                suffix = null;
            }
            else
            {
                prefix = property.Substring(0, prfxIdx);
                // A name with a trailing dot such as A. gives an empty suffix, not null.
                suffix = property.Substring(prfxIdx + NamespaceSeparator.Length);
            }
        }
        /// <summary>
        /// Test whether a given property is a namespace separated property.
        /// </summary>
        /// <param name="property">property name</param>
        /// <returns>true if property is a namespace property</returns>
        public static bool IsNamespaceProperty(string property)
        {
            // A dot anywhere in the name counts, including a leading or trailing one.
            return (property != null) && (property.IndexOf(NamespaceSeparator) >= 0);
        }

        /// <summary>
        /// Check whether the sub entity and sub entity property within a property namespace exist.
        /// eg test whether subEntity and subEntityPropertyName from subEntity.subEntityPropertyName exist.
        /// Return true if sub entity and sub entity property both exist, otherwise return false;
        /// </summary>
        protected bool IsSubEntityPropertyExist(string property)
        {
            if (property == null)
                return false;

            string subEntity;
            string subEntityPropertyName;

            SplitNamespace(property, out subEntity, out subEntityPropertyName);

            // check sub entity
            object propValue = GetPropertyValue(subEntity);
            // GetPropertyValue unwraps BusinessType values, so anything that is not an Entity
            // lands in the first branch below.
            Entity entity = propValue as Entity;

            // When the first part holds null or a plain value, only the first part's existence is
            // checked and the remainder is not. Category.Name therefore returns true when Category
            // exists but is currently null.
            if (entity == null)
            {
                if (!base.PropertyExists(subEntity))
                {
                    //Log warning as sub entity with given name is not found within current entity.
                    Logger.LogWarning(LogCategory.Entity, "Entity.IsSubEntityPropertyExist", "No Sub Entity '{0}' Found within Entity '{1}'!", subEntity, this.EntityName);
                    return false;
                }
            }
            else
            {
                // check sub entity property
                if (!entity.PropertyExists(subEntityPropertyName))
                {
                    //Log warning as sub entity property with given name is not found within sub entity.
                    Logger.LogWarning(LogCategory.Entity, "Entity.IsSubEntityPropertyExist", "No Sub Entity Property Name '{0}' Found within Sub Entity '{1}' within Entity '{2}'!",
                        subEntityPropertyName, subEntity, this.EntityName);
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Entity integral members
        #region Entity core members

        /// <summary>
        /// Local identifier
        /// </summary>
        public virtual BusinessId Id
        {
            // Virtual so derived types can redirect the local identifier. Load, DataSyncCopyTo and
            // SetNewGlobalId all read it through this property.
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Central identifier
        /// </summary>
        public virtual BusinessId GarlavexId
        {
            get { return _garlavexId; }
            set { _garlavexId = value; }
        }

        /// <summary>
        /// External generated global identifier.  Format:
        /// <code>{Business Partner number}.{Local Id}</code>
        /// </summary>
        public BusinessString GlobalId
        {
            get { return _globalId; }
            set { _globalId = value; }
        }

        /// <summary>
        /// Domain specific identifier.  This value may not be known, 
        /// and mean something entirely different between implementations 
        /// (e.g. SKU in ProductHeader), but it provides a means of external cross-reference.
        /// Also, DomainId enforces UI/Code consistency regarding DomainId.
        /// </summary>
        [XmlIgnore]
        public virtual BusinessString DomainId
        {
            // The mapper supplies the name of the property that holds the domain id, so the
            // property actually read differs per entity type.
            get
            {
                object domainId = GetPropertyValue(EntityMapper.DomainIdPropertyName);
                if (domainId is BusinessString)
                    return (BusinessString)domainId;

                // GetPropertyValue may return an unwrapped plain value, so it is wrapped again
                // here. A null result becomes a wrapper around a null string.
                return new BusinessString((string)domainId);
            }

            set
            {
                // Writes through the same mapped property name that the getter reads.
                SetPropertyValue(EntityMapper.DomainIdPropertyName, value);
            }
        }

        /// <summary>
        /// Invokes the local business partner to create a new GlobalId.  Note that thie
        /// does not save the entity.
        /// </summary>
        public void SetNewGlobalId()
        {
            // The format is site id, dot, local id; for example site 12 and Id 345 give 12.345. Id
            // must already hold a value, so this comes after the local id is assigned, and a
            // separate save is still needed.
            GlobalId = new BusinessString(string.Format("{0}.{1}", GlobalRegistry.SiteId, Id.Value.ToString()));
        }

        #endregion
        #region Entity time fields
        /// <summary>
        /// Timestamp of local update
        /// </summary>
        public BusinessDateTime Updated
        {
            get { return _updated; }
            set { _updated = value; }
        }

        /// <summary>
        /// Timestamp of arival to/from central sync
        /// </summary>
        public BusinessDateTime CentralSync
        {
            get { return _centralSync; }
            set { _centralSync = value; }
        }

        /// <summary>
        /// Timestamp of local enty creation
        /// </summary>
        public BusinessDateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }

        #endregion
        #region Entity database methods
        /// <summary>
        /// Bean name.  Valid names are dictated by implementation GARLAVEXTemplate. This name
        /// must correspond to beans supported by the GARLAVEXTemplate implementation used with
        /// this project.  Note that fields labeled "xxx" in the GarlavexTemplate implementation
        /// (GARLAVEX standard application fields) are not used as bean names and are not valid
        /// entity names.
        /// </summary>
        public virtual string EntityName
        {
            // Defaults to the runtime class name, so a class named ProductHeader gives
            // ProductHeader. GetNamespaceProperty and IsEntityProperty compare dotted prefixes
            // against this value.
            get { return GetType().Name; }
        }

        /// <summary>
        /// Generic context for this entity.  Consists of the entity name.
        /// </summary>
        public virtual string EntityContext
        {
            // The format adds nothing, so the context equals EntityName unless a derived type
            // overrides one of them.
            get { return string.Format("{0}", EntityName); }
        }

        /// <summary>
        /// Load the current object from database by id.
        /// </summary>
        /// <param name="id">id to use during the load</param>
        /// <returns>true if entity is successfully loaded, false otherwise.</returns>
        public virtual bool Load(BusinessId id)
        {
            // A null id returns false without calling the mapper or changing any field.
            if (BusinessId.IsNull(id)) return false;

            return EntityMapper.Load(this, id.Value);
        }

        /// <summary>
        /// If global id is wrong, lookup on domain id (if applicable for the entity)
        /// </summary>
        public void VerifyGlobalId()
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.VerifyGlobalId", "Entering");

            // When the mapper reports a mismatch, GlobalId is cleared and the entity is saved at
            // once, so this check can write to the database.
            if (!EntityMapper.VerifyGlobalIdentifiers(this))
            {
                Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Debug, "Entity.VerifyGlobalId", "Failed - reseting GlobalId to null");
                GlobalId = null;
                EntityMapper.Save(this);
            }
        }

        /// <summary>
        /// Load the current object from database by central Id.
        /// </summary>
        /// <param name="garlavexId">central id to use during the load</param>
        /// <returns>true if entity is successfully loaded, false otherwise.</returns>
        public virtual bool LoadByGarlavexId(BusinessId garlavexId)
        {
            if (BusinessId.IsNull(garlavexId)) return false;

            return EntityMapper.LoadByGarlavexId(this, garlavexId.Value);
        }

        public virtual bool LoadByGlobalId(BusinessString globalId)
        {
            if (BusinessString.IsNull(globalId)) return false;

            // Both a null wrapper and a wrapper holding an empty string are rejected before the
            // mapper is called.
            if (string.IsNullOrEmpty((string)globalId)) return false;

            // The literal GlobalId must match the search property name the mapper understands.
            return EntityMapper.LoadByExternalId(this, "GlobalId", (string)globalId);
        }

        public virtual bool LoadByExternalId(string searchProperty, BusinessId id)
        {
            if (BusinessId.IsNull(id)) return false;

            // The id is converted to int, so this overload reaches the mapper's integer search
            // while the string overload below reaches its string search.
            return EntityMapper.LoadByExternalId(this, searchProperty, (int)id);
        }

        public virtual bool LoadByExternalId(string searchProperty, string strId)
        {
            if (string.IsNullOrEmpty(strId)) return false;

            return EntityMapper.LoadByExternalId(this, searchProperty, strId);
        }

        /// <summary>
        /// Performs a load on any "contained" entity (a.k.a "sub-entities") for this entity.
        /// </summary>
        /// <returns>true if success, false if errors</returns>
        public virtual bool LoadAssociations()
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.LoadAssociations", "Entering for {0}", EntityName);
            // By default the sub-tree is loaded and dependent entities are not checked.
            return LoadAssociations(true, false);
        }

        /// <summary>
        /// Performs a load on any "contained" entity (a.k.a "sub-entities") for this entity.
        /// </summary>
        /// <param name="loadSubTree">true if sub-trees should be loaded, false otherwise</param>
        /// <returns>true if success, false if errors</returns>
        public virtual bool LoadAssociations(bool loadSubTree)
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.LoadAssociations", "Entering for {0}, load sub-tree = {1}", EntityName, loadSubTree);
            return LoadAssociations(loadSubTree, false);
        }

        /// <summary>
        /// Performs a load on any "contained" entity (a.k.a "sub-entities") for this entity.
        /// </summary>
        /// <param name="loadSubTree">true if sub-trees should be loaded, false otherwise</param>
        /// <returns>true if success, false if errors</returns>
        public virtual bool LoadAssociations(bool loadSubTree, bool fCheckDependentEntities)
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.LoadAssociations", "Entering for {0}, load sub-tree = {1}, check dependents = {2}", EntityName, loadSubTree, fCheckDependentEntities);
            // A missing mapper makes the && short-circuit, so false is returned without any load
            // being attempted.
            return EntityMapper != null && EntityMapper.LoadAssociations(this, loadSubTree, fCheckDependentEntities);
        }

        /// <summary>
        /// Deletes any "contained" entity (a.k.a "sub-entities") for this entity from
        /// the database.
        /// </summary>
        public virtual void DeleteAssociations()
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.DeleteAssociations", "Entering for {0}", EntityName);
            // With no mapper this does nothing and reports nothing.
            if (EntityMapper != null)
                EntityMapper.DeleteAssociations(this, true);
        }

        /// <summary>
        /// Performs a save on any "contained" entity (a.k.a "sub-entities") for this entity.
        /// </summary>
        public virtual void SaveAssociations()
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.SaveAssociations", "Entering for {0}", EntityName);
            // Uses the non-sync path with a full save type, like calling the two-argument overload
            // with false and EntitySaveType.Full.
            if (EntityMapper != null)
                EntityMapper.SaveAssociations(this, false, EntitySaveType.Full);
        }

        /// <summary>
        /// Performs a save on any "contained" entity (a.k.a "sub-entities") for this entity.
        /// </summary>
        public virtual void SaveAssociations(bool isEntitySync, EntitySaveType saveType)
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.SaveAssociations", "Entering for {0}", EntityName);
            if (EntityMapper != null)
                EntityMapper.SaveAssociations(this, isEntitySync, saveType);
        }
        #endregion
        #region DataSync Methods
        /// <summary>
        /// Copies sync identity onto another instance. The local Id is always overwritten with a
        /// new wrapper, while GlobalId is copied only when the target's is null or empty, so a
        /// target that already has a global id keeps it. The central id is not copied here and is
        /// only logged.
        /// </summary>
        public virtual void DataSyncCopyTo(Entity entityTo)
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.DataSyncCopyTo", "Enter - EntityTo (Id={0}, GarlavexId={1}, GlobalId={2} - EntityFrom (Id={3}, GarlavexId={4}, GlobalId={5}", entityTo.Id, entityTo.GarlavexId, entityTo.GlobalId, Id, GarlavexId, GlobalId);
            entityTo.Id = new BusinessId(Id);
            if (BusinessString.IsNullOrEmpty(entityTo.GlobalId))
                entityTo.GlobalId = new BusinessString(GlobalId);
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Debug, "Entity.DataSyncCopyTo", "Leaving - EntityTo (Id={0}, GarlavexId={1}, GlobalId={2} - EntityFrom (Id={3}, GarlavexId={4}, GlobalId={5}", entityTo.Id, entityTo.GarlavexId, entityTo.GlobalId, Id, GarlavexId, GlobalId);
        }

        public virtual DateTime GetUpdated()
        {
            // A null Updated gives Timeline.NullDate, so callers comparing dates always receive a
            // DateTime.
            DateTime updDateTime = Timeline.NullDate;
            if (Updated != null)
                updDateTime = Updated.Value;
            return updDateTime;
        }
        #endregion

        #region Dependent Entities
        /// <summary>
        /// Static and keyed by runtime type, so all instances of one entity type share a single
        /// attribute array. The dictionary is created on the first call to DependentEntitiesOk.
        /// </summary>
        private static Dictionary<Type, DependsOnEntityAttribute[]> dependsOnAttr = null;

        /// <summary>
        /// Checks, traverses any entity with the DependsOnEntity attribute to check if
        /// all of it's dependent entities are correctly sync'd with central.
        /// </summary>
        public bool DependentEntitiesOk()
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.DependentEntitiesOk", "Entering");
            Type entityType = GetType();

            if (dependsOnAttr == null)
                dependsOnAttr = new Dictionary<Type, DependsOnEntityAttribute[]>();

            if (!dependsOnAttr.ContainsKey(entityType))
            {
                // Cache Attrs
                object[] traversalAttrs = GetType().GetCustomAttributes(typeof(DependsOnEntityAttribute), true);
                DependsOnEntityAttribute[] attrs = new DependsOnEntityAttribute[traversalAttrs.Length];
                // GetCustomAttributes returns object[], so the items are copied into a typed array
                // that later calls can enumerate without casting.
                traversalAttrs.CopyTo(attrs, 0);
                dependsOnAttr[entityType] = attrs;
            }

            // A type with no attributes passes at once, and the first dependency that fails
            // returns false without checking the rest.
            foreach (DependsOnEntityAttribute attr in dependsOnAttr[entityType])
            {
                int referenceId = 0;
                // A ParentType of int means the named property holds a raw reference id, and any
                // value of zero or below fails.
                if (attr.ParentType == typeof(int))
                {
                    referenceId = (int)GetPropertyValue(attr.PropertyName);
                    if (referenceId <= 0)
                    {
                        Logger.LogWarning(LogCategory.ServiceBroker, "Entity.DependentEntitiesOk", "Cannot synchronize entity ({0}, Id={1}).  Dependent property {2} returned 0",
                            GetType().Name, Id, attr.PropertyName);
                        return false;
                    }
                }
                else
                {
                    // Otherwise the property holds an entity. A null reference is skipped and
                    // counts as satisfied, while a present parent needs a positive central id. For
                    // example, a parent whose GarlavexId is null leaves referenceId at 0 and
                    // fails.
                    Entity parentEntity = (Entity)GetPropertyValue(attr.PropertyName);
                    if (parentEntity != null)
                    {
                        if (!BusinessId.NullId(parentEntity.GarlavexId))
                            referenceId = parentEntity.GarlavexId.Value;

                        if (referenceId <= 0)
                        {
                            Logger.LogWarning(LogCategory.ServiceBroker, "Entity.DependentEntitiesOk", "Cannot syncronize entity ({0}, Id={1}).  Dependent Entity ({2}, Id={3}) has not yet synchronized",
                                GetType().Name, Id, attr.PropertyName, parentEntity.Id);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #endregion
        #region Entity
        /// <summary>
        /// Get a property value from this bean.  if the bean name equals <code>this.EntityName</code>,
        /// the property value of the bean is returned.
        /// If the the entity name doesn't equal <code>this.EntityName</code>, null is returned.
        /// 
        /// Namespace'd bean property names are only support one level deep.
        /// 
        /// </summary>
        /// <param name="property">Name of value to retreive.  May be in format of "Bean" or "Bean.Property"</param>
        public object GetNamespaceProperty(string property)
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.GetNamespaceProperty", "Looking for property {0}", property);
            string entityName;
            string namespaceProp;

            SplitNamespace(property, out entityName, out namespaceProp);

            // On an entity named Product, Product.Price reads Price and Store.Price returns null.
            // The comparison is ordinal, so product.Price also returns null.
            if (entityName != EntityName)
            {
                Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Debug, "Entity.GetNamespaceProperty", "EntityName {0} not found, returning null", EntityName);
                return null;
            }

            Object retVal = GetPropertyValue(namespaceProp);
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Debug, "Entity.GetNamespaceProperty", "Found value = {0}", retVal == null ? "<null>" : retVal.ToString());
            return retVal;
        }

        #endregion
        #endregion

        #region public methods
        /// <summary>
        /// Get the value of the property with the given name of the class.
        /// </summary>
        public override object GetPropertyValue(string propertyName)
        {
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.GetPropertyValue", "Looking for property {0}", propertyName);

            // The remainder is stripped off first, so the base class only ever sees the first part
            // of a dotted name.
            string NamespaceTraverse = PropNamespaceBegin(ref propertyName);
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Debug, "Entity.GetPropertyValue", "NamespaceTraverse = {0}", NamespaceTraverse == null ? "<null>" : NamespaceTraverse);

            object retVal = base.GetPropertyValue(propertyName);
            if (retVal != null)
            {
                // BusinessType wrappers are replaced by their ObjectValue before any traversal, so
                // callers get plain values.
                if (retVal is BusinessType)
                    retVal = ((GARLAVEX.RetailFramework.BusinessTypes.BusinessType)retVal).ObjectValue;
            }
            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Debug, "Entity.GetPropertyValue", "Found value = {0}", retVal == null ? "<null>" : retVal.ToString());

            // The remainder is resolved on the value just read. For A.B.C this object reads A, and
            // A then reads B.C.
            PropNamespaceEnd(NamespaceTraverse, propertyName, ref retVal);

            Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.GetPropertyValue", "Final value = {0}", retVal == null ? "<null>" : retVal.ToString());
            return retVal;
        }

        /// <summary>
        /// Checks whether a given property exists in this entity.
        /// This is here especially to deal with namespaces.
        /// </summary>
        /// <param name="property">Name of property to check</param>
        /// <returns>true if object exists, false otherwise.</returns>
        public override bool PropertyExists(string property)
        {
            // Dotted names are checked through the sub-entity, and plain names by the base class.
            if (IsNamespaceProperty(property))
            {
                // Check for sub entity within namespace
                return IsSubEntityPropertyExist(property);
            }
            else
                return base.PropertyExists(property);
        }

        /// <summary>
        /// Test whether a given property is valid for *this* entity.  Compares the Entity namespace (the prefix,
        /// e.g. <code>Product</code> in <code>Product.Id</code>).  If there isn't a prefix, then we're OK.
        /// if there IS a prefix, OK only if the prefix matches the entity name.
        /// </summary>
        public bool IsEntityProperty(string property)
        {
            if (IsNamespaceProperty(property))
            {
                string propPrefix;
                string propPostfix;

                SplitNamespace(property, out propPrefix, out propPostfix);

                // Example: Product.Id on a Product entity checks Id, while on a Store entity it
                // returns false. Product.Category.Name passes Category.Name on to PropertyExists,
                // which recurses.
                if (propPrefix != this.EntityName)
                {
                    return false;
                }

                return PropertyExists(propPostfix);
            }
            else
            {
                return PropertyExists(property);
            }
        }

        /// <summary>
        /// Retrieve a count of entities in the database for this entity.
        /// </summary>
        /// <returns>The count of rows in the database for this entity type.</returns>
        public int GetCount()
        {
            // summary aggregate query operations for this database table.
            return EntityMapper.GetCount();
        }

        /// <summary>
        /// The checks run in order: type, reference shortcut, base equality, then the six
        /// identifier and timestamp fields compared with the != operator of their types. The
        /// modified flag is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!(obj is Entity))
                return false;

            if (object.ReferenceEquals(obj, this))
                return true;

            if (!base.Equals(obj))
                return false;

            Entity entRef = (Entity)obj;

            if (this._id != entRef._id)
                return false;
            if (this._garlavexId != entRef._garlavexId)
                return false;
            if (this._globalId != entRef._globalId)
                return false;
            if (this._updated != entRef._updated)
                return false;
            if (this._centralSync != entRef._centralSync)
                return false;
            if (this._created != entRef._created)
                return false;

            return true;
        }

        /// <summary>
        /// The casts to object keep the null tests from calling this operator again and recursing.
        /// </summary>
        public static bool operator ==(Entity a, Entity b)
        {
            if ((object)a == null && (object)b == null)
                return true;
            if ((object)a == null || (object)b == null)
                return false;

            if (object.ReferenceEquals(a, b))
                return true;

            return a.Equals(b);
        }

        public static bool operator !=(Entity a, Entity b)
        {
            return !(a == b);
        }
        #endregion

        #region ICloneable Members
        public virtual object Clone()
        {
            Entity retVal;

            // MemberwiseClone makes a shallow copy. The clone shares the identifier and timestamp
            // wrapper objects and any sub-entity references with the original, and takes over its
            // modified flag.
            retVal = (Entity)this.MemberwiseClone();
            return retVal;
        }

        #endregion

        #region data
        private BusinessId _id;
        private BusinessId _garlavexId;
        private BusinessString _globalId;
        private BusinessDateTime _updated;
        private BusinessDateTime _centralSync;
        private BusinessDateTime _created;
        /// <summary>
        /// Starts false. In this class only the protected Modified setter can raise it, and only
        /// Reset clears it.
        /// </summary>
        private bool modified = false;
        #endregion
    }
}
