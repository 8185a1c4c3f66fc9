using ZALRELIN.Device;

namespace A
{
    public interface IMediaGroupProvider
    {
    }
}
