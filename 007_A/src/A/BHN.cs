/*
 * Holds one ITranscoderOutputStreams in a static field shared across the process; it is null until
 * assigned.
 */
namespace A
{
	internal sealed class BHN
	{
		internal static ITranscoderOutputStreams I;
	}
}
