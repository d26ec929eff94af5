/*
 * Abstract base for processes that talk to the central server. It holds the CentralProtocol and
 * the file-encryption flag, both set once at construction. Subclasses add operation requests to a
 * caller's list and execute a single site operation.
 */
using System.Collections.Generic;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.StoreConnector.Processes
{
	public abstract class CentralProcess : BusinessProcess
	{
		private bool encryptFiles;
		private CentralProtocol central;

		public bool EncryptFiles{ get { return encryptFiles;} }
		public CentralProtocol Central{get{ return central;}}

		public CentralProcess( CentralProtocol central, bool encryptFiles )
		{
			this.central = central;
			this.encryptFiles = encryptFiles;
		}

		/// <summary>
		/// Builds a list of operation Requests from the broker 
		/// </summary>
		/// <param name="siteOps"></param>
		public abstract void BuildOperationRequests( List<CSiteOp> siteOps );
	
		public abstract void Execute(CSiteOp siteOp);
	}
}
