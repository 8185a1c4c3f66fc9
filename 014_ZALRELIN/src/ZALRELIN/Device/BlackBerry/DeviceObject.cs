/*
 * Declares a generic base whose Save does no saving, returning a task built from false, the
 * caller's handler and state.
 */
using System;

namespace ZALRELIN.Device.BlackBerry
{
    #region DeviceObject
    abstract class DeviceObject<T> : DataItem<T> where T : class, ICloneable, new()
    {
		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(false, completed, userState);
		}
    }
    #endregion
}
