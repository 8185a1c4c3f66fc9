using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IVideo : IPlayableMedia
    {
        Size Resolution { get; }
        void AcceptChanges();
    }
}
