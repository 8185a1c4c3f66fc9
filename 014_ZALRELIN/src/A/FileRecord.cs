/*
 * Holds four file attributes as plain get/set properties with no checks; the strings stay null and
 * Size stays 0 until assigned.
 */
using System.Diagnostics;
using ZALRELIN.Device;

namespace A
{
    internal class FileRecord
 {
  /// <summary>
  /// Hidden from debugger variable views so only the properties appear there.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string path;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private long size;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string pathType;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string localPath;

  public string Path
  {
   get
   {
    return path;
   }
   set
   {
    path = value;
   }
  }

  public long Size
  {
   get
   {
    return size;
   }
   set
   {
    size = value;
   }
  }

  public string PathType
  {
   get
   {
    return pathType;
   }
   set
   {
    pathType = value;
   }
  }

  public string LocalPath
  {
   get
   {
    return localPath;
   }
   set
   {
    localPath = value;
   }
  }

  public FileRecord()
  {
  }
 }
}
