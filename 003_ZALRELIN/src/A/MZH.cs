using ZALRELIN.Device;

namespace A
{
    public interface MZH
    {
        void RemoveAt(int index);
        BAI this[ int index ] { get; }
        BAI get_SN(int index);
        BAI OD(int id);
        BAI OD(string I);
    }
}
