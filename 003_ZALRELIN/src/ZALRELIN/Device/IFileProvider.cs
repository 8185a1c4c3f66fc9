using System.IO;

namespace ZALRELIN.Device
{
    public interface IFileProvider
    {
        long Length { get; }
        Stream OpenRead(FileOptions options);
        string Name { get; }
        void CopyTo(IMutableFileInfo destFileInfo, bool overwrite);
    }
}
