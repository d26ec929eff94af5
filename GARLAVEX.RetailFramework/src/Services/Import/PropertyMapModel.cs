/*
 * Describes how import columns map onto entity properties, as definitions that XmlSerializer
 * reads. PropertyMap splits a dotted Property into a top-level name and one nested name. It also
 * carries flags that choose whether the map applies when an entity is created or updated, plus
 * constraints, a filter function and a collection operation. ImportRegEx holds a named expression
 * and the Target entries its matches feed. ImportRegExReplace holds an expression and replacement
 * pair; ImportPropertyList.ProcessRow applies such pairs to a column's text, in list order, before
 * type conversion.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
    /// <summary>
    /// Property map to map a column to a property
    /// </summary>
    [XmlType("PropertyMap")]
    public class PropertyMap : PropertyDef
    {
        /// <summary>
        /// Keeps the Property attribute exactly as given, dots included, so XmlName can show it;
        /// _property keeps only the first segment.
        /// </summary>
        private string _propertyName;
        private string _property;
        /// <summary>
        /// Second segment of a dotted Property; it stays null when the value has no dot.
        /// </summary>
        private string _nestedProperty;
        private string _operation;
        private string _filterFunction;
        private bool _onNew;
        private bool _onUpdate;
        private ImportConstraint[] _constraints;

        /// <summary>
        /// Constructor
        /// </summary>
		public PropertyMap() : base("PropertyMap") 
		{ 
			// Both flags default to true, so a map whose XML leaves out OnNew or OnUpdate applies
			// to new and updated entities alike.
			_onNew = true;
			_onUpdate = true;
		    // Empty rather than null, so callers can enumerate Constraints when the XML has no
		    // Constraint elements.
		    _constraints = new ImportConstraint[0];
		}

        protected override string XmlName
        {
            get
            {
                return string.Format("Property=\"{0}\"", _propertyName);
            }
        }

        /// <summary>
        /// Property
		/// </summary>
		[XmlAttribute("Property")]
        public string Property
        {
            get
            {
                return _property;
            }
            set
            {
                // The raw value is stored before the split, so XmlName shows the attribute even
                // when the split below throws.
                _propertyName = value;
                _property = value;
                
                // "Price" gives Property "Price" and no nested property, and "Price.Retail" gives
                // "Price" and "Retail". "A.B.C" throws, after _property and _nestedProperty have
                // already been set to "A" and "B". A null value fails at Split.
                string[] props = _property.Split('.');
                if (props.Length > 1)
                {
                    _property = props[0];
                    _nestedProperty = props[1];
                    if (props.Length > 2)
                    {
                        string message = string.Format("'{0}' not supported.  Only one level of property namespace nesting supported.", value);
                        throw new VSFApplicationException(message);
                    }
                }
            }
        }

        /// <summary>
        /// Entity property filter function
        /// </summary>
		[XmlAttribute("FilterFunction")]
        public string FilterFunction
        {
            get
            {
                return _filterFunction;
            }
            set
            {
                _filterFunction = value;
            }
        }

        /// <summary>
        /// Operation to apply to collection properties
        /// </summary>
		[XmlAttribute("Operation")]
        public string Operation
        {
            get
            {
                return _operation;
            }
            set
            {
                _operation = value;
            }
        }

        /// <summary>
        /// Indicates whether the map is applied when a new entity is created
        /// </summary>
		[XmlAttribute("OnNew")]
        public bool OnNew
        {
            get
            {
                return _onNew;
            }
            set
            {
                _onNew = value;
            }
        }

        /// <summary>
        /// Indicates whether the map is applied when a new entity is updated
        /// </summary>
		[XmlAttribute("OnUpdate")]
        public bool OnUpdate
        {
            get
            {
                return _onUpdate;
            }
            set
            {
                _onUpdate = value;
            }
        }

        /// <summary>
        /// Set only by the Property setter, so it has no attribute of its own and is left out of
        /// serialization.
        /// </summary>
        [XmlIgnore]
        public string NestedProperty
        {
            get
            {
                return _nestedProperty;
            }
        }

        internal override void Validate(ImportDefinition importDefinition)
        {
            base.Validate(importDefinition);
            // Checks the top-level segment, which stays null only when Property was never set.
            if (_property == null)
            {
                string message = string.Format("{0} must have a property defined.", DisplayName);
                throw new VSFApplicationException(message);
            }
        }

		[System.Xml.Serialization.XmlElement("Constraint")]
		public ImportConstraint[] Constraints
		{
			get
			{
				return _constraints;
			}
			set
			{
				_constraints = value;
			}
		}
    }

    /// <summary>
    /// RegEx filter that writes to multiple properties
    /// </summary>
    [XmlType("RegEx")]
    public class ImportRegEx : PropertyDef
    {
        private string _name;
        private string _expression;
        /// <summary>
        /// Left null by the constructor, and this class has no Validate override to check it.
        /// </summary>
        private ImportRegExTarget[] _targetList;

        /// <summary>
        /// Constructor
        /// </summary>
		public ImportRegEx() : base("RegEx") { }

        protected override string XmlName
        {
            get
            {
                return string.Format("Name=\"{0}\"", Name);
            }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        [XmlAttribute("Expression")]
        public string Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                _expression = value;
            }
        }

        [XmlElement("Target")]
        public ImportRegExTarget[] TargetList
        {
            get
            {
                return _targetList;
            }
            set
            {
                _targetList = value;
            }
        }
    }

    /// <summary>
    /// RegEx target property
    /// </summary>
    [XmlType("Target")]
    public class ImportRegExTarget : ImportBase
    {
        private string _name;

        /// <summary>
        /// Constructor
        /// </summary>
		public ImportRegExTarget() : base("Target") { }

        protected override string XmlName
        {
            get
            {
                return string.Format("Name=\"{0}\"", Name);
            }
        }

        /// <summary>
        /// Match Name
        /// </summary>
		[XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Only the name is required; a Target without a Name attribute fails validation.
        /// </summary>
        internal override void Validate(ImportDefinition importDefinition)
        {
            if (_name == null)
            {
                string message = string.Format("{0} must have a name defined.", DisplayName);
                throw new VSFApplicationException(message);
            }
        }
    }

    [XmlType("Replace")]
    public class ImportRegExReplace : ImportBase
    {
        /// <summary>
        /// Pattern that ProcessRow passes to Regex.Replace, with Value as the replacement. For
        /// example, Expression "\s+" with Value " " turns "A  B" into "A B".
        /// </summary>
        private string _expression;
        private string _value;

        /// <summary>
        /// Constructor
        /// </summary>
        public ImportRegExReplace() : base("Replace") { }

        protected override string XmlName
        {
            get
            {
                return string.Format("Expression=\"{0}\"", Expression);
            }
        }

        /// <summary>
		/// Expression to find in the value of the corresponding column.
		/// </summary>
		[XmlAttribute("Expression")]
        public string Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                _expression = value;
            }
        }

        /// <summary>
        /// Value to replace any text matching the replace expression in the corresponding column
        /// </summary>
		[XmlAttribute("Value")]
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        internal override void Validate(ImportDefinition importDefinition)
        {
            string expression = Expression;
        }
    }
}
