/*
 * Log levels as bit flags, so several levels can be combined in one value.
 */
using System;
using System.Diagnostics;

namespace ZALRELIN.Device.iTunesBackupDevice.Utility
{
  [Flags]
  public enum LogerLevel
  {
    Trace = 1,
    Debug = 2,
    Info = 4,
    Warn = 8,
    Error = 16,
    /// <summary>
    /// 1 | 2 | 4 | 8 | 16 gives 31, which sets every level.
    /// </summary>
    All = (Trace | Debug | Info | Warn | Error)
  }
}
