using ZALRELIN.Device;

namespace A
{
    public interface ISyncItem
    {
        AGK AB(SyncItemCompletedHandler I, object Z);
    }
}
