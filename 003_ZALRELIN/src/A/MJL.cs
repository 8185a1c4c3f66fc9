using ZALRELIN.Device;

namespace A
{
    public interface MJL
    {
        void GF();
    }
}
