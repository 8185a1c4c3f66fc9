/*
 * Exposes one HBI instance through the read-only property TC.
 */
namespace A
{
	public interface FBI
	{
		HBI TC
		{
			get;
		}
	}
}
