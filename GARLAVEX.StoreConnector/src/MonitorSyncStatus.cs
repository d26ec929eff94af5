/*
 * Serializable snapshot of one entity's sync status, holding its name and its local and central
 * last import and export times, copied from an EntitySyncStatus when built from one.
 */
using System;

namespace GARLAVEX.StoreConnector 
{
	[Serializable]
	public class MonitorSyncStatus
	{
		/// <summary>
		/// With this constructor Name stays null and each time stays DateTime.MinValue. Name has no
		/// setter, so it cannot be filled in later.
		/// </summary>
		public  MonitorSyncStatus(){}
		public  MonitorSyncStatus( EntitySyncStatus status )
		{
			_name =							(string)	status.Name;
			_localImport =					(DateTime)	status.LocalLastImport;
			_localExport =					(DateTime)	status.LocalLastExport;
			_centralImport =				(DateTime)	status.CentralLastImport;
			_centralExport =				(DateTime)	status.CentralLastExport;
		}

		private string _name;
		private DateTime _localImport;
		private DateTime _localExport;
		private DateTime _centralImport;
		private DateTime _centralExport;

		public string Name { get{ return _name; } }
		public DateTime LocalImport{ get{ return _localImport; } set{ _localImport = value; } } 
		public DateTime LocalExport{ get{ return _localExport; } set{ _localExport = value; } }
		public DateTime CentralImport{ get{ return _centralImport; } set{ _centralImport = value; } }
		public DateTime CentralExport{ get{ return _centralExport; } set{ _centralExport = value; } }
	}
}
