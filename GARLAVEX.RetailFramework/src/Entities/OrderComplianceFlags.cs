/*
 * Bit flags; CompliancePassed | ComplianceCommit gives 3, and None is zero.
 */
using System;

namespace GARLAVEX.RetailFramework.Entities
{
	[Flags]
	public enum OrderComplianceFlags
	{
		None = 0x0000,
		CompliancePassed = 0x0001,
		ComplianceCommit = 0x0002
	}
}
