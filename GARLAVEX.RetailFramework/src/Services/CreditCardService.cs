/*
 * Sends a card charge, cancellation or refund to Central's ProcessCreditCard call and wraps the
 * outcome in a response with a readable message. CreditCardService.Execute copies the request
 * fields and the current site's id and keys into a CCreditCardIn. A reply becomes a response whose
 * success depends only on the result code. Any exception thrown by the call becomes a failed
 * response instead of propagating. Responses copy the action, card number, amount and previous
 * transaction id from the request so the message can name them.
 */
using System;
using GARLAVEX.RetailFramework;
using CentralWS = GARLAVEX.RetailFramework.CentralWebService;
using BusinessTypes = GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Services
{
    /// <summary>
    /// Input for one card operation, whose constructors chain down to the parameterless one that
    /// sets a default CustomerId. For example, (action, amount, customerId, cardData) runs this()
    /// first. It then sets the action, the card fields parsed by FinancialCard and the amount. The
    /// customer id is set last and replaces the default.
    /// </summary>
    public class CreditCardRequest
    {
        public CreditCardRequest()
        {
            _customerId = new BusinessTypes.BusinessId();
        }

        public CreditCardRequest(CreditCardAction action) : this()
        {
            this._action = action;
        }

        public CreditCardRequest(CreditCardAction action, string cardData) : this(action, new FinancialCard(cardData))
        {
        }

        /// <summary>
        /// Copies the card's number, code, name and three tracks. The expiration is stored as a
        /// short date string whose layout follows the current culture.
        /// </summary>
        public CreditCardRequest(CreditCardAction action, FinancialCard card) : this(action)
        {
            this._cardNumber = card.CardNumber;
            this._cardExpiration = card.CardExpiration.ToShortDateString();
            this._cardCode = card.CardCode;
            this._cardName = card.CardName;
            this._track1 = card.Track1;
            this._track2 = card.Track2;
            this._track3 = card.Track3;
        }

        public CreditCardRequest(CreditCardAction action, decimal amount, string cardData) : this(action, cardData)
        {
            this._amount = amount;
        }

        public CreditCardRequest(CreditCardAction action, decimal amount, FinancialCard card) : this(action, card)
        {
            this._amount = amount;
        }

        public CreditCardRequest(CreditCardAction action, decimal amount, BusinessTypes.BusinessId customerId, string cardData) : this(action, amount, cardData)
        {
            this._customerId = customerId;
        }

        public CreditCardRequest(CreditCardAction action, decimal amount, BusinessTypes.BusinessId customerId, FinancialCard card) : this(action, amount, card)
        {
            _customerId = customerId;
        }


        /// <summary>
        /// Magnetic Card Track Data: Maximum 40 Characters
        /// </summary>
        public string Track1
        {
            get
            {
                return _track1;
            }
            set
            {
                _track1 = value;
            }
        }

        /// <summary>
        /// Magnetic Card Track Data: Maximum 40 Characters
        /// </summary>
        public string Track2
        {
            get
            {
                return _track2;
            }
            set
            {
                _track2 = value;
            }
        }

        /// <summary>
        /// Magnetic Card Track Data: Maximum 104 Characters
        /// </summary>
        public string Track3
        {
            get
            {
                return _track3;
            }
            set
            {
                _track3 = value;
            }
        }

        /// <summary>
        /// Register Id
        /// </summary>
        public int RegisterId
        {
            get
            {
                return _registerId;
            }
            set
            {
                _registerId = value;
            }
        }

        public CreditCardAction Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        public decimal Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                _amount = value;
            }
        }

        /// <summary>
        /// Sent to Central as TransID and returned in the response as PreviousTransactionId.
        /// </summary>
        public string TransactionId
        {
            get
            {
                return _transactionId;
            }
            set
            {
                _transactionId = value;
            }
        }

        public string CardNumber
        {
            get
            {
                return _cardNumber;
            }
            set
            {
                _cardNumber = value;
            }
        }

        public string CardName
        {
            get
            {
                return _cardName;
            }
            set
            {
                _cardName = value;
            }
        }

        public string CardExpiration
        {
            get
            {
                return _cardExpiration;
            }
            set
            {
                _cardExpiration = value;
            }
        }

        /// <summary>
        /// Credit Card Security Code (CVV2)
        /// </summary> 
        public string CardCode
        {
            get
            {
                return _cardCode;
            }
            set
            {
                _cardCode = value;
            }
        }

        /// <summary>
        /// Credit Card Type: Visa, MC, Discover, AmEx
        /// </summary>
        public string CardType
        {
            get
            {
                return _cardType;
            }
            set
            {
                _cardType = value;
            }
        }

        /// <summary>
        /// Customer Associated with the Card.
        /// </summary>
        public BusinessTypes.BusinessId CustomerId
        {
            get
            {
                return _customerId;
            }
            set
            {
                _customerId = value;
            }
        }

        #region Private Members
        /// <summary>
        /// _registerId starts at 0 and _customerId is set by the parameterless constructor. Every
        /// other field keeps its default until a constructor or setter fills it.
        /// </summary>
        private int _registerId = 0;
        private CreditCardAction _action;
        private decimal _amount;
        private string _transactionId;
        private string _cardNumber;
        private string _cardName;
        private string _cardExpiration;
        private string _cardType;
        private string _cardCode;
        private string _track1;
        private string _track2;
        private string _track3;
        private BusinessTypes.BusinessId _customerId;
        #endregion

    }

    /// <summary>
    /// Result of one card operation. Only the constructors in this file can build one, and every
    /// property is read-only afterwards.
    /// </summary>
    public class CreditCardResponse
    {
        private CreditCardResponse()
        {
            _authCode = string.Empty;
        }

        internal CreditCardResponse(CreditCardRequest request, Exception ex) : this()
        {
            // A null request is allowed, in which case the action, card number, amount and
            // previous id stay at their defaults.
            if (request != null)
            {
                _action = request.Action;
                _cardNumber = request.CardNumber;
                _amount = request.Amount;
                _previousTransactionId = request.TransactionId;
            }

            _success = false;
            _resultCode = "Exception";
            _transactionId = "";
            // The message names the action and the exception text. A Charge failing with "Timeout"
            // gives "Charge transaction failed with an exception.", then a blank line, then
            // "Reason: Timeout".
            _message = string.Format("{0} transaction failed with an exception.\n\nReason: {1}", _action, ex.Message);
        }

        internal CreditCardResponse(CreditCardRequest request, CentralWS.CCreditCardOut cardOut) : this()
        {
            if (request != null)
            {
                _action = request.Action;
                _cardNumber = request.CardNumber;
                _amount = request.Amount;
                _previousTransactionId = request.TransactionId;
            }

            // Success means exactly CTRLResult.Success. The code's name is kept as ResultCode, and
            // TransCode becomes the new TransactionId, which the Cancel message quotes.
            _success = cardOut.ResultCode == CentralWS.CTRLResult.Success;
            _resultCode = cardOut.ResultCode.ToString();
            _transactionId = cardOut.TransCode;
            GenerateMessage();
        }

        /// <summary>
        /// Payment Card Number
        /// </summary>
        public string CardNumber
        {
            get
            {
                return _cardNumber;
            }
        }

        /// <summary>
        /// Transacation Detail Message
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
        }

        /// <summary>
        /// Action Performed: Charge, Cancel, Credit
        /// </summary>
        public CreditCardAction Action
        {
            get
            {
                return _action;
            }
        }

        /// <summary>
        /// Authorization Code, if applicable
        /// </summary>
        public string AuthorizationCode
        {
            get
            {
                return _authCode;
            }
        }

        /// <summary>
        /// Overall Success of the Request
        /// </summary>
        public bool Success
        {
            get
            {
                return _success;
            }
        }
        /// <summary>
        /// The VEF return code.
        /// </summary>
        public string ResultCode
        {
            get
            {
                return _resultCode;
            }
        }

        /// <summary>
        /// Transaction Id generated
        /// </summary>
        public string TransactionId
        {
            get
            {
                return _transactionId;
            }
        }

        /// <summary>
        /// Previous Transaction Id if applicable
        /// </summary>
        public string PreviousTransactionId
        {
            get
            {
                return _previousTransactionId;
            }
        }

        /// <summary>
        /// Builds Message from fields already set, so it must run after the constructor has copied
        /// the request and the result.
        /// </summary>
        private void GenerateMessage()
        {
            if (_success)
            {
                switch (_action)
                {
                    case CreditCardAction.Charge:
                        // {1:C} formats the amount as currency in the current culture. Under
                        // en-US, 12.5 charged to card 1234 reads "$12.50 was successfully charged
                        // to card 1234."
                        _message = string.Format("{1:C} was successfully charged to card {0}.", _cardNumber, _amount);
                        break;
                    case CreditCardAction.Cancel:
                        _message = string.Format("Transaction {1} for card {0} was successfully cancelled.", _cardNumber, _transactionId);
                        break;
                    case CreditCardAction.Credit:
                        _message = string.Format("{1:C} was successfully credited to card #{0}.", _cardNumber, _amount);
                        break;
                }
            }
            else
            {
                // Any failure, whatever the action, reports the action name and the result code's
                // name, e.g. "Credit transaction failed with ReturnCode=...".
                _message = string.Format("{0} transaction failed with ReturnCode={1}.", _action, _resultCode);
            }
        }

        #region Private Members
        private string _authCode;
        private bool _success;
        private string _resultCode;
        private CreditCardAction _action;
        private string _message;
        private string _cardNumber;
        private decimal _amount;
        private string _previousTransactionId;
        private string _transactionId;
        #endregion
    }

    public class CreditCardService: ServiceBase
    {
        /// <summary>
        /// Throws ArgumentNullException for a null request. Only the ProcessCreditCard call is
        /// inside the try block, so exceptions from reading the current status or building the
        /// input also propagate.
        /// </summary>
        public static CreditCardResponse Execute(CreditCardRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            CentralWS.Central central = GlobalRegistry.GetCentralWebService();
            CentralWS.CCreditCardIn cardIn = new CentralWS.CCreditCardIn();
            // Site id, site key and access key are read from the current VSFStatus on every call,
            // not from a cached copy.
            VSFStatus status = VSFStatus.GetCurrent();

            cardIn.SiteID = status.SiteId;
            cardIn.SiteKey = status.SiteKey;
            cardIn.AccessKey = status.AccessKey;
            // The action travels as its enum name, e.g. "Charge".
            cardIn.Action = request.Action.ToString();
            cardIn.TotalAmount = request.Amount;
            cardIn.CreditCardCode = request.CardCode;
            cardIn.CreditCardExpires = request.CardExpiration;
            cardIn.CreditCardName = request.CardName;
            cardIn.CreditCardNumber = request.CardNumber;
            cardIn.CreditCardType = request.CardType;
            // The customer id goes through BusinessId's explicit conversion to int. A request
            // built without one sends the default set by CreditCardRequest's parameterless
            // constructor.
            cardIn.CustomerID = (int)request.CustomerId;
            cardIn.TransID = request.TransactionId;

            CreditCardResponse response = null;
            try
            {
                CentralWS.CCreditCardOut cardOut = central.ProcessCreditCard(cardIn);
                response = new CreditCardResponse(request, cardOut);
            }
            catch (Exception ex)
            {
                // Any exception from the web call becomes a failed response with ResultCode
                // "Exception", so callers check Success rather than catching.
                response = new CreditCardResponse(request, ex);
            }
            return response;
        }
    }
}
