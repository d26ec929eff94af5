/*
 * Bit flags; compliance bits here are 4 and 8, unlike OrderComplianceFlags' 1 and 2.
 */
using System;

namespace GARLAVEX.RetailFramework.Entities
{
	[Flags]
	public enum OrderFlags
	{
		None = 0x0000,
		OrderedEmailSend = 0x0001,
		ShippedEmailSend = 0x0002,
		CompliancePassed = 0x0004,
		ComplianceCommit = 0x0008
	}
}
