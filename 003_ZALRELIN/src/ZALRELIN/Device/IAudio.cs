using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IAudio
    {
        long Size { get; }
        void AcceptChanges();
        long Id { get; }
        string Title { get; }
        string Extension { get; }
        string FileName { get; }
    }
}
