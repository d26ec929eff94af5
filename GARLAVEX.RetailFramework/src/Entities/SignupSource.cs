/*
 * Signup sources with explicit values 0 to 5; POS is the default.
 */
using System;

namespace GARLAVEX.RetailFramework.Entities
{
	public enum SignupSource
	{
		POS = 0,
		Console = 1,
		WebSite = 2,
		Kiosk = 3,
		Handheld = 4,
		Other = 5
	}
}
