namespace ZALRELIN.Device.Android.Protocols
{
	public enum TransferState
	{
		/// <summary>
		/// 未知
		/// </summary>
		None,
		/// <summary>
		/// Has no description; sits between None and Transing.
		/// </summary>
		Waiting,
		/// <summary>
		/// 正在传输
		/// </summary>
		Transing,
		/// <summary>
		/// 传输完成
		/// </summary>
		Finished,
		/// <summary>
		/// 传输失败
		/// </summary>
		Failed,
		/// <summary>
		/// 已取消
		/// </summary>
		Cancelled
	}

	internal delegate void TransferStateChangedEventHandler(object sender, TransferStateChangedEventArgs e);
}
