using ZALRELIN.Device;

namespace A
{
    public interface VBI
    {
        object TB { get; }
        object Key { get; }
        AGK NHB(string path, SyncCompletedHandler completed, object userState);
    }
}
