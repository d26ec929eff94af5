using System;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.RetailFramework.Services
{
	public class GiftCardResponse
	{
		private string authCode;
		private bool success;
		private decimal cardBalance;
		private GiftCardAction action;
		private string message;
		private string giftCardText;
		private decimal amount;
		private string transInfo;

		internal GiftCardResponse(GiftCardRequest request, 
			string authorizationCode, bool success, decimal cardBalance, string transInfo)
		{
			action = request.Action;
			authCode = authorizationCode;
			this.success = success;
			this.cardBalance = cardBalance;
			giftCardText = request.CardNumber;
			this.amount = request.Amount;
			this.transInfo = transInfo;
			GenerateMessage();
		}

		/// <summary>
		/// We don't want to return the track1 or track2 information if the <see cref="GiftCardRequest"/>
		/// was set from the track information.  In that case, we want to return the normal credit card number.
		/// </summary>
		public string GiftCardText
		{
			get { return giftCardText; }
		}

		public string Message
		{
			get { return message; }
		}
  
		public GiftCardAction Action
		{
			get { return action; }
		}

		public string AuthorizationCode
		{
			get { return authCode; }
		}

		public bool Success
		{
			get { return success; }
		}

		/// <summary>
		/// Gets the balance on the gift card that was being processed.  If there
		/// was no balance returned from the processor, a value of zero will be returned.
		/// </summary>
		public decimal CardBalance
		{
			get { return cardBalance; }
		}

		private void GenerateMessage()
		{
			if(!success)
			{
				message = action.ToString() + " Transaction failed.\r\n\r\n" +
					"ReturnCode=" + transInfo;
				return;
			}

			switch(action)
			{
				case GiftCardAction.Activate:
				case GiftCardAction.Credit:
					message = string.Format(		
						"{1:C} added to card #{0}.  Current balance is {2:C}", 
						giftCardText, amount, cardBalance);
					break;
				
				case GiftCardAction.Balance:
					message = string.Format(
						"Balance for card #{0} is {1:C}", giftCardText, cardBalance);
					break;

				case GiftCardAction.Debit:
					message = string.Format(
						"{1:C} was successfully charged to card #{0}.  Remaining balance is {2:C}.", 
						giftCardText, amount, cardBalance);
					break;
			}
		}
	}
}
