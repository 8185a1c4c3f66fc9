using ZALRELIN.Device;

namespace A
{
    public interface RZH<T>
    {
        void RejectChanges();
    }
}
