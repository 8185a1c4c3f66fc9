using System;
using System.Diagnostics;
using System.Globalization;

namespace ZALRELIN.Common
{
	/// <summary>
	/// Levels of a log line; the upper-case and other second names of a level are the same value.
	/// </summary>
	[Flags]
	public enum LogLevel
	{
		Error = 0x1,
		ERROR = Error,
		LOG_ERROR = Error,
		Exception = 0x2,
		EXCEPTION = Exception,
		Warn = 0x4,
		WARN = Warn,
		Important = 0x8,
		Info = 0x10,
		Information = Info,
		Message = Info,
		Normal = 0x20,
		Middle = Normal,
		Details = 0x40,
		Verbose = Details,
		MethodValue = 0x80,
		End = 0x100,
		Debug = 0x200,
		DEBUG = Debug,
		Trace = 0x400,
	}

	/// <summary>
	/// The program's log: lines go to System.Diagnostics.Trace, each with its time and level.
	/// </summary>
	public static class Loger
	{
		/// <summary>The levels that are written; all of them.</summary>
		private static readonly LogLevel levels = (LogLevel)0x7FF;

		public static bool Contain(LogLevel level)
		{
			return (levels & level) == level;
		}

		public static void WriteLine(string message)
		{
			WriteLine(message, LogLevel.Info);
		}

		public static void WriteLine(string message, LogLevel level)
		{
			if (Contain(level))
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message));
		}

		public static void WriteLine(string message, Exception ex)
		{
			WriteLine(message + " " + ex, LogLevel.Exception);
		}

		public static void WriteFormat(LogLevel level, string format, params object[] args)
		{
			WriteLine(string.Format(format, args), level);
		}

		public static void Write(Exception ex)
		{
			WriteLine(Convert.ToString(ex), LogLevel.Exception);
		}

		public static void Write(string message, Exception ex)
		{
			WriteLine(message, ex);
		}
	}
}
