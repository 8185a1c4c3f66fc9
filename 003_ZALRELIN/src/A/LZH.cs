using ZALRELIN.Device;

namespace A
{
    public interface LZH
    {
        PZH I();
        void RemoveAt(int index);
        PZH get_SN(int index);
        PZH OD(int id);
        PZH this[int index] { get; }
    }
}
