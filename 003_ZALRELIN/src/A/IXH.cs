using ZALRELIN.Device;

namespace A
{
    public interface IXH
    {
        MediaType PB { get; }
        long QB { get; }
    }
}
