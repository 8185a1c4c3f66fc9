namespace ZALRELIN.Device.Base
{
	/// <summary>
	/// 语音邮件
	/// </summary>
	public class BaseVoicemailRecord : BasePlayableMediaRecord
	{
		/// <summary>
		/// 来源号码
		/// </summary>
		public string Number;

		/// <summary>
		/// 播放状态
		/// </summary>
		public VoicemailState State;
	}
}
