/*
 * Parses a parameter string of slash-prefixed switches, such as "/Entity:Item /Action:Update",
 * into public token fields. The constructor calls Parse. Parse overwrites only the fields whose
 * switch appears and ORs in options, so absent switches keep their defaults. Converting each value
 * text into a token or a date is left to CentralTokens and Timeline.
 */
using System;
using System.Text.RegularExpressions;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.StoreConnector
{
	// 2.0.4303.X
	public class CentralParameters
	{
		/// <summary>
		/// Each field keeps its NullToken, None or NullDate default unless its switch is present.
		/// </summary>
		public CentralTokens.Entities EntityToken = CentralTokens.Entities.NullToken;
		public CentralTokens.Formats FormatToken = CentralTokens.Formats.NullToken;
		public CentralTokens.Actions ActionToken = CentralTokens.Actions.NullToken;
		public CentralTokens.FileStore FileStoreToken = CentralTokens.FileStore.NullToken;
		public CentralTokens.Options OptionToken = CentralTokens.Options.NullToken;
		public SyncOwner SyncOwnerToken = SyncOwner.None;
		public DateTime SinceDate = Timeline.NullDate;
		/// <summary>
		/// Set only by a bare /Manifest; Parse never resets it to false.
		/// </summary>
		public bool SyncManifest = false;
		/// <summary>
		/// Holds the raw word after /Mask, with no conversion.
		/// </summary>
		public string MaskFile = null;
		public CentralTokens.Processes ProcessToken = CentralTokens.Processes.NullToken;

		public CentralParameters(string paramStr)
		{
			Parse(paramStr);
		}

		// 2.0.4308.0 - Updated format string to be the new talk protocol.  
		// - Entity(+Name)		= example "/Entity:Item",		Download all items
		// - Format (+Name)		= example "/Format:DotNet",		Format of the download
		// - Action (+Mode)		= example "/Action:Update",		Instructs client service as to the proper action
		// - Since(+Date)		= example "/Since:MM/DD/YYYY hh:mm:ss.sss PM",	Use last download
		// - FileStore(+Name)	= example "/FileStore:Custom_Config" to request a particular content file
		public void Parse(string paramStr)
		{
			// Each alternative puts the switch name in Param and its value in Target. Word values
			// stop at the first non-word character. /Since needs the shape M/D/YYYY h:mm:ss
			// followed by AM or PM, with a month of 1–12, a day up to 31 and a two- or four-digit
			// year. A 24-hour time without AM/PM does not match, so SinceDate stays NullDate.
			// Unknown switches and stray text are skipped.
			string pat = @"\s*(\/(?<Param>Entity)\s*:\s*(?<Target>\w+)|"
				+ @"\/(?<Param>Format)\s*:\s*(?<Target>\w+)|"
				+ @"\/(?<Param>Action)\s*:\s*(?<Target>\w+)|"
				+ @"\/(?<Param>Owner)\s*:\s*(?<Target>\w+)|"
				+ @"\/(?<Param>Since)\s*:\s*(?<Target>(10|11|12|0?[1-9])\/(30|31|2\d|1\d|0?[1-9])\/(\d{4}|\d{2})\s+((0?\d|1[012]):([1-5]|0?)\d:([1-5]|0?)\d(.\d+)?)\s*(AM|PM))|"
				+ @"\/(?<Param>FileStore)\s*:\s*(?<Target>\w+)|"
				+ @"\/(?<Param>Manifest)|"
				+ @"\/(?<Param>Process)\s*:\s*(?<Target>\w+)|"
				+ @"\/(?<Param>Mask)\s*:\s*(?<Target>\w+)|"
                // Multiple options are separate by a pipe "Mask|Manifest"
				+ @"\/(?<Param>Options)\s*:\s*(?<Target>\w+(\s*\|\s*\w+)*))\s*";


			// ExplicitCapture stops the unnamed parentheses from capturing, so only the Param,
			// Target and Option groups hold values.
			Regex regex = new Regex(pat, RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);

			// Matches are applied in order, so a repeated switch is won by its last occurrence.
			// "/Entity:Item /Entity:Customer" leaves the Customer token. A null paramStr makes
			// Matches throw ArgumentNullException.
			foreach (Match match in regex.Matches(paramStr))
			{
				switch(match.Groups["Param"].Value)
				{
					case "Entity":
						EntityToken = CentralTokens.ConvertToEntityToken(match.Groups["Target"].Value);
						break;

					case "Format":
						FormatToken = CentralTokens.ConvertToFormatToken(match.Groups["Target"].Value);
						break;

					case "Action":
						ActionToken = CentralTokens.ConvertToActionToken(match.Groups["Target"].Value);
						break;

					case "Since":
						SinceDate = Timeline.ConvertDate(match.Groups["Target"].Value);
						break;

					case "FileStore":
						FileStoreToken = CentralTokens.ConvertToFileStoreToken(match.Groups["Target"].Value);
						break;

					case "Owner":
						SyncOwnerToken = CentralTokens.ConvertToSyncOwnerToken(match.Groups["Target"].Value);
						break;

					case "Manifest":
						SyncManifest = true;
						break;

					case "Process":
						ProcessToken = CentralTokens.ConvertToProcessToken(match.Groups["Target"].Value);
						break;

					case "Mask":
						MaskFile = match.Groups["Target"].Value;
						break;

					case "Options":
						// Splits a Target such as "Mask | Manifest" into one Option capture per
						// word.
						string optPat = @"\s*(?<Option>\w+)\s*(\|\s*(?=\w+(\s*\|\s*\w+))*)*";
						Regex optRx = new Regex(optPat, RegexOptions.Multiline | RegexOptions.ExplicitCapture
							                              | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
						MatchCollection options = optRx.Matches(match.Groups["Target"].Value);
						for (int pos=0; pos<options.Count; pos++)
							OptionToken |= CentralTokens.ConvertToOptionToken(options[pos].Groups["Option"].Value);
						break;
				}
			}
		}
    }
}
