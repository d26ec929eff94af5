using System;

using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Synchronization
{
    /// <summary>
    /// PaymentMethod mapping to DTO.
    /// </summary>
    /// <remarks>
    ///		<para>
    ///     <b>Revision History:</b>
    /// <code>
    /// Created: 11/03/2006 11:43:43 a.m.
    /// Plugin: An Automated C# Code Generator for Object Lifecycle functionallity.
    /// </code>
    /// </para>
    /// </remarks>
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "CustomerId", "CustomerId")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "CreditCardMask", "CreditCardMask")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "CreditCardNumber", "CreditCardNumber")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, "BillingAddress", "City", "City")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, "BillingAddress", "Address1", "Address1")]
    [DTOXmlElement(DTOPurpose.Both, "PaymentMethods", null, typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), "PaymentMethod")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "Nickname", "Title")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "UseDefaultAddress", "DefaultAddress")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "PaymentType", "PaymentType")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "CardType", "CreditCardType")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "CardKey", "CreditCardKey")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "AccountName", "CreditCardName")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "CardExpirationDate", "CreditCardExpires", TimeSync=false)]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "GiftCardNumber", "GiftCardNumber")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "GiftCardBalance", "GiftCardBalance")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "EPayUsername", "EPayUsername")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "AccountNumber", "AccountNumber")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "RoutingNumber", "RoutingNumber")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, null, "IsPrimary", "IsPrimary")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, "BillingAddress", "Address2", "Address2")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "PaymentMethods")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, "BillingAddress", "State", "State")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, "BillingAddress", "Zip", "Zip")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Payload, "BillingAddress", "Country", "Country")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.PaymentMethod), DTOPurpose.Results, null, "SyncReason", "Reason")]
    public class PaymentMethodDTO : DTO
    {
        #region DTOPurpose Ctor

        /// <summary>
        /// Requires DTO Purpose on constructor.
        /// </summary>
        /// <param name="purpose">The purpose for this DTO.</param>
        public PaymentMethodDTO(DTOPurpose purpose)
            : base(purpose)
        { }

        #endregion
        /// <summary>
        /// Get the DTO value of a given property.
        /// </summary>
        /// <remarks>
        /// Handles extra processing for those elements that translate native data into DTO data, such as Date/Time fields or enums.
        /// Calls the Framework base version for the default behavior.
        /// </remarks>
        /// <param name="mapEntry">The new DTO entry where we'll write the value to.</param>
        /// <param name="obj">The object that contains the value we wish to transfer.</param>
        /// <returns>The appropriate value for the DTO entry.</returns>
        protected override object GetPropValue(DTOXmlMapAttribute mapEntry, BusinessObject obj)
        {
            object value = base.GetPropValue(mapEntry, obj);
            switch (mapEntry.ElementName)
            {
                case "CustomerId":
                    GARLAVEX.RetailFramework.Entities.PaymentMethod pt = obj as GARLAVEX.RetailFramework.Entities.PaymentMethod;
                    int Id = (int)base.GetPropValue(mapEntry, obj);

                    if (Id > 0)
                    {
                        // Find customer so we can get the custid           
                        GARLAVEX.RetailFramework.Entities.Customer cust = GARLAVEX.RetailFramework.Entities.BusinessRegistry.Factory.Load<GARLAVEX.RetailFramework.Entities.Customer>(new GARLAVEX.RetailFramework.BusinessTypes.BusinessId ( Id) ); 
                        if (cust == null)
                        {
                           pt.SetSyncResult (DataSyncResult.Failure, string.Format("Customer ({0}) Not Found", pt.CustomerId));
                        }
                        else
                        {
                            value = cust.GarlavexId;
                        }
                    }
                    break;   

                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Sets the model value from the DTO
        /// </summary>
        /// <remarks>
        /// Handles extra processing for those elements that translate DTO data into native data, such as DTO enums, or model fields
        ///  that don't exactly line up in the DTO map
        /// Calls the base version for standard processing
        /// </remarks>
        /// <param name="obj">The business object that receives the value.</param>
        /// <param name="propName">Name of the property to set.</param>
        /// <param name="nestedProp">Name of the nested property, if any.</param>
        /// <param name="elementName">Name of the DTO element the value comes from.</param>
        /// <param name="propValue">The value read from the DTO.</param>
        /// <param name="timeSync">Whether date/time values are synchronized.</param>
        protected override void SetPropValue(BusinessObject obj, string propName, string nestedProp, string elementName, object propValue, bool timeSync)
        {
          {
            switch (elementName)
            {
                case "CustomerId":
                    {
                        int Id = int.Parse((string)propValue);
                        if (Id > 0)
                        {
                            GARLAVEX.RetailFramework.Entities.Customer cust = GARLAVEX.RetailFramework.Entities.BusinessRegistry.Factory.LoadByGarlavexId<GARLAVEX.RetailFramework.Entities.Customer>(new GARLAVEX.RetailFramework.BusinessTypes.BusinessId(Id) );
                            if (cust == null)
                            {
                                GARLAVEX.RetailFramework.Entities.PaymentMethod pt = obj as GARLAVEX.RetailFramework.Entities.PaymentMethod;
                                pt.SetSyncResult(DataSyncResult.Failure, string.Format("Customer ({0}) Not Found", Id));
                                propValue = null;
                            }
                            else
                            {
                                propValue = cust.Id;
                            }
                        }
                        else
                            propValue = null;
                    }
                    break;

                default:
                    break;
            }
            // use the new property value to call base setpropvalue                            
            base.SetPropValue(obj, propName, nestedProp,  elementName, propValue, timeSync);
        }
        }
    }
}
