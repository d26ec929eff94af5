/*
 * Describes one column of an imported file as read from a Column element: a required Name, an
 * optional Header text, an optional Position and any Replace rules. Validate is called from
 * ImportDefinition.Validate. It rejects a column without a name, fills in Header from Name when
 * neither Header nor Position was given, and then validates each Replace rule against the same
 * definition.
 */
using System;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
    [XmlType("Column")]
    public class ImportColumn : ImportBase
    {
        #region Fields
        private string _name;
        private string _header;
        private int _position;
        private ImportRegExReplace[] _importReplaceList;
        private string _type;
        #endregion Fields

        #region Constructor
        public ImportColumn()
            : base("Column")
        {
            // -1 means no Position attribute was given. XmlSerializer leaves this value in place
            // when the attribute is absent, and Validate tests for it.
            this._position = -1;
        }
        #endregion Constructor

        protected override string XmlName
        {
            get
            {
                // Yields a fragment such as Name="Sku" that identifies this column.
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
        [XmlAttribute("Header")]
        public string Header
        {
            get
            {
                return this._header;
            }
            set
            {
                this._header = value;
            }
        }
        [XmlAttribute("Position")]
        public int Position
        {
            get
            {
                return this._position;
            }
            set
            {
                this._position = value;
            }
        }
        [XmlElement("Replace")]
        public ImportRegExReplace[] ImportReplaceList
        {
            get
            {
                return this._importReplaceList;
            }
            set
            {
                this._importReplaceList = value;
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
        internal override void Validate(ImportDefinition importDefinition)
        {
            // These are required fields
            if (string.IsNullOrEmpty(this._name))
            {
                string message = string.Format("{0} must have a name defined.", this.DisplayName);
                throw new VSFApplicationException(message);
            }

            // If the column header wasn't defined, make it the name.
            if (string.IsNullOrEmpty(this._header) && this._position == -1)
            {
                // Example: <Column Name="Sku"/> ends with Header "Sku". <Column Name="Sku"
                // Position="2"/> keeps a null Header, because a Position was supplied.
                this._header = this._name;
            }

            // Replace is an optional repeated element, so the array stays null when a column has
            // none.
            if (this._importReplaceList != null)
            {
                foreach (ImportRegExReplace importReplaceColumn in this.ImportReplaceList)
                {
                    importReplaceColumn.Validate(importDefinition);
                }
            }
        }

    }
}
