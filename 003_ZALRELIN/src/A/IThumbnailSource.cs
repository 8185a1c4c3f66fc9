using System.Drawing;
using ZALRELIN.Device;

namespace A
{
    public interface IThumbnailSource
    {
        AGK HB(IDataTarget I, Size Z, SyncCompletedHandler AB, object BB);
        AGK IB(IDataSource target,SyncCompletedHandler handler,object args);
    }
}
