/*
 * Bit flags, so Insert | Update gives 3; None is zero.
 */
using System;

namespace GARLAVEX.RetailFramework.DB
{
	[Flags]
	public enum TriggerAction : int
	{
		None = 0x0000,
		Insert = 0x0001,
		Update = 0x0002,
		Delete = 0x0004
	}
}
