/*
 * Holds a shipping carrier's name, code and collection of shipping services. DataSyncCopyTo copies
 * the carrier onto a target carrier and copies each of this carrier's services onto the matching
 * target service. It then deletes any of this carrier's services that has no match among the
 * target's services.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities 
{
    /// <summary>
	/// ShippingCarrier (ShippingCarrier) class
	/// </summary>
	[DTO( typeof(ShippingCarrierDTO), "ShippingCarrier", "ShippingCarriers")]
    public class ShippingCarrier : Entity
	{
		#region Instance Fields
		private BusinessString name;
		private BusinessString code;
		private EntityCollection services;
		#endregion
		#region Class Members

		/// <summary>
		/// Initializes a new instance of ShippingCarrier.
		/// </summary>
        public ShippingCarrier()
        {
            services = new EntityCollection();
        }

		public BusinessString Name
		{
			get { return name;  }
			set { name = value; }
		}

		public BusinessString Code
		{
			get { return code;  }
			set { code = value; }
		}

		/// <summary>
		/// Gets and sets the value of Services.
		/// </summary>
        public EntityCollection Services
        {
            get { return services;  }
            set { services = value; }
        }

        #endregion

        public override void DataSyncCopyTo(Entity entityTo)
        {
			ShippingCarrier shippingCarrierTo = (entityTo as ShippingCarrier);

			// The target must be a ShippingCarrier, and the check runs before the base copy, so a
			// wrong target is rejected before anything is copied.
			if ( shippingCarrierTo == null )
			{
				throw new ArgumentException("entityTo");
			}

			base.DataSyncCopyTo(entityTo);

			// Loads associations before this carrier's Services are searched and iterated below.
			this.LoadAssociations();

			if ( shippingCarrierTo.Services != null && shippingCarrierTo.Services.Count > 0 )
			{
				foreach( ShippingService servicesTo in shippingCarrierTo.Services )
				{
					// Target services without a Garlavex id are skipped. Each other target service
					// is matched through ShippingService.FindShippingService and receives this
					// side's data.
					if (!BusinessId.NullId( servicesTo.GarlavexId ) )
					{
						ShippingService service = ShippingService.FindShippingService( this.Services, servicesTo );
						if ( service != null )
						{
							service.DataSyncCopyTo( servicesTo );
						}
					}

				}
			}

			//Remove old records that are no longer in the input set
			foreach( ShippingService shippingService in this.Services )
			{
				// The match runs the other way here: a service of this carrier with no counterpart
				// in the target's Services is deleted, after its associations are loaded.
				ShippingService foundService = ShippingService.FindShippingService( shippingCarrierTo.Services, shippingService );
			
				if ( foundService == null )
				{
					//delete this one
					shippingService.LoadAssociations( true );
					shippingService.EntityMapper.DeleteEntity( shippingService, false );
				}
			}
        }
	}
}
