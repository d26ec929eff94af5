using System;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// A payment instrument associated to a customer
    /// </summary>
    [DTO(typeof(PaymentMethodDTO), "PaymentMethod", "PaymentMethods")]
    public class PaymentMethod : Entity
    {
        string nickname;
        string accountName;
        BusinessId customerId;
        PaymentType paymentType;
        CreditCardType cardType;
        String cardKey;
        Address billingAddress;
        DateTime expirationDate;
        bool useDefaultAddress;
        decimal giftCardBalance;
        string giftCardNumber;
        string epayUserName;
        string accountNumber;
        string routingNumber;
        string creditCardMask;
        BusinessString creditCardNumber;
        bool isPrimary;

        public bool IsPrimary
        {
            get { return isPrimary; }
            set
            {
                if (isPrimary != value)
                {
                    isPrimary = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// The balance of the gift card, which defaults to 0.
        /// </summary>
        public decimal GiftCardBalance
        {
            get { return giftCardBalance; }
            set
            {
                if (giftCardBalance != value)
                {
                    giftCardBalance = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Proper gift card account number.
        /// </summary>
        public string GiftCardNumber
        {
            get { return giftCardNumber; }
            set
            {
                if (giftCardNumber != value)
                {
                    giftCardNumber = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// The username used for ePay type payment types (either eCheck or ePay).
        /// </summary>
        public string EPayUsername
        {
            get { return epayUserName; }
            set
            {
                if (epayUserName != value)
                {
                    epayUserName = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// The account number for an eCheck type PaymentMethod.
        /// </summary>
        public string AccountNumber
        {
            get { return accountNumber; }
            set
            {
                if (accountNumber != value)
                {
                    accountNumber = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// the Routing number for an eCheck type PaymentMethod.
        /// </summary>
        public string RoutingNumber
        {
            get { return routingNumber; }
            set
            {
                if (routingNumber != value)
                {
                    routingNumber = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Masked credit card number where the first twelve digits are stars follwed by the last 4 digits of the credit card number(ex: ************4444)
        /// </summary>
        public string CreditCardMask
        {
            get { return creditCardMask; }
            set
            {
                if (creditCardMask != value)
                {
                    creditCardMask = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Credit card number; setting it also updates the CreditCardMask.
        /// </summary>
        public BusinessString CreditCardNumber
        {
            get { return creditCardNumber; }
            set
            {
                if (creditCardNumber != value)
                {
                    creditCardNumber = value;
                    Modified = true;
                    if (!BusinessString.IsNullOrEmpty(value))
                    {
                        if (value.Value.Length > 4)
                            creditCardMask = String.Format("************{0}", creditCardNumber.Value.Substring(creditCardNumber.Value.Length - 4));
                    }
                }
            }
        }

        /// <summary>
        /// A friendly descriptive name for the payment instrument, like Credit Card 1 or My Mastercard.
        /// </summary>
        public string Nickname
        {
            get { return nickname; }
            set
            {
                if (nickname != value)
                {
                    nickname = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Whether to use the corporate billing address or the custom billing address
        /// for this tendering. If the value is 'true' then this address is the
        /// corporate billing address for the store or customer. 
        /// </summary>
        public bool UseDefaultAddress
        {
            get { return useDefaultAddress; }
            set
            {
                if (useDefaultAddress != value)
                {
                    useDefaultAddress = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// CustomerId is a unique identifier for the customer.
        /// </summary>
        public BusinessId CustomerId
        {
            get { return customerId; }
            set
            {
                if (customerId != value)
                {
                    customerId = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// When appropriate, credit card account name.
        /// </summary>
        public string AccountName
        {
            get { return accountName; }
            set
            {
                if (accountName != value)
                {
                    accountName = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// The type of PaymentMethod (Ex: credit card, gift card, invoice, etc)
        /// </summary>
        public PaymentType PaymentType
        {
            get { return paymentType; }
            set
            {
                if (paymentType != value)
                {
                    paymentType = value;
                    Modified = true;
                }
            }
        }
        /// <summary>
        /// The type of the Credit card; assuming the payment method is a credit card type. (Ex: Visa, Mastercard, AmericanExpress, etc)
        /// </summary>
        public CreditCardType CardType
        {
            get { return cardType; }
            set
            {
                if (cardType != value)
                {
                    cardType = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Key identifying the card.
        /// </summary>
        public String CardKey
        {
            get { return cardKey; }
            set
            {
                if (cardKey != value)
                {
                    cardKey = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Credit card expiration date.
        /// </summary>
        public DateTime CardExpirationDate
        {
            get { return expirationDate; }
            set
            {
                if (expirationDate != value)
                {
                    expirationDate = value;
                    Modified = true;
                }
            }
        }
        /// <summary>
        /// The customers billing address.
        /// </summary>
        public Address BillingAddress
        {
            get { return billingAddress; }
            set
            {
                if (billingAddress != value)
                {
                    billingAddress = value;
                    Modified = true;
                }
            }
        }
    }
}
