/*
 * Two settable strings, MG and NG, shared by items such as BAI.
 */
namespace A
{
	public interface GZH
	{
		string MG
		{
			get;
			set;
		}

		string NG
		{
			get;
			set;
		}
	}
}
