/*
 * Enum of three members with implicit values 0, 1 and 2.
 */
namespace A
{
	public enum AWM
	{
		I,
		Z,
		AB
	}
}
