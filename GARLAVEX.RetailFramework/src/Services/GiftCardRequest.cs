using System;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.Services
{
	public class GiftCardRequest
	{
		private int registerId;
		private string terminalId;
		private GiftCardAction action;
		private decimal amount;

		//track 2 should be the first priority for processing
		//then track 1.
		//then the manually entered card number.
		private string cardNumber;
		private string track1;
		private string track2;
		
		public GiftCardRequest()
		{
		}

		/// <summary>
		/// Creates a request from a card number.  The <see cref="GiftCardRequest"/> is
		/// flexible in its ability to process normal credit card numbers as well
		/// as track1 or track2 information read from the magnetic stripe of the
		/// card.
		/// </summary>
		/// <param name="cardData">The string containing card number or magentic data from the card.</param>
		public GiftCardRequest(string cardData)
		{
			FinancialCard card = new FinancialCard(cardData);
			cardNumber = card.CardNumber;
			track1 = card.Track1;
			track2 = card.Track2;
		}

		/// <summary>
		/// Creates a request from a card.  The <see cref="GiftCardRequest"/> is
		/// flexible in its ability to process normal credit card numbers as well
		/// as track1 or track2 information read from the magnetic stripe of the
		/// card.
		/// </summary>
		/// <param name="card"></param>
		public GiftCardRequest(FinancialCard card)
		{
			cardNumber = card.CardNumber;
			track1 = card.Track1;
			track2 = card.Track2;
		}

		/// <summary>
		/// The <see cref="RegisterId"/> is used to determine the appropriate
		/// <see cref="TerminalId"/> to use for this <see cref="GiftCardRequest"/>.
		/// If the <see cref="TerminalId"/> is provided, this property does not need to be
		/// set and will be ignored.
		/// </summary>
		public int RegisterId
		{
			get { return registerId; }
			set { registerId = value; }
		}

		/// <summary>
		/// The terminalId is the merchant assigned id that identifies this terminal 
		/// to Vanco.  If this property is not provided, the <see cref="RegisterId"/> property 
		/// will need to be set so a terminal Id can be determined from configuration settings.
		/// </summary>
		public string TerminalId
		{
			get { return terminalId; }
			set { terminalId = value; }
		}

		public string Track1
		{
			get { return track1; }
			set { track1 = value; }
		}

		public string Track2
		{
			get { return track2; }
			set { track2 = value; }
		}

		public GiftCardAction Action
		{
			get { return action; }
			set { action = value; }
		}

		/// <summary>
		/// Gets or sets the amount to be credited, debited, or activated.
		/// If the action is not a credit, debit, or activate, this amount is
		/// ignored.
		/// </summary>
		public decimal Amount
		{
			get { return amount; }
			set { amount = value; }
		}

		/// <summary>
		/// The giftCardNumber property should match either
		/// the Track2, Track1, or CardNumber based on which
		/// gift card property was set on the <see cref="GiftCardRequest"/>.
		/// Do not set individual properties <see cref="CardNumber"/>, <see cref="Track1"/> or
		/// <see cref="Track2"/>.  Those properties are used to set the GiftCardNumber
		/// in the first place.
		/// 
		/// </summary>
		public string CardNumber
		{
			get { return cardNumber; }
			set { cardNumber = value; }
		}


	}
}
