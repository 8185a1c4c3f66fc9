/*
 * Converts times between local and UTC while leaving DateTime.MinValue as is, and classifies a
 * label string as home, work or custom by its prefix.
 */
using System;
using ZALRELIN.Device.WinPhone.Serialization;
using WUL;
namespace A
{
   internal static class WinPhoneUtil
   {
      public static DateTime LocalToUtc(DateTime value)
      {
         // MinValue is returned unchanged, so it keeps its exact value instead of being shifted by
         // the time zone offset.
         if (value == DateTime.MinValue)
         {
            return value;
         }
         return value.ToUniversalTime();
      }

      /// <summary>
      /// Reverses LocalToUtc; MinValue again passes through untouched.
      /// </summary>
      public static DateTime UtcToLocal(DateTime value)
      {
         if (value == DateTime.MinValue)
         {
            return value;
         }
         return value.ToLocalTime();
      }

      /// <summary>
      /// Prefixes are checked in the order home, work, custom, so a label matching more than one
      /// gets the first. Null, empty or unmatched labels give PXH.None. For example, a label that
      /// starts with labels.VQ.CB but not labels.UQ.CB gives Work.
      /// </summary>
      public static PXH I(VEI labels, string label)
      {
         if (!string.IsNullOrEmpty(label))
         {
            if (label.StartsWith(labels.UQ.CB))
            {
               return PXH.Home;
            }
            if (label.StartsWith(labels.VQ.CB))
            {
               return PXH.Work;
            }
            if (label.StartsWith(labels.DD.CB))
            {
               return PXH.Custom;
            }
            return PXH.None;
         }
         return PXH.None;
      }
   }
}
