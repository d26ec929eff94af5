using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework
{
    #region Map Handler Class - CMapHandler

    /// <summary>
    ///
    /// <b>Description: </b>
    /// Provides the base class for properly wrapping the storage of mapping
    /// for the various components.
    ///
    /// </summary>
    public class MapHandler
    {
        // Variables
        // store an object which this MapHandler will contain & wrap
        private ComponentHandler _componentHandler;

        /// <summary>
        /// Determines whether we are loading or saving.
        /// </summary>
        public bool IsLoad
        {
            get { return _componentHandler != null &&
                   _componentHandler.IsLoad (); }
        }

        /// <summary>
        /// Determines whether we are saving or loading.
        /// </summary>
        public bool IsSave
        {
            get { return _componentHandler != null &&
                   !_componentHandler.IsLoad (); }
        }

        /// <summary>
        /// Provides access to the backing object instance.
        /// </summary>
        public Entity Entity
        {
            get
            {
                if (_componentHandler != null)
                    return _componentHandler.Entity;
                else
                    return null;
            }
        }

        /// <summary>
        /// Provides access to the mapping instance.
        /// </summary>
        public DBEntityMapper Mapper
        {
            get
            {
                if (_componentHandler != null)
                    return _componentHandler.Mapper;
                else
                    return null;
            }
        }

        #region Data Access

        /// <summary>
        /// Retrieves a backing object property.
        /// </summary>
        /// <param name="propName">Name of property to retrieve</param>
        /// <returns></returns>
        public Object GetProperty (string propName)
        {
            Object result = null;

            if (this.Entity != null)
                result = this.Entity.GetPropertyValue (propName);

            return result;
        }

        /// <summary>
        /// Stores a backing objet property.
        /// </summary>
        /// <param name="propName">Name of property to store</param>
        /// <param name="propValue">Value of the property</param>
        public void SetProperty (string propName,
                                 Object propValue)
        {
            if (this.Entity != null)
                this.Entity.SetPropertyValue (propName, propValue);
        }

        /// <summary>
        /// Retrieves a mapped database field
        /// </summary>
        /// <param name="namespaceFieldName">Namespace/field to retrieve</param>
        /// <returns></returns>
        public Object GetField (string namespaceFieldName)
        {
            Object result = null;

            if (this.Mapper != null)
            {
                // Find the mapping
                DBPropertyMap map = this.Mapper.FindNamespacePropertyMap (namespaceFieldName);

                if (map != null)
                {
                    // Find the associated field
                    DBField field = map.Field;

                    if (field != null)
                        result = _componentHandler.GetFieldParameter (field);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets a Mapped database field
        /// </summary>
        /// <param name="namespaceFieldName">Namespace/field to store</param>
        /// <param name="fieldValue">Field value</param>
        public void SetField (string namespaceFieldName,
                              Object fieldValue)
        {
            if (this.Mapper != null)
            {
                // Find the mapping
                DBPropertyMap map = this.Mapper.FindNamespacePropertyMap (namespaceFieldName);

                if (map != null)
                {
                    // Find the associated field
                    DBField field = map.Field;

                    if (field != null)
                        field.FieldStorage = fieldValue;
                }
            }
        }

        #endregion

        #region Constructor
        public MapHandler (ComponentHandler ch)
        {
            _componentHandler = ch;
        }
        #endregion

    }
    #endregion


}
