using ZALRELIN.Device;

namespace A
{
    public interface ISyncItem
    {
        IDeviceTask AB(SyncItemCompletedHandler I, object Z);
    }
}
