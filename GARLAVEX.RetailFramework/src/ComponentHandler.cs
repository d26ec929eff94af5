/*
 * Supplies the direction-specific behavior that ComponentFactory calls while executing a
 * component: where parameter values come from, and where the return value and output parameters
 * go. The abstract base holds the map, entity and mapper, reads entity properties for property
 * parameters, and borrows display names from the factory for log text. The load variant pulls
 * field values through a load-data callback and writes results into entity properties named by the
 * map.
 */
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework
{
    public abstract class ComponentHandler
    {
        #region Constructors

        /// <summary>
        /// Stores the references as given; nulls are not rejected here but are reported by
        /// ValidateHandler.
        /// </summary>
        public ComponentHandler(ComponentFactory cf,
            ComponentPropertyMap cpm, Entity entity, DBEntityMapper mapper)
        {
            _cf = cf;
            _cpm = cpm;
            _entity = entity;
            _mapper = mapper;
        }

        #endregion

        #region Members

        protected ComponentFactory _cf;
        protected ComponentPropertyMap _cpm;
        protected Entity _entity;
        protected DBEntityMapper _mapper;

        /// <summary>
        /// These name properties read the factory's current fields, which InitComponentFactory has
        /// already filled with placeholders for missing values. The placeholders here apply only
        /// when the factory or the field itself is null.
        /// </summary>
        protected string PropertyName
        {
            get
            {
                string ret = ((_cf != null) && (_cf.PropertyName != null)) ? _cf.PropertyName : "{NoProperty}";
                return ret;
            }
        }

        protected string FieldName
        {
            get
            {
                string ret = ((_cf != null) && (_cf.FieldName != null)) ? _cf.FieldName : "{NoField}";
                return ret;
            }
        }
        protected string ComponentName
        {
            get
            {
                string ret = ((_cf != null) && (_cf.ComponentName != null)) ? _cf.ComponentName : "{NoComponent}";
                return ret;
            }
        }

        protected string EntityName
        {
            get
            {
                string ret = ((_cf != null) && (_cf.EntityName != null)) ? _cf.EntityName : "{NoEntity}";
                return ret;
            }
        }

        protected string LibraryName
        {
            get
            {
                string ret = ((_cf != null) && (_cf.LibraryName != null)) ? _cf.LibraryName : "{NoLibrary}";
                return ret;
            }
        }

        protected string ClassName
        {
            get
            {
                string ret = ((_cf != null) && (_cf.ClassName != null)) ? _cf.ClassName : "{NoClass}";
                return ret;
            }
        }

        protected string MethodName
        {
            get
            {
                string ret = ((_cf != null) && (_cf.MethodName != null)) ? _cf.MethodName : "{NoMethod}";
                return ret;
            }
        }

        public Entity Entity
        {
            get
            {
                return _entity;
            }
        }

        public DBEntityMapper Mapper
        {
            get
            {
                return _mapper;
            }
        }
        #endregion

        #region Methods

        public abstract bool IsLoad();

        /// <summary>
        /// Property parameters are read from the entity by name; with no entity the argument is
        /// null.
        /// </summary>
        public virtual object GetPropertyParameter(string propName)
        {
            object ret = null;
            if (_entity != null)
            {
                ret = _entity.GetPropertyValue(propName);
            }

            return ret;
        }

        /// <summary>
        /// Direction-specific steps called by ComponentFactory.ExecuteComponent, in this order:
        /// field values before the call, then the return value, then each savable output parameter.
        /// </summary>
        public abstract object GetFieldParameter(DBField dbField);

        public abstract void SaveReturnValue(object objReturn);

        public abstract bool IsParameterSavable(ComponentParameter parm);

        public abstract void SaveParameterValue(ComponentParameter parm, object objValue);

        /// <summary>
        /// Checks that the factory, map, entity and mapper are all set, logging and returning false
        /// at the first one missing.
        /// </summary>
        public virtual bool ValidateHandler()
        {
            if (_cf == null)
            {
                Logger.LogError(LogCategory.Component, "ComponentHandler.ValidateHandler", "Component Factory is NULL!");
                return false;
            }
            if (_cpm == null)
            {
                Logger.LogError(LogCategory.Component, "ComponentHandler.ValidateHandler", "Component Property Map is NULL for Component {0} and Entity {1}!", ComponentName, EntityName);
                return false;
            }
            if (_entity == null)
            {
                Logger.LogError(LogCategory.Component, "ComponentHandler.ValidateHandler", "Entity is NULL for Component {0} and Entity {1}!", ComponentName, EntityName);
                return false;
            }
            if (_mapper == null)
            {
                Logger.LogError(LogCategory.Component, "ComponentHandler.ValidateHandler", "Mapper is NULL for Component {0} and Entity {1}!", ComponentName, EntityName);
                return false;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Handler for the load direction. Inputs come from the entity and the load-data callback, and
    /// results are written into entity properties.
    /// </summary>
    public class ComponentLoadHandler : ComponentHandler
    {
        #region Constructors

        public ComponentLoadHandler(ComponentFactory cf,
            ComponentPropertyMap cpm, Entity entity, DBEntityMapper mapper,
            LoadDataHandler loadDataHandler)
            : base(cf, cpm, entity, mapper)
        {
            _loadDataHandler = loadDataHandler;
        }

        #endregion

        #region Members

        private LoadDataHandler _loadDataHandler;

        #endregion

        #region Methods

        /// <summary>
        /// Makes SetDirectionProperty set the component's IsLoad member to true.
        /// </summary>
        public override bool IsLoad()
        {
            return true;
        }

        /// <summary>
        /// Field parameters come from the load-data callback; a null field or a null callback
        /// yields null for that argument.
        /// </summary>
        public override object GetFieldParameter(DBField dbField)
        {
            object ret = null;
            if ((dbField != null) && (_loadDataHandler != null))
            {
                ret = _loadDataHandler.LoadDataFieldCallback(dbField);
            }

            return ret;
        }

        /// <summary>
        /// Stores the return value in the entity property named by the map's Property. With no
        /// property name or no entity, the return value is discarded.
        /// </summary>
        public override void SaveReturnValue(object objReturn)
        {
            if (_cpm != null)
            {
                string propName = _cpm.Property;
                if ((propName != null) && (propName.Length > 0) && (_entity != null))
                {
                    // only place return value to entity if property name is set
                    _entity.SetPropertyValue(propName, objReturn);
                }
            }
        }

        /// <summary>
        /// Only parameters for which IsPropertyParameter() is true and that name a non-empty
        /// property are written back.
        /// </summary>
        public override bool IsParameterSavable(ComponentParameter parm)
        {
            bool fSavable = false;
            if (parm != null)
            {
                fSavable = ((parm.IsPropertyParameter()) &&
                    (parm.Property != null) && parm.Property.Length > 0);
            }

            return fSavable;
        }

        /// <summary>
        /// Writes an output value, null included, into the named entity property, and checks the
        /// name and entity itself before doing so.
        /// </summary>
        public override void SaveParameterValue(ComponentParameter parm, object objValue)
        {
            if ((parm != null) && (parm.Property != null) &&
                (parm.Property.Length > 0) && (_entity != null))
            {
                string propName = parm.Property;
                _entity.SetPropertyValue(propName, objValue);
            }
        }

        /// <summary>
        /// Adds the load-data callback to the base checks, since field parameters in this direction
        /// depend on it.
        /// </summary>
        public override bool ValidateHandler()
        {
            if (!base.ValidateHandler())
            {
                return false;
            }
            if (_loadDataHandler == null)
            {
                Logger.LogError(LogCategory.Component, "ComponentLoadHandler.ValidateHandler", "Load Data Handler is NULL for Component {0} and Entity {1}!", ComponentName, EntityName);
                return false;
            }

            return true;
        }

        #endregion
    }
}
