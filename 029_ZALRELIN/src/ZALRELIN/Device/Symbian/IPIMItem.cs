/*
 * Contract for an item's numeric id, folder id and raw UID bytes.
 */
namespace ZALRELIN.Device.Symbian
{
    public interface IPIMItem
    {
        int ItemId { get; set; }

        int FolderId { get; set; }

        byte[] ItemUID { get; set; }
    }
}
