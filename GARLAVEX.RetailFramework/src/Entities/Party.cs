/*
 * Holds a customer or contact's account number, name, e-mail, phones, address and sign-up source,
 * plus four related collections. Callers fill it through plain property setters, and NewNote
 * appends to the notes collection. Equality is by value: Equals compares base entity data and the
 * scalar fields. The == and != operators handle null and identical references, then defer to
 * Equals. The related collections take no part in equality.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// The Party class provides the interface for manipulating 
	/// Person or Organization business entities. 
	/// </summary>
	[XmlInclude( typeof(NoteHistory) )]
	public class Party : Entity
	{
		#region Declarations

		private BusinessString _accountNumber;
		private BusinessString _name;
		private EmailAddress   _email;
		private Phone          _phone;
		private Phone          _cell;
		private Phone          _fax;
		private Address        _address;
		/// <summary>
		/// These four collections are read through their properties, which put an empty collection
		/// in place of a null field.
		/// </summary>
		private EntityCollection _groupMemberships;
		private EntityCollection _eventRSVPs;
		private EntityCollection _clubMemberships;
		private EntityCollection _notesHistory;
		private SignupSource     _signupSource;

		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public Party()
		{
			// POS is the value whenever a caller never sets SignupSource, and Equals compares it,
			// so two parties differing only in source are unequal.
			_signupSource = SignupSource.POS;
		}
		#endregion

		#region Public Properities
		/// <summary>
		/// AccountNumber 
		/// </summary>
		public virtual BusinessString AccountNumber
		{
			get{ return _accountNumber; }
			set{ _accountNumber = value; }
		}

		/// <summary>
		/// Name 
		/// </summary>
		public BusinessString Name
		{
			get{ return _name; }
			set{ _name = value; }
		}

		/// <summary>
		/// EMail 
		/// </summary>
		public EmailAddress EMail
		{
			get{ return _email; }
			set{ _email = value; }
		}

		/// <summary>
		/// Phone 
		/// </summary>
		public Phone Phone
		{
			get{ return _phone; }
			set{ _phone = value; }
		}

		/// <summary>
		/// Cell 
		/// </summary>
		public Phone Cell
		{
			get{ return _cell; }
			set{ _cell = value; }
		}

		/// <summary>
		/// Fax 
		/// </summary>
		public Phone Fax
		{
			get{ return _fax; }
			set{ _fax = value; }
		}

		/// <summary>
		/// Address. Address has a 1 to 1 relationship with Party
		/// and may be NULL
		/// </summary>
		public Address Address
		{
			get{ return _address; }
			set{ _address = value; }
		}

		/// <summary>
		/// GroupMemberships. PartyGroupMembership has a 1 to many relationship 
		/// with Party and may be NULL
		/// </summary>
		public EntityCollection GroupMemberships
		{
			get
			{
				// Reading never yields null: a null field, even one assigned null through the
				// setter, is replaced here with a new empty collection.
				if (_groupMemberships == null)
				{
					_groupMemberships = new EntityCollection();
				}
				return _groupMemberships; 
			}
			set{ _groupMemberships = value; }
		}

		/// <summary>
		/// EventRSVPs. EventRSVPs are typed by the members of the GroupMemberships
		/// property and may be NULL
		/// </summary>
		public EntityCollection EventRSVPs
		{
			get
			{
				if (_eventRSVPs == null)
				{
					_eventRSVPs = new EntityCollection();
				}
				return _eventRSVPs; 
			}
			set{ _eventRSVPs = value; }
		}
		/// <summary>
		/// ClubMemberships. ClubMemberships have a 1 to many relationship with 
		/// PartyGroupMembership(s) and can return NULL
		/// </summary>
		public EntityCollection ClubMemberships
		{
			get
			{
				if (_clubMemberships == null)
				{
					_clubMemberships = new EntityCollection();
				}
				return _clubMemberships;
			}
			set{ _clubMemberships = value; }
		}

        /// <summary>
        /// NotesHistory. Notes may be free form text in the Text field or a structured series of notes
        /// using the Subject and Text.  Notes have a 1-to-many relationship with Party.  Notes may be NULL.
        /// </summary>
        public EntityCollection NotesHistory
        {
            get
            {
                if (_notesHistory == null)
                {
                    _notesHistory = new EntityCollection();
                }
                return _notesHistory;
            }
            set { _notesHistory = value; }
        }

        /// <summary>
        /// NewNote utility function that adds a note to the NotesHistory
        /// </summary>
        public string NewNote
        {
            set
            {
                // Each assignment adds one more note instead of replacing any; the note gets an
                // empty string first and the assigned text second, and going through NotesHistory
                // makes sure the collection exists.
                NoteHistory newNote = new NoteHistory("", value);
                this.NotesHistory.Add(newNote);
            }
        }

		/// <summary>
		/// represents the source of signup for the party (i.e. CallCenter,POS,OnLine)
		/// Note: SignupSource not required.  Without the value it is defaulted to POS.
		/// </summary>
		public SignupSource SignupSource
        { 
            get { return _signupSource; }
            set { _signupSource = value; } 
        }
		#endregion

		# region Equals

		/// <summary>
		/// True only when obj is a Party, base Entity equality holds and every scalar field
		/// matches; GroupMemberships, EventRSVPs, ClubMemberships and NotesHistory are never
		/// compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null)
				return false;

			if(!(obj is Party))
				return false;

			if(object.ReferenceEquals(obj, this))
				return true;

			// Test for equality of membership, not the entire hierarchy
			if (!base.Equals(obj))
				return false;

			Party theParty = (Party)obj;

			if (_accountNumber != theParty._accountNumber)
				return false;

			// The cast makes the compiler pick Entity's != operator for the address, and the casts
			// below likewise pick BusinessString's operator for the phone and e-mail fields.
			if ((Entity)_address != (Entity)theParty._address)
				return false;

			if ((BusinessString)_cell != (BusinessString)theParty._cell)
				return false;

			if ((BusinessString)_email != (BusinessString)theParty._email)
				return false;

			if ((BusinessString)_fax != (BusinessString)theParty._fax)
				return false;

			if(_name != theParty._name)
				return false;

			if ((BusinessString)_phone != (BusinessString)theParty._phone)
				return false;

			if (_signupSource != theParty._signupSource)
				return false;
			
			return true;
		}

		/// <summary>
		/// The object casts in the null test keep that check from calling this operator again,
		/// which would recurse without end.
		/// </summary>
		public static bool operator== (Party a, Party b)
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

		public static bool operator != (Party a, Party b)
		{
			// Defined as the exact negation of ==, so the two operators agree for every pair,
			// nulls included.
			return !(a == b);
		}

		#endregion
	}
}
