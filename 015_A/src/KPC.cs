#define TRACE

namespace A
{
	/// <summary>
	/// Progress callback carrying an LPC with state and counts.
	/// </summary>
	public delegate void KPC(object sender, LPC args);
}
