/*
 * Bit flags; Both is 3, and Config at 4 lies outside it.
 */
using System;

namespace GARLAVEX.RetailFramework.Synchronization
{
	[Flags]
	public enum DTOPurpose : int
	{
		None = 0,
		Payload = 0x0001,
		Results = 0x0002,
		Both = Payload | Results,
		Config = 0x0004
	}
}
