/*
 * COM-visible enum of ten members numbered 0 to 9.
 */
using System.Runtime.InteropServices;

namespace A
{
	[ComVisible(true)]
	public enum WatermarkAlign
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
