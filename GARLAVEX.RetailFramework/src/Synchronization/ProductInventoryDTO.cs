namespace GARLAVEX.RetailFramework.Synchronization
{
	using GARLAVEX.RetailFramework;
	using GARLAVEX.RetailFramework.Entities;
    /// <summary>
    /// Summary description for ProductInventoryDTO.
    /// </summary>
    [DTOXmlMap(typeof(ProductInventory), DTOPurpose.Payload, null, "QuantityAvailable", "Quantity")]
    [DTOXmlElement(DTOPurpose.Payload, null, null, null, "Inventory")]
    [DTOXmlElement(DTOPurpose.Payload, "Inventory", null, typeof(ProductInventory), "Item")]
    [DTOXmlMap(typeof(ProductInventory), DTOPurpose.Payload, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(ProductInventory), DTOPurpose.Payload, null, "GlobalId", "RemoteId")]
    public class ProductInventoryDTO : DTO
    {
        /// <summary>
        /// Constructor method required by the DTOXml class. Creates
        /// a ProductInventoryDTO instance.
        /// </summary>
        public ProductInventoryDTO(DTOPurpose purpose)
            : base(purpose) { }

        /// <summary>
        /// Special implementation of GetPropValue to calculate QuantityAvailable
        /// when performing a serialization because QuantityAvailable exists
        /// only in the DTO.
        /// </summary>
        protected override object GetPropValue(DTOXmlMapAttribute mapEntry, BusinessObject obj)
        {
            object propValue = null;

            ProductInventory inventory = obj as ProductInventory;
            string propName = mapEntry.PropertyName;

            switch (propName)
            {
                case "QuantityAvailable":
                    propValue = inventory.Quantity - inventory.QuantityCommitted;
                    break;
                default:
                    propValue = base.GetPropValue(mapEntry, obj);
                    break;
            }

            return propValue;
        }


        /// <summary>
        /// Special implementation of SetPropValue to disable
        /// setting QuantityAvailable when performing a deserialization
        /// because QuantityAvailable exists only in the DTO.
        /// </summary>
        protected override void SetPropValue(BusinessObject obj, string propName, string nestedProp, string elementName, object propValue, bool timeSync)
        {
            if (propName == "QuantityAvailable")
                return;

            base.SetPropValue(obj, propName, nestedProp, elementName, propValue, timeSync);
        }
    }
}
