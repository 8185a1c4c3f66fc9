using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface YIL
    {
        Stream FF(FileOptions options);
    }
}
