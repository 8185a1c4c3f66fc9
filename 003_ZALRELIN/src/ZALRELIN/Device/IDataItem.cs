namespace ZALRELIN.Device
{
    /// <summary>
    /// One row of a device list: its record, its state against the stored copy, and the calls
    /// that commit, roll back or delete it inside its owning list.
    /// </summary>
    public interface IDataItem
    {
        object Record { get; }

        object OriginalRecord { get; }

        DataItemState ItemState { get; }

        void Attach(DataItemListInternal owner);

        void AcceptChanges();

        void RejectChanges();

        void SetModified();

        void Delete();
    }
}
