/*
 * Wraps a CalllogRecord held in BT and exposes its fields as properties. On the way in and out it
 * converts between the record's UTC time and duration in seconds and the local DateTime and
 * TimeSpan that callers use. An item is built either from an existing record or from separate
 * values. Afterwards only the id and the read flag can be changed.
 */
using System;
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;
namespace A
{
   /// <summary>
   /// Windows Phone call log item
   /// </summary>
   internal class WinPhoneCallItem : KML<ZALRELIN.Device.WinPhone.Serialization.CalllogRecord>, AZH, IDeviceItem, IWritableIntIdentifiable, ISyncItem
   {
      private WinPhoneCalllogManager owner;


      /// <summary>
      /// Create a Windows Phone call log item.
      /// </summary>
      public WinPhoneCallItem(WinPhoneCalllogManager owner, ZALRELIN.Device.WinPhone.Serialization.CalllogRecord record)
      {
         this.owner = owner;
         BT = record;
      }

      /// <summary>
      /// Create a Windows Phone call log item.
      /// </summary>
      public WinPhoneCallItem(WinPhoneCalllogManager owner, string number, DateTime time, TimeSpan duration, CallKind callType)
      {
         this.owner = owner;
         BT.Number = number;
         // Stored in UTC. DateTime.MinValue is kept exactly as given rather than shifted.
         BT.Time = WinPhoneUtil.LocalToUtc(time);
         // Stored as total seconds, so a duration of 1 minute 30 seconds is stored as 90.
         BT.Duration = duration.TotalSeconds;
         BT.CallType = callType;
         // Entries created from separate values always start out marked as read.
         BT.Read = true;
      }

      public string JP
      {
         get
         {
            return BT.Number;
         }
      }

      public DateTime OP
      {
         get
         {
            // Converts the stored UTC time to local time on every read. A MinValue time comes back
            // as MinValue.
            return WinPhoneUtil.UtcToLocal(BT.Time);
         }
      }

      public TimeSpan PM
      {
         get
         {
            // Reverses the conversion on the way in, so a stored Duration of 90 reads back as 1
            // minute 30 seconds.
            return TimeSpan.FromSeconds(BT.Duration);
         }
      }

      public CallKind WT
      {
         get
         {
            return BT.CallType;
         }
      }

      public int RP
      {
         get
         {
            return BT.ContactId;
         }
      }

      public string JE
      {
         get
         {
            return BT.ContactName;
         }
      }

      public string XT
      {
         get
         {
            return BT.Location;
         }
      }

      /// <summary>
      /// The id of the item on Windows Phone device.
      /// </summary>
      public int TB
      {
         get
         {
            return BT.Id;
         }
         // WinPhoneCallItemList.I writes a new sequential id through this setter, and OD finds
         // items by comparing against this value.
         set
         {
            BT.Id = value;
         }
      }

      /// <summary>
      /// Whether the item has been read.
      /// </summary>
      public bool UP
      {
         get
         {
            return BT.Read;
         }
         set
         {
            BT.Read = value;
         }
      }

      /// <summary>
      /// Explicit ISyncItem member that forwards to the inherited AB. Callers going through the
      /// interface get the same task as callers using AB directly.
      /// </summary>
      IDeviceTask ISyncItem.AB(SyncItemCompletedHandler callback, object state)
      {
         return AB(callback, state);
      }
   }
}
