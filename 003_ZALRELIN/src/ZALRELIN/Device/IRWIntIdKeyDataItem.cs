namespace ZALRELIN.Device
{
    /// <summary>A data item whose int key the store gives it when it is first saved.</summary>
    public interface IRWIntIdKeyDataItem
    {
        int Id { get; set; }
    }
}
