using A;

namespace MobileDevice
{
	/// <summary>
	/// 分离事件
	/// </summary>
	public delegate void DetachEventHandler(object sender, LIH e);
}
