using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A list of IMessageThread conversations, addressable by index and able to look up, create and remove
	/// entries.
	/// </summary>
	public interface IMessageThreadCollection : ICollection, ILoadable, HWH, IEnumerable, IEditable, ISyncVersioned, ICommittable
	{
		[IndexerName("SN")]
		IMessageThread this[int I]
		{
			get;
		}

		IMessageThread I(int I);

		/// <summary>
		/// Takes an int, a string array and a timestamp, and returns a IMessageThread.
		/// </summary>
		IMessageThread I(int I, string[] Z, DateTime AB);

		IMessageThread OD(int I);

		IMessageThread OD(string[] I);

		void Clear();

		bool RN(IMessageThread I);

		void RemoveAt(int index);
	}
}
