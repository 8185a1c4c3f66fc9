using System;

namespace MobileTrans
{
	/// <summary>A transfer item's new step, as TransferItem reports it.</summary>
	public class ItemChangedEventArgs : EventArgs
	{
		public ItemChangedEventArgs (int itemID, DetialStepStates itemState)
		{
			ItemID = itemID;
			ItemState = itemState;
		}

		public int ItemID { get; private set; }

		public DetialStepStates ItemState { get; private set; }
	}
}
