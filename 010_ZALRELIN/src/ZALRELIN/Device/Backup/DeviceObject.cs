/*
 * Base for backup-side records wrapping a DataItem<T>. Save starts an asynchronous task: its work
 * step accepts pending changes for items still in the New state, and its completion step accepts
 * changes again when the sync result is Completed. Subclasses extend Assign to copy fields from
 * another object.
 */
using System;
using ZALRELIN.Serialization;

using ZALRELIN.Device.Backup;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Backup
{
    abstract class DeviceObject<T> : DataItem<T>, IMobileAssignable
        where T : class, ICloneable, new()
    {
        public DeviceObject()
        {
        }

        public DeviceObject(T record)
            : base(record)
        {
        }

        /// <summary>
        /// Does nothing here; overrides call it first and then copy their own fields.
        /// </summary>
        public virtual void Assign(object source)
        {

        }

        #region IMobileAssignable Members
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            SyncItemAsyncTask task = new SyncItemAsyncTask(
                        OnSaveWork,
                        null,
                        OnSaveCompleted,
                        userState,
                        completed,
                        this);

            task.Start();
            return task;
        }

        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            DataItemState state = this.ItemState;
            // Only New items accept changes during the work step; other items wait for
            // OnSaveCompleted to do it.
            if (state == DataItemState.New)
            {
                AcceptChanges();
            }
            return true;
        }

        private void OnSaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Completed)
            {
                AcceptChanges();
            }
        }
        #endregion
    }
}
