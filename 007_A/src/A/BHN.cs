namespace A
{
	internal sealed class BHN
	{
		internal static VVM I;
	}
}
