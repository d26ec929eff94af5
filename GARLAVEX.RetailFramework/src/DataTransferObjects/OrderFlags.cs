/*
 * Bit flags; DeliverableOrder is zero, so HasFlag(DeliverableOrder) is true for any value.
 */
using System;

namespace GARLAVEX.RetailFramework.DataTransferObjects
{
	[Flags]
	public enum OrderFlags : int
	{
		DeliverableOrder	= 0x0000,
		ShippedEmailSend	= 0x0001,
		CleanupCompleted	= 0x0002,
		BalancesRecorded	= 0x0004
	}
}
