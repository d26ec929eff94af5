/*
 * Runs the framework's LocalDataExport, passing this class's status and row callbacks, when the
 * machine configuration's ExportData setting is on; otherwise Execute does nothing.
 */
using System;



using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Services.Export;

namespace GARLAVEX.StoreConnector.Processes
{
	/// <summary>
	/// Summary description for LocalDataExport.
	/// </summary>
	public class LocalDataExportProcess : GARLAVEX.RetailFramework.BusinessProcess
	{
		/// <summary>
		/// Set only by the second constructor; the parameterless constructor leaves it null.
		/// </summary>
		private RaiseBrokerEventDelegate _RaiseEvent;

		public LocalDataExportProcess( ) : base()
		{ 
			
		}

		public LocalDataExportProcess( RaiseBrokerEventDelegate RaiseEvent ) : base()
		{ 
			_RaiseEvent = RaiseEvent;
		}

		public override void Execute()
		{
			if( GARLAVEX.RetailFramework.MachineConfig.Current.ExportData )
			{
				RetailFramework.Services.Export.LocalDataExport _export
					= new RetailFramework.Services.Export.LocalDataExport();

				_export.Execute(this.AddStatusMsg, this.RowCompleted);
			}
		}

		private void AddStatusMsg( string msg, Exception ex )
		{

		}

		private void RowCompleted( bool success )
		{

		}
	}
}
