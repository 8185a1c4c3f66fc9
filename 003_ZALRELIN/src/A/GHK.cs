using ZALRELIN.Device;

namespace A
{
    public interface GHK
    {
        AGK AB(SyncItemCompletedHandler I, object Z);
    }
}
