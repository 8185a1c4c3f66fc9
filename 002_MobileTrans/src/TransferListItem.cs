using System.Collections.Generic;
using System.ComponentModel;
using MonoMac.Foundation;
using MobileTrans.UI;
using ZALRELIN.Device;

namespace MobileTrans
{
	/// <summary>
	/// One group of a transfer: one content (contacts, messages, photos ...) copied from the source
	/// phone to the destination, with its items. A subclass sets its items and counts in Init,
	/// which the constructor runs, loads what it needs from the destination in PrepareTransfer and
	/// copies in Transfer; the task it waits on is curTask, which Cancel cancels.
	/// </summary>
	public class TransferListItem : NSObject
	{
		protected int groupID;
		protected TransferContent listType;
		protected IMobileDevice sourceDevice;
		protected IMobileDevice destDevice;
		protected IRootTransferTask rootTask;
		protected IAsyncTask curTask;
		/// <summary>The bytes the group's items take on the source, which Init or PrepareTransfer adds up.</summary>
		protected long needSpace;
		readonly List<TransferItem> subItems = new List<TransferItem> ();

		public TransferListItem (int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
		{
			groupID = initialID;
			sourceDevice = srcDevice;
			destDevice = dstDevice;
			this.rootTask = rootTask;
			Init ();
		}

		/// <summary>Raised as the group's items are saved: the progress of the current item (its UserState) or of the group.</summary>
		public event ProgressChangedEventHandler ItemProgressChanged;

		public int GroupID {
			get { return groupID; }
		}

		public TransferContent ListType {
			get { return listType; }
		}

		public string GroupName { get; protected set; }

		public int TotalCount { get; protected set; }

		public List<TransferItem> SubItems {
			get { return subItems; }
		}

		public StepStates StepState { get; set; }

		/// <summary>The index in SubItems of the first item not started yet: where copying goes on.</summary>
		public int CurrentIndex {
			get {
				int index = subItems.FindIndex (item => item.Step == DetialStepStates.Normal);
				return index < 0 ? subItems.Count : index;
			}
		}

		/// <summary>The bytes the group's items take on the source.</summary>
		public virtual long TotalSize {
			get { return needSpace; }
		}

		/// <summary>The bytes the destination holds for this content, which clearing it frees.</summary>
		public virtual long DestTotalSize {
			get { return 0; }
		}

		/// <summary>The bytes the copy needs on the destination.</summary>
		public long NeedSpace {
			get { return TotalSize; }
		}

		/// <summary>Sets the group's name, count and items from the source.</summary>
		protected virtual void Init ()
		{
		}

		public virtual void PrepareTransfer ()
		{
		}

		/// <summary>Copies the group's items; a group with nothing of its own to copy succeeds.</summary>
		public virtual bool Transfer ()
		{
			return true;
		}

		/// <summary>Releases what the group holds once the transfer is over; it holds nothing by default.</summary>
		public virtual void Cleanup ()
		{
		}

		public virtual void Cancel ()
		{
			IAsyncTask task = curTask;
			if (task != null)
				task.Cancel ();
		}

		protected virtual void OnSaveProgress (object sender, ProgressChangedEventArgs e)
		{
			ProgressChangedEventHandler handler = ItemProgressChanged;
			if (handler != null)
				handler (this, e);
		}

		/// <summary>Counts <paramref name="step"/> more items of the group done in the transfer's progress, when <paramref name="show"/>.</summary>
		protected void ShowProgressStep (int step, bool show)
		{
			if (show)
				rootTask.UpdateProgress (groupID, step);
		}

		/// <summary>A batch save has ended: each item saved in it and not yet ended takes its result.</summary>
		protected void OnBatchSave (object sender, SyncCompletedEventArgs e)
		{
			DetialStepStates result = e.Result == SyncResult.Completed ? DetialStepStates.Finish
				: e.Result == SyncResult.Cancel ? DetialStepStates.Cancelled : DetialStepStates.Failed;
			foreach (TransferItem item in subItems) {
				if (item.IsBatch && item.Step != DetialStepStates.Finish && item.Step != DetialStepStates.Failed && item.Step != DetialStepStates.Cancelled)
					item.Step = result;
			}
		}
	}
}
