/*
 * Holds the state of a sales order as plain fields for moving it between layers. These cover
 * identifiers, text codes, flags, money amounts, timestamps, and nested transfer objects for the
 * receiver, purchaser, lines, info, payments, packages, transactions and returns. The accessors
 * store and return values as given, with no validation and no computed defaults.
 */
using System;
using System.Collections.Generic;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
namespace GARLAVEX.RetailFramework.DataTransferObjects
{
    public class SalesOrderTransferObject
    {
        private BusinessId _orderId;
        private BusinessString _remoteId;
        private BusinessId _siteId;
        private BusinessId _customerId;
        private BusinessString _customerAccountNumber;
        private BusinessId _taxGroupId;
        private BusinessString _taxCode;
        private BusinessString _orderTitle;
        private BusinessString _orderType;
        private BusinessString _status;
        private BusinessString _channel;
        private OrderFlags _orderFlags;
        private BusinessMoney _tax;
        private BusinessPercent _taxRate;
        private BusinessMoney _price;
        private BusinessMoney _discount;
        private BusinessMoney _total;
        private BusinessMoney _refund;
        private BusinessMoney _shipping;
        private BusinessMoney _deposit;
        private BusinessString _comment;
        private Boolean _markedPaid;
        private Boolean _exportOrder;
        private Boolean _deleted;
        private Boolean _captured;
        private Boolean _taxable;
        private BusinessString _customCode1;
        private BusinessString _customCode2;
        private BusinessString _customCode3;
        private BusinessString _customCode4;
        private BusinessDateTime _committed;
        private BusinessDateTime _created;
        private BusinessDateTime _brokerSyncTime;
        private BusinessDateTime _centralSyncTime;
        private ReceiverTransferObject _receiver; 		
        private PurchaserTransferObject _purchaser;
        /// <summary>
        /// No constructor or initializer creates the list fields, so they start as null. Code that
        /// reads them has to allow for null before iterating.
        /// </summary>
        private List<SalesOrderLineTransferObject> _lines;
        private SalesOrderInfoTransferObject _info; 
        private List<PaymentTransferObject> _payments;
        private List<PackageTransferObject> _packages;
        private List<TransactionTransferObject> _transactions;
        private List<ReturnTransferObject> _returns;
        /// <summary>
        /// The DataTransfer attribute marks the property for any code that looks the attribute up.
        /// The getter and setter pass the field through unchanged.
        /// </summary>
        [DataTransfer]
        public BusinessId OrderId {
            get { return this._orderId; }
            set { this._orderId = value; }
        }
        /// <summary>
        /// RemoteId is a BusinessString kept next to the BusinessId OrderId. The two identifiers
        /// are stored independently, and neither is derived from the other.
        /// </summary>
        [DataTransfer]
        public BusinessString RemoteId {
            get { return this._remoteId; }
            set { this._remoteId = value; }
        }
	}
}
