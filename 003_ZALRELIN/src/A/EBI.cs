/*
 * Exposes one GBI instance through the read-only property YB.
 */
namespace A
{
	public interface EBI
	{
		GBI YB
		{
			get;
		}
	}
}
