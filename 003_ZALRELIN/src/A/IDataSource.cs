using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface IDataSource
    {
        long GAB { get; }
        Stream QF(FileOptions I);
    }
}
