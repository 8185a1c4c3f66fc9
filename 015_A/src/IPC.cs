#define TRACE

namespace A
{
	/// <summary>
	/// Reports a photo together with a size in bytes.
	/// </summary>
	public delegate void IPC(long size, MDI photo);
}
