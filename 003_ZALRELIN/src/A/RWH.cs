using System.Collections;
using ZALRELIN.Device;

namespace A
{
    public interface RWH
    {
        ICollection Keys { get; }
        ICollection Values { get; }
        bool EB(string I);
        bool FB(object I);
        bool GB(string I, out object Z);
    }
}
