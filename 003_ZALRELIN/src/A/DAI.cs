/*
 * Storage locations: unknown, local, cloud or SIM, numbered 0 to 3.
 */
namespace A
{
	public enum DAI
	{
		Unknown = 0,
		Local = 1,
		Cloud = 2,
		SIM = 3
	}
}
