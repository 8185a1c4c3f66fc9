using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A collection of IInstalledApplication entries with add, lookup, remove and a IDataSource check.
	/// </summary>
	public interface GYH : ICollection, ILoadable, HWH, IEnumerable, IEditable, ISyncVersioned, ICommittable
	{
		[IndexerName("SN")]
		IInstalledApplication this[int I]
		{
			get;
		}

		IInstalledApplication I(string I);

		/// <summary>
		/// Reports through a bool whether the IDataSource argument applies.
		/// </summary>
		bool JC(IDataSource I);

		IInstalledApplication OD(string I);

		void Clear();

		bool RN(IInstalledApplication I);

		void RemoveAt(int index);
	}
}
