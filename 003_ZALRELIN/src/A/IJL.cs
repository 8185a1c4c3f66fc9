using ZALRELIN.Device;

namespace A
{
    public interface IJL
    {
        bool FJ { get; }
        void GF();
    }
}
