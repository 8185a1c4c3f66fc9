using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A collection of INoteFolder entries, addressable by index or by string.
	/// </summary>
	public interface INoteFolderCollection : ICollection, HWH, ILoadable, IEnumerable<INoteFolder>, IEnumerable, IEditable, ISyncVersioned, ICommittable
	{
		[IndexerName("SN")]
		INoteFolder this[int I]
		{
			get;
		}

		INoteFolder I(string I);

		void RemoveAt(int index);

		INoteFolder OD(int I);
	}
}
