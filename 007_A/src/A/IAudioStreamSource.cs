/*
 * Exposes a decoded audio stream through one read-only property.
 */
namespace A
{
	public interface IAudioStreamSource
	{
		IDecodedStream AudioStream { get; }
	}
}
