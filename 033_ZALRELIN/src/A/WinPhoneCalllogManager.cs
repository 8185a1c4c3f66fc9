/*
 * Exposes a device's call log through one WinPhoneCallItemList. It loads that list through a task
 * that clears it, marks it Synchronized and then calls its NHB. HE throws NotSupportedException,
 * handlers added to IE are not stored, and IC reports YYH.None.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;
using ZALRELIN.Device.WinPhone.Serialization;
namespace A
{
   /// <summary>
   /// Windows Phone call log manager
   /// </summary>
   internal class WinPhoneCalllogManager : ICallLogModule, IDeviceModule
   {
      private WinPhoneDevice device;

      private WinPhoneCallItemList callLogs;

      /// <summary>
      /// Create a Windows Phone call log manager.
      /// </summary>
      public WinPhoneCalllogManager(WinPhoneDevice device)
      {
         this.device = device;
         // The list is created once here and never replaced, so GE returns the same instance for
         // the manager's whole lifetime.
         callLogs = new WinPhoneCallItemList(this);
      }

      /// <summary>
      /// Load the call logs.
      /// </summary>
      public IDeviceTask XB(SyncCompletedHandler callback, object state)
      {
         // LoadCallLogs is wrapped as the task's work delegate, and the caller's callback and
         // state are handed to the task along with it.
         ITK task = new ITK(new USK(LoadCallLogs), null, callback, state);
         return task;
      }

      private bool LoadCallLogs(ITK task, object state)
      {
         // Clearing and setting the state come before NHB, so the list is empty and already marked
         // Synchronized while NHB runs. The method returns true whatever count NHB reports.
         callLogs.ListClear();
         callLogs.SyncState = ZGK.Synchronized;
         int count = callLogs.NHB();
         return true;
      }

      public WinPhoneDevice PS
      {
         get
         {
            return device;
         }
      }

      /// <summary>
      /// Get the call log collection.
      /// </summary>
      public ZYH GE
      {
         get
         {
            return callLogs;
         }
      }

      public IDeviceTask HE(SyncCompletedHandler callback)
      {
         throw new NotSupportedException();
      }

      public event CZH IE
      {
         add
         {
         }
         remove
         {
         }
      }

      public YYH IC
      {
         get
         {
            return YYH.None;
         }
      }
   }
}
