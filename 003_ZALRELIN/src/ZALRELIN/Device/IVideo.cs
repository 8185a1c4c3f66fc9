using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IVideo
    {
        Size Resolution { get; }
        void AcceptChanges();
        string Title { get; }
        string Extension { get; }
        long Size { get; }
    }
}
