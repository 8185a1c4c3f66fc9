using ZALRELIN.Device;

namespace A
{
    public interface MYH
    {
        IDeviceTask AB(SyncCompletedHandler handler, object state);
    }
}
