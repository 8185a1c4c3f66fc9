using System;
using ZALRELIN.Common;

namespace A
{
	/// <summary>
	/// Writes a failure and its exception to the program's log: I as an error, Z as a warning.
	/// </summary>
	internal static class VPK
	{
		internal static void I(string message, Exception exception)
		{
			Loger.WriteLine(message + " " + exception, LogLevel.Error);
		}

		internal static void Z(string message, Exception exception)
		{
			Loger.WriteLine(message + " " + exception, LogLevel.Warn);
		}
	}
}
