/*
 * Program-level helpers that log unhandled exceptions through Trace, test command-line switches
 * and run idle work. Defining TRACE keeps the Trace.TraceError call compiled in.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace A {
  #region Program class
  internal static class QRM {
    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
      // Only Exception objects are logged; any other thrown object becomes null here and is
      // ignored.
      Exception exception = JTM.I(e.ExceptionObject);
      if (exception != null) System.Diagnostics.Trace.TraceError(exception.Message);
    }

    private static bool HasSwitch(string name) {
      char[] prefixes = ITM.I(2);
      prefixes[0] = '-';
      prefixes[1] = '/';
      return HasSwitch(name, prefixes, true);
    }

    private static bool HasSwitch(string name, char[] prefixes, bool ignoreCase) {
      List<char> prefixList = new List<char>(prefixes);

      string[] args = Environment.GetCommandLineArgs();
      // Element zero is the program path. For example, -Debug or /debug matches the name debug
      // when case is ignored.
      foreach (string arg in args) if (arg.Length > 0 && prefixList.IndexOf(arg[0]) >= 0 && string.Compare(arg.Substring(1), name, ignoreCase) == 0) return true;

      return false;
    }

    private static void OnIdle(object sender, EventArgs e) {
      // Idle work runs only while HKK.I is zero.
      if (HKK.I == 0) {
        ZPM.I();
      }
    }
  }
  #endregion
}
