namespace A
{
	internal sealed class CHN
	{
		internal static TVM I;
	}
}
