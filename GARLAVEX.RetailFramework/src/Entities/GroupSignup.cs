/*
 * Bit flags; WebSite | POS gives 5, and None is zero.
 */
using System;

namespace GARLAVEX.RetailFramework.Entities
{
	[Flags]
	public enum GroupSignup : int
	{
		None = 0,
		WebSite = 0x0001,
		Kiosk = 0x0002,
		POS = 0x0004
	}
}
