/*
 * A task that is completed the moment it is built: no work runs, and each constructor sets the
 * outcome and user state. Most constructors call the given callback at once, on the constructing
 * thread, before returning. One constructor instead keeps an item handler that OnCompleted calls.
 */
using System;

namespace ZALRELIN.Device
{
	public class DummyAsyncTask : BaseAsyncTask
	{
		#region fields
		private SyncItemCompletedHandler itemCompleted;
		#endregion

		#region init
		/// <summary>
		/// The handler gets a null sender and is called before the completed flag is set.
		/// </summary>
		public DummyAsyncTask(bool result, SyncItemCompletedHandler completed, object userState)
		{
			this.isSuccess = result;
			this.userState = userState;
			if (completed != null)
			{
				SyncResult resultCode = result ? SyncResult.Success : SyncResult.Failed;
				completed(null, new SyncItemCompletedEventArgs(null, null, resultCode, 0, string.Empty, SyncItemAction.None));
			}
			this.isCompleted = true;
		}

		public DummyAsyncTask(SyncItemCompletedHandler completed, object userState)
		{
			// Kept for OnCompleted instead of being called now.
			this.itemCompleted = completed;
			this.userState = userState;
			this.isCompleted = true;
		}
		#endregion

		public DummyAsyncTask(bool result, SyncCompletedHandler completed, object userState)
			: this(result, string.Empty, completed, userState)
		{ }
		#region init
		public DummyAsyncTask(bool result, string errorText, SyncCompletedHandler completed, object userState)
		{
			this.isSuccess = result;
			this.userState = userState;
			// Unlike the item constructor, the flag is set before the handler runs.
			this.isCompleted = true;
			if (completed != null)
			{
				SyncResult resultCode = result ? SyncResult.Success : SyncResult.Failed;
				completed(null, new SyncCompletedEventArgs(null, null, resultCode, 0, errorText, null));
			}
		}
		#endregion
		#region init
		public DummyAsyncTask(bool result, AsyncCallback callback, object userState)
		{
			this.isSuccess = result;
			this.userState = userState;
			this.isCompleted = true;
			if (callback != null)
			{
				// The callback receives this already-completed task as its IAsyncResult.
				callback(this);
			}
		}
		#endregion
		protected override void OnCompleted(SyncCompletedEventArgs e)
		{
			if (this.itemCompleted != null)
			{
				// Success is checked before the cancel flag, the same order the base SyncResult
				// uses.
				SyncResult resultCode = this.isSuccess ? SyncResult.Success : (this.IsCancelled ? SyncResult.Cancelled : SyncResult.Failed);
				itemCompleted(null, new SyncItemCompletedEventArgs(null, null, resultCode, 0, string.Empty, SyncItemAction.None));
			}
			base.OnCompleted(e);
		}
	}
}
