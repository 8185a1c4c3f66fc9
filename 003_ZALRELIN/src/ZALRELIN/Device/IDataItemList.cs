namespace ZALRELIN.Device
{
    /// <summary>
    /// A list of data items whose changes are committed or rolled back together.
    /// </summary>
    public interface IDataItemList
    {
        bool Modified { get; }

        void AcceptChanges();

        void RejectChanges();
    }
}
