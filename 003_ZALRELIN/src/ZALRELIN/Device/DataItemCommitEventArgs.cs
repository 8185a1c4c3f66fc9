using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Tells which item of a list is committed and the state it had before the commit.
    /// </summary>
    public class DataItemCommitEventArgs : EventArgs
    {
        private IDataItem dataItem;
        private DataItemState state;

        public DataItemCommitEventArgs(IDataItem dataItem, DataItemState state)
        {
            this.dataItem = dataItem;
            this.state = state;
        }

        public IDataItem DataItem
        {
            get { return this.dataItem; }
        }

        public DataItemState State
        {
            get { return this.state; }
        }
    }

    public delegate void DataItemCommitEventHandler(object sender, DataItemCommitEventArgs e);
}
