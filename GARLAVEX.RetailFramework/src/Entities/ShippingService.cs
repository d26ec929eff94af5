/*
 * Holds a shipping service: name, code, carrier id, weight and interpolation flags, and its
 * collection of rate schedules. It supplies a matcher that finds the closest corresponding service
 * in a collection. It also overrides the data-sync copy to add the carrier id to the base entity
 * copy.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// ShippingService business entity
    /// </summary>
    public class ShippingService : Entity
    {

        private BusinessString name = null;
        private BusinessId carrierId = null;
        private bool chargeByWeight;
        private bool interpolate;
        private EntityCollection rateSchedules = null;
        private BusinessString code = null;

        public ShippingService ()
        {
            // The rate schedule collection starts empty rather than null, though the setter
            // accepts any value.
            rateSchedules = new EntityCollection();
        }

        public BusinessString Name
        {
            get {
                return name;
            }
            set {
                name = value;
            }
        }
        public BusinessId CarrierId
        {
            get {
                return carrierId;
            }
            set {
                carrierId = value;
            }
        }
        public bool ChargeByWeight
        {
            get {
                return chargeByWeight;
            }
            set {
                chargeByWeight = value;
            }
        }
        public bool Interpolate
        {
            get {
                return interpolate;
            }
            set {
                interpolate = value;
            }
        }
        public EntityCollection RateSchedules
        {
            get {
                return rateSchedules;
            }
            set {
                rateSchedules = value;
            }
        }
        
        public BusinessString Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        /// <summary>
        /// Given a collection of ShippingService objects, iterate over the collection
        /// to find one that most closely matches the search ShippingService data,
        /// and return it.
        /// </summary>
        public static ShippingService FindShippingService(EntityCollection services, ShippingService searchService)
        {
            if(services == null)
            {
                throw new System.ArgumentNullException("services");
            }
            if(searchService == null)
            {
                throw new System.ArgumentNullException("searchService");
            }

            // A GarlavexId match returns at once. Otherwise the first GlobalId match wins over the
            // first Name match, and null comes back if neither occurs. Example: with A matching by
            // Name and a later B matching by GlobalId, B is returned. Each service is tested
            // against one rule only, so a service taken as the GlobalId match is not also kept as
            // the Name match.
            ShippingService globalMatch = null;
            ShippingService nameMatch = null;
            foreach(ShippingService service in services)
            {
                if (service.GarlavexId == searchService.GarlavexId)
                {
                    return service;
                }
                else if (globalMatch == null && service.GlobalId == searchService.GlobalId)
                {
                    globalMatch = service;
                }
                else if (nameMatch == null && service.Name == searchService.Name)
                {
                    nameMatch = service;
                }
            }
            return globalMatch != null ? globalMatch : nameMatch;
        }

        public override void DataSyncCopyTo(Entity entityTo)
        {
            // A null target fails the as-cast and so raises ArgumentException rather than
            // ArgumentNullException. The carrier id is given to the target as a new BusinessId
            // object.
            ShippingService serviceTo = entityTo as ShippingService;
            if(serviceTo == null)
            {
                throw new ArgumentException("entityTo");
            }
            base.DataSyncCopyTo(entityTo);


            serviceTo.CarrierId = new BusinessId(this.CarrierId);
        }
    }
}
