/*
 * COM-visible struct of four doubles laid out in declaration order.
 */
namespace A
{
	using System.Runtime.InteropServices;
	
	[ComVisible(true)]
	public struct DBN
	{
		public double I;
		
		public double Z;
		
		public double AB;
		
		public double BB;
	}
}
