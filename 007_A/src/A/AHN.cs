/*
 * Holds one MediaTranscoder in a static field shared across the process; it is null until
 * assigned.
 */
namespace A
{
	internal sealed class AHN
	{
		internal static MediaTranscoder I;
	}
}
