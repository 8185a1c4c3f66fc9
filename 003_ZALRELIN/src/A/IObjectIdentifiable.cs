using ZALRELIN.Device;

namespace A
{
    public interface IObjectIdentifiable
    {
        object TB { get; }
    }
}
