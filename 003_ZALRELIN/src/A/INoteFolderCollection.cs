using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A collection of DCI entries, addressable by index or by string.
	/// </summary>
	public interface INoteFolderCollection : ICollection, HWH, EHK, IEnumerable<DCI>, IEnumerable, IEditable, ISyncVersioned, ICommittable
	{
		[IndexerName("SN")]
		DCI this[int I]
		{
			get;
		}

		DCI I(string I);

		void RemoveAt(int index);

		DCI OD(int I);
	}
}
