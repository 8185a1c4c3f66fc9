/*
 * Holds the call log items of one manager and implements the collection interfaces that the device
 * layer expects. Each new entry gets its id from a counter kept by this instance. Lookups by id
 * scan the items in list order. The ZYH members forward straight to the base list operations.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;
using System;
using ZALRELIN.Utilities;
namespace A
{
   /// <summary>
   /// Windows Phone call log list
   /// </summary>
   internal class WinPhoneCallItemList : OUB<WinPhoneCallItem, AZH>, ZYH, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
   {
      private const string ListFileName = "Calllogs.list";

      private WinPhoneCalllogManager owner;

      /// <summary>
      /// Last id handed out by I. It starts at 0 and neither XQ nor ZYH.Clear resets it, so ids
      /// keep increasing across reloads and clears.
      /// </summary>
      private int lastId;

      /// <summary>
      /// Create a Windows Phone call log list.
      /// </summary>
      public WinPhoneCallItemList(WinPhoneCalllogManager owner)
      {
         this.owner = owner;
      }

      protected override bool XQ(ITK task, object state)
      {
         // The list is emptied before loading, so repeated loads do not pile up duplicate items.
         base.ListClear();
         ZALRELIN.Device.WinPhone.Serialization.CalllogRecord[] records = null;
         if (records != null)
         {
            ZALRELIN.Device.WinPhone.Serialization.CalllogRecord record;
            ZALRELIN.Device.WinPhone.Serialization.CalllogRecord[] source = records;
            for (int index = 0; index < source.Length; index++)
            {
               record = source[index];
               WinPhoneCallItem item = new WinPhoneCallItem(owner, record);
               base.ListAdd(item);
               item.AU();
            }
         }
         return true;
      }

      /// <summary>
      /// Add a new call log item.
      /// </summary>
      public AZH I(string number, DateTime time, TimeSpan duration, CallKind callType)
      {
         WinPhoneCallItem item = new WinPhoneCallItem(owner, number, time, duration, callType);
         // Increments the counter first and then assigns it. For example, with lastId at 4 the new
         // item gets id 5 and lastId becomes 5.
         item.TB = lastId = lastId + 1;
         this.Add(item);
         return item;
      }

      public AZH OD(int id)
      {
         AZH result = null;
         // Linear scan that stops at the first item whose id matches. If two items share an id,
         // the earlier one wins; if nothing matches, the result is null.
         foreach (AZH item in (IEnumerable<AZH>)this)
         {
            if (((IWritableIntIdentifiable)item).TB == id)
            {
               result = item;
               break;
            }
         }
         return result;
      }

      public DHK BB
      {
         get
         {
            return DHK.None;
         }
      }

      /// <summary>
      /// The explicit ZYH members below delegate directly to the base list, so behaviour for
      /// missing items or out-of-range indexes is the base list's own.
      /// </summary>
      bool ZYH.QN(AZH item)
      {
         return base.Contains(item);
      }

      void ZYH.Clear()
      {
         base.Clear();
      }

      bool ZYH.RN(AZH item)
      {
         return base.Remove(item);
      }

      void ZYH.RemoveAt(int index)
      {
         base.RemoveAt(index);
      }

      AZH ZYH.this[int index]
      {
         get
         {
            return base[index];
         }
      }
   }
}
