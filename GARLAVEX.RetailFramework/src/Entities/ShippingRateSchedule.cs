/*
 * Holds the rate table for one shipping service in one zone: a service id, a zone given as an
 * object or an id, and up to fifteen rate entries in a fixed array. The fifteen public Rate
 * properties go through a private indexer that checks bounds and refuses null, so a slot is either
 * still unset (null) or holds an entry. Each zone getter lazily fills its value from the other
 * form. A static search picks a schedule from a collection by GarlavexId or GlobalId.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Specifies a shipping rate to be used to determine the rate that should
    /// be charged to the customer based on the overall package weight.
    /// </summary>
    [DependsOnEntity(typeof(Zone), "ShipZone")]
    public class ShippingRateSchedule : Entity
    {
        /// <summary>
        /// Length of the rates array and the bound the indexer checks; Rate1 to Rate15 map to
        /// indices 0 to 14.
        /// </summary>
        public const int MaxRates = 15;

        /// <summary>
        /// Required
        /// </summary>
        private BusinessId shippingServiceId = null;

        /// <summary>
        /// Required
        /// </summary>
        private Zone shipZone = null;
        /// <summary>
        /// Zone id; it may be set without a ShipZone, in which case ShipZone loads the zone from it
        /// on first read.
        /// </summary>
        private BusinessId shipZoneId = null;

        private ShippingRateEntry[] rates = null;

        public ShippingRateSchedule()
        {
            // Every slot starts as null, so reading a Rate property that was never set returns
            // null.
            rates = new ShippingRateEntry[MaxRates];
        }

        public BusinessId ShippingServiceId
        {
            get
            {
            	return shippingServiceId;
            }
            set
            {
            	shippingServiceId = value;
            }
        }

        /// <summary>
        /// If no id was set but a zone object was, the getter takes the zone's Id and caches it in
        /// shipZoneId.
        /// </summary>
        public BusinessId ShipZoneId
        {
        	get
        	{
        	    if(BusinessId.NullId(shipZoneId) && shipZone != null)
        	    {
        	        shipZoneId = shipZone.Id;
        	    }
        		return shipZoneId;
        	}
        	set
        	{
        		shipZoneId = value;
        	}
        }

        /// <summary>
        /// On first read with no zone set, it creates a Zone through the registry factory and loads
        /// it only when shipZoneId is not null. The created object is cached even when nothing was
        /// loaded, so later reads return the same instance.
        /// </summary>
        public Zone ShipZone
        {
            get
            {
                if(shipZone == null)
                {
                    shipZone = BusinessRegistry.Factory.CreateEntity<Zone>();
                    if(!BusinessId.NullId(shipZoneId))
                    {
                        shipZone.Load(shipZoneId);
                    }
                }
            	return shipZone;
            }
            set
            {
            	shipZone = value;
            }
        }

        /// <summary>
        /// Copies the base entity data and then the shipping service id, passed to the target as a
        /// new BusinessId object. A null target raises ArgumentNullException, and a target of
        /// another type raises ArgumentException.
        /// </summary>
        public override void DataSyncCopyTo(Entity entityTo)
        {
            if(entityTo == null) 
            {
                throw new ArgumentNullException("entityTo");
            }
            ShippingRateSchedule scheduleTo = entityTo as ShippingRateSchedule;
            if(scheduleTo == null)
            {
                throw new ArgumentException("entityTo");
            }

            base.DataSyncCopyTo(entityTo);

            scheduleTo.ShippingServiceId = new BusinessId(this.ShippingServiceId);
            
        }

        /// <summary>
        /// The index must be 0 to 14. The setter checks for null before the index, so a null value
        /// at a bad index raises ArgumentNullException.
        /// </summary>
        private ShippingRateEntry this[int index]
        {
            get
            {
                if(index < 0 || index >= MaxRates)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return rates[index];
            }
            set
            {
                if(value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if(index < 0 || index >= MaxRates)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                rates[index] = value;
            }
        }

        public ShippingRateEntry Rate1
        {
            get { return this[0]; }
            set { this[0] = value; }
        }

        public ShippingRateEntry Rate2
        {
            get { return this[1]; }
            set { this[1] = value; }
        }

        public ShippingRateEntry Rate3
        {
            get { return this[2]; }
            set { this[2] = value; }
        }

        public ShippingRateEntry Rate4
        {
            get { return this[3]; }
            set { this[3] = value; }
        }

        public ShippingRateEntry Rate5
        {
            get { return this[4]; }
            set { this[4] = value; }
        }

        public ShippingRateEntry Rate6
        {
            get { return this[5]; }
            set { this[5] = value; }
        }
        public ShippingRateEntry Rate7
        {
            get { return this[6]; }
            set { this[6] = value; }
        }

        public ShippingRateEntry Rate8
        {
            get { return this[7]; }
            set { this[7] = value; }
        }

        public ShippingRateEntry Rate9
        {
            get { return this[8]; }
            set { this[8] = value; }
        }

        public ShippingRateEntry Rate10
        {
            get { return this[9]; }
            set { this[9] = value; }
        }

        public ShippingRateEntry Rate11
        {
            get { return this[10]; }
            set { this[10] = value; }
        }
        public ShippingRateEntry Rate12
        {
            get { return this[11]; }
            set { this[11] = value; }
        }

        public ShippingRateEntry Rate13
        {
            get { return this[12]; }
            set { this[12] = value; }
        }

        public ShippingRateEntry Rate14
        {
            get { return this[13]; }
            set { this[13] = value; }
        }

        public ShippingRateEntry Rate15
        {
            get { return this[14]; }
            set { this[14] = value; }
        }

        /// <summary>
        /// Given a collection of ShippingRateSchedule objects, iterate over the collection
        /// to find one that most closely matches the search ShippingRateSchedule data,
        /// and return it.
        /// </summary>
        public static ShippingRateSchedule FindShippingRateSchedule(EntityCollection schedules, ShippingRateSchedule search)
        {
            if(schedules == null)
            {
                throw new System.ArgumentNullException("schedules");
            }
            if(search == null)
            {
                throw new System.ArgumentNullException("search");
            }

            // Returns the first schedule in collection order whose GarlavexId or GlobalId equals
            // the search's, so a GlobalId match early in the collection beats a GarlavexId match
            // later on. Returns null when nothing matches, including for an empty collection.
            foreach(ShippingRateSchedule rateSchedule in schedules)
            {
                if (rateSchedule.GarlavexId == search.GarlavexId)
                {
                    return rateSchedule;
                }
                else if (rateSchedule.GlobalId == search.GlobalId)
                {
                    return rateSchedule;
                }
            }
            return null;
        }
    }
}
