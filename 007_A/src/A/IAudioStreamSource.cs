namespace A
{
	public interface IAudioStreamSource
	{
		EYM IB { get; }
	}
}
