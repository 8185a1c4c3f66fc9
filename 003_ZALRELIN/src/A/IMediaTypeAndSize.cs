using ZALRELIN.Device;

namespace A
{
    public interface IMediaTypeAndSize
    {
        MediaType PB { get; }
        long QB { get; }
    }
}
