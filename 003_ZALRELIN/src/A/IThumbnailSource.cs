using System.Drawing;
using ZALRELIN.Device;

namespace A
{
    public interface IThumbnailSource
    {
        AGK HB(IDataTarget I, Size Z, SyncCompletedHandler AB, object BB);
        AGK IB(UJL target,SyncCompletedHandler handler,object args);
    }
}
