/*
 * Models a party's shipping location as an address extended with contact details, system and local
 * IDs and a primary flag, mapped to a customer-shipping DTO and declared dependent on Party. The
 * contact and party setters raise Modified only when the != check reports a change, while SystemId
 * and LocalId are plain. The party is held as an ID plus a lazily loaded object, and each of the
 * two setters keeps the pair consistent. DataSyncCopyTo pushes the IDs onto another location, and
 * Compare decides whether two locations match, first by external IDs, then field by field.
 */
using System;
using System.Text;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	[DependsOnEntity(typeof(Party), "Party")]
	[DTOAttribute(typeof(CustomerShippingDTO), "CustomerShipping", "CustomerShipping")]
	public class Location : Address
	{
		#region Fields
		/// <summary>
		/// Not tracked by Modified; these two IDs are carried across by DataSyncCopyTo.
		/// </summary>
		private BusinessId systemId;
		private BusinessId localId;

		/// <summary>
		/// partyId is the source of truth and party caches the entity loaded from it.
		/// </summary>
		private BusinessId partyId = null;
		private Party party = null;

		// Location specific fields
		private BusinessString name;
		private BusinessString companyName;
		private Phone phone;
		private Phone fax;
		private EmailAddress emailAddress;
        private bool isPrimaryShipAddress;
        private BusinessString _locationCode;
		#endregion

		#region Constructors

		public Location()
		{
		}

		/// <summary>
		/// Stores a new BusinessId built from the argument rather than the caller's instance.
		/// </summary>
		public Location(BusinessId partyId)
		{
			this.partyId = new BusinessId(partyId);
		}

		public Location(BusinessId partyId, Address address)
		{
			this.partyId = new BusinessId(partyId);
			// With a null address the six address fields stay unset; otherwise each is copied
			// through StrUtil.Copy.
			if (address != null)
			{
				Address1 = StrUtil.Copy(address.Address1);
				Address2 = StrUtil.Copy(address.Address2);
				City = StrUtil.Copy(address.City);
				State = StrUtil.Copy(address.State);
				Zip = StrUtil.Copy(address.Zip);
				Country = StrUtil.Copy(address.Country);
			}
		}

		/// <summary>
		/// After the base copy, stops if the target is not a Location. Each ID is written only when
		/// this one is set and the target's is null or holds a different value, so a null source
		/// never clears the target.
		/// </summary>
		public override void DataSyncCopyTo(Entity entityTo)
		{
			base.DataSyncCopyTo(entityTo);

			Location location = entityTo as Location;
			if (location == null)
				return;

			if (!BusinessType.IsNull(this.SystemId))
			{
				if (BusinessType.IsNull(location.SystemId) || location.SystemId.Value != this.SystemId.Value)
					location.SystemId = new BusinessId(this.SystemId);
			}

			if (!BusinessType.IsNull(LocalId))
			{
				if (BusinessType.IsNull(location.LocalId) || location.LocalId.Value != this.LocalId.Value)
					location.LocalId = new BusinessId(this.LocalId);
			}
		}

		/// <summary>
		/// partySummary must not be null, since the chained constructor reads its Address before
		/// the contact fields here are set.
		/// </summary>
		public Location(BusinessId partyId, PartySummary partySummary)
			: this(partyId, partySummary.Address)
		{
			Name = StrUtil.CreateFullName(partySummary.FirstName, partySummary.LastName);
			CompanyName = new BusinessString(partySummary.CompanyName);
			EMail = new EmailAddress(partySummary.EMail);
			Phone = new Phone((BusinessString)partySummary.Phone);
			Fax = new Phone((BusinessString)partySummary.Fax);
		}

		#endregion

		#region Properties

		public BusinessId PartyId
		{
			get
			{
				return partyId;
			}
			set
			{
				// Clearing the cached party makes the next Party read load the entity for the new
				// ID.
				if (partyId != value)
				{
					partyId = value;
					party = null;
					Modified = true;
				}
			}
		}

		public Party Party
		{
			get
			{
				// Loads as a Customer through the factory only when nothing is cached and the ID
				// is not null; if the load yields null, the next read tries again.
				if (party == null && !BusinessId.NullId(partyId))
				{
					party = BusinessRegistry.Factory.Load<Customer>(partyId);
				}
				return party;
			}
			set
			{
				if (party != value)
				{
					party = value;
					// A null party leaves partyId as a freshly constructed BusinessId rather than
					// null.
					partyId = party != null ? party.Id : new BusinessId();
					Modified = true;
				}
			}
		}

        public bool IsPrimary
        {
            get { return isPrimaryShipAddress; }
            set
            {
                if (isPrimaryShipAddress != value)
                {
                    isPrimaryShipAddress = value;
                    Modified = true;
                }
            }
        }

		public BusinessId SystemId
		{
			get { return systemId; }
			set { systemId = value; }
		}

		public BusinessId LocalId
		{
			get { return localId; }
			set { localId = value; }
		}

		public BusinessString Name
		{
			get
			{
				return name;
			}
			set
			{
				if (name != value)
				{
					name = value;
					Modified = true;
				}
			}
		}

		public BusinessString CompanyName
		{
			get
			{
				return companyName;
			}
			set
			{
				if (companyName != value)
				{
					companyName = value;
					Modified = true;
				}
			}
		}

		public Phone Phone
		{
			get { return phone; }
			set
			{
				if (phone != value)
				{
					phone = value;
					Modified = true;
				}
			}
		}

		public Phone Fax
		{
			get { return fax; }
			set
			{
				if (fax != value)
				{
					fax = value;
					Modified = true;
				}
			}
		}

		public EmailAddress EMail
		{
			get { return emailAddress; }
			set
			{
				if (emailAddress != value)
				{
					emailAddress = value;
					Modified = true;
				}
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Name with " - Address1" when both exist, Address1 alone when there is no name, else a
		/// placeholder; a name "Store" with empty Address1 gives just "Store".
		/// </summary>
		public override string ToString()
		{
			StringBuilder str = new StringBuilder();
			if (!BusinessString.IsNullOrEmpty(this.name))
			{
				str.Append(name.ToString());
				if (!String.IsNullOrEmpty(Address1))
					str.AppendFormat(" - {0}", Address1);
			}
			else if (!String.IsNullOrEmpty(Address1))
			{
				str.Append(Address1);
			}
			else
			{
				str.Append("<Unknown Location>");
			}

			return str.ToString();
		}

		/// <summary>
		/// Hides Address.Compare. Both null match and one null never does. Equal non-null
		/// GarlavexIds, or GlobalIds that StrUtil.Compare accepts, match at once; otherwise name,
		/// company, phone, fax and email must agree ignoring case, then Address.Compare decides.
		/// </summary>
		public static new bool Compare(Location location1, Location location2)
		{
			Address addr1 = location1;
			Address addr2 = location2;

			if (location1 != null && location2 != null)
			{
				// Test external IDs first if valid.
				if (!BusinessId.NullId(location1.GarlavexId) && !BusinessId.NullId(location2.GarlavexId) && location1.GarlavexId.Value == location2.GarlavexId.Value)
				{
					return true;
				}

				if (location1.GlobalId != null && location2.GlobalId != null && StrUtil.Compare(location1.GlobalId.Value, location2.GlobalId.Value))
				{
					return true;
				}

				// Test Location Info
				if (string.Compare(location1.Name, location2.Name, true) != 0)
				{
					return false;
				}

				if (string.Compare(location1.CompanyName, location2.CompanyName, true) != 0)
				{
					return false;
				}

				// Phone, fax and email are cast to BusinessString so they compare as text in the
				// same case-insensitive way.
				if (string.Compare((BusinessString)location1.Phone, (BusinessString)location2.Phone, true) != 0)
				{
					return false;
				}

				if (string.Compare((BusinessString)location1.Fax, (BusinessString)location2.Fax, true) != 0)
				{
					return false;
				}

				if (string.Compare((BusinessString)location1.EMail, (BusinessString)location2.EMail, true) != 0)
				{
					return false;
				}

				// Test Address Info
				if (addr1 != null && addr2 != null)
				{
					if (!Address.Compare(addr1, addr2))
						return false;
				}
				else if ((addr1 == null && addr2 != null) || (addr1 != null && addr2 == null))
				{
					return false;
				}

				// Everything compares
				return true;
			}
			else if (location1 == null && location2 == null)
			{
				return true;
			}

			// One is null, no match
			return false;
		}
		#endregion
	}
}
