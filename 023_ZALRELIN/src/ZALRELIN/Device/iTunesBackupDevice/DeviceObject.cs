/*
 * Base for backup data items whose Save writes nothing; it hands back a dummy task made with
 * false, the completed handler and userState.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    abstract class DeviceObject<T> : DataItem<T>
        where T : class, System.ICloneable, new()
    {
        public DeviceObject()
        {
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, Object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

    }
}
