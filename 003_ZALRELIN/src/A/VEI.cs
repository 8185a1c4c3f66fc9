using ZALRELIN.Device;

namespace A
{
    public interface VEI
    {
        WEI UQ { get; }
        WEI VQ { get; }
        WEI DD { get; }
    }
}
