namespace MobileTrans
{
	/// <summary>
	/// One thing a transfer copies (a contact, a photo, an app ...), shown as one task of its
	/// group in the transfer window. Each change of its step is told to stateChangedNotify.
	/// </summary>
	public class TransferItem
	{
		public static event StateChangedHandler stateChangedNotify;

		DetialStepStates step;

		public TransferItem (int id, string title, int ownerID, object transferObject)
		{
			ID = id;
			Title = title;
			OwnerID = ownerID;
			TransferObject = transferObject;
		}

		public int ID { get; private set; }

		public string Title { get; private set; }

		/// <summary>The id of the group (TransferListItem) the item belongs to.</summary>
		public int OwnerID { get; private set; }

		/// <summary>The source's record the item copies.</summary>
		public object TransferObject { get; private set; }

		/// <summary>Whether the item is saved with others in one batch, whose end decides its step.</summary>
		public bool IsBatch { get; set; }

		/// <summary>Why the item failed, for the transfer window.</summary>
		public string FailToolTip { get; set; }

		/// <summary>Whether the item's finish has been counted in its group.</summary>
		public bool ProgressFinished { get; set; }

		public DetialStepStates Step {
			get { return step; }
			set {
				step = value;
				StateChangedHandler handler = stateChangedNotify;
				if (handler != null)
					handler (this, new ItemChangedEventArgs (ID, value));
			}
		}
	}
}
