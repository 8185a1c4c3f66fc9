/*
 * Generic base over GTB whose AB returns a new TTK built from false and the caller's handler and
 * state.
 */
using System;

using System.Windows.Forms;
using ZALRELIN.Device;
using PeldeRia.Desktop;
using PeldeRia.Shared;

namespace A
{
    internal abstract class DeviceObject<TItem> : GTB<TItem> where TItem : class, ICloneable, new()
 {
  public IDeviceTask AB(SyncItemCompletedHandler handler, object state)
  {
   return new TTK(false, handler, state);
  }
 }
}
