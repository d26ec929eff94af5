/*
 * Bit flags; Both is Serialize | Deserialize, which is 3.
 */
using System;

namespace GARLAVEX.RetailFramework.Synchronization
{
	[Flags]
	public enum DTODirection : int
	{
		None = 0,
		Serialize = 0x0001,
		Deserialize = 0x0002,
		Both = Serialize | Deserialize
	}
}
