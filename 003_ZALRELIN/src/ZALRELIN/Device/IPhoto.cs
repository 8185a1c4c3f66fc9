using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IPhoto : IMedia, IObjectIdKeyDataItem
    {
        PhotoOrientation Orientation { get; }
        double Latitude { get; }
        double Longitude { get; }
        Size Resolution { get; }
        void AcceptChanges();
    }
}
