namespace ZALRELIN.Device
{
    /// <summary>A data item whose long key the store gives it when it is first saved.</summary>
    public interface IRWLongIdKeyDataItem
    {
        long Id { get; set; }
    }
}
