using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A collection of HYH entries with add, lookup, remove and a IDataSource check.
	/// </summary>
	public interface GYH : ICollection, EHK, HWH, IEnumerable, CHK, VGK, BHK
	{
		[IndexerName("SN")]
		HYH this[int I]
		{
			get;
		}

		HYH I(string I);

		/// <summary>
		/// Reports through a bool whether the IDataSource argument applies.
		/// </summary>
		bool JC(IDataSource I);

		HYH OD(string I);

		void Clear();

		bool RN(HYH I);

		void RemoveAt(int index);
	}
}
