/*
 * Gives item lists a version counter and four events that items fire through the Raise methods:
 * ItemChanging and ItemChanged around each change, then ItemCommiting and ItemCommited around each
 * accepted change. Each Raise method wraps its arguments in event args and passes them to a
 * virtual On method, which invokes the event with the list as sender. The version rises after
 * every ItemCommited and on each IncVersion call, and SyncVersion exposes it.
 */
namespace ZALRELIN.Device
{

    public abstract class DataItemListInternal : IDataItemListInternal
    {
        protected int version;

        public abstract void ListRemove(IDataItem item);

        protected DataItemListInternal()
        {
        }

        public int IncVersion() { return version += 1; }

        public int SyncVersion { get { return version; } }

        public void RaiseItemChanging(IDataItem row, DataItemAction action)
        {
            var e = new DataItemChangeEventArgs(row, action);
            this.OnItemChanging(e);
        }

        public void RaiseItemChanged(IDataItem row, DataItemAction action)
        {
            var e = new DataItemChangeEventArgs(row, action);
            this.OnItemChanged(e);
        }

        public void RaiseItemCommiting(IDataItem row, DataItemState state)
        {
            var e = new DataItemCommitEventArgs(row, state);
            this.OnItemCommiting(e);
        }

        public void RaiseItemCommited(IDataItem row, DataItemState state)
        {
            var e = new DataItemCommitEventArgs(row, state);
            this.OnItemCommited(e);
        }

        public event DataItemChangeEventHandler ItemChanging;

        public event DataItemChangeEventHandler ItemChanged;

        public event DataItemCommitEventHandler ItemCommiting;

        public event DataItemCommitEventHandler ItemCommited;

        protected virtual void OnItemChanging(DataItemChangeEventArgs e)
        {
            // Copying the delegate before the null check stops a concurrent unsubscribe from
            // leaving a null handler between the test and the call.
            var handler = this.ItemChanging;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnItemChanged(DataItemChangeEventArgs e)
        {
            var handler = this.ItemChanged;
            if (handler != null)
                handler(this, e);
        }


        protected virtual void OnItemCommiting(DataItemCommitEventArgs e)
        {
            var handler = this.ItemCommiting;
            if (handler != null)
                handler(this, e);
        }
        protected virtual void OnItemCommited(DataItemCommitEventArgs e)
        {
            var handler = this.ItemCommited;
            if (handler != null)
                handler(this, e);

            // The version rises after the handlers run, even when there are none, so each commit
            // changes SyncVersion.
            IncVersion();

        }





    }
}
