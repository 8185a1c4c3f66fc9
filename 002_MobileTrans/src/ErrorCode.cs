namespace MobileTrans
{
	/// <summary>
	/// What a transfer run ended with, as TransferController.StartTransfer returns it: a run that
	/// went to its end is Error_None; a cancelled or failed run returns 0.
	/// </summary>
	public enum ErrorCode
	{
		Error_None = 1,
	}
}
