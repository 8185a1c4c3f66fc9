using ZALRELIN.Device;

namespace A
{
    public interface NZH
    {
        CAI I();
        void RemoveAt(int index);
        CAI this[int index] { get; }
        CAI get_SN(int index);
    }
}
