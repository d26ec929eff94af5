/*
 * One TraceConfig entry, pairing a log category with the trace level that LoggingConfig.Process
 * files under that category.
 */
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Logging
{
	[XmlType("TraceConfig")]
	public class LoggingTraceConfig
	{
		public LogCategory Category
		{
			get { return _category; }
			set { _category = value; }
		}

		public LogTraceLevel Level
		{
			get { return _level; }
			set { _level = value; }
		}

		private LogCategory _category;
		private LogTraceLevel _level;
	}
}
