/*
 * Describes a client profile and how it travels as XML. ClientProfile stores seven lists of custom
 * codes, item description and price level labels, and three flag sets. ClientProfileDTO, linked to
 * it by the DTOAttribute, carries the attribute tables that map each property to XML elements.
 * When payload values are applied, SetPropValue turns the pipe-separated names of the three flag
 * properties into combined enum values and passes everything else to the base DTO unchanged.
 * CustomCode groups CustomCodeItem entries. Collection and nested getters create empty instances
 * on first read, so callers can add to them without null checks.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    using System;
    using System.Collections;
    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.BusinessTypes;
    using GARLAVEX.RetailFramework.Synchronization;

    // Each list property follows the same four-level chain. The ClientProfile property maps to a
    // wrapper element holding an ArrayList, and its "[]" entries are CustomCode elements. Each
    // CustomCode's Items list becomes a Codes element, and its "[]" entries are CustomCodeItem
    // elements named Code. The names CustomCode and Codes recur in all seven chains, so every
    // inner level carries a UniqueId and its child names it as ParentUniqueId. A new chain needs
    // fresh, matching pairs, which need not equal the element names: the club membership chain
    // uses MembershipCustomCodes and MembershipCodes.
    [DTOXmlElement(DTOPurpose.Payload, "ClientProfile", "CustomerCodes", typeof(ArrayList), "CustomerCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "CustomerCustomCodes", "[]", typeof(CustomCode), "CustomCode", UniqueId = "CustomerCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "CustomCode", "Items", typeof(ArrayList), "Codes", ParentUniqueId = "CustomerCustomCodes", UniqueId = "CustomerCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "Codes", "[]", typeof(CustomCodeItem), "Code", ParentUniqueId = "CustomerCodes")]
    [DTOXmlMap(typeof(CustomCode), DTOPurpose.Payload, null, "Slot", "Slot")]
    [DTOXmlMap(typeof(CustomCode), DTOPurpose.Payload, null, "Required", "Required")]
    [DTOXmlMap(typeof(CustomCode), DTOPurpose.Payload, null, "Label", "Label")]
    [DTOXmlMap(typeof(CustomCode), DTOPurpose.Payload, null, null, "Type")]
    [DTOXmlMap(typeof(CustomCode), DTOPurpose.Payload, null, null, "Display")]
    [DTOXmlMap(typeof(CustomCode), DTOPurpose.Payload, null, null, "Index")]
    [DTOXmlMap(typeof(CustomCodeItem), DTOPurpose.Payload, null, "Name", "Name")]
    [DTOXmlMap(typeof(CustomCodeItem), DTOPurpose.Payload, null, "Value", "Value")]
    [DTOXmlMap(typeof(CustomCodeItem), DTOPurpose.Payload, null, "Default", "Default")]

    [DTOXmlElement(DTOPurpose.Payload, "ClientProfile", "ListCustomCodes", typeof(ArrayList), "ListCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "ListCustomCodes", "[]", typeof(CustomCode), "CustomCode", UniqueId = "ListCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "CustomCode", "Items", typeof(ArrayList), "Codes", ParentUniqueId = "ListCustomCodes", UniqueId = "ListCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "Codes", "[]", typeof(CustomCodeItem), "Code", ParentUniqueId = "ListCodes")]

    [DTOXmlElement(DTOPurpose.Payload, "ClientProfile", "SubscriberCustomCodes", typeof(ArrayList), "SubscriberCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "SubscriberCustomCodes", "[]", typeof(CustomCode), "CustomCode", UniqueId = "SubscriberCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "CustomCode", "Items", typeof(ArrayList), "Codes", ParentUniqueId = "SubscriberCustomCodes", UniqueId = "SubscriberCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "Codes", "[]", typeof(CustomCodeItem), "Code", ParentUniqueId = "SubscriberCodes")]

    [DTOXmlElement(DTOPurpose.Payload, "ClientProfile", "ClubCodes", typeof(ArrayList), "ClubCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "ClubCustomCodes", "[]", typeof(CustomCode), "CustomCode", UniqueId = "ClubCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "CustomCode", "Items", typeof(ArrayList), "Codes", ParentUniqueId = "ClubCustomCodes", UniqueId = "ClubCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "Codes", "[]", typeof(CustomCodeItem), "Code", ParentUniqueId = "ClubCodes")]

    [DTOXmlElement(DTOPurpose.Payload, "ClientProfile", "ProductCodes", typeof(ArrayList), "ProductCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "ProductCustomCodes", "[]", typeof(CustomCode), "CustomCode", UniqueId = "ProductCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "CustomCode", "Items", typeof(ArrayList), "Codes", ParentUniqueId = "ProductCustomCodes", UniqueId = "ProductCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "Codes", "[]", typeof(CustomCodeItem), "Code", ParentUniqueId = "ProductCodes")]

    [DTOXmlElement(DTOPurpose.Payload, "ClientProfile", "ClubMembershipCodes", typeof(ArrayList), "ClubMembershipCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "ClubMembershipCustomCodes", "[]", typeof(CustomCode), "CustomCode", UniqueId = "MembershipCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "CustomCode", "Items", typeof(ArrayList), "Codes", ParentUniqueId = "MembershipCustomCodes", UniqueId = "MembershipCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "Codes", "[]", typeof(CustomCodeItem), "Code", ParentUniqueId = "MembershipCodes")]

    [DTOXmlElement(DTOPurpose.Payload, "ClientProfile", "OrderCodes", typeof(ArrayList), "OrderCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "OrderCustomCodes", "[]", typeof(CustomCode), "CustomCode", UniqueId = "OrderCustomCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "CustomCode", "Items", typeof(ArrayList), "Codes", ParentUniqueId = "OrderCustomCodes", UniqueId = "OrderCodes")]
    [DTOXmlElement(DTOPurpose.Payload, "Codes", "[]", typeof(CustomCodeItem), "Code", ParentUniqueId = "OrderCodes")]

    [DTOXmlElement(DTOPurpose.Payload, "ClientProfile", "ItemDescriptions", typeof(ItemDescriptions), "ItemDescriptions")]
    [DTOXmlMap(typeof(ItemDescriptions), DTOPurpose.Payload, null, "Description1", "Desc1")]
    [DTOXmlMap(typeof(ItemDescriptions), DTOPurpose.Payload, null, "Description2", "Desc2")]
    [DTOXmlMap(typeof(ItemDescriptions), DTOPurpose.Payload, null, "Description3", "Desc3")]
    [DTOXmlMap(typeof(ItemDescriptions), DTOPurpose.Payload, null, "Description4", "Desc4")]

    [DTOXmlElement(DTOPurpose.Payload, "ClientProfile", "PriceLevels", typeof(PriceLevels), "PriceLevels")]
    [DTOXmlMap(typeof(PriceLevels), DTOPurpose.Payload, null, "PriceLevel1", "Level1")]
    [DTOXmlMap(typeof(PriceLevels), DTOPurpose.Payload, null, "PriceLevel2", "Level2")]
    [DTOXmlMap(typeof(PriceLevels), DTOPurpose.Payload, null, "PriceLevel3", "Level3")]

    [DTOXmlMap(typeof(ClientProfile), DTOPurpose.Payload, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(ClientProfile), DTOPurpose.Payload, null, "RuleChannels", "RuleChannels")]
    [DTOXmlMap(typeof(ClientProfile), DTOPurpose.Payload, null, "ProviderTypes", "ProviderTypes")]
    [DTOXmlMap(typeof(ClientProfile), DTOPurpose.Payload, null, "PaymentTypes", "PaymentTypes")]
    [DTOXmlElement(DTOPurpose.Payload, null, null, typeof(ClientProfile), "ClientProfile")]
    public class ClientProfileDTO : DTO
    {
        /// <summary>
        /// The purpose is passed through to the base DTO; every attribute table on this class is
        /// tagged Payload.
        /// </summary>
        public ClientProfileDTO(DTOPurpose purpose) : base(purpose) { }
        /// <summary>
        /// Called for each property value the DTO applies to obj. Only ProviderTypes, PaymentTypes
        /// and RuleChannels are rewritten here, and each of those cases returns after its own base
        /// call, so the value is never set twice. Any other name reaches the final base call with
        /// propValue untouched.
        /// </summary>
        protected override void SetPropValue(BusinessObject obj, string propName, string nestedProp, string elementName, Object propValue, Boolean timeSync)
        {
            switch (propName)
            {
                case "ProviderTypes":
                {
                    ClientProfileProviderTypes types = ClientProfileProviderTypes.None;
                    // propValue must be a non-null string here. Names are separated by '|' and may
                    // carry spaces, so " A | B " splits into " A " and " B ", which Trim turns
                    // into A and B.
                    string[] elements = ((string)propValue).Split('|');
                    foreach (string item in elements)
                    {
                        // Enum.Parse resolves each name and ORs it into the accumulator, so "A|B"
                        // yields A | B. An empty or unknown name, including one left by an empty
                        // string or a trailing '|', makes Enum.Parse throw ArgumentException
                        // before the base call, so nothing is set.
                        types |= (ClientProfileProviderTypes)Enum.Parse(typeof(ClientProfileProviderTypes), item.Trim());
                    }
                    // The combined flags are boxed and passed in place of the original string, so
                    // the base DTO receives a ClientProfileProviderTypes value rather than text.
                    base.SetPropValue(obj, propName, nestedProp, elementName, (object)types, timeSync);
                    return;
                }
                // Same split, trim, parse and OR steps as ProviderTypes, producing a
                // ClientProfilePaymentTypes value.
                case "PaymentTypes":
                {
                    ClientProfilePaymentTypes types = ClientProfilePaymentTypes.None;
                    string[] elements = ((string)propValue).Split('|');
                    foreach (string item in elements)
                    {
                        types |= (ClientProfilePaymentTypes)Enum.Parse(typeof(ClientProfilePaymentTypes), item.Trim());
                    }
                    base.SetPropValue(obj, propName, nestedProp, elementName, (object)types, timeSync);
                    return;
                }
                // Same steps again, building a RuleChannels value.
                case "RuleChannels":
                {
                    RuleChannels channels = RuleChannels.None;
                    string[] elements = ((string)propValue).Split('|');
                    foreach (string item in elements)
                    {
                        channels |= (RuleChannels)Enum.Parse(typeof(RuleChannels), item.Trim());
                    }
                    base.SetPropValue(obj, propName, nestedProp, elementName, (object)channels, timeSync);
                    return;
                }
                default:
                    break;
            }
            // Reached through the default case; such values keep their received form for the base
            // DTO.
            base.SetPropValue(obj, propName, nestedProp, elementName, propValue, timeSync);
        }
    }

    /// <summary>
    /// One selectable entry of a CustomCode list, read from a Code element with its Name, Value and
    /// Default mapped in the DTO tables.
    /// </summary>
    public class CustomCodeItem : Entity
    {
        #region Properties
        private BusinessId _codeId;
        private BusinessString _name;
        private BusinessString _value;
        private bool _defaultItem;
        public BusinessId CodeId { get { return _codeId; } set { _codeId = value; } }
        public BusinessString Name { get { return _name; } set { _name = value; } }
        public BusinessString Value { get { return _value; } set { _value = value; } }
        public bool Default { get { return _defaultItem; } set { _defaultItem = value; } }
        #endregion

        #region Object Overrides
        public override string ToString()
        {
            // Returns the name only, converted implicitly from BusinessString; Value and Default
            // play no part in the display text.
            return _name;
        }
        #endregion
    }

    /// <summary>
    /// A custom code definition whose Slot, Required and Label are mapped from XML; Items holds its
    /// CustomCodeItem entries as an untyped ArrayList.
    /// </summary>
    public class CustomCode : Entity
    {
        #region Properties
        private CustomCodeType type;
        private int slot;
        private bool required;
        private BusinessString label;
        private ArrayList codes;
        public CustomCodeType Type { get { return this.type; } set { this.type = value; } }
        public int Slot { get { return this.slot; } set { this.slot = value; } }
        public bool Required { get { return this.required; } set { this.required = value; } }
        public BusinessString Label { get { return this.label; } set { this.label = value; } }
        /// <summary>
        /// Never returns null. The first read after construction, or after Items is set to null,
        /// stores and returns a new empty list, so adding through Items changes this instance's own
        /// list.
        /// </summary>
        public ArrayList Items
        {
            get
            {
                if (codes == null)
                    codes = new ArrayList();
                return codes;
            }
            set { this.codes = value; }
        }
        #endregion
    }

    /// <summary>
    /// Four description labels, carried in XML as Desc1 to Desc4 inside the ItemDescriptions
    /// element.
    /// </summary>
    public class ItemDescriptions : Entity
    {
        #region Private fields
        private BusinessString itemDescription1;
        private BusinessString itemDescription2;
        private BusinessString itemDescription3;
        private BusinessString itemDescription4;
        #endregion
        #region Properties

        public BusinessString Description1 { get { return this.itemDescription1; } set { this.itemDescription1 = value; } }
        public BusinessString Description2 { get { return this.itemDescription2; } set { this.itemDescription2 = value; } }
        public BusinessString Description3 { get { return this.itemDescription3; } set { this.itemDescription3 = value; } }
        public BusinessString Description4 { get { return this.itemDescription4; } set { this.itemDescription4 = value; } }

        #endregion
    }

    /// <summary>
    /// Three price level labels, carried in XML as Level1 to Level3 inside the PriceLevels element.
    /// </summary>
    public class PriceLevels : Entity
    {
        #region Private fields
        private BusinessString priceLevel1;
        private BusinessString priceLevel2;
        private BusinessString priceLevel3;
        #endregion
        #region Properties

        public BusinessString PriceLevel1 { get { return this.priceLevel1; } set { this.priceLevel1 = value; } }
        public BusinessString PriceLevel2 { get { return this.priceLevel2; } set { this.priceLevel2 = value; } }
        public BusinessString PriceLevel3 { get { return this.priceLevel3; } set { this.priceLevel3 = value; } }

        #endregion
    }

    /// <summary>
    /// The DTOAttribute ties this entity to ClientProfileDTO, whose tables describe the
    /// ClientProfile element and its children.
    /// </summary>
    [DTOAttribute(typeof(ClientProfileDTO), "ClientProfile", "ClientProfile")]
    public class ClientProfile : Entity
    {
        #region Private fields
        ArrayList orderCodes; ArrayList productCodes; ArrayList customerCodes;
        ArrayList clubMembershipCodes; ArrayList clubCodes; ArrayList subscriberCustomCodes;
        ArrayList listCustomCodes;
        ItemDescriptions itemDescriptions;
        PriceLevels priceLevels;
        /// <summary>
        /// Flag enums filled by ClientProfileDTO.SetPropValue from pipe-separated names; they keep
        /// their field default until set.
        /// </summary>
        ClientProfileProviderTypes providerTypes;
        ClientProfilePaymentTypes paymentTypes;
        RuleChannels ruleChannels;
        #endregion
        #region Properties

        public ClientProfilePaymentTypes PaymentTypes { get { return this.paymentTypes; } set { this.paymentTypes = value; } }
        public ClientProfileProviderTypes ProviderTypes { get { return this.providerTypes; } set { this.providerTypes = value; } }
        public RuleChannels RuleChannels { get { return this.ruleChannels; } set { this.ruleChannels = value; } }

        /// <summary>
        /// PriceLevels and ItemDescriptions are created empty on first read, so their getters never
        /// return null. Assigning null only makes the next read create a fresh object.
        /// </summary>
        public PriceLevels PriceLevels { get { if (priceLevels == null) { priceLevels = new PriceLevels(); } return priceLevels; } set { this.priceLevels = value; } }
        public ItemDescriptions ItemDescriptions { get { if (itemDescriptions == null) { itemDescriptions = new ItemDescriptions(); } return itemDescriptions; } set { this.itemDescriptions = value; } }

        /// <summary>
        /// All seven code lists use the same lazy pattern: a read stores a new empty ArrayList when
        /// the field is null, so adding through the property changes the profile. Entries are
        /// expected to be CustomCode objects, as the DTO chains describe.
        /// </summary>
        public ArrayList OrderCodes { get { if (orderCodes == null) { orderCodes = new ArrayList(); } return orderCodes; } set { this.orderCodes = value; } }
        public ArrayList SubscriberCustomCodes { get { if (subscriberCustomCodes == null) { subscriberCustomCodes = new ArrayList(); } return subscriberCustomCodes; } set { this.subscriberCustomCodes = value; } }
        public ArrayList ListCustomCodes { get { if (listCustomCodes == null) { listCustomCodes = new ArrayList(); } return listCustomCodes; } set { this.listCustomCodes = value; } }
        public ArrayList ClubCodes { get { if (clubCodes == null) { clubCodes = new ArrayList(); } return clubCodes; } set { this.clubCodes = value; } }
        public ArrayList ProductCodes { get { if (productCodes == null) { productCodes = new ArrayList(); } return productCodes; } set { this.productCodes = value; } }
        public ArrayList CustomerCodes { get { if (customerCodes == null) { customerCodes = new ArrayList(); } return customerCodes; } set { this.customerCodes = value; } }
        public ArrayList ClubMembershipCodes { get { if (clubMembershipCodes == null) { clubMembershipCodes = new ArrayList(); } return clubMembershipCodes; } set { this.clubMembershipCodes = value; } }
        #endregion
    }
}
