using System.IO;

namespace ZALRELIN.Device
{
    public interface IMutableFileInfo
    {
        bool Exists { get; }

        string Name { get; }

        Stream Create(FileOptions options);

        void Delete();
    }
}
