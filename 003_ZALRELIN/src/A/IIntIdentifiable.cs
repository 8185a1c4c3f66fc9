using ZALRELIN.Device;

namespace A
{
    public interface IIntIdentifiable
    {
        int TB { get; }
    }
}
