using ZALRELIN.Device;

namespace A
{
    public interface FJH
    {
        MMK AB(BKK callback, object userState);
    }
}
