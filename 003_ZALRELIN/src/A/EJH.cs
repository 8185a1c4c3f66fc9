using ZALRELIN.Device;

namespace A
{
    public interface EJH
    {
        MMK BB(ZMH item, BKK callback, object userState);
        MMK AB(BKK callback, object userState);
    }
}
