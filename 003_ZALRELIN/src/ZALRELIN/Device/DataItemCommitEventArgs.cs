using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Raised before and after an item of a list is committed.
    /// </summary>
    public class DataItemCommitEventArgs : EventArgs
    {
        public DataItemCommitEventArgs(IDataItem dataItem, DataItemState state)
        {
        }
    }

    public delegate void DataItemCommitEventHandler(object sender, DataItemCommitEventArgs e);
}
