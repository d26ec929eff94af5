/*
 * Base state for an order document: composite lists, statuses, money totals, shipping data,
 * parties and custom codes, mostly as plain get/set properties. Both constructors run Init, which
 * sets the type, opens the order and payment status and creates the line and applied-discount
 * lists. Tender entries and packages are created on their first get instead. Customer, CustomerId
 * and CustomerAccountNumber share one cache, as do TaxGroup, TaxGroupId and TaxCode. Setting a key
 * clears the cached entity, the entity getter loads from whichever key is set, and each key getter
 * falls back to the loaded entity.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

 
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// POS Instance of retail Order object
    /// </summary>
    public abstract class Order : Entity
    {
        #region --- Member Declarations

        //Composites

        #region --- EntityCollection 

        protected EntityCollection tenderEntries;

        /// <summary>
        /// tenderEntries and packages start null. Their getters create empty collections on first
        /// read, so the fields stay null until then unless set.
        /// </summary>
        protected EntityCollection packages;

        #endregion

        #region --- ArrayList 

        /// <summary>
        /// orderLines and orderDiscountsApplied are created in Init, so they are non-null after
        /// construction unless a setter replaces them.
        /// </summary>
        protected System.Collections.ArrayList orderLines;

        protected System.Collections.ArrayList orderDiscountsApplied;

        protected System.Collections.ArrayList coupons;

        /// <summary>
        /// Backs Receivers. It can stay null until Receivers is read, and on set its first element
        /// is mirrored into receiver.
        /// </summary>
        protected System.Collections.ArrayList receivers;

        #endregion

        // Entities

        #region --- OrderType 
        protected OrderType type;
        #endregion

        #region --- OrderStatus 
        protected OrderStatus status;
        #endregion

        #region --- PaymentStatus 
        protected PaymentStatus paymentStatus;
        #endregion

        #region --- string 

        protected BusinessString paymentMessage;

        protected BusinessString termsAndConditions;

        protected BusinessString referenceNumber; 

        #endregion

        #region --- date 

        protected BusinessDateTime orderDate;           
        #endregion

        #region --- SalesChannel 

        protected SalesChannel salesChannel;
        #endregion

        #region --- ShipStatus 

        protected ShipStatus shipStatus;
        #endregion

        #region --- decimal 

        /// <summary>
        /// The money fields are stored as given; nothing here sums the lines or checks that
        /// subtotal, tax and total agree.
        /// </summary>
        protected BusinessMoney subtotal;

        protected BusinessMoney total;

        protected BusinessMoney tax;

        protected BusinessMoney deposit;

        protected BusinessMoney orderDiscount;

        #endregion

        #region --- long 

        protected BusinessId siteId;        

        protected BusinessId locationId;   

        protected BusinessId shipToId;        

        protected BusinessId shippingServiceGarlavexId;    

        protected BusinessId shippingServiceId;         

        protected BusinessMoney shippingCharge;

        /// <summary>
        /// The only field given an inline initializer; it stays false until ShippingChargeOverride
        /// is set.
        /// </summary>
        protected bool shippingChargeOverride = false; 
        #endregion

        #region --- string 

        protected BusinessString comment;   

        protected bool isTaxable;

        protected BusinessString shipTrackingNumber;       

        protected BusinessString shippingNotes;
        protected BusinessString customCode1;
        protected BusinessString customCode2;
        protected BusinessString customCode3;
        protected BusinessString customCode4;
        #endregion

        #region --- Party 

        protected PartySummary vendor;

        protected PartySummary salesAgent;

        protected PartySummary paymentReceiver;

        protected PartySummary orderInitiator;

        /// <summary>
        /// _customer caches the loaded Customer. It is loaded from _customerId, or from
        /// _customerAccountNumber when no id is set.
        /// </summary>
        protected Customer _customer;
        protected BusinessString _customerAccountNumber;
        protected BusinessId _customerId;

        protected PartySummary purchaser;

        #endregion        

        #region --- DeliveryReceiver 

        /// <summary>
        /// A single receiver kept beside the receivers list; the Receivers property keeps the two
        /// in step.
        /// </summary>
        protected DeliveryReceiver receiver;
        #endregion

        #region --- OrderGroupId 

        protected BusinessId orderGroupId;
        #endregion

        // String (variable length)

        #region --- OrderTitle 

        protected BusinessString orderTitle;
        #endregion

        #region --- RecallType 

        protected RecallType recallType;
        #endregion

        #region --- bool 

        protected bool closed;            

        #endregion

        #region --- TaxGroup

        /// <summary>
        /// Caches the loaded TaxGroup. _taxGroupId takes priority over _taxCode when it is loaded.
        /// </summary>
        protected TaxGroup _taxGroup;
        protected BusinessId _taxGroupId; //optionally specified to retrieve the tax group used on the document
        protected BusinessString _taxCode; //optionally specified to retrieve the tax group used on the document

        #endregion       

        #endregion

        #region --- Constructors

        public Order(OrderType type)
        {
            // Init is the only place the status defaults and the line lists are set, so every
            // constructor must go through it.
            Init(type);
        }

        public Order()
        {
            // Parameterless construction defaults the type to OrderType.Other.
            Init(OrderType.Other);
        }

        #endregion

        #region --- Init (Protected)
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="type">The type.</param>
        private void Init(OrderType type)
        {
            this.type = type;
            status = OrderStatus.Open;
            paymentStatus = PaymentStatus.Open;
            orderLines = new ArrayList();
            OrderDiscountsApplied = new ArrayList();
        }
        #endregion

        #region --- Public Properties

        #region --- RecallType
        public RecallType RecallType
        {
            get { return recallType; }
            set { recallType = value; }
        }
        #endregion

        #region --- SiteId 
        public BusinessId SiteId
        {
            get { return siteId; }
            set { siteId = value; }
        }
        #endregion

        #region --- EntityCollection 

        public EntityCollection Packages
        {
            get 
            {
                // Created on first read and kept; a later set replaces it.
                if (this.packages == null)
                {
                    this.packages = new EntityCollection();
                }
                return packages; 
            }
            set { packages = value; }
        }

        public EntityCollection TenderEntries
        {
            get 
            {
                if (this.tenderEntries == null)
                {
                    this.tenderEntries = new EntityCollection();
                }
                return tenderEntries; 
            }
            set { tenderEntries = value; }
        }
        #endregion

        #region --- OrderTitle 

        public BusinessString OrderTitle
        {
            set { orderTitle = value; }
            get { return orderTitle; }
        }
        #endregion

        #region --- OrderGroupId 

        public BusinessId OrderGroupId
        {
            set { orderGroupId = value; }
            get { return orderGroupId; }
        }

        #endregion

        #region --- ShippingChargeOverride [not persistable]
        public bool ShippingChargeOverride
        {
            set { shippingChargeOverride = value; }
            get { return shippingChargeOverride; }
        }
        #endregion

        #region --- OrderType 

        public OrderType OrderType
        {
            set { type = value; }
            get { return type; }
        }

        #endregion

        #region --- OrderDiscount 

        public BusinessMoney OrderDiscount
        {
            get { return this.orderDiscount; }
            set { this.orderDiscount = value; }
        }

        #endregion

        #region --- Status 

        public OrderStatus Status
        {
            set { status = value; }
            get { return status; }
        }

        #endregion

        #region --- PaymentStatus 

        public PaymentStatus PaymentStatus
        {
            set { paymentStatus = value; }
            get { return paymentStatus; }
        }

        #endregion

        #region --- PaymentMessage 

        public BusinessString PaymentMessage
        {
            set { paymentMessage = value; }
            get { return paymentMessage; }
        }

        #endregion

        #region --- TermsAndConditions 

        public BusinessString TermsAndConditions
        {
            set { termsAndConditions = value; }
            get { return termsAndConditions; }
        }

        #endregion

        #region --- OrderDate 

        public BusinessDateTime OrderDate
        {
            set { orderDate = value; }
            get { return orderDate; }
        }

        #endregion

        #region --- SalesChannel 

        public SalesChannel SalesChannel
        {
            set { salesChannel = value; }
            get { return salesChannel; }
        }

        #endregion

        #region --- ShipStatus 

        public ShipStatus ShipStatus
        {
            set { shipStatus = value; }
            get { return shipStatus; }
        }

        #endregion

        #region --- Subtotal 

        public BusinessMoney Subtotal
        {
            set { subtotal = value; }
            get { return subtotal; }
        }

        #endregion

        #region --- Total 

        public BusinessMoney Total
        {
            set { total = value; }
            get { return total; }
        }

        #endregion

        #region --- Tax 

        public BusinessMoney Tax
        {
            set { tax = value; }
            get { return tax; }
        }

        #endregion

        #region --- Deposit 

        public BusinessMoney Deposit
        {
            set { deposit = value; }
            get { return deposit; }
        }

        #endregion

        #region --- LocationId 

        public BusinessId LocationId
        {
            set { locationId = value; }
            get { return locationId; }
        }

        #endregion

        #region --- Comment 

        public BusinessString Comment
        {
            set { comment = value; }
            get { return comment; }
        }

        #endregion

        #region --- IsTaxable 

        public bool IsTaxable
        {
            set { isTaxable = value; }
            get { return isTaxable; }
        }

        #endregion

        #region --- ReferenceNumber 

        public BusinessString ReferenceNumber
        {
            set { referenceNumber = value; }
            get { return referenceNumber; }
        }

        #endregion

        #region --- ShipToId

        public BusinessId ShipToId
        {
            set { shipToId = value; }
            get { return shipToId; }
        }

        #endregion

        #region --- ShippingServiceGarlavexId 

        public BusinessId ShippingServiceGarlavexId
        {
            set { shippingServiceGarlavexId = value; }
            get { return shippingServiceGarlavexId; }
        }

        #endregion

        #region --- ShippingServiceId 

        public BusinessId ShippingServiceId
        {
            set { shippingServiceId = value; }
            get { return shippingServiceId; }
        }

        #endregion

        #region --- ShippingCharge 

        public BusinessMoney ShippingCharge
        {
            set
            {
                shippingCharge = value;
            }
            get { return shippingCharge; }
        }

        #endregion

        #region --- ShipTrackingNumber 

        public BusinessString ShipTrackingNumber
        {
            set { shipTrackingNumber = value; }
            get { return shipTrackingNumber; }
        }

        #endregion

        #region --- ShippingNotes 

        public BusinessString ShippingNotes
        {
            set { shippingNotes = value; }
            get { return shippingNotes; }
        }

        #endregion

        #region --- Vendor 

        public PartySummary Vendor
        {
            set { vendor = value; }
            get { return vendor; }
        }

        #endregion

        #region --- SalesAgent 

        public PartySummary SalesAgent
        {
            set { salesAgent = value; }
            get { return salesAgent; }
        }

        #endregion

        #region --- PaymentReceiver 

        public PartySummary PaymentReceiver
        {
            set { paymentReceiver = value; }
            get { return paymentReceiver; }
        }

        #endregion

        #region --- OrderInitiator 

        public PartySummary OrderInitiator
        {
            set { orderInitiator = value; }
            get { return orderInitiator; }
        }

        #endregion

        #region --- CustomCode1 

        public BusinessString CustomCode1
        {
            set { customCode1 = value; }
            get { return customCode1; }
        }

        #endregion

        #region --- CustomCode2 

        public BusinessString CustomCode2
        {
            set { customCode2 = value; }
            get { return customCode2; }
        }

        #endregion

        #region --- CustomCode3 

        public BusinessString CustomCode3
        {
            set { customCode3 = value; }
            get { return customCode3; }
        }

        #endregion

        #region --- CustomCode4 

        public BusinessString CustomCode4
        {
            set { customCode4 = value; }
            get { return customCode4; }
        }

        #endregion

        #region --- Purchaser 

        public PartySummary Purchaser
        {
            set { purchaser = value; }
            get { return purchaser; }
        }

        #endregion

        #region --- Receiver 

        public virtual DeliveryReceiver Receiver
        {
            set { receiver = value; }
            get { return receiver; }
        }

        #endregion

        #region --- OrderLines 
        public System.Collections.ArrayList OrderLines
        {
            set { orderLines = value; }
            get { return orderLines; }
        }

        #endregion

        #region --- OrderDiscountsApplied 
        public System.Collections.ArrayList OrderDiscountsApplied
        {
            set { orderDiscountsApplied = value; }
            get { return orderDiscountsApplied; }
        }

        public void AddOrderLine(OrderLine line)
        {
            // Stamps the line with the Id the order has at this moment, so a line added before the
            // order has an Id gets that unset value.
            line.OrderId = this.Id;
            this.orderLines.Add(line);
        }

        #endregion

        #region --- Receivers 

        /// <summary>
        /// add one or multiple receivers for shipping, pickup, or "will call".  
        /// primarily for BackOffice SOPs.
        /// </summary>
        public ArrayList Receivers
        {
            set 
            {
                receivers = value;
                // Only a non-empty list updates receiver. Setting null or an empty list leaves the
                // previous receiver in place, and a first element that is not a DeliveryReceiver
                // sets receiver to null through the as cast.
                if (receivers != null && receivers.Count > 0)
                {
                    // default receiver property as occasionally FW currently assumes a single receiver; should go away in the future.
                    this.receiver = receivers[0] as DeliveryReceiver;
                }
            }
            get
            {
                // Built once from receiver while the list is null. After that the list is
                // non-null, so later changes to receiver are not added to it.
                if (receivers == null)
                {
                    receivers = new ArrayList();
                    if (this.receiver != null)
                    {
                        receivers.Add(this.receiver);
                    }
                }
                return receivers;
            }
        }

        #endregion

        #region --- Closed 

        public bool Closed
        {
            set { closed = value; }
            get { return closed; }
        }

        #endregion

        #region --- TaxGroupId 

        /// <summary>
        /// if no id is set will attempt to retrieve by TaxCode.
        /// </summary>
        public BusinessId TaxGroupId
        {
            set
            {
                _taxGroupId = value;
                // Clearing the cached group makes TaxGroup reload from the new id on its next
                // read.
                _taxGroup = null;
            }
            get
            {
                // Falls back to the loaded group's Id, and that group may itself come from
                // TaxCode. With no id but a code set, reading TaxGroupId loads the group by domain
                // id and returns its Id.
                if (!BusinessType.IsNull(_taxGroupId))
                {
                    return _taxGroupId;
                }
                else if (this.TaxGroup != null)
                {
                    return this.TaxGroup.Id;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion

        #region --- TaxCode 

        /// <summary>
        /// if no code is set will attempt to retrieve by TaxGroupId.
        /// </summary>
        public BusinessString TaxCode
        {
            set
            {
                _taxCode = value;
                // Clearing the cache makes the next TaxGroup read look the group up by this code,
                // unless an id is also set.
                _taxGroup = null;
            }
            get
            {
                // An empty code counts as unset and falls through to the group's Code.
                if (!BusinessString.IsNullOrEmpty(_taxCode))
                {
                    return _taxCode;
                }
                else if (this.TaxGroup != null)
                {
                    return this.TaxGroup.Code;
                }
                else
                {
                    return null;
                }
            }
        }


        #endregion

        #region --- TaxGroup

        /// <summary>
        /// the taxgroup of the order.
        /// </summary>
        public TaxGroup TaxGroup
        {
            // Setting the group leaves _taxGroupId and _taxCode alone. If they are set, the key
            // getters still return them even when they differ from this group.
            set { _taxGroup = value; }
            get
            {
                // Loads only while the cache is null. If no key is set or the load yields null,
                // nothing is cached and each read tries again.
                if (_taxGroup == null)
                {
                    if (!BusinessType.IsNull(_taxGroupId))
                    {
                        _taxGroup = BusinessRegistry.Factory.Load<TaxGroup>(_taxGroupId);
                    }
                    else if (!BusinessString.IsNullOrEmpty(_taxCode))
                    {
                        _taxGroup = BusinessRegistry.Factory.LoadByDomainId<TaxGroup>(_taxCode);
                    }
                }
                return _taxGroup;
            }
        }

        #endregion

        #region --- CustomerId 

        public BusinessId CustomerId
        {
            set
            {
                _customerId = value;
                // Clearing the cache makes the next Customer read load by this id.
                _customer = null;
            }
            get
            {
                // When no id is stored, reading CustomerId may load the customer by account number
                // and return its Id.
                if (!BusinessType.IsNull(_customerId))
                {
                    return _customerId;
                }
                else if (this.Customer != null)
                {
                    return this.Customer.Id;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        #region --- CustomerAccountNumber 

        public BusinessString CustomerAccountNumber
        {
            set
            {
                _customerAccountNumber = value;
                // Clearing the cache lets the next Customer read look up this account number,
                // unless an id is also set.
                _customer = null;
            }
            get
            {
                // An empty account number counts as unset and falls through to the loaded
                // customer's AccountNumber.
                if (!BusinessString.IsNullOrEmpty(_customerAccountNumber))
                {
                    return _customerAccountNumber;
                }
                else if (this.Customer != null)
                {
                    return this.Customer.AccountNumber;
                }
                else
                {
                    return null;
                }

            }
        }


        #endregion

        #region --- Customer

        /// <summary>
        /// the customer of the order, loaded by id or by account number.
        /// </summary>
        public Customer Customer
        {
            set
            {
                // Assigning a customer clears both keys, so CustomerId and CustomerAccountNumber
                // then come from this object. This differs from the TaxGroup setter, which keeps
                // its keys.
                _customer = value;
                _customerId = null;
                _customerAccountNumber = null;
            }
            get
            {
                if (_customer == null)
                {
                    // The id wins over the account number. The account number is looked up as a
                    // domain id, and a null load result is not cached.
                    if (!BusinessType.IsNull(_customerId))
                    {
                        _customer = BusinessRegistry.Factory.Load<Customer>(_customerId);
                    }
                    else if (!BusinessString.IsNullOrEmpty(_customerAccountNumber))
                    {
                        _customer = BusinessRegistry.Factory.LoadByDomainId<Customer>(_customerAccountNumber);
                    }
                }
                return _customer;
            }
        }

        #endregion

        #endregion
    }
}
