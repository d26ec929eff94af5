/*
 * Holds one point-of-sale transaction as a property bag: global ids for order, transaction and
 * package, numbering, compliance flags, lifecycle state, order info and lines, gift flag, four
 * custom codes, comment, tax group, shipping location, options and date, sales channel and a
 * balance-update switch. Every property is a direct get/set over its field except OrderLines,
 * which creates its list on demand. No member reads another, so properties can be set in any
 * order.
 */
using System.Collections;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using GARLAVEX.RetailFramework.BusinessTypes;

using BusinessId = GARLAVEX.RetailFramework.BusinessTypes.BusinessId;
using BusinessQuantity = GARLAVEX.RetailFramework.BusinessTypes.BusinessQuantity;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// ComVisible(true) makes this public type and its public members visible to COM clients.
    /// </summary>
    [ComVisible(true)]
    public class POSTransaction: Entity
	{
		#region Private Members
			BusinessString _orderGlobalId;
			BusinessString _transactionGlobalId;
			BusinessId _transactionNumber;
			BusinessString _packageGlobalId;
			BusinessId _orderGarlavexId;
			OrderComplianceFlags _complianceFlags;
			POSTransactionState _state;
			OrderInfo _info; 
			ArrayList _orderLines;
			bool _isGift;
			BusinessString _customCode1;
			BusinessString _customCode2;
			BusinessString _customCode3;
			BusinessString _customCode4;
			BusinessString _comment;
			BusinessId _packageGarlavexId;
			TaxGroup _taxGroup;
			Location _shippingLocation;
			GARLAVEX.RetailFramework.CentralWebService.CShipOptions _shippingOptions;
			BusinessDateTime _shipDate;
			bool _updateBalances;
            SalesChannel _channel;
		#endregion

		/// <summary>
		/// Sets the two defaults that differ from field zero values: State starts at New and
		/// UpdateBalances at true. Every other member starts null or false until assigned.
		/// </summary>
		public POSTransaction()
		{
			_state = POSTransactionState.New;
			_updateBalances = true;
		}

		#region Public Members

		#region Properties

		public BusinessString OrderGlobalId { get { return _orderGlobalId; } set { _orderGlobalId = value; } }
		public BusinessString TransactionGlobalId { get { return _transactionGlobalId; } set { _transactionGlobalId = value; } }
		public BusinessId TransactionNumber { get { return _transactionNumber; } set { _transactionNumber = value; } }
		public BusinessId OrderGarlavexId { get { return _orderGarlavexId; } set { _orderGarlavexId = value; } }

		public BusinessString PackageGlobalId { get { return _packageGlobalId; } set { _packageGlobalId = value; } }
		
		public OrderComplianceFlags ComplianceFlags { get { return _complianceFlags; } set { _complianceFlags = value; } }
		public POSTransactionState State { get { return _state; } set { _state = value;	} }

		public OrderInfo Info { get { return _info;	} set {	_info = value; } }
		public bool IsGift { get { return _isGift; } set { _isGift = value; } }
			
		public BusinessString CustomCode1 { get { return _customCode1; } set { _customCode1 = value; } }
		public BusinessString CustomCode2 { get { return _customCode2; } set { _customCode2 = value; } }
		public BusinessString CustomCode3 { get { return _customCode3; } set { _customCode3 = value; } }
		public BusinessString CustomCode4 { get { return _customCode4; } set { _customCode4 = value; } }
		public BusinessString Comment { get { return _comment; } set { _comment = value; } }
		/// <summary>
		/// Creates an empty ArrayList on first read, so this never returns null. Assigning null
		/// through the setter only means the next read builds a fresh empty list; lines held only
		/// by the old list are no longer reachable from here.
		/// </summary>
		public ArrayList OrderLines { get {	if (this._orderLines == null) { this._orderLines = new ArrayList(); }
															return _orderLines;	}
														set { _orderLines = value;	} }

		public BusinessId PackageGarlavexId { get { return _packageGarlavexId; } set { _packageGarlavexId = value;} }
		public TaxGroup TaxGroup { get { return _taxGroup; } set { _taxGroup = value; } }
		
		public Location ShippingLocation
		{
			get { return _shippingLocation; }
			set	{ _shippingLocation = value; }
		}

		public GARLAVEX.RetailFramework.CentralWebService.CShipOptions ShippingOptions
		{
			get { return _shippingOptions; }
			set { _shippingOptions = value; }
		}

		public BusinessDateTime ShipDate
		{
			get { return _shipDate; }
			set { _shipDate = value; }
		}

		/// <summary>
		/// Defaults to true from the constructor; this class only stores the flag and nothing here
		/// acts on it.
		/// </summary>
		public bool UpdateBalances
		{
			get { return _updateBalances; }
			set { _updateBalances = value; }
		}

        public SalesChannel Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

		#endregion

		#endregion
	}
}
