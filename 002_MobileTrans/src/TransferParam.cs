namespace MobileTrans
{
	/// <summary>
	/// What one transfer copies: a flag per content the user selected on the source, and whether
	/// the destination is cleared first.
	/// </summary>
	public class TransferParam
	{
		public bool ContactNeedTransfer;
		public bool SMSNeedTransfer;
		public bool CallLogNeedTransfer;
		public bool AppNeedTransfer;
		public bool PhotoNeedTransfer;
		public bool MusicNeedTransfer;
		public bool VideoNeedTransfer;
		public bool CleanBeforeTransfer;
	}
}
