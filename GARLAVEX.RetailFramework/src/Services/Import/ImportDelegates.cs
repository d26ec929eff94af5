/*
 * Import callbacks with the same signatures as the export namespace's delegates.
 */
using System;

namespace GARLAVEX.RetailFramework.Services.Import
{
	public delegate void AddStatusMsg(string msg, Exception ex);

	public delegate void RowCompleted(bool success);
}
