/*
 * Static logging front end that maps LogLevel values to native levels and passes tag and message
 * to SQLog as ANSI copies. The one-argument overloads use the tag MANAGED, and SetLoggingLevel
 * sets two native thresholds at once.
 */
using System;
using System.Runtime.InteropServices;

namespace Zaltefen
{

	public class Logger
	{
		public static void D(String tag, String message)
		{
			LogMessage(LogLevel.D, tag, message);
		}

		public static void D(String message)
		{
			LogMessage(LogLevel.D, "MANAGED", message);
		}

		public static void E(String tag, String message)
		{
			LogMessage(LogLevel.E, tag, message);
		}

		public static void E(String message)
		{
			LogMessage(LogLevel.E, "MANAGED", message);
		}

		public static void I(String tag, String message)
		{
			LogMessage(LogLevel.I, tag, message);
		}

		public static void I(String message)
		{
			LogMessage(LogLevel.I, "MANAGED", message);
		}

		public static void P(String tag, String message)
		{
			LogMessage(LogLevel.P, tag, message);
		}

		public static void P(String message)
		{
			LogMessage(LogLevel.P, "MANAGED", message);
		}

		public static void V(String tag, String message)
		{
			LogMessage(LogLevel.V, tag, message);
		}

		public static void V(String message)
		{
			LogMessage(LogLevel.V, "MANAGED", message);
		}

		public static void W(String tag, String message)
		{
			LogMessage(LogLevel.W, tag, message);
		}

		public static void W(String message)
		{
			LogMessage(LogLevel.W, "MANAGED", message);
		}

		public static void SetLoggingLevel(LogLevel level)
		{
			_SQLogLevel sQLogLevel = default(_SQLogLevel);
			DebugLogLevel debugLogLevel = default(DebugLogLevel);
			switch (level)
			{
				case LogLevel.E:
				{
					debugLogLevel = DebugLogLevel.Info;
					sQLogLevel = _SQLogLevel.Error;
					break;
				}
				case LogLevel.W:
				{
					debugLogLevel = DebugLogLevel.Info;
					sQLogLevel = _SQLogLevel.Warning;
					break;
				}
				case LogLevel.I:
				{
					debugLogLevel = DebugLogLevel.Info;
					sQLogLevel = _SQLogLevel.Info;
					break;
				}
				case LogLevel.P:
				{
					debugLogLevel = DebugLogLevel.Info;
					sQLogLevel = _SQLogLevel.Info;
					break;
				}
				case LogLevel.D:
				{
					debugLogLevel = DebugLogLevel.Debug;
					sQLogLevel = _SQLogLevel.Debug;
					break;
				}
				case LogLevel.V:
				{
					debugLogLevel = DebugLogLevel.Verbose;
					sQLogLevel = _SQLogLevel.Verbose;
					break;
				}
			}
			Module1.LogDebugSetLogLevel(debugLogLevel);
			Module1.SQLogUpdateLevel(sQLogLevel);
		}

		private unsafe static void LogMessage(LogLevel level, String tag, String message)
		{
			_SQLogLevel sQLogLevel = default(_SQLogLevel);
			// Mirrors the second mapping in SetLoggingLevel, so P messages are logged at Info.
			switch (level)
			{
				case LogLevel.E:
				{
					sQLogLevel = _SQLogLevel.Error;
					break;
				}
				case LogLevel.W:
				{
					sQLogLevel = _SQLogLevel.Warning;
					break;
				}
				case LogLevel.I:
				{
					sQLogLevel = _SQLogLevel.Info;
					break;
				}
				case LogLevel.P:
				{
					sQLogLevel = _SQLogLevel.Info;
					break;
				}
				case LogLevel.D:
				{
					sQLogLevel = _SQLogLevel.Debug;
					break;
				}
				case LogLevel.V:
				{
					sQLogLevel = _SQLogLevel.Verbose;
					break;
				}
			}
			// A null string marshals to IntPtr.Zero, so SQLog receives a null pointer, and
			// FreeHGlobal ignores zero.
			IntPtr messageBuffer = Marshal.StringToHGlobalAnsi(message);
			IntPtr tagBuffer = Marshal.StringToHGlobalAnsi(tag);
			// The native copies are freed right after SQLog returns, so they are valid only for
			// the duration of that call.
			Module1.SQLog(sQLogLevel, (sbyte*)tagBuffer.ToPointer(), 0, 0L, (sbyte*)messageBuffer.ToPointer(), 0);
			Marshal.FreeHGlobal(messageBuffer);
			Marshal.FreeHGlobal(tagBuffer);
		}

		public Logger()
		{
		}
	}
}
