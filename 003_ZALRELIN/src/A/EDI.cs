using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A collection of CDI groups with lookup by string and category.
	/// </summary>
	public interface EDI : ICollection, HWH, IEnumerable
	{
		[IndexerName("SN")]
		CDI this[int I]
		{
			get;
		}

		CDI I(string I, EYH Z);

		CDI OD(string I);

		/// <summary>
		/// IBB returns a single CDI from the collection.
		/// </summary>
		CDI IBB
		{
			get;
		}

		void Clear();

		bool RN(CDI I);

		void RemoveAt(int index);
	}
}
