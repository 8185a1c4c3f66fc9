/*
 * Owns the four contact collections of one device (contacts, groups, accounts and property labels)
 * and tracks a sync state and a version for them. Z builds a composite RUK task from the label
 * list's NHB task and then the contact list's, and OnSyncCompleted records success or failure when
 * that task reports back. XB resets instead of loading: it empties all four collections, marks the
 * state Synchronized and increments the version without creating any device task.
 */
using System.Runtime.CompilerServices;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Device.Deployment;
using ZALRELIN.Device.Messaging;
using ZALRELIN.Utilities;
using ZALRELIN.Virtual;
using ZALRELIN.Utilities.Reflection;
using ZALRELIN.Device.WinPhone.Deployment;
namespace A
{
   internal class WinPhoneContactManager : FZH, IDeviceModule, ISyncVersioned
   {
      private WinPhoneDevice device;

      private WinPhoneContactList dataList;

      private WinPhoneContactGroupList recordList;

      private WinPhoneContactAccountList itemCollection;

      private WinPhoneContactPropertyLabelList entryCollection;

      /// <summary>
      /// Holds its default value until Z's task completes or XB runs, which are the only places
      /// that change it.
      /// </summary>
      private ZGK syncState;

      /// <summary>
      /// Incremented only by XB; Z leaves it unchanged.
      /// </summary>
      private int syncVersion;

      public WinPhoneContactManager(WinPhoneDevice device)
      {
         this.device = device;
         dataList = new WinPhoneContactList(this);
         recordList = new WinPhoneContactGroupList(this);
         itemCollection = new WinPhoneContactAccountList(this);
         entryCollection = new WinPhoneContactPropertyLabelList(this);
      }

      public LZH KQ
      {
         get
         {
            return dataList;
         }
      }

      public MZH EH
      {
         get
         {
            return recordList;
         }
      }

      public NZH YT
      {
         get
         {
            return itemCollection;
         }
      }

      public HZH ZT
      {
         get
         {
            return entryCollection;
         }
      }

      public OZH XF
      {
         get
         {
            return OZH.All;
         }
      }

      public IDeviceTask Z(SyncCompletedHandler callback, object state)
      {
         // OnSyncCompleted is registered as the task's completion handler alongside the caller's
         // callback, so this manager updates syncState from the same result the caller receives.
         RUK task = new RUK(new SyncCompletedHandler(OnSyncCompleted), callback, null, state);
         // The label list's task is added before the contact list's task.
         task.VF(entryCollection.NHB(null, GOL.I));
         task.VF(((OUB<WinPhoneContact, PZH>)dataList).NHB(null, GOL.I));
         // The task is returned whatever IB reports, so callers learn the outcome only through the
         // callbacks.
         bool started = ((ITK)task).IB();
         return task;
      }

      private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
      {
         // Any result other than IHK.Success sets Failed, not just an explicit failure code.
         if (e.Result == IHK.Success)
         {
            syncState = ZGK.Synchronized;
         }
         else
         {
            syncState = ZGK.Failed;
         }
      }

      public IDeviceTask XB(SyncCompletedHandler callback, object state)
      {
         // The account and label collections are emptied with Clear, the contact and group lists
         // with ListClear. After these four calls every collection is empty.
         itemCollection.Clear();
         dataList.ListClear();
         recordList.ListClear();
         entryCollection.Clear();
         syncState = ZGK.Synchronized;
         syncVersion++;
         // No device work is done here. The returned TTK is built with true plus the caller's
         // callback and state.
         return new TTK(true, callback, state);
      }

      public WinPhoneDevice PS
      {
         get
         {
            return device;
         }
      }

      public ZGK SyncState
      {
         get
         {
            return syncState;
         }
      }

      public int SyncVersion
      {
         get
         {
            return syncVersion;
         }
      }

      public AHK CB
      {
         get
         {
            return AHK.Supported;
         }
      }
   }
}
