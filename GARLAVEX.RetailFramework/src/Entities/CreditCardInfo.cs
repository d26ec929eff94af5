using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
	/// Provides access to the non persisted 
	/// state information about a credit card
	/// </summary>
	public class CreditCardInfo
		: Entity
	{
		#region Init/Dispose
        /// <summary>
		/// Default Constructor
		/// </summary>
        public CreditCardInfo()
        {
        }

        #endregion
		#region Properties

		#region CardType

		private BusinessString _cardType;
		/// <summary>
		/// Get/Set credit card type
		/// </summary>
		public BusinessString CardType
		{
			get { return _cardType; }
			set { _cardType = value; }
		}

		#endregion

		#region CardKey

		private BusinessString _cardKey;
		/// <summary>
		/// Get/Set credit card key
		/// </summary>
		public BusinessString CardKey
		{
			get { return _cardKey; }
			set { _cardKey = value; }
		}

		#endregion

		#region CardName

		private BusinessString _cardName;
		/// <summary>
		/// Get/Set card name as printed
		/// </summary>
		public BusinessString CardName
		{
			get { return _cardName; }
			set { _cardName = value; }
		}

		#endregion

		#region CardMask

		private BusinessString _cardMask;
		/// <summary>
		/// Get/Set masked card Key
		/// </summary>
		public BusinessString CardMask
		{
			get { return _cardMask; }
			set { _cardMask = value; }
		}

		#endregion

		#region CardExpires

		private BusinessDateTime _cardExpires;
		/// <summary>
		/// Get/Set card expire date
		/// </summary>
		public BusinessDateTime CardExpires
		{
			get { return _cardExpires; }
			set { _cardExpires = value; }
		}

		#endregion

		#endregion
    }
}
