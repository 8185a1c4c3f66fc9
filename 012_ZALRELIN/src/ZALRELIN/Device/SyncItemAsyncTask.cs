/*
 * An AsyncTask tied to one data item. It carries the item and its sync action. On completion it
 * accepts the item's changes if the result is Success, then raises the normal completion, and
 * finally calls the per-item handler with the same user state, result and error details.
 */
using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Task for mobile synchronizing.
	/// </summary>
	public class SyncItemAsyncTask : AsyncTask
	{
		private SyncItemAction action;
		private IDataItem dataItem;
		private SyncItemCompletedHandler itemCompleted;

		#region Constructor
		public SyncItemAsyncTask(
			AsyncTaskWorkCallback workCallback, 
			object workUserState,
			SyncCompletedHandler completed, 
			object completeUserState,
			SyncItemCompletedHandler itemCompleted,
			SyncItemAction action,
			IDataItem dataItem)
			: base(workCallback, workUserState, completed, completeUserState)
		{
			this.itemCompleted = itemCompleted;
			this.action = action;
			this.dataItem = dataItem;

			// Sync the observed collection when task completed.
			this.SyncObject = dataItem;
		}

		public SyncItemAsyncTask(
			AsyncTaskWorkCallback workCallback,
			object workUserState,
			SyncCompletedHandler completed,
			object completeUserState,
			SyncItemCompletedHandler itemCompleted,
			IDataItem dataItem)
			: base(workCallback, workUserState, completed, completeUserState)
		{
			this.dataItem = dataItem;
			this.itemCompleted = itemCompleted;

			// Sync the observed collection when task completed.
			this.SyncObject = dataItem;
			
			// The action is derived from the item's state. Any other state, or a null item, leaves
			// the action at its default value.
			if (dataItem != null)
			{
				switch (dataItem.ItemState)
				{
				case DataItemState.Added:
					this.action = SyncItemAction.Added;
					break;
				case DataItemState.Modified:
					this.action = SyncItemAction.Changed;
					break;
				case DataItemState.Deleted:
					this.action = SyncItemAction.Deleted;
					break;
				}
			}
		}
		#endregion
		
		#region Public Properties
		public event SyncItemCompletedHandler ItemCompleted
		{
			// Handlers added here are combined with the one passed to the constructor, which runs
			// first.
			add { itemCompleted += value; }
			remove { itemCompleted -= value; }
		}

		public IDataItem DataItem
		{
			get { return dataItem; }
		}

		public SyncItemAction Action
		{
			get { return action; }
		}
		#endregion
		
		#region Protected Methods
        /// <summary>
        /// Called when [completed].
        /// </summary>
        /// <param name="e">The <see cref="Device.SyncCompletedEventArgs"/> instance containing the event data.</param>
        protected override void OnCompleted(SyncCompletedEventArgs e)
		{
            // Changes are accepted before base.OnCompleted, so anything it calls already sees the
            // accepted item. For any other result, the item keeps its pending state.
            if (this.dataItem != null && e.Result == SyncResult.Success)
            {
                this.dataItem.AcceptChanges();
            }
			base.OnCompleted(e);
			// The per-item handler fires last, after the base completion has run.
			if (itemCompleted != null)
			{
				itemCompleted(this, 
					new SyncItemCompletedEventArgs(e.UserState, 
						dataItem, e.Result, e.ErrorCode, e.ErrorText, action));
			}
		}
		#endregion
	}
}
