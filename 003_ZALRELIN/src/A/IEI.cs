using ZALRELIN.Device;

namespace A
{
    public interface IEI
    {
        void Clear();
        bool RN(HEI I);
        void RemoveAt(int I);
        HEI get_SN(int I);
    }
}
