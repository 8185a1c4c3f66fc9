using ZALRELIN.Device;

namespace A
{
    public interface TZH<T>
    {
    }
}
