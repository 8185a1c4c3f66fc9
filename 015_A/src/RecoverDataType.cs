/*
 * Sixteen data categories, numbered 0 to 15 in declaration order.
 */
namespace A
{
	public enum RecoverDataType
	{
		I,
		Z,
		AB,
		BB,
		CB,
		DB,
		EB,
		FB,
		GB,
		HB,
		IB,
		JB,
		KB,
		LB,
		MB,
		NB
	}
}
