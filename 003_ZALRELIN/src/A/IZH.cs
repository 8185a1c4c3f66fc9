using ZALRELIN.Device;

namespace A
{
    public interface IZH
    {
        int TB { get; }
        KZH BJ { get; }
        JZH VI { get; }
        string AJ { get; }
        string BE { get; }
    }
}
