/*
 * Runs one mapped business-component method by reflection for a given entity, in either the load
 * or the save direction. ExecuteComponent drives the flow. InitComponentFactory records display
 * names and picks a handler for the direction, then CreateComponentObject builds or reuses the
 * target object. The two Set*Property methods give that object the direction flag and a
 * MapHandler, and GetMethodParameters and InitParameters build the argument array. After the call,
 * the handler receives the return value and any by-reference results. The handler and the name
 * fields are replaced on every call, while the pool of named objects lasts as long as the factory
 * instance.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Win32;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework
{
    public class ComponentFactory
    {
        #region Constructors

        /// <summary>
        /// Leaves the object pool unset; CreateObjectCollection builds it only when a named object
        /// is first stored.
        /// </summary>
        public ComponentFactory()
        {
            _componentObjects = null;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Pool of component objects keyed by the map's Object name. It is kept across
        /// ExecuteComponent calls on this instance, so maps that share a name share one object.
        /// </summary>
        private ObjectCollection _componentObjects;

        /// <summary>
        /// Handler for the current execution. InitComponentFactory sets it and the later steps read
        /// it, so those steps need initialization to have run first.
        /// </summary>
        private ComponentHandler _componentHandler;

        /// <summary>
        /// Display names for log and exception text. Each InitComponentFactory call rewrites them,
        /// and ComponentHandler's name properties read them back.
        /// </summary>
        public string PropertyName;
        public string FieldName;
        public string ComponentName;
        public string EntityName;
        public string LibraryName;
        public string NamespaceName;
        public string ClassName;
        public string MethodName;

        /// <summary>
        /// Member names that SetDirectionProperty and SetHandlerProperty look up on the component
        /// object.
        /// </summary>
        private const string DirectionName = "IsLoad";
        private const string HandlerName = "Handler";

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the display names, using braced placeholders for a missing map or an empty value,
        /// then builds the handler for the direction. Returns false, after logging, when the
        /// direction is neither Load nor Save.
        /// </summary>
        private bool InitComponentFactory(ComponentDirections direction,
            ComponentPropertyMap cpm, Entity entity,
            DBEntityMapper mapper, LoadDataHandler loadDataHandler)
        {
            PropertyName = ((cpm == null) || (cpm.Property == null) || (cpm.Property.Length < 1)) ? "{NoProperty}" : cpm.Property;
            FieldName = ((cpm == null) || (cpm.Field == null) || (cpm.Field.Length < 1)) ? "{NoField}" : cpm.Field;
            // Prefers the property name whenever Property is non-null, even if it is empty. Field
            // is used only when Property is null, and "{NoComponent}" only when both are null.
            ComponentName = (cpm == null) ? "{NullComponentMap}" : ((cpm.Property != null) ? PropertyName : ((cpm.Field != null) ? FieldName : "{NoComponent}"));
            EntityName = ((entity == null) || (entity.EntityName == null) || (entity.EntityName.Length < 1)) ? "{NoEntity}" : entity.EntityName;
            LibraryName = ((cpm == null) || (cpm.Library == null) || (cpm.Library.Length < 1)) ? "{NoLibrary}" : cpm.Library;
            NamespaceName = ((cpm == null) || (cpm.Namespace == null) || (cpm.Namespace.Length < 1)) ? "{NoNamespace}" : cpm.Namespace;
            ClassName = ((cpm == null) || (cpm.Class == null) || (cpm.Class.Length < 1)) ? "{NoClass}" : cpm.Class;
            MethodName = ((cpm == null) || (cpm.Method == null) || (cpm.Method.Length < 1)) ? "{NoMethod}" : cpm.Method;

            switch (direction)
            {
                case ComponentDirections.Load:
                    // Only the load handler gets the load-data callback, which it uses to supply
                    // field-type parameters.
                    _componentHandler = new ComponentLoadHandler(
                        this, cpm, entity, mapper, loadDataHandler);
                    break;
                case ComponentDirections.Save:
                    _componentHandler = new ComponentSaveHandler(
                        this, cpm, entity, mapper);
                    break;
                default:
                    _componentHandler = null;
                    Logger.LogError(LogCategory.Component, "ComponentFactory.InitComponentFactory", "Component Handler is NULL for Component {0} and Entity {1}!", ComponentName, EntityName);
                    break;
            }

            return (_componentHandler != null);
        }

        /// <summary>
        /// Creates the pool on first need; later calls keep the existing collection and its
        /// entries.
        /// </summary>
        protected void CreateObjectCollection()
        {
            if (_componentObjects == null)
            {
                _componentObjects = new ObjectCollection();
            }
        }

        /// <summary>
        /// Checks that library, namespace and class are all non-empty before asking AssemblyUtils
        /// to instantiate the type. Any gap is logged and yields null rather than an exception.
        /// </summary>
        protected object CreateNewComponentObject(ComponentPropertyMap cpm)
        {
            if (cpm == null)
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.CreateNewComponentObject", "Component Property Map Class is NULL for Component {0} and Entity {1}!", ComponentName, EntityName);
                return null;
            }
            if ((cpm.Library == null) || (cpm.Library.Length < 1))
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.CreateNewComponentObject", "Component Property Map Library is Missing for Component {0} and Entity {1}!", ComponentName, EntityName);
                return null;
            }
            if ((cpm.Namespace == null) || (cpm.Namespace.Length < 1))
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.CreateNewComponentObject", "Component Property Map Namespace is Missing for Component {0} and Entity {1}!", ComponentName, EntityName);
                return null;
            }
            if ((cpm.Class == null) || (cpm.Class.Length < 1))
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.CreateNewComponentObject", "Component Property Map Class is Missing for Component {0} and Entity {1}!", ComponentName, EntityName);
                return null;
            }
            return AssemblyUtils.CreateAssemblyObject(cpm.Library, cpm.Namespace, cpm.Class);
        }

        /// <summary>
        /// Returns the pooled object when the map names one already in the pool, so that object is
        /// reused with whatever state it holds. Otherwise it builds a new one and, if the map has
        /// an Object name, stores it for later calls. Maps without a name get a fresh object each
        /// time. Unlike CreateNewComponentObject, a null map or a failed creation throws here.
        /// </summary>
        protected object CreateComponentObject(ComponentPropertyMap cpm)
        {
            if (cpm == null)
            {
                throw (new VSFException(VSFLayer.Connector, String.Format("Component Map Class is NULL for Entity {0}!", EntityName)));
            }
            object objClass = null;
            string objectName = cpm.Object;
            if ((objectName != null) && (objectName.Length > 0))
            {
                // try getting from pool
                if (_componentObjects != null)
                {
                    objClass = _componentObjects[objectName];
                    if (objClass != null)
                    {
                        return objClass;
                    }
                }
            }

            // create new object
            objClass = CreateNewComponentObject(cpm);
            // Turns the null from CreateNewComponentObject into an exception that carries the
            // library, namespace and class names.
            if (objClass == null)
            {
                string sMsg = String.Format("Component Object Class Failed to Load for Entity {0} (Library={1}, Namespace={2}, Class={3})!", EntityName, LibraryName, NamespaceName, ClassName);
                throw (new VSFException(VSFLayer.Connector, sMsg));
            }

            // save object to pool
            if ((objectName != null) && (objectName.Length > 0))
            {
                CreateObjectCollection();
                if (_componentObjects != null)
                {
                    _componentObjects[objectName] = objClass;
                }
            }

            return objClass;
        }

        /// <summary>
        /// Tells the component the direction by setting a public Boolean field named IsLoad or,
        /// failing that, a writable Boolean property of that name. A field of another type falls
        /// through to the property check, and when neither fits nothing is set. A null map or
        /// object throws.
        /// </summary>
        protected void SetDirectionProperty(ComponentPropertyMap cpm, object objClass)
        {
            string sMsg;

            if ((cpm == null) || (objClass == null))
            {
                sMsg = String.Format("Component Map Class is NULL or Object Class is NULL for Entity {0}!", EntityName);
                throw (new VSFException(VSFLayer.Connector, sMsg));
            }

            // The handler is read here without a null check, so InitComponentFactory must already
            // have produced one.
            Boolean fDirectionLoad = _componentHandler.IsLoad();

            // Try get field
            FieldInfo pInfo = objClass.GetType().GetField(DirectionName);
            if (pInfo != null)
            {
                if (pInfo.IsPublic)
                {
                    Type fi = pInfo.FieldType;
                    if (fi == typeof(Boolean))
                    {
                        pInfo.SetValue(objClass, fDirectionLoad);
                        return;
                    }
                }
            }

            // If not, try get property
            PropertyInfo prpInfo = objClass.GetType().GetProperty(DirectionName);
            if (prpInfo != null)
            {
                if (prpInfo.CanWrite)
                {
                    Type pi = prpInfo.PropertyType;
                    if (pi == typeof(Boolean))
                    {
                        prpInfo.SetValue(objClass, fDirectionLoad, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the component a MapHandler that wraps the current handler, through a public field
        /// or writable property named Handler of exactly that type, with the field taking
        /// precedence. A null map or object is logged and skipped rather than thrown.
        /// </summary>
        protected void SetHandlerProperty(ComponentPropertyMap cpm, object objClass)
        {
            if ((cpm == null) || (objClass == null))
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.SetDirectionProperty", "Component Map Class is NULL or Object Class is NULL for Entity {0}!", EntityName);
                return;
            }

            // A new wrapper is made on each call, so a pooled component with a matching member
            // always sees the handler of the current execution.
            MapHandler mh = new MapHandler(_componentHandler);

            // Try get field
            FieldInfo pInfo = objClass.GetType().GetField(HandlerName);
            if (pInfo != null)
            {
                if (pInfo.IsPublic)
                {
                    Type fi = pInfo.FieldType;
                    if (fi == typeof(MapHandler))
                    {
                        pInfo.SetValue(objClass, mh);
                        return;
                    }
                }
            }

            // If not, try get property
            PropertyInfo prpInfo = objClass.GetType().GetProperty(HandlerName);
            if (prpInfo != null)
            {
                if (prpInfo.CanWrite)
                {
                    Type pi = prpInfo.PropertyType;
                    if (pi == typeof(MapHandler))
                    {
                        prpInfo.SetValue(objClass, mh, null);
                    }
                }
            }
        }

        /// <summary>
        /// Treats every parameter except a pure out parameter as input, so ref parameters are
        /// filled before the call. A null ParameterInfo also counts as input.
        /// </summary>
        protected bool IsInParameter(ParameterInfo parmInfo)
        {
            bool fInParm = true;
            if (parmInfo != null)
            {
                if (parmInfo.IsOut)
                {
                    fInParm = false;
                }
            }

            return fInParm;
        }

        /// <summary>
        /// Reports both out parameters and ref parameters (detected by a by-ref parameter type) as
        /// outputs whose values are read back after the call. A null ParameterInfo gives false.
        /// </summary>
        protected bool IsOutParameter(ParameterInfo parmInfo)
        {
            bool fOutParm = false;
            if (parmInfo != null)
            {
                fOutParm = parmInfo.IsOut;
                if (!fOutParm)
                {
                    Type pi = parmInfo.ParameterType;
                    if (pi != null)
                    {
                        fOutParm = pi.IsByRef;
                    }
                }
            }

            return fOutParm;
        }

        /// <summary>
        /// Finds the public method named by the map and checks that its parameter count equals the
        /// number of mapped parameters, because later steps pair the two arrays by position. Each
        /// failure is logged and returns false.
        /// </summary>
        protected bool GetMethodParameters(ComponentPropertyMap cpm,
            object objClass, out MethodInfo mi, out ParameterInfo[] parmInfoArray,
            out ComponentParameter[] parms, out int iParmCount)
        {
            mi = null;
            parmInfoArray = null;
            parms = null;
            iParmCount = 0;

            if (cpm == null)
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.GetMethodParameters", "Component Map Class is NULL for Entity {0}!", EntityName);
                return false;
            }
            if (objClass == null)
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.GetMethodParameters", "Component Map Object Class is NULL for Class {0} and Entity {1}!", ClassName, EntityName);
                return false;
            }
            if ((cpm.Method == null) || (cpm.Method.Length < 1))
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.GetMethodParameters", "Component Property Map Method is Missing for Component {0} and Entity {1}!", ComponentName, EntityName);
                return false;
            }
            // Looks the method up by name only; an overloaded name makes GetMethod throw
            // AmbiguousMatchException rather than return null.
            mi = objClass.GetType().GetMethod(cpm.Method);
            if (mi == null)
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.GetMethodParameters", "Failed {0}.GetMethod({1}) for Component Property Map for Component {2} and Entity {3}!", ClassName, MethodName, ComponentName, EntityName);
                return false;
            }

            // Get parameter information from method
            parmInfoArray = mi.GetParameters();
            iParmCount = 0;
            if (parmInfoArray != null)
            {
                iParmCount = parmInfoArray.Length;
            }

            // Validate parameter count from props
            int iParmPropsCount = 0;
            parms = cpm.ComponentParameters;
            if (parms != null)
            {
                iParmPropsCount = parms.Length;
            }
            // A null ComponentParameters counts as zero, so a parameterless method matches a map
            // with no parameters. For example, a method taking (int, out string) with three mapped
            // entries fails here with "(2 != 3)".
            if (iParmCount != iParmPropsCount)
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.GetMethodParameters", "Incorrect Parameter Count ({0} != {1}) for Object {2} and Entity {3}!", iParmCount, iParmPropsCount, ComponentName, EntityName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the argument array by position. Input slots get a converted constant, a field
        /// value from the handler or an entity property value. Out parameters, null entries and
        /// unknown types get null. With no parameters objParms stays null, which Invoke accepts for
        /// a parameterless method.
        /// </summary>
        protected void InitParameters(ParameterInfo[] parmInfoArray,
            ComponentParameter[] parms, int iParmCount, out object[] objParms)
        {
            objParms = null;
            if (iParmCount != 0)
            {
                objParms = new object[iParmCount];
                int iParm = 0;

                // Walks parms while indexing parmInfoArray with the same counter;
                // GetMethodParameters has already checked that both have iParmCount entries.
                foreach (ComponentParameter parm in parms)
                {
                    object objVal = null;
                    if (parm != null)
                    {
                        ParameterInfo parmInfo = parmInfoArray[iParm];
                        if (IsInParameter(parmInfo))
                        {
                            switch (parm.Type)
                            {
                                case ParameterTypes.Constant:
                                    // Only constants are converted to the declared parameter type;
                                    // field and property values are passed exactly as the handler
                                    // returns them.
                                    objVal = MiscUtils.ConvertType(parm.Constant, parmInfo.ParameterType);
                                    break;
                                case ParameterTypes.Field:
                                    DBField dbField = parm.FieldReference;
                                    objVal = _componentHandler.GetFieldParameter(dbField);
                                    break;
                                case ParameterTypes.Property:
                                    string propName = parm.Property;
                                    objVal = _componentHandler.GetPropertyParameter(propName);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // Database nulls become plain null, so the method receives null instead of a
                    // DBNull object.
                    if (objVal == System.DBNull.Value)
                    {
                        objVal = null;
                    }
                    objParms[iParm] = objVal;
                    iParm++;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs one mapped component end to end. Initialization comes first because the later steps
        /// read the handler and name fields it sets. The direction and handler are placed on the
        /// object before the invoke so the method can use them. An initialization failure is only
        /// logged, while object, method and invocation failures throw VSFException.
        /// </summary>
        public void ExecuteComponent(ComponentDirections direction,
            ComponentPropertyMap cpm, Entity entity,
            DBEntityMapper mapper, LoadDataHandler loadDataHandler)
        {
            // initialize data in parameter handler
            if (!InitComponentFactory(direction, cpm, entity, mapper,
                loadDataHandler))
            {
                Logger.LogError(LogCategory.Component, "ComponentFactory.ExecuteComponent", "ComponentFactor.ExecuteComponent() - Initialize Component Factory Failed for Component {0} and Entity {1} is NULL!", ComponentName, EntityName);
                return;
            }

            // create (or locate) object from component map (cpm)
            object objClass = CreateComponentObject(cpm);
            if (objClass == null)
            {
                string sMsg = String.Format("Component Object Class Failed to Load for Component {0} and Entity {1} (Library={2}, Namespace={3}, Class={4})!", ComponentName, EntityName, LibraryName, NamespaceName, ClassName);
                throw (new VSFException(VSFLayer.Connector, sMsg));
            }

            // set direction property in business class if needed
            SetDirectionProperty(cpm, objClass);

            // set handler property access in business class if needed
            SetHandlerProperty(cpm, objClass);

            // get method and parameter list from class
            MethodInfo mi;
            ParameterInfo[] parmInfoArray;
            ComponentParameter[] parms;
            int iParmCount;
            if (!GetMethodParameters(cpm, objClass, out mi, out parmInfoArray,
                out parms, out iParmCount))
            {
                string sMsg = String.Format("Component Object Class Failed to Load for Component {0} and Entity {1} (Library={2}, Namespace={3}, Class={4})!", ComponentName, EntityName, LibraryName, NamespaceName, ClassName);
                throw (new VSFException(VSFLayer.Connector, sMsg));
            }

            // convert parms to objects
            object[] objParms;
            InitParameters(parmInfoArray, parms, iParmCount, out objParms);

            // invoke method
            object objReturn = null;
            // Exceptions from the component method are logged and rethrown as VSFException, with
            // the map names and the caught message.
            try
            {
                objReturn = mi.Invoke(objClass, objParms);
            }
            catch (Exception ex)
            {
                string sMsg = String.Format("Component Object Method Execute Failed for Component {0} and Entity {1} (Library={2}, Namespace={3}, Class={4}, Method={5}).  Exception={6}!", ComponentName, EntityName, LibraryName, NamespaceName, ClassName, MethodName, ex.Message);
                Logger.LogError(LogCategory.Component, "ComponentFactory.ExecuteComponent", "{0}", sMsg);
                throw (new VSFException(VSFLayer.Connector, sMsg));
            }
            // The return value is saved before the output parameters. So with the load handler, an
            // output mapped to the same property as the return value ends up as the stored value.
            _componentHandler.SaveReturnValue(objReturn);

            // save output parameters   
            if ((iParmCount != 0) && (objParms != null))
            {
                int iParm = 0;
                foreach (ComponentParameter parm in parms)
                {
                    if ((parm != null) && (_componentHandler.IsParameterSavable(parm)))
                    {
                        ParameterInfo parmInfo = parmInfoArray[iParm];
                        if (IsOutParameter(parmInfo))
                        {
                            object objValue = objParms[iParm];
                            _componentHandler.SaveParameterValue(parm, objValue);
                        }
                    }
                    iParm++;
                }
            }
        }

        #endregion
    }
}
