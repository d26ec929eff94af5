using System;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Services
{
    /// <summary>
    /// DTOEntityMap acts as an internal bridge to the generic implementaiton that DTOManager uses.
    /// </summary>
    public class DTOEntityMap
    {
        private static readonly DTOEntityMap[] _configList = new DTOEntityMap[] {
        // DTOs that we map to an Entity
        new DTOEntityMap("Customer", typeof(Customer), typeof(CustomerDTO)),
        new DTOEntityMap("Location", typeof(Location), typeof(CustomerShippingDTO)),
        new DTOEntityMap("SubscriberGroup", typeof(SubscriberGroup), typeof(GroupDTO)),
        new DTOEntityMap("GroupMembership", typeof(GroupMembership), typeof(GroupMembershipDTO)),
        new DTOEntityMap("Event", typeof(Event), typeof(EventDTO)),
        new DTOEntityMap("EventRSVP", typeof(EventRSVP), typeof(EventRSVPDTO)),
        new DTOEntityMap("Club", typeof(Club), typeof(ClubDTO)),
        new DTOEntityMap("ClubMembership", typeof(ClubMembership), typeof(ClubMembershipDTO)),
        new DTOEntityMap("Category", typeof(Category), typeof(CategoryDTO)),
        new DTOEntityMap("TaxGroup", typeof(TaxGroup), typeof(TaxGroupDTO)),
		new DTOEntityMap("Product", typeof(Product), typeof(ProductDTO)),
        new DTOEntityMap("ProductClass", typeof(ProductClass), typeof(ProductClassDTO)),
        new DTOEntityMap("ProductVariant", typeof(ProductVariant), typeof(ProductVariantDTO)),
        new DTOEntityMap("ShippingCarrier", typeof(ShippingCarrier), typeof(ShippingCarrierDTO)),
        new DTOEntityMap("ZoneGroup", typeof(ZoneGroup), typeof(ZoneGroupDTO)),
        new DTOEntityMap("ReasonCode", typeof(ReasonCode), typeof(ReasonCodeDTO)),
        new DTOEntityMap("DiscountRule", typeof(DiscountRule), typeof(DiscountRuleDTO)),
        new DTOEntityMap("Coupon", typeof(Coupon), typeof(CouponDTO)),
        new DTOEntityMap("LoyaltyProgram", typeof(LoyaltyProgram), typeof(LoyaltyProgramDTO)),
        new DTOEntityMap("LoyaltyDiscountAssoc", typeof(LoyaltyDiscountAssoc), typeof(LoyaltyRuleAssocDTO)),
        new DTOEntityMap("LoyaltyMembership", typeof(LoyaltyMembership), typeof(LoyaltyMembershipDTO)),
        new DTOEntityMap("CustomerRuleAssoc", typeof(CustomerRuleAssoc), typeof(DiscountBalanceDTO)),
        new DTOEntityMap("SalesOrder", typeof(SalesOrder), typeof(SalesOrderDTO)),
        new DTOEntityMap("Tender", typeof(Tender), typeof(TenderDTO)),
        new DTOEntityMap("PaymentMethod", typeof(PaymentMethod), typeof(PaymentMethodDTO))
    };

        private string _name;
        private Type _entityType;
        private Type _dtoType;

        /// <summary>
        /// Constructs a new DTOEntityMap instance.
        /// </summary>
        public DTOEntityMap()
        {
        }

        /// <summary>
        /// Constructs a new DTOEntityMap instance with the specified properties.
        /// </summary>
        /// <param name="name">The ConfigurationSettings key.</param>
        /// <param name="entityType">The type of the Entity used with the mapping.</param>
        /// <param name="dtoType">The type of the DTO ued with the mapping.</param>
        public DTOEntityMap(string name, Type entityType, Type dtoType)
            : this()
        {
            this._name = name;
            this._entityType = entityType;
            this._dtoType = dtoType;
        }

        /// <summary>
        /// Gets the ConfigurationSettings key for this mapping.
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Gets the type of the Entity used with the mapping.
        /// </summary>
        public Type EntityType
        {
            get
            {
                return this._entityType;
            }
        }

        /// <summary>
        /// Gets the type of the DTO used with the mapping.
        /// </summary>
        public Type DtoType
        {
            get
            {
                return this._dtoType;
            }
        }

        /// <summary>
        /// Finds a DTOMap instance by type of Entity.
        /// </summary>
        /// <param name="type">The type to find.</param>
        /// <returns>Returns a DTOEntityMap instance if found, otherwise returns null.</returns>
        public static DTOEntityMap FindDTOMapByEntity(System.Type type)
        {
            DTOEntityMap dtoMap = null;
            foreach (DTOEntityMap item in _configList)
            {
                if (item._entityType == type)
                {
                    dtoMap = item;
                    break;
                }
            }
            return dtoMap;
        }

        /// <summary>
        /// Finds a DTOMap by configuration key.
        /// </summary>
        /// <param name="name">The key to find.</param>
        /// <returns>Returns the DTOEntityMap instance if found, otherwise returns null.</returns>
        public static DTOEntityMap FindDTOMapByName(string name)
        {
            DTOEntityMap dtoMap = null;
            foreach (DTOEntityMap item in _configList)
            {
                if (item._name == name)
                {
                    dtoMap = item;
                    break;
                }
            }
            return dtoMap;
        }
    }
}
