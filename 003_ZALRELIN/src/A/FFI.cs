/*
 * Enum with the values 0, 2, 3, 9 and 0x21 (33).
 */
namespace A
{
	public enum FFI
	{
		I = 0,
		Z = 0x2,
		AB = 0x3,
		BB = 0x9,
		CB = 0x21
	}
}
