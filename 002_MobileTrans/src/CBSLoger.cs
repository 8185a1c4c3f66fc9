using System.Diagnostics;

namespace MobileTrans
{
	/// <summary>
	/// The program's log as it is kept for the usage data: the lines the program logs go to the
	/// trace listeners; SaveLog writes out what they still hold, as a phone is plugged in.
	/// </summary>
	public class CBSLoger
	{
		static readonly CBSLoger instance = new CBSLoger ();

		CBSLoger ()
		{
		}

		public static CBSLoger GetInstance ()
		{
			return instance;
		}

		public void SaveLog ()
		{
			Trace.Flush ();
		}
	}
}
