/*
 * Describes a device whose name comes from a BlackBerryDevice, and fills in its details through a
 * sync task. The constructor seeds a fixed key/value table, which HU exposes, and blanks Model and
 * Manufacturer. Z gets an ITK from NHB, which wraps RunSync as the task's work, and calls IB on
 * it. RunSync loads DisplayName and Manufacturer, then raises the completion event with the task's
 * result. Both events add and remove handlers with lock-free compare-and-swap loops.
 */
using System;

using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using PeldeRia.Desktop;
using PeldeRia.Shared;
using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;
using System.Threading;

namespace A
{
    internal class DeviceInfo : DeviceInfoField, OWH, ISyncVersioned
 {
  private BlackBerryDevice backup;

  protected MTB eh;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private VWH batteryStatus;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ZGK syncState;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int syncVersion;

  public VWH BatteryStatus
  {
   get
   {
    return batteryStatus;
   }
   private set
   {
    batteryStatus = value;
   }
  }

  public RWH HU
  {
   get
   {
    return eh;
   }
  }

  private SyncCompletedHandler syncCompleted;

  private EventHandler changed;

  public DeviceInfo(BlackBerryDevice backup)
  {
   MTB mTB = new MTB();
   // Five entries: two keep empty values and the rest come from XMC.I lookups.
   mTB.Add(XMC.I(597), XMC.I(173));
   mTB.Add(XMC.I(620), string.Empty);
   mTB.Add(XMC.I(641), string.Empty);
   mTB.Add(XMC.I(652), XMC.I(173));
   mTB.Add(XMC.I(677), XMC.I(702));
   eh = mTB;
   // Only LoadDeviceInfo reads this field, and Manufacturer stays empty until that method runs.
   this.backup = backup;
   Model = string.Empty;
   Manufacturer = string.Empty;
  }

  public void GU(SUD settings)
  {
  }

  /// <summary>
  /// Returns the same task NHB built, after calling IB on it; call NHB directly to get the task
  /// without that call.
  /// </summary>
  public IDeviceTask Z(SyncCompletedHandler handler, object state)
  {
   ITK iTK = NHB(handler, state);
   iTK.IB();
   return iTK;
  }

  public ITK NHB(SyncCompletedHandler handler, object state)
  {
   return new ITK(new USK(RunSync), null, handler, state);
  }

  private bool RunSync(ITK task, object state)
  {
   LoadDeviceInfo();
   // Loading runs first so completion handlers already see the new DisplayName and Manufacturer;
   // the cast throws InvalidCastException if the task is not a KTK.
   OnSyncCompleted(((KTK)task).VF(true));
   return true;
  }

  private void LoadDeviceInfo()
  {
   // With FC null, DisplayName keeps its prior value; otherwise a GE of dir\name.ext gives name.
   if (this.backup.FC != null)
   {
    DisplayName = Path.GetFileNameWithoutExtension(this.backup.FC.GE);
   }
   Manufacturer = XMC.I(173);
  }

  private void OnSyncCompleted(SyncCompletedEventArgs e)
  {
   // Reading the field once into a local means a handler removed on another thread after the null
   // check cannot cause a NullReferenceException.
   SyncCompletedHandler syncCompletedHandler = this.syncCompleted;
   if (syncCompletedHandler != null)
   {
    syncCompletedHandler(this, e);
   }
  }

  private void OnChanged(EventArgs e)
  {
   EventHandler eventHandler = this.changed;
   if (eventHandler != null)
   {
    eventHandler(this, e);
   }
  }

  public bool QY()
  {
   return false;
  }

  public ZGK SyncState
  {
   get
   {
    return syncState;
   }
   private set
   {
    syncState = value;
   }
  }

  public int SyncVersion
  {
   get
   {
    return syncVersion;
   }
   private set
   {
    syncVersion = value;
   }
  }

  public TUD KU
  {
   get
   {
    return (TUD)64;
   }
   set
   {
   }
  }

  public AHK CB
  {
   get
   {
    return (AHK)1;
   }
  }

  public event SyncCompletedHandler LU
  {
   add
   {
    SyncCompletedHandler syncCompletedHandler = this.syncCompleted;
    SyncCompletedHandler syncCompletedHandler3;
    do
    {
     syncCompletedHandler3 = syncCompletedHandler;
     // The swap succeeds only if the field still holds the delegate that was read; otherwise the
     // loop retries with the newer value, so concurrent adds and removes are not lost.
     syncCompletedHandler = Interlocked.CompareExchange(ref this.syncCompleted, (SyncCompletedHandler)Delegate.Combine(syncCompletedHandler3, value), syncCompletedHandler);
    }
    while ((object)syncCompletedHandler != syncCompletedHandler3);
   }
   remove
   {
    SyncCompletedHandler syncCompletedHandler = this.syncCompleted;
    SyncCompletedHandler syncCompletedHandler3;
    do
    {
     syncCompletedHandler3 = syncCompletedHandler;
     syncCompletedHandler = Interlocked.CompareExchange(ref this.syncCompleted, (SyncCompletedHandler)Delegate.Remove(syncCompletedHandler3, value), syncCompletedHandler);
    }
    while ((object)syncCompletedHandler != syncCompletedHandler3);
   }
  }

  public event EventHandler MU
  {
   add
   {
    EventHandler eventHandler = this.changed;
    EventHandler eventHandler3;
    do
    {
     eventHandler3 = eventHandler;
     eventHandler = Interlocked.CompareExchange(ref this.changed, (EventHandler)Delegate.Combine(eventHandler3, value), eventHandler);
    }
    while (eventHandler != eventHandler3);
   }
   remove
   {
    EventHandler eventHandler = this.changed;
    EventHandler eventHandler3;
    do
    {
     eventHandler3 = eventHandler;
     eventHandler = Interlocked.CompareExchange(ref this.changed, (EventHandler)Delegate.Remove(eventHandler3, value), eventHandler);
    }
    while (eventHandler != eventHandler3);
   }
  }

  public event SWH NU
  {
   add
   {
   }
   remove
   {
   }
  }

  public Version IU
  {
   get
   {
    // A null or empty OSVersionCode yields 0.0 instead of letting the Version constructor throw.
    if (string.IsNullOrEmpty(OSVersionCode))
    {
     return new Version();
    }
    return new Version(OSVersionCode);
   }
   set
   {
    OSVersionCode = value.ToString(2);
   }
  }
 }
}
