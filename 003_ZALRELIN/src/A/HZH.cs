/*
 * Indexed collection of IZH entries, looked up by an int or a string together with a KZH value.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
	public interface HZH : ICollection, IEnumerable
	{
		[IndexerName("SN")]
		IZH this[int I]
		{
			get;
		}

		IZH I(int I, string Z, string AB, KZH BB, JZH CB);

		IZH OD(int I, KZH Z);

		IZH OD(string I, KZH Z);

		IZH[] YI(KZH I);
	}
}
