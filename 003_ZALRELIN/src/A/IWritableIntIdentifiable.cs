using ZALRELIN.Device;

namespace A
{
    public interface IWritableIntIdentifiable
    {
        int TB { get; set; }
    }
}
