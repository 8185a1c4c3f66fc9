/*
 * Two device object types: a plain empty one, and a generic DataItem-based one whose Save returns
 * a DummyAsyncTask built with false, the callback and the state.
 */
namespace ZALRELIN.Device.WinPhone {
    using System;

    internal class DeviceObject  {
        public DeviceObject() {
        }
    }

    internal abstract class DeviceObject<T> : DataItem<T>
        where T : class, ICloneable, new()
    {
        public DeviceObject()
        {
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }
    }
}
