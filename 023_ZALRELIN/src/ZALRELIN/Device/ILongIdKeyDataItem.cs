namespace ZALRELIN.Device
{
    /// <summary>
    /// A data item keyed by a long id (beside IIntIdKeyDataItem and IObjectIdKeyDataItem).
    /// </summary>
    public interface ILongIdKeyDataItem
    {
        long Id { get; }
    }
}
