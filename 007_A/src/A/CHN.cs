/*
 * Holds one ITranscoderOutputStream in a static field shared across the process; it is null until
 * assigned.
 */
namespace A
{
	internal sealed class CHN
	{
		internal static ITranscoderOutputStream I;
	}
}
