namespace ZALRELIN.Device
{
    public interface INotesManager
    {
        INoteItemList Notes { get; }
    }
}
