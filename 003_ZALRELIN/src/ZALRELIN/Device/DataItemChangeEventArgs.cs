using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Tells which item of a list changed and how.
    /// </summary>
    public class DataItemChangeEventArgs : EventArgs
    {
        private IDataItem dataItem;
        private DataItemAction action;

        public DataItemChangeEventArgs(IDataItem dataItem, DataItemAction action)
        {
            this.dataItem = dataItem;
            this.action = action;
        }

        public IDataItem DataItem
        {
            get { return this.dataItem; }
        }

        public DataItemAction Action
        {
            get { return this.action; }
        }
    }

    public delegate void DataItemChangeEventHandler(object sender, DataItemChangeEventArgs e);
}
