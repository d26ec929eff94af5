using System;
using System.IO;
using System.Text;

namespace GARLAVEX.RetailFramework.Logging
{
	/// <summary>
	/// Writes the suite's log: one file a day, Log.yyyyMMdd.log under MachineConfig.LogPath, one
	/// line an entry: time, event type, category, context and message, separated by tabs (tabs and
	/// line breaks inside a field are written as \t and \n). Errors, warnings and notices are always
	/// written; traces only while MachineConfig's Logging switch is on and their category is one
	/// of its LogEnabled categories.
	/// </summary>
	public static class Logger
	{
		/// <summary>
		/// Groups a caller may combine with a LogCategory; the low byte is the category.
		/// </summary>
		public const LogCategory DIAGNOSTIC = (LogCategory)0x100;
		public const LogCategory SERVICE = (LogCategory)0x200;
		public const LogCategory DATASYNC = (LogCategory)0x400;

		public const string TimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

		private static readonly object sync = new object();

		[ThreadStatic]
		private static bool writing;

		public static void LogTrace(LogCategory category, LogTraceLevel level, string context, string format, params object[] args)
		{
			if (level == LogTraceLevel.Silent || !IsTraceEnabled(category))
			{
				return;
			}
			Write(LogEventType.Trace, category, ref context, ref format, ref args);
		}

		public static void LogTrace(LogCategory category, string context, string format, params object[] args)
		{
			LogTrace(category, LogTraceLevel.Basic, context, format, args);
		}

		public static void LogNotice(LogCategory category, string message)
		{
			Write(LogEventType.Information, category, String.Empty, message);
		}

		public static void LogNotice(LogCategory category, string format, params object[] args)
		{
			Write(LogEventType.Information, category, String.Empty, Format(format, args));
		}

		public static void LogNotice(LogCategory category, string context, string format, params object[] args)
		{
			Write(LogEventType.Information, category, ref context, ref format, ref args);
		}

		public static void LogWarning(LogCategory category, string message)
		{
			Write(LogEventType.Warning, category, String.Empty, message);
		}

		public static void LogWarning(LogCategory category, string context, string format, params object[] args)
		{
			Write(LogEventType.Warning, category, ref context, ref format, ref args);
		}

		public static void LogError(LogCategory category, string message)
		{
			Write(LogEventType.Error, category, String.Empty, message);
		}

		public static void LogError(LogCategory category, string context, string format, params object[] args)
		{
			Write(LogEventType.Error, category, ref context, ref format, ref args);
		}

		public static void LogException(LogCategory category, Exception ex, string context)
		{
			Write(LogEventType.Error, category, context, Convert.ToString(ex));
		}

		public static void LogException(LogCategory category, Exception ex, string format, params object[] args)
		{
			Write(LogEventType.Error, category, String.Empty, Format(format, args) + " " + Convert.ToString(ex));
		}

		public static void LogException(LogCategory category, Exception ex, string context, string format, params object[] args)
		{
			Write(LogEventType.Error, category, context, Format(format, args) + " " + Convert.ToString(ex));
		}

		public static void LogEvent(LogEventType eventType, string context, Exception ex)
		{
			Write(eventType, LogCategory.Logging, context, Convert.ToString(ex));
		}

		/// <summary>
		/// Some callers pass a format and its values without a context: a "context" holding {0}
		/// is taken as the format, and what follows it as the values.
		/// </summary>
		private static void Write(LogEventType eventType, LogCategory category, ref string context, ref string format, ref object[] args)
		{
			if (context != null && context.Contains("{0}"))
			{
				object[] values = new object[(args == null ? 0 : args.Length) + 1];
				values[0] = format;
				if (args != null)
				{
					args.CopyTo(values, 1);
				}
				args = values;
				format = context;
				context = String.Empty;
			}
			Write(eventType, category, context, Format(format, args));
		}

		private static string Format(string format, object[] args)
		{
			if (format == null || args == null || args.Length == 0)
			{
				return format;
			}
			try
			{
				return String.Format(format, args);
			}
			catch (FormatException)
			{
				return format + " " + String.Join(", ", Array.ConvertAll(args, Convert.ToString));
			}
		}

		private static bool IsTraceEnabled(LogCategory category)
		{
			if (writing)
			{
				return false;
			}
			try
			{
				writing = true;
				MachineConfig config = MachineConfig.Current;
				return config.Logging && config.IsLogEnabled((LogCategory)((int)category & 0xFF));
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				writing = false;
			}
		}

		private static string Escape(string text)
		{
			return (text ?? String.Empty).Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\n").Replace("\t", "\\t");
		}

		/// <summary>
		/// Builds one line of the log.
		/// </summary>
		public static string FormatEntry(DateTime time, LogEventType eventType, LogCategory category, string context, string message)
		{
			return String.Join("\t", new string[] { time.ToString(TimeFormat), eventType.ToString(),
				((LogCategory)((int)category & 0xFF)).ToString(), Escape(context), Escape(message) });
		}

		private static void Write(LogEventType eventType, LogCategory category, string context, string message)
		{
			// MachineConfig logs while it loads; those entries are dropped rather than recursing.
			if (writing)
			{
				return;
			}
			try
			{
				writing = true;
				string folder = MachineConfig.Current.LogPath;
				Directory.CreateDirectory(folder);
				string line = FormatEntry(DateTime.Now, eventType, category, context, message);
				lock (sync)
				{
					File.AppendAllText(Path.Combine(folder, "Log." + DateTime.Now.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine, Encoding.UTF8);
				}
			}
			catch (Exception)
			{
				// Logging never stops the caller.
			}
			finally
			{
				writing = false;
			}
		}
	}
}
