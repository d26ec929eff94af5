/*
 * Extends the party with first and last name, title, company and birth date. Its own Name property
 * keeps a separate name field. A set splits the name into first and last name, and each get
 * rebuilds the name from them, so first and last name win. Equals runs the party comparison, then
 * the person fields.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// The Person class supports the person or bussiness entity
	/// </summary>
	public class Person : Party
	{	
		#region Declarations
	
		/// <summary>
		/// Separate from the Party field of the same name; this class's Name never writes the base
		/// one, and Party.Equals compares only the base one.
		/// </summary>
		private BusinessString _name;
		private BusinessString _firstName;
		private BusinessString _lastName;
		private BusinessString _title;
		private BusinessString _companyName;
		private BusinessDateTime _birthDate;
		#endregion

		#region Constructors
		/// <summary>
		/// This is the default constructor
		/// </summary>
		public Person()
		{
			
		}
		#endregion

		#region Public Properties
		/// <summary>
        /// Name. Get assembles the Name property from the First and Last Names.  Set disassembles the full name
        /// and stores it in First and Last Names.
		/// </summary>
		public BusinessString Name
		{
            get
            {
                // Each read overwrites the stored name with what CreateFullName builds from the
                // current first and last names.
                _name = StrUtil.CreateFullName(_firstName, _lastName);
                return _name;
            }
			set
			{ 
				_name = value;
			    // Both name parts are replaced by what SplitFullName writes, so earlier FirstName
			    // and LastName values are lost.
			    StrUtil.SplitFullName( value, out _firstName, out _lastName );	            
			}
		}

		/// <summary>
		/// FirstName 
		/// </summary>
		[XmlElement( typeof(string) )]
		public BusinessString FirstName
		{
			get{ return _firstName; }
			set{ _firstName = value; }
		}
		
		/// <summary>
		/// LastName 
		/// </summary>
		[XmlElement( typeof(string) )]
		public BusinessString LastName
		{
			get{ return _lastName; }
			set{ _lastName = value; }
		}

		/// <summary>
		/// Title 
		/// </summary>
		[XmlElement( typeof(string) )]
		public BusinessString Title
		{
			get{ return _title; }
			set{ _title = value; }
		}

		/// <summary>
		/// CompanyName 
		/// </summary>
		[XmlElement( typeof(string) )]
		public BusinessString CompanyName
		{
			get{ return _companyName; }
			set{ _companyName = value; }
		}

		/// <summary>
		/// BirthDate 
		/// </summary>
		public BusinessDateTime BirthDate
		{
			get{ return _birthDate; }
			set{ _birthDate = value; }
		}

		/// <summary>
		/// A summary of person attributes.  PartySummary replaces PersonSummary
		/// </summary>
		public PartySummary PersonSummary
		{
			get
			{
				// A new summary is built from this person on every read; nothing is cached.
				PartySummary retVal = new PartySummary( this );
				return retVal;
			}
		}

		#endregion

		#region Equals

		/// <summary>
		/// Only another Person can be equal; after the Party checks pass, birth date, company,
		/// first name, last name and title must all match.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null)
				return false;

			if(!(obj is Person))
				return false;

			if(object.ReferenceEquals(obj, this))
				return true;

			// Test for equality of membership, not the entire hierarchy
			if (!base.Equals(obj))
				return false;

			Person thePerson = (Person)obj;

			if (_birthDate != thePerson._birthDate)
				return false;

			if (_companyName != thePerson._companyName)
				return false;

			if (_firstName != thePerson._firstName)
				return false;

			if (_lastName != thePerson._lastName)
				return false;

			if (_title != thePerson._title)
				return false;

			return true;
		}

		/// <summary>
		/// Same null handling as the Party operator; the object casts avoid re-entering this
		/// operator.
		/// </summary>
		public static bool operator== (Person a, Person b)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			// Return true if the fields defined in Equals match.
			return a.Equals(b);
		}

		public static bool operator != (Person a, Person b)
		{
			return !(a == b);
		}

		#endregion
	}
}
