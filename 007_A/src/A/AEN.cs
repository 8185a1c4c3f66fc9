using System.Runtime.InteropServices;

namespace A
{
	[ComVisible(true)]
	public enum AEN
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
		HB
	}
}
