/*
 * Bit flags; Both is 3 and excludes ExportHeaders, which is 4.
 */
using System;

namespace GARLAVEX.RetailFramework.Synchronization
{
	[Flags]
	public enum SyncDirectionFlags
	{
		None = 0x0000,
		Import = 0x0001,
		Export = 0x0002,
		ExportHeaders = 0x0004,
		Both = Import | Export
	}
}
