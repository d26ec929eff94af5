using System;
using System.Collections.ObjectModel;
using System.Reflection;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.RetailFramework
{
	public static class GlobalRegistry
	{
        /// <summary>
        /// Protocol version number.  This should be incremented whenever the
        /// format of the messages passed to/from central reposit in a way incompatible with
        /// the currently deployed xml schema, whether through a new database field, new
        /// message format, etc.  --the version passed in indicates the lowest version of
        /// the site agent that can understand messages sent by the webservice.
        /// 
        /// DON'T DECREMENT THIS NUMBER for any reason, doing so may cause confusion with
        /// the site agents.
        ///
        /// 4.11 - Version 13 Baseline
        /// 4.13 - Changed MergeIn Schema to the ours version...
        /// 4.13 - Add "AdHocItemReductionMarkdown" to "SalesAuditTransactionXML"
        /// 4.18 - Added SaleItem.Comments, SaleTransaction.Comments, SaleTransaction.Activities Tables
        ///      - Added SaleTransaction.ExtReason field
        ///      - Add ItemCharge Slip.
        /// 4.34 - Added BaseCost, Unit of Measure, and Unit of Measure Qty to DB i.e.
        ///        changes to ndx_item/daily_changed_item.
        /// 5.01 - Added Units Sold to the Avg Unit Count key. - Version 15.
        /// 5.03 - Added IMEI, ESN, and Current Minutes Remaining to the SaleItem table. - Version 16.
        /// 5.23 - Changed shopper_id to History_id in sale_association table.  Associations must now map to
        ///        entries in the Ndx_History table (Version 17).
        /// </summary>

        #region Public Properties

        #region Constants

        public const int CentralProtocolVersion = 18;
        public const int CentralFormatVersion = 19;

        private const string SolutionManifestFilename = "SolutionManifest.xml";

        #endregion

		private static SolutionManifest _solutionManifest;
		private static ApplicationConnector _appConnector;

		#endregion


		public static GARLAVEX.RetailFramework.CentralWebService.Central GetCentralWebService()
		{
			GARLAVEX.RetailFramework.CentralWebService.Central ws = new GARLAVEX.RetailFramework.CentralWebService.Central();
			
			string server = MachineConfig.Current.CentralServer;
			string protocol = MachineConfig.Current.CentralProtocol.ToString();

			if (string.Compare(MachineConfig.Current.CentralServer, CentralServerEnum.Production.ToString()) == 0)
			{
				if (SiteId >= 1000)
				{
					server = "ws.central-hub.example";
				}
				else
				{
					server = "www.central-hub.example";
				}
				protocol = "https";
			}
			else if (string.Compare(MachineConfig.Current.CentralServer, CentralServerEnum.Staging.ToString()) == 0)
			{
				server = "staging.central-hub.example";
				protocol = "http";
			}
			else if (string.Compare(MachineConfig.Current.CentralServer, CentralServerEnum.Development.ToString()) == 0)
			{
				server = "203.0.113.44";
				protocol = "http";
			}

			ws.Url = string.Format("{0}://{1}/CentralV{2}/Central.asmx", protocol, server, GlobalRegistry.CentralProtocolVersion);
			
			// handle proxy setting
			switch (MachineConfig.Current.ProxyType)
			{
				case ProxyType.None :
					ws.Proxy = null;
					break;
				case ProxyType.Default :
					ws.Proxy = System.Net.WebRequest.DefaultWebProxy;
					break;
			}

			return ws;
		}

        /// <summary>
        /// Returns the registered rule engine for the application.  This
        /// should only be used for applying rules to applications that
        /// are consistent between site agents.  If you need a rule engine
        /// for a specific application, create one and expose it in the
        /// application shell.
        /// </summary>
        private static Engines.RulesEngine _rulesEngine;
		public static Engines.RulesEngine RulesEngine
		{
			get 
			{
				if (_rulesEngine == null)
				{
					_rulesEngine = new Engines.RulesEngine();
				}

				return _rulesEngine; 
			}
		}


		#region Private Properties

		public static SolutionManifest SolutionManifest
		{
			get
			{
				if (_solutionManifest == null)
				{
					_solutionManifest = SolutionManifest.Load();
				}

				return _solutionManifest;
			}
		}

		/// <summary>
		/// Returns the registered VSFFactory for the application.  If one
		/// hasn't been registered, return a default one.
		/// </summary>
		private static VSFFactory _factory;
		private static VSFFactory _baseFactory;

		public static VSFFactory Factory
		{
			get
			{
				if (_factory == null)
				{
					if (_baseFactory == null)
					{
						_baseFactory = new VSFFactory();
					}

					return _baseFactory;
				}

				return _factory;
			}
			set
			{
				_factory = value;
			}
		}

		public static bool ConnectorRegistered
		{
			get
			{
				return SolutionManifest.ConnectorModules.Count > 0;
			}
		}


		public static ApplicationConnector AppConnector
		{
			get
			{
				if (_appConnector != null)
				{
					return _appConnector;
				}

				string name = null;
				Assembly assem = null;

				Collection<ModuleConfiguration> connectors = GlobalRegistry.SolutionManifest.ConnectorModules;

				if (connectors.Count == 0)
				{
					Logger.LogError(LogCategory.DB, "GlobalRegistry.AppConnector", "No Application Connectors registered");
				}
				else
				{
					if (connectors.Count > 1)
					{
						Logger.LogWarning(LogCategory.DB, "GlobalRegistry.AppConnector", "More than one Application Connector Registered.  VSF Only supports a single Application Registered at a time");
					}

					ModuleConfiguration moduleConfig = connectors[connectors.Count - 1];

					name = moduleConfig.Name;
					
					_appConnector = 
						AssemblyUtils.CreateAssemblyObject(moduleConfig.AdminAssemblyName, "GARLAVEX.AppConnectors.RMS", "RMSAppConnector")
						as ApplicationConnector;

					//if _appConnector is still null
					if (_appConnector == null)
					{
						//fall back on what we know
						assem = SolutionManifest.LoadModuleAssembly(moduleConfig);

						//if we got it find app connector
						if (assem != null)
						{
							Type[] types = assem.GetTypes();

							foreach (Type t in types)
							{
								if ( t.BaseType == typeof(ApplicationConnector))
								{
									object obj = assem.CreateInstance(t.ToString());

									_appConnector = (obj as ApplicationConnector);

									break;
								}
							}
						}
					}
				}

				if (_appConnector != null)
				{
					_appConnector.Name = name;
				}
				else
				{
					throw new Exception("Unable to load an Application Connector");
				}

				return _appConnector;
			}
			set
			{
				_appConnector = value;
			}
		}

        private static int siteId = 0;
		public static int SiteId
		{
			get
			{
                if (siteId == 0)
                {
                    siteId = VSFStatus.GetCurrent().SiteId;
                }
                return siteId;
			}
			set
			{
				siteId = value;
			}
		}
		#endregion

		public static void Reset()
		{
			_solutionManifest = null;
			_appConnector = null;
		}

	}
}
