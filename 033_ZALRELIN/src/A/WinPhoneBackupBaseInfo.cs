/*
 * Describes a backup by a single local file path and reads that file's creation and last-write
 * times from disk. The LB setter and GF both throw NotSupportedException.
 */
using System;
using System.IO;
using ZALRELIN.Virtual;
namespace A
{
   internal class WinPhoneBackupBaseInfo : DNB, PWH, IDisposable
   {
      /// <summary>
      /// Only the path is passed on to the base. All the other string arguments are empty, the
      /// location is TUD.Local and the flag is false.
      /// </summary>
      public WinPhoneBackupBaseInfo(string path) : base(path, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, TUD.Local, string.Empty, string.Empty, false)
      {
      }

      protected override void RS(bool disposing)
      {
         base.RS(disposing);
      }

      public string LB
      {
         get
         {
            return base.TB;
         }
         set
         {
            throw new NotSupportedException();
         }
      }

      public DateTime RB
      {
         get
         {
            // Queried on every access rather than cached, so it always reflects the file's current
            // state on disk.
            return File.GetCreationTime(LB);
         }
      }

      public DateTime SB
      {
         get
         {
            return File.GetLastWriteTime(LB);
         }
      }

      public void GF()
      {
         throw new NotSupportedException();
      }
   }
}
