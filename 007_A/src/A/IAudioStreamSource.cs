namespace A
{
	public interface IAudioStreamSource
	{
		IDecodedStream IB { get; }
	}
}
