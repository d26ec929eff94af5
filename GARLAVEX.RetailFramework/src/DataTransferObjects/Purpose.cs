/*
 * Bit flags; Both equals Payload | Results, which is 3.
 */
using System;

namespace GARLAVEX.RetailFramework.DataTransferObjects
{
	[Flags]
	public enum Purpose : int {
		None = 0,
		Payload = 0x0001,
		Results = 0x0002,
		Both = Payload | Results
	}
}
