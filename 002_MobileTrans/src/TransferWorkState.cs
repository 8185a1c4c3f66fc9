namespace MobileTrans
{
	/// <summary>
	/// 传输状态
	/// </summary>
	public enum TransferWorkState
	{
        /// <summary>
        /// None is the state before the transfer starts.
        /// </summary>
        None,        //为启动
        Working,     //正常操作
        Completed,   //正确完成
        Failed,      //失败
        Canceled,    //被取消的操作
	}

	/// <summary>
	/// Load status of data; Loaded means loading has ended.
	/// </summary>
	public enum UpdateState {
		None,
		Loading,
		Loaded
	}
}
