/*
 * Read-only contract with two strings, a DAI source value and a flag.
 */
namespace A
{
	public interface CAI
	{
		string BE
		{
			get;
		}

		string UI
		{
			get;
		}

		DAI VI
		{
			get;
		}

		bool WI
		{
			get;
		}
	}
}
