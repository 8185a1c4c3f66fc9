using A;

namespace MobileDevice
{
	/// <summary>
	/// 下载事件
	/// </summary>
	public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);
}
