using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface UJL
    {
        long GAB { get; }
        Stream QF(FileOptions I);
    }
}
