/*
 * XML-bound logging configuration: a default trace level, Silent unless set, and a list of
 * per-category trace settings that Process indexes into a dictionary for lookup by category.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Logging
{
	[XmlRoot("LoggingConfiguration", Namespace=LoggingConfig.XmlNamespace)]
	[XmlType("LoggingConfiguration")]
	public class LoggingConfig
	{
		public const string XmlNamespace = "http://schemas.retail.example/2005/1/LoggingConfiguration";

		public LoggingConfig()
		{
			_defaultLevel = LogTraceLevel.Silent;
			_traceLevels = new Dictionary<LogCategory, LoggingTraceConfig>();
		}

		public LogTraceLevel DefaultLevel
		{
			get { return _defaultLevel; }
			set { _defaultLevel = value; }
		}

		/// <summary>
		/// XmlElement on a list writes each entry as a sibling TraceConfig element without a
		/// wrapper; the list stays null until set or deserialized, and Process needs it non-null.
		/// </summary>
		[XmlElement("TraceConfig")]
		public List<LoggingTraceConfig> TraceConfig
		{
			get { return _traceConfig; }
			set { _traceConfig = value; }
		}

		/// <summary>
		/// Not serialized; in this class it is filled only by Process.
		/// </summary>
		[XmlIgnore]
		internal Dictionary<LogCategory, LoggingTraceConfig> TraceLevels
		{
			get { return _traceLevels; }
			set { _traceLevels = value; }
		}

		internal void Process()
		{
			foreach (LoggingTraceConfig traceConfig in TraceConfig)
			{
				// Dictionary.Add throws ArgumentException on a duplicate category, so two entries
				// for one category, or a second Process call, fail.
				_traceLevels.Add(traceConfig.Category, traceConfig);
			}
		}

		private LogTraceLevel _defaultLevel;
		private List<LoggingTraceConfig> _traceConfig;
		private Dictionary<LogCategory, LoggingTraceConfig> _traceLevels;
	}
}
