using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A list of BEI conversations, addressable by index and able to look up, create and remove
	/// entries.
	/// </summary>
	public interface AEI : ICollection, ILoadable, HWH, IEnumerable, IEditable, ISyncVersioned, ICommittable
	{
		[IndexerName("SN")]
		BEI this[int I]
		{
			get;
		}

		BEI I(int I);

		/// <summary>
		/// Takes an int, a string array and a timestamp, and returns a BEI.
		/// </summary>
		BEI I(int I, string[] Z, DateTime AB);

		BEI OD(int I);

		BEI OD(string[] I);

		void Clear();

		bool RN(BEI I);

		void RemoveAt(int index);
	}
}
