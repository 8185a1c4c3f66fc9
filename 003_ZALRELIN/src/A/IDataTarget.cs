using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface IDataTarget
    {
        Stream FF(FileOptions options);
    }
}
