namespace A
{
	using System.Runtime.InteropServices;
	
	[ComVisible(true)]
	public enum AspectRatio
	{
		I = 0,
		Z = 0,
		AB = 1,
		BB = 2,
		CB = 3,
		DB = 4
	}
}
