using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public class DeliveryReceiver : PartySummary
	{
        #region Data

		private	BusinessString	instructions		= null;
		private	Location		shippingLocation	= null;
		private	BusinessId		shippingLocationId	= null;

        #endregion
        #region Constructors

		public DeliveryReceiver() : base()
		{
		}

		public DeliveryReceiver(Person person) : base(person)
		{
			this.shippingLocation = new Location(person.Id, person.Address);
		}

		public DeliveryReceiver(PartySummary party) : base(party)
		{
			this.shippingLocation = new Location(party.Id, party.Address);
		}
		
		public DeliveryReceiver(Location location) : base(location)
		{
			this.shippingLocation = location;
		}
		#endregion
		#region Methods
		#endregion
		#region Properties

		/// <summary>
		/// Actions are required when receiving the order.
		/// </summary>
		public BusinessString Instructions
		{
			get
			{
				return this.instructions;
			}
			set
			{
				this.instructions = value;
			}
		}

		/// <summary>
		/// Identifier for the location the Order is to be shipped to.
		/// </summary>
		public BusinessId ShippingLocationId
		{
			get
			{
				return this.shippingLocationId;
			}
			set
			{
				if (this.shippingLocationId != value)
				{
					this.shippingLocationId = value;
					this.shippingLocation = null;
				}
			}
		}

		/// <summary>
		/// Location, Home, Office, Reciever Gift, information to which the order is to be shipped. 
		/// </summary>
		public Location ShippingLocation
		{
			get
			{
				if (this.shippingLocation == null)
				{
					this.shippingLocation = new Location();
				}
				return this.shippingLocation;
			}
			set
			{
				this.shippingLocation = value;
				this.shippingLocationId = this.shippingLocation != null ? this.shippingLocation.Id : BusinessId.Null;
			}
		}
		#endregion
	}
}
