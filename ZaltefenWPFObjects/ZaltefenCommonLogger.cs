using System;
using System.Diagnostics;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// Log lines of the shared library go to LoggingInstance once the app attaches one. Until then
	/// they go to the trace listeners, and to the startup log while LogStartup is on.
	/// </summary>
	public class ZaltefenCommonLogger
	{
		/// <summary>
		/// VERBOSE and Verbose are one level under two spellings.
		/// </summary>
		public enum ZaltefenCommonLoggingLevel
		{
			SIMPLE = 0,
			VERBOSE = 1,
			Verbose = VERBOSE,
			Debug = 2,
		}

		private static readonly ZaltefenCommonLogger DefaultInstance = new ZaltefenCommonLogger();

		public static ZaltefenCommonLogger LoggingInstance { get; set; }

		public static void WriteLine(String line)
		{
			WriteLine(line, ZaltefenCommonLoggingLevel.SIMPLE);
		}

		public static void WriteLine(String line, ZaltefenCommonLoggingLevel level)
		{
			(LoggingInstance ?? DefaultInstance).Log(line, level);
		}

		public virtual void Log(String logline, ZaltefenCommonLoggingLevel level)
		{
			Trace.WriteLine(logline);
			ZaltefenWindowsEnvironment.WriteStartupLog(logline);
		}
	}
}
