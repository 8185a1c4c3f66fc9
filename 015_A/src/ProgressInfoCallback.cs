#define TRACE

namespace A
{
	/// <summary>
	/// Progress callback carrying a ProgressInfoEventArgs with state and counts.
	/// </summary>
	public delegate void ProgressInfoCallback(object sender, ProgressInfoEventArgs args);
}
