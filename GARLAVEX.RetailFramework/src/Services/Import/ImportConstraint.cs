/*
 * Reads a Constraint element that names an Operation and the Property it applies to. Validate
 * requires both, and requires Property to equal the Name of one of the definition's ImportColumns,
 * so a constraint can only refer to a declared column.
 */
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
    [XmlType("Constraint")]
    public class ImportConstraint : PropertyDef
    {
        #region Fields
        private ConstraintOp _constraintOp;
        private string _importProp;
        #endregion Fields

        #region Constructor
        public ImportConstraint()
            : base("Constraint")
        {
        }
        #endregion Constructor

        #region Properties
        [XmlAttribute("Property")]
        public string Property
        {
            get
            {
                return this._importProp;
            }
            set
            {
                this._importProp = value;
            }
        }

        [XmlAttribute("Operation")]
        public ConstraintOp ConstraintOp
        {
            get
            {
                return this._constraintOp;
            }
            set
            {
                this._constraintOp = value;
            }
        }
        #endregion Properties

        // Validate constraint
        internal override void Validate(ImportDefinition importDefinition)
        {
            // We need an op
            if (this.ConstraintOp == 0)
            {
                // ConstraintOp is zero when the Operation attribute is missing, because the field
                // then keeps its default value.
                string message = string.Format("{0} requires a constraint operation.", this.DisplayName);
                throw new VSFApplicationException(message);
            }
            // The PropertyDef checks run only after the operation is known to be present.
            base.Validate(importDefinition);

            // Check property validity
            // We expect either an import property name
            if (string.IsNullOrEmpty(this.Property))
            {
                string message = string.Format("{0} requires an import property.", this.DisplayName);
                throw new VSFApplicationException(message);
            }

            bool found = false;
            // Matching is an exact, case-sensitive string comparison, so a constraint on "sku"
            // does not match a column named "Sku". This needs a non-null importDefinition, which
            // ImportDefinition.Validate supplies by passing itself down.
            foreach (ImportColumn columnMap in importDefinition.ImportColumns)
            {
                if (columnMap.Name == this.Property)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                string message = string.Format("{0} points to a column map {1} that does not exist.", this.DisplayName, this.ImportProp);
                throw new VSFApplicationException(message);
            }
        }
    }
}
