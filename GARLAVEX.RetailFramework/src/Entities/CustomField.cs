/*
 * Describes a custom field: the CustomFieldEntity it belongs to, its slot, label, property name
 * and CustomFieldType. Query support is reached through the entity's mapper.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    using System;
    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.BusinessTypes;

    public class CustomField : Entity
    {
        #region Constructor
        public CustomField()
        {
        }
        #endregion
        #region Properties
        private CustomFieldEntity _entity;
        private BusinessId _slot;
        private BusinessString _label;
        private BusinessString _propertyName;
        private CustomFieldType _type;
        private ICustomFieldQuery query;
        /// <summary>
        /// The first successful read casts the inherited EntityMapper to ICustomFieldQuery and
        /// caches it, and later reads reuse the cached object. When the mapper is null or lacks the
        /// interface, nothing is cached, so every read repeats the cast and throws a plain
        /// Exception.
        /// </summary>
        public ICustomFieldQuery Query
        {
            get
            {
                if (this.query == null)
                {
                    this.query = this.EntityMapper as ICustomFieldQuery;
                }
                if (this.query == null)
                {
                    String message = String.Format("Custom query type is not supported by the installed Application Connector");
                    throw new Exception(message);
                }
                return this.query;
            }
        }
        public CustomFieldEntity Entity { get { return _entity; } set { _entity = value; } }
        public BusinessId Slot { get { return _slot; } set { _slot = value; } }
        public BusinessString Label { get { return _label; } set { _label = value; } }
        public BusinessString PropertyName { get { return _propertyName; } set { _propertyName = value; } }
        public CustomFieldType Type { get { return _type; } set { _type = value; } }
        #endregion
        #region Object Overrides
        /// <summary>
        /// Shows the label when it has text, otherwise Entity's own ToString.
        /// </summary>
        public override string ToString()
        {
            if (!BusinessString.IsNullOrEmpty(this._label))
            {
                return this._label;
            }
            return base.ToString();
        }
        #endregion
    }
}
