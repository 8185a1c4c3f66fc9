using System.Runtime.InteropServices;

namespace A
{
	[ComVisible(true)]
	public enum BBN
	{
		I,
		Z,
		AB,
		BB,
		CB,
		DB
	}
}
