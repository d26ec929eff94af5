/*
 * Describes one shipment package: site id, title, package number, tracking number, charge,
 * override and tax, delivery state, ship date and discount. Its shipping service can be named by
 * id, by code or by a GarlavexId, or it can be assigned as an object. ShippingServiceId and
 * ShippingServiceCode fall back to the object, which is loaded lazily and cached.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class ShipPackage : Entity
    {
    	BusinessId _siteId;
        BusinessString _title;
        int _packageNum;
        BusinessString _trackingNumber;
        BusinessMoney _shippingCharge;
        BusinessMoney _shippingOverride;
        bool _shippingOverriden;
        BusinessMoney _shippingTax;
        bool _delivered;
        BusinessDateTime _shippedDate;
        BusinessMoney _discount;
        BusinessId _shippingServiceId;
		ShippingService _shippingService;
		BusinessString _shippingServiceCode;
		BusinessId _shippingServiceGarlavexId;

		public BusinessDateTime ShippedDate
		{
			get { return _shippedDate; }
			set { _shippedDate = value; }
		}

		public bool Delivered
		{
			get { return _delivered; }
			set { _delivered = value; }
		}

        public BusinessMoney ShippingCharge
        {
            get { return this._shippingCharge; }
            set { this._shippingCharge = value; }
        }

        /// <summary>
        /// Stores only the flag; nothing in this class ties it to ShippingOverride or
        /// ShippingCharge.
        /// </summary>
        public bool ShippingOverriden
        {
            get { return this._shippingOverriden; }
            set { this._shippingOverriden = value; }
        }

        public BusinessMoney ShippingOverride
        {
            get { return this._shippingOverride; }
            set { this._shippingOverride = value; }
        }

        public BusinessMoney ShippingTax
        {
            get { return this._shippingTax; }
            set { this._shippingTax = value; }
        }

		/// <summary>
		/// Third and last key used when loading ShippingService; neither the ShippingService setter
		/// nor the other key setters change it.
		/// </summary>
		public BusinessId ShippingServiceGarlavexId
		{
			get { return this._shippingServiceGarlavexId; }
			set { this._shippingServiceGarlavexId = value; }
		}
		
		public BusinessId ShippingServiceId
		{
			get
			{
				if (!BusinessType.IsNull(_shippingServiceId)) { return _shippingServiceId; }
				else if (this.ShippingService != null) { return this.ShippingService.Id; }
				return null;
			}
			// Setting the id drops the cached service, so the next ShippingService read reloads
			// from the current keys.
			set { this._shippingServiceId = value; this._shippingService = null; }
		}

		public BusinessString ShippingServiceCode
		{
			get
			{
				if (!BusinessString.IsNullOrEmpty(this._shippingServiceCode)) { return this._shippingServiceCode; }
				else if (this.ShippingService != null) { return this.ShippingService.Code; }
				return null;
			}
			set { this._shippingServiceCode = value; this._shippingService = null; }
		}

		/// <summary>
		/// Each key is tried in turn until one yields a service: id, then code, then GarlavexId.
		/// For example, if an id is set but its load returns null and a code is also set, the code
		/// lookup runs next. A null overall result is not cached, so every read retries all keys.
		/// </summary>
		public ShippingService ShippingService
		{
			get
			{
				if (this._shippingService == null)
				{
					if (!BusinessType.IsNull(this._shippingServiceId))
					{
						this._shippingService = BusinessRegistry.Factory.Load<ShippingService>(this._shippingServiceId);
					}

					if (this._shippingService == null && !BusinessString.IsNullOrEmpty(this._shippingServiceCode))
					{
						this._shippingService = BusinessRegistry.Factory.LoadByDomainId<ShippingService>(this._shippingServiceCode);
					}

					if (this._shippingService == null && !BusinessType.IsNull(this._shippingServiceGarlavexId))
					{
						this._shippingService = BusinessRegistry.Factory.LoadByGarlavexId<ShippingService>(this._shippingServiceGarlavexId);
					}
				}
				return _shippingService;
			}
			// Keeps the id in step with the assigned service, or sets it to BusinessId.Null when
			// null is assigned. It clears the code, so ShippingServiceCode then reports the
			// service's own code.
			set
			{
				this._shippingService = value;
				this._shippingServiceId = (this._shippingService != null ? _shippingService.Id : BusinessId.Null);
				this._shippingServiceCode = null;
			}
		}

        public BusinessString TrackingNumber
        {
            get { return this._trackingNumber; }
            set { this._trackingNumber = value; }
        }


        
        public BusinessId SiteGarlavexId
		{
			get { return _siteId; }
			set { _siteId = value; }
		}

		public BusinessString Title
        {
            get { return this._title; }
            set { this._title = value; }
        }

		public int PackageNumber
		{
			get { return this._packageNum; }
			set { this._packageNum = value; }
		}

        public BusinessMoney Discount
        {
            get { return this._discount; }
            set { this._discount = value; }
        }
    }
}
