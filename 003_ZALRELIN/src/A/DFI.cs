using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A collection of EFI entries. New entries are added from two strings, a timestamp, a double
	/// and an FFI.
	/// </summary>
	public interface DFI : ICollection, ILoadable, HWH, IEnumerable<EFI>, IEnumerable, IEditable, ISyncVersioned, ICommittable
	{
		[IndexerName("SN")]
		EFI this[int I]
		{
			get;
		}

		EFI I(string I, string Z, DateTime AB, double BB, FFI CB);

		void RemoveAt(int index);

		EFI OD(object I);
	}
}
