#define TRACE

namespace A
{
	/// <summary>
	/// Reports a photo together with a size in bytes.
	/// </summary>
	public delegate void PhotoProgressCallback(long size, MDI photo);
}
