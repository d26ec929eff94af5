/*
 * Lazily creates one shared factory, event library, rule library and local configuration, and
 * caches each in a static field on first access. The factory getter also hands its instance to
 * GlobalRegistry, so entity contexts use the same one. The event library getter also creates the
 * rule library if it is still missing. The local configuration is read from the database through a
 * mapper obtained from GlobalRegistry.AppConnector.
 */
using System;
using System.Collections;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Static registry of business objects for read-access
	/// </summary>
	public static class BusinessRegistry
	{
		private static BusinessFactory factory;
		private static BusinessEventLibrary eventLibrary;
		private static BusinessRuleLibrary ruleLibrary;
		private static LocalConfiguration localConfig;

		/// <summary>
		/// BusinessRegistry.Factory
		/// </summary>
		public static BusinessFactory Factory
		{
			get
			{
				if( factory == null )
				{
					factory = new BusinessFactory();
					// set factory that gets used by the EntityContext (allows for sharing the factory)
					GlobalRegistry.Factory = factory;
				}
				return factory;
			}
		}
		/// <summary>
		/// BusinessRegistry.EventLibrary
		/// </summary>
		public static BusinessEventLibrary EventLibrary
		{
			get
			{
				if( eventLibrary == null )
				{
					eventLibrary = new BusinessEventLibrary();
					// The rule library is only created here when RuleLibrary has not already built
					// one, so both getters end up returning the same instance.
					if( ruleLibrary == null )
					{
						// piggy this call on the Event Library call
						ruleLibrary = new BusinessRuleLibrary();
					}
				}
				return eventLibrary;
			}
		}

		/// <summary>
		/// BusinessRegistry.RuleLibrary
		/// </summary>
		public static BusinessRuleLibrary RuleLibrary
		{
			get
			{
				if( ruleLibrary == null )
				{
					ruleLibrary = new BusinessRuleLibrary();
				}
				return ruleLibrary;
			}
		}
		
        /// <summary>
		/// BusinessRegistry.LocalConfiguration
		/// </summary>
		public static LocalConfiguration LocalConfiguration
		{
			get
			{
				if( localConfig == null )
				{
                    DBEntityMapper mapper = GlobalRegistry.AppConnector.EntityMapperFactory(typeof(LocalConfiguration));

					ArrayList cfgItems = mapper.GetAll();

					// With no rows a VSFException is thrown and nothing is cached, so the next
					// access queries again.
					if (cfgItems != null && cfgItems.Count > 0)
					{
                        if (cfgItems.Count > 1)
                            Logger.LogWarning(LogCategory.Process, "BusinessConfig.LocalConfiguration", "More than one store configuration row found!  Using the first one. Count={0}", cfgItems.Count);

                        // With several rows, the first one the mapper returned is used after the
                        // warning.
                        localConfig = (LocalConfiguration)cfgItems[0];
					}
					else
						throw new VSFException( VSFLayer.Business, "BusinessConfig.LocalConfiguration - Local Configuration row not found!" );
				}
				return localConfig;
			}
		}
	}
}
