using System.IO;

namespace ZALRELIN.Device
{
    public interface IFileConsumer
    {
        Stream Create(FileOptions options);
    }
}
