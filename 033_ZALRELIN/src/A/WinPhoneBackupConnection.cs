/*
 * Presents a Windows Phone device as a visitable application item rooted at a backup path.
 * Visiting passes the device's SC task to the visitor and marks the item Completed once the
 * visitor reports it is finished. BB reports every capability, DB always succeeds and EB always
 * declines.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Virtual;
using System.Security.Cryptography;
using ZALRELIN.Utilities;
using WUL;
namespace A
{
   internal class WinPhoneBackupConnection : ZNB
   {
      private WinPhoneDevice device;

      /// <summary>
      /// Wraps the path in an WinPhoneBackupBaseInfo and visits it as an application item.
      /// </summary>
      public WinPhoneBackupConnection(WinPhoneDevice device, string path) : base(new WinPhoneBackupBaseInfo(path), XVD.Application)
      {
         this.device = device;
      }

      /// <summary>
      /// The result of UE decides completion. FD becomes Completed only when UE returns true, and
      /// that same flag goes back to the caller.
      /// </summary>
      protected override bool MB(KGK visitor, BWD item, IntPtr handle, MWD context)
      {
         bool finished = visitor.UE(this.device.SC.NHB(null, GOL.I));
         if (finished)
         {
            base.FD = YVD.Completed;
         }
         return finished;
      }

      public override CWD BB()
      {
         return CWD.All;
      }

      /// <summary>
      /// Succeeds unconditionally, without looking at the visitor, the item or the context.
      /// </summary>
      protected override bool DB(KGK visitor, AWD item, MWD context)
      {
         return true;
      }

      protected override bool EB(KGK visitor, object state)
      {
         return false;
      }
   }
}
