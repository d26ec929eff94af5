/*
 * Groups the Entity elements of one named EntityList. Validate requires a Name and validates each
 * contained entity against the enclosing definition.
 */
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
    [XmlType("EntityList")]
    public class ImportEntities : ImportBase
    {
        #region Fields
        private string _name;
        private ImportEntity[] _entityList;
        #endregion Fields

        public ImportEntities()
            : base("EntityList")
        {
        }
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
            }
        }
        [XmlElement("Entity")]
        public ImportEntity[] EntityList
        {
            get
            {
                return this._entityList;
            }
            set
            {
                this._entityList = value;
            }
        }
        internal override void Validate(ImportDefinition importDefinition)
        {
            // We need a name to id
            if (this._name == null)
            {
                // Only a null Name is rejected, so Name="" passes; ImportColumn, by contrast, also
                // rejects an empty name.
                string message = string.Format("{0} must have a name defined.", this.DisplayName);
                throw new VSFApplicationException(message);
            }

            // Validate our entities
            if (this.EntityList != null)
            {
                // EntityList can be null when the element has no Entity children, and in that case
                // no entity is validated.
                foreach (ImportEntity entityData in this.EntityList)
                {
                    entityData.Validate(importDefinition);
                }
            }
        }
    }
}
