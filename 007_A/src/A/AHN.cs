namespace A
{
	internal sealed class AHN
	{
		internal static AAN I;
	}
}
