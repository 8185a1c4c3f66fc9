using ZALRELIN.Device;

namespace A
{
    public interface LXH
    {
        MediaCategoryType RM { get; }
    }
}
