/*
 * COM-visible enum of six members numbered 0 to 5.
 */
using System.Runtime.InteropServices;

namespace A
{
	[ComVisible(true)]
	public enum TVNorm
	{
		I,
		Z,
		AB,
		BB,
		CB,
		DB
	}
}
