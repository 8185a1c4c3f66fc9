using ZALRELIN.Device;

namespace A
{
    public interface MYH
    {
        AGK AB(SyncCompletedHandler handler, object state);
    }
}
