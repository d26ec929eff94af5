/*
 * Records one payment amount and date against a payment id and a tender, which can be set as an
 * id, a code or a loaded Tender. TenderId and TenderCode return their stored value or fall back to
 * Tender, which is loaded lazily through BusinessRegistry.Factory.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public class PaymentTransaction : Entity
	{
		private BusinessId _paymentGarlavexId;
		private BusinessMoney _amount;
		private BusinessDateTime _date;
		private Tender _tender;
		private BusinessId _tenderId;
        private BusinessString _tenderCode;

		public PaymentTransaction()
		{
		}

		public BusinessId PaymentGarlavexId
		{
			get { return _paymentGarlavexId; }
			set { _paymentGarlavexId = value; }
		}

		public BusinessMoney Amount
		{
			get { return _amount; }
			set { _amount = value; }
		}

		public BusinessDateTime Date
		{
			get { return _date; }
			set { _date = value; }
		}

		public BusinessId TenderId
		{
			get
			{
				if (!BusinessType.IsNull(this._tenderId))
				{
					return _tenderId;
				}
				else if (this.Tender != null)
				{
					return this.Tender.Id;
				}
				return null;
			}
			set
			{
				this._tenderId = value;
				_tender = null;
			}
		}

		public BusinessString TenderCode
		{
			get
			{
				if (!BusinessString.IsNullOrEmpty(this._tenderCode))
				{
					return _tenderCode;
				}
				else if (this.Tender != null)
				{
					return this.Tender.Code;
				}
				return null;
			}
			set
			{
				this._tenderCode = value;
				_tender = null;
			}
		}

		/// <summary>
		/// Loads by id first and by code only when no id is stored; a null result is not cached.
		/// Assigning a Tender clears both stored keys, so TenderId and TenderCode then report the
		/// assigned object's values.
		/// </summary>
		public Tender Tender
		{
			get
			{

				if (_tender == null)
				{

					if (!BusinessType.IsNull(this._tenderId))
					{
						_tender = BusinessRegistry.Factory.Load<Tender>(this._tenderId);
					}

					else if (!BusinessString.IsNullOrEmpty(this._tenderCode))
					{
						_tender = BusinessRegistry.Factory.LoadByDomainId<Tender>(this._tenderCode);
					}
				}
				return _tender;
			}
			set
			{
				_tender = value;
				_tenderId = null;
				_tenderCode = null;
			}
		}

	}
}
