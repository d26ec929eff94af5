/*
 * Parses card input into a number, a holder name and an expiry. Input with none of the track
 * sentinels '%', ';' or '+' is taken as a keyed number in Manual entry mode. Otherwise the mode is
 * Swiped, and each track is cut from its sentinel up to the next '?'. Track 1 supplies the number,
 * name and expiry when it carries the B format code, and track 2 fills only what track 1 left
 * empty.
 */
using System;
using System.Globalization;

namespace GARLAVEX.RetailFramework.Services
{
	/// <summary>
	/// A payment card read from a keyed card number or from the magnetic stripe data a reader
	/// sends: track 1 "%B{number}^{NAME}^{YYMM}{service code}...?", track 2
	/// ";{number}={YYMM}{service code}...?" and track 3 "+...?".
	/// </summary>
	public class FinancialCard
	{
		private string cardNumber = String.Empty;
		private DateTime cardExpiration = DateTime.MinValue;
		private string cardCode = String.Empty;
		private string cardName = String.Empty;
		private string track1 = String.Empty;
		private string track2 = String.Empty;
		private string track3 = String.Empty;
		private FinancialCardEntryMode entryMode = FinancialCardEntryMode.Manual;

		public FinancialCard(string cardData)
		{
			cardData = (cardData ?? String.Empty).Trim();
			int start1 = cardData.IndexOf('%');
			int start2 = cardData.IndexOf(';');
			int start3 = cardData.IndexOf('+');
			if (start1 < 0 && start2 < 0 && start3 < 0)
			{
				// Spaces and dashes are removed, so "1234 5678-9012" becomes "123456789012".
				cardNumber = cardData.Replace(" ", "").Replace("-", "");
				return;
			}
			entryMode = FinancialCardEntryMode.Swiped;
			track1 = Track(cardData, start1);
			track2 = Track(cardData, start2);
			track3 = Track(cardData, start3);
			// Substring(2) drops the '%' and the B code, and the '^' fields give the number, the
			// name, then YYMM with the service data. For example "%B1234^DOE/JOHN^2512101?" gives
			// number 1234 and name JOHN DOE, and the expiry comes from "2512101".
			if (track1.Length > 2 && (track1[1] == 'B' || track1[1] == 'b'))
			{
				string[] fields = track1.Substring(2).TrimEnd('?').Split('^');
				cardNumber = fields[0];
				if (fields.Length > 1)
				{
					cardName = FormatName(fields[1]);
				}
				if (fields.Length > 2)
				{
					SetExpiration(fields[2]);
				}
			}
			if (track2.Length > 1)
			{
				string[] fields = track2.Substring(1).TrimEnd('?').Split('=');
				// Track 2 only fills gaps: its number is used when track 1 gave none, and its YYMM
				// after '=' is used only while the expiry is still at MinValue, the unset value.
				if (cardNumber.Length == 0)
				{
					cardNumber = fields[0];
				}
				if (fields.Length > 1 && cardExpiration == DateTime.MinValue)
				{
					SetExpiration(fields[1]);
				}
			}
		}

		private static string Track(string data, int start)
		{
			if (start < 0)
			{
				return String.Empty;
			}
			// The closing '?' is kept in the track; when there is no '?', the track runs to the
			// end of the input.
			int end = data.IndexOf('?', start);
			return end < 0 ? data.Substring(start) : data.Substring(start, end - start + 1);
		}

		/// <summary>
		/// "DOE/JOHN Q" becomes "JOHN Q DOE".
		/// </summary>
		private static string FormatName(string name)
		{
			string[] parts = name.Trim().Split('/');
			// Only an exact surname/given split is reordered; a name with no slash or more than
			// one slash is returned trimmed but otherwise unchanged.
			return parts.Length == 2 ? (parts[1].Trim() + " " + parts[0].Trim()).Trim() : name.Trim();
		}

		/// <summary>
		/// YYMM is the last day of that month.
		/// </summary>
		private void SetExpiration(string data)
		{
			DateTime month;
			// A value shorter than four characters or one that does not parse leaves the expiry at
			// MinValue. Otherwise the first of the month has one month added and one day taken
			// back, giving the month's last day, so a February in a leap year ends on the 29th.
			if (data.Length >= 4 && DateTime.TryParseExact(data.Substring(0, 4), "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out month))
			{
				cardExpiration = month.AddMonths(1).AddDays(-1);
			}
		}

		public string CardNumber
		{
			get { return cardNumber; }
		}

		public DateTime CardExpiration
		{
			get { return cardExpiration; }
		}

		public string CardCode
		{
			get { return cardCode; }
		}

		public string CardName
		{
			get { return cardName; }
		}

		public string Track1
		{
			get { return track1; }
		}

		public string Track2
		{
			get { return track2; }
		}

		public string Track3
		{
			get { return track3; }
		}

		public FinancialCardEntryMode EntryMode
		{
			get { return entryMode; }
		}
	}
}
