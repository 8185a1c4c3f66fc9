namespace A
{
	public interface AZM
	{
		EYM IB { get; }
	}
}
