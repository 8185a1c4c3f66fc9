/*
 * Enumerable with a Modified flag, RejectChanges, and a KWH change event UZ.
 */
using System.Collections;

namespace A
{
	public interface HWH : IEnumerable
	{
		bool Modified
		{
			get;
		}

		void RejectChanges();

		event KWH UZ;
	}
}
