/*
 * Holds a party's contact details (account number, names, company, email, phone, cell, fax and
 * address) as an entity. It can be built empty or filled from a Person, another PartySummary or a
 * Location. The filling constructors wrap each source value in a new business-type instance and
 * pass the address through Address.Copy. Name is derived from first and last name with a
 * company-name fallback and cannot be set. CompareParties tests two summaries for equal contact
 * fields.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{

	public class PartySummary : Entity
	{
        #region Data

		private	BusinessString		accountNumber;
		private	BusinessString		firstName;
		private	BusinessString		lastName;
		private	BusinessString		companyName;
		private	EmailAddress		email;
		private	Phone				phone;
		private	Phone				cell;
		private	Phone				fax;
		private	Address				address;

        #endregion

		#region Constructors

        /// <summary>
        /// All fields, including Address, start null.
        /// </summary>
        public PartySummary()
        {
        }

		/// <summary>
		/// Throws ArgumentNullException for a null person before touching any field. Phone, Cell
		/// and Fax are cast to BusinessString before being wrapped in new Phone instances.
		/// </summary>
		public PartySummary(Person person)
		{
			if (person == null) throw new ArgumentNullException("person");
			
			this.Id = new BusinessId(person.Id);
			this.GarlavexId = new BusinessId(person.GarlavexId);
			this.GlobalId = new BusinessString(person.GlobalId);
			this.AccountNumber = new BusinessString(person.AccountNumber);
			this.FirstName = new BusinessString(person.FirstName);
			this.LastName = new BusinessString(person.LastName);
			this.CompanyName = new BusinessString(person.CompanyName);
			this.EMail = new EmailAddress(person.EMail);
			this.Phone = new Phone((BusinessString)person.Phone);
			this.Cell = new Phone((BusinessString)person.Cell);
			this.Fax = new Phone((BusinessString)person.Fax);
			this.Address = Entities.Address.Copy(person.Address);
		}

		/// <summary>
		/// Same field-by-field wrapping as the Person constructor, also throwing on null. Name is
		/// not copied because it is always derived.
		/// </summary>
		public PartySummary(PartySummary party)
		{
			if (party == null) throw new ArgumentNullException("party");

			this.Id = new BusinessId(party.Id);
			this.GarlavexId = new BusinessId(party.GarlavexId);
			this.GlobalId = new BusinessString(party.GlobalId);
			this.AccountNumber = new BusinessString(party.AccountNumber);
			this.FirstName = new BusinessString(party.FirstName);
			this.LastName = new BusinessString(party.LastName);
			this.CompanyName = new BusinessString(party.CompanyName);
			this.EMail = new EmailAddress(party.EMail);
			this.Phone = new Phone((BusinessString)party.Phone);
			this.Cell = new Phone((BusinessString)party.Cell);
			this.Fax = new Phone((BusinessString)party.Fax);
			this.Address = Entities.Address.Copy(party.Address);
		}

		/// <summary>
		/// Initializes a PartySummary.
		/// </summary>
		/// <param name="location">Location with data to initialie the PartySummary with.</param>
		public PartySummary(Location location)
		{
			// Unlike the other constructors, this one takes Id from location.PartyId and forces
			// GarlavexId to 0. It leaves AccountNumber, Cell and GlobalId unset.
			if (location == null) throw new ArgumentNullException("location");

			this.Id = new BusinessId(location.PartyId);
			this.GarlavexId = new BusinessId(0);
			this.AccountNumber = null;
			BusinessString firstName, lastName;
			// A Location carries a single Name, so it is split into first and last name here. This
			// lets the Name property rebuild the full name later.
			StrUtil.SplitFullName(location.Name, out firstName, out lastName);
			this.FirstName = firstName;
			this.LastName = lastName;
			this.CompanyName = new BusinessString(location.CompanyName);
			this.EMail = new EmailAddress(location.EMail);
			this.Phone = new Phone((BusinessString)location.Phone);
			this.Cell = null;
			this.Fax = new Phone((BusinessString)location.Fax);
			// The address is copied from the location itself rather than from a nested address.
			this.Address = Entities.Address.Copy(location);
		}
        #endregion
        #region Methods
        #endregion
        #region Properties

		/// <summary>
		/// OPTIONAL:Connector specific number for a person.
		/// </summary>
		public BusinessString AccountNumber
		{
			get
			{
				return this.accountNumber;
			}
			set
			{
				this.accountNumber = value;
			}
		}

		/// <summary>
		/// Full name of the person of interest.
		/// </summary>
		public BusinessString Name
		{
			get
			{
				// For example, with an empty first and last name and a company name set, the
				// result falls back to the company name. A new BusinessString is built on each
				// read.
				string name = (string)StrUtil.CreateFullName(firstName, lastName);
				if (name == null || name.Length < 1)
					name = (string)companyName;
				return new BusinessString(name);
			}
			// Always throws; callers change the name through FirstName, LastName or CompanyName.
			set { throw new NotSupportedException("Setting the Name property of the PartySummary entity is not allowed"); }
		}

		/// <summary>
		/// First Name or Given Name of the Person of interest.
		/// </summary>
		public BusinessString FirstName
		{
			get
			{
				return this.firstName;
			}
			set
			{
				this.firstName = value;
			}
		}

		/// <summary>
		/// Last or Surname name of the Person of interest.
		/// </summary>
		public BusinessString LastName
		{
			get
			{
				return this.lastName;
			}
			set
			{
				this.lastName = value;
			}
		}

		/// <summary>
		/// Company name is the Company the Person works for or own.
		/// </summary>
		public BusinessString CompanyName
		{
			get
			{
				return this.companyName;
			}
			set
			{
				this.companyName = value;
			}
		}

		/// <summary>
		/// Primary email address for the person.
		/// </summary>
		public EmailAddress EMail
		{
			get
			{
				return this.email;
			}
			set
			{
				this.email = value;
			}
		}

		/// <summary>
		/// Primary phone number of the person.
		/// </summary>
		public Phone Phone
		{
			get
			{
				return this.phone;
			}
			set
			{
				this.phone = value;
			}
		}

		/// <summary>
		/// Primary mobile communications number of the person.
		/// </summary>
		public Phone Cell
		{
			get
			{
				return this.cell;
			}
			set
			{
				this.cell = value;
			}
		}

		/// <summary>
		/// Primary Fax number for the person.
		/// </summary>
		public Phone Fax
		{
			get
			{
				return this.fax;
			}
			set
			{
				this.fax = value;
			}
		}

		/// <summary>
		/// Complete Address layout used to identify the person.
		/// </summary>
		public Address Address
		{
			get
			{
				return this.address;
			}
			set
			{
				this.address = value;
			}
		}

		/// <summary>
		/// Two nulls compare equal and a single null compares unequal. Only names, company, email
		/// and the three phone numbers are compared after casting to BusinessString. Id,
		/// GarlavexId, AccountNumber and Address are ignored, so two parties at different addresses
		/// but with matching contact fields return true.
		/// </summary>
		public static bool CompareParties(PartySummary party1, PartySummary party2)
		{
			if (party1 == null && party2 == null) return true;
			if (party1 != null && party2 != null)
			{
				if (party1.FirstName != party2.FirstName) return false;
				if (party1.LastName != party2.LastName) return false;
				if (party1.CompanyName != party2.CompanyName) return false;
				if ((BusinessString)party1.EMail != (BusinessString)party2.EMail) return false;
				if ((BusinessString)party1.Phone != (BusinessString)party2.Phone) return false;
				if ((BusinessString)party1.Cell != (BusinessString)party2.Cell) return false;
				if ((BusinessString)party1.Fax != (BusinessString)party2.Fax) return false;
				return true;
			}
			return false;
		}
		#endregion
	}
}
