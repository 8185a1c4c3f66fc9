using ZALRELIN.Device;

namespace A
{
    public interface ICategorizedMedia
    {
        MediaCategoryType RM { get; }
    }
}
