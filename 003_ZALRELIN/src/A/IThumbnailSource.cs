using System.Drawing;
using ZALRELIN.Device;

namespace A
{
    public interface IThumbnailSource
    {
        IDeviceTask HB(IDataTarget I, Size Z, SyncCompletedHandler AB, object BB);
        IDeviceTask IB(IDataSource target,SyncCompletedHandler handler,object args);
    }
}
