/*
 * Base for data items whose Save does no work and returns a DummyAsyncTask built with false plus
 * the caller's callback and state.
 */
using System;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	class DeviceObject
	{
	}

	abstract class DeviceObject<T> : DataItem<T> where T : class, ICloneable, new()
	{
		public DeviceObject()
		{
		}

		#region IDataItem 成员

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(false, completed, userState);
		}
		#endregion
		
	}

}
