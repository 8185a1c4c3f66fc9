namespace ZALRELIN.Device
{
    /// <summary>
    /// A data item whose key is an integer id.
    /// </summary>
    public interface IIntIdKeyDataItem
    {
        int Id { get; }
    }
}
