using System;
using System.Collections;
using System.EnterpriseServices;
using System.Text.RegularExpressions;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.CentralWebService;

namespace GARLAVEX.RetailFramework.Services
{
	/// <summary>
	/// This business service facilitates encapsulating complex payment processing services.
	/// </summary>
	public class PaymentService : ServiceBase
	{
		/// <summary>
		/// Instantiates a CCreditCardIn wit the specified parameters and then passes it to the central web service instance.
		/// </summary>
		/// <param name="cardNumber">The credit card number.</param>
		/// <param name="expirationDate">The expiration date.</param>
		/// <param name="accountHolder">The name of the credit card account holder.</param>
		/// <param name="amount">The transaction amount.</param>
		/// <exception cref="ArgumentNullException">ArgumentNullException</exception>
		public void ProcessCreditCard(string cardNumber, DateTime expirationDate, string accountHolder, decimal amount)
		{
			if (string.IsNullOrEmpty(cardNumber))
			{
				throw new ArgumentNullException("cardNumber");
			}

			if (string.IsNullOrEmpty(accountHolder))
			{
				throw new ArgumentNullException("accountHolder");
			}

			if (!IsValidCardType(cardNumber))
			{
				throw new ArgumentException("Invalid Credit Card Number");
			}

			Central centralService = GlobalRegistry.GetCentralWebService();

			CCreditCardIn creditCardIn = new CCreditCardIn();
			creditCardIn.CreditCardType = GetCreditCardType(cardNumber).ToString();
			creditCardIn.CreditCardNumber = cardNumber;
			creditCardIn.CreditCardExpires = expirationDate.ToShortDateString();
			creditCardIn.CreditCardName = accountHolder;
			creditCardIn.TotalAmount = amount;

			creditCardIn.Action = "Charge";

            VSFStatus vsfStatus = VSFStatus.GetCurrent();

            creditCardIn.SiteID = vsfStatus.SiteId;
            creditCardIn.SiteKey = vsfStatus.SiteKey;

			centralService.ProcessCreditCard(creditCardIn);
		}
		
		/// <summary>
		/// Determines if the spedified card number is a valid credit
		/// card number.  This uses the Luhn (mod10) algorithm.
		/// </summary>
		/// <param name="cardNumber">The credit card number to validate.</param>
		/// <returns>True if the credit card number is valid.</returns>
		public bool IsValidCreditCard(string cardNumber)
		{
			if (cardNumber == null) 
			{
				throw new ArgumentNullException("cardNumber");
			}
			
			if (cardNumber.Length == 0) 
			{
				return false;
			}
			
			// Special test card, don't check
			if (cardNumber == "1111222233334444")
			{
				return true;
			}

			if (!IsValidCardType(cardNumber))
			{
				return false;
			}
			
			try
			{
				ArrayList cardArray = new ArrayList();
				int cardNumberLength = cardNumber.Length;
			
				for(int position=cardNumberLength-2; position >= 0; position-=2)
				{
					cardArray.Add(int.Parse(cardNumber[position].ToString())*2);
				}
			
				int sum = 0;
				for(int count=0; count < cardArray.Count; count++)
				{
					int mod = 0;
					if((int)cardArray[count] > 9)
					{
						int cardValue =(int)cardArray[count];
						int arrayCount = cardValue.ToString().Length;
                    
						for(int am=0; am<arrayCount; am++)
						{
							mod += int.Parse(((int)cardArray[count]).ToString()[am].ToString());
						}
					}
					else
					{
						mod = (int)cardArray[count];
					}
					sum += mod;
				}
            
				int sum2 = 0;

				for(int count=cardNumberLength-1; count >= 0; count-=2)
				{
					sum2 += int.Parse(cardNumber[count].ToString());
				}

				bool isValid = ((sum2 + sum) % 10 == 0);
				return isValid;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Determines the type of credit card by examining the credit card number.
		/// </summary>
		/// <param name="cardNumber">The credit card number.</param>
		/// <returns>The credit card type.</returns>
		public CreditCardType GetCreditCardType(string cardNumber)
		{
			// Special test card, assume Visa
			if (cardNumber == "1111222233334444")
			{
				return CreditCardType.Visa;
			}

			if (Regex.IsMatch(cardNumber,"^(34|37)"))
			{
				return CreditCardType.AmericanExpress;
			}
			if (Regex.IsMatch(cardNumber,"^(51|52|53|54|55)"))
			{
				return CreditCardType.MasterCard;
			}
			if (Regex.IsMatch(cardNumber,"^(4)"))
			{
				return CreditCardType.Visa;
			}
			if (Regex.IsMatch(cardNumber,"^(6011)"))
			{
				return CreditCardType.Discover;
			}

			return CreditCardType.Unknown;
		}

		/// <summary>
		/// Determines if the specified card number is a valid format for its card type.
		/// </summary>
		/// <param name="cardNumber">The credit card number.</param>
		/// <returns>True if the card number is valid for the specified card type.</returns>
		private bool IsValidCardType(string cardNumber)
		{
			if (Regex.IsMatch(cardNumber,"^(34|37)"))
			{
				return 15==cardNumber.Length;
			}
			else if (Regex.IsMatch(cardNumber,"^(51|52|53|54|55)"))
			{
				return 16==cardNumber.Length;
			}
			else if (Regex.IsMatch(cardNumber,"^(4)"))
			{
				return 13==cardNumber.Length || 16==cardNumber.Length;
			}
			else if (Regex.IsMatch(cardNumber,"^(6011)"))
			{
				return 16==cardNumber.Length;
			}
			
			return false;
		}
	}
}
