/*
 * A task bound to one data item, with a sync action that is either given or taken from the item's
 * state. On completion the base handlers run first, then a successful result accepts the item's
 * changes, and finally the item handlers get the result and the action.
 */
using System;

namespace ZALRELIN.Device
{
	public class SyncItemAsyncTask : AsyncTask
	{
		SyncItemAction action;
		IDataItem dataItem;
		SyncItemCompletedHandler itemCompleted;

		public SyncItemAsyncTask(AsyncTaskWorkCallback workCallback, object workUserState, SyncCompletedHandler completed, object completeUserState, SyncItemCompletedHandler itemCompleted, SyncItemAction action, IDataItem dataItem)
			: base(workCallback, workUserState, completed, completeUserState)
		{
			this.itemCompleted = itemCompleted;
			this.action = action;
			this.dataItem = dataItem;
			// The item becomes the SyncObject, so every completion args carries it.
			this.SyncObject = dataItem;
		}

		public SyncItemAsyncTask(AsyncTaskWorkCallback workCallback, object workUserState, SyncCompletedHandler completed, object completeUserState, SyncItemCompletedHandler itemCompleted, IDataItem dataItem)
			: base(workCallback, workUserState, completed, completeUserState)
		{
			this.dataItem = dataItem;
			this.itemCompleted = itemCompleted;
            this.SyncObject = dataItem;
			if (dataItem != null)
			{
				// Any other item state leaves the action at its default value.
				switch (dataItem.ItemState)
                {
                    case DataItemState.Added:
						this.action = SyncItemAction.Add;
						break;
                    case DataItemState.Modified:
						this.action = SyncItemAction.Change;
						break;
                    case DataItemState.Deleted:
						this.action = SyncItemAction.Delete;
						break;
				}
			}
		}
		public IDataItem DataItem { get { return this.dataItem; } }
		public SyncItemAction Action { get { return action; } }

		public event SyncItemCompletedHandler ItemCompleted
		{
			add { this.itemCompleted += value; }
			remove { this.itemCompleted -= value; }
		}
		protected override void OnCompleted(SyncCompletedEventArgs e)
		{
			// Completion handlers run before the item's changes are accepted.
			base.OnCompleted(e);
			if (this.dataItem != null)
			{
				// Only success accepts the changes; a failed or cancelled result leaves them
				// pending on the item.
				if (e.Result == SyncResult.Success)
				{
					this.dataItem.AcceptChanges();
				}
			}
			if (this.itemCompleted != null)
			{
				// The item is passed directly instead of e.SyncObject; both hold the same item
				// unless SyncObject was changed.
				itemCompleted(this, new SyncItemCompletedEventArgs(e.UserState, dataItem, e.Result, e.ErrorCode, e.ErrorText, this.action));
			}

		}
	}
}
