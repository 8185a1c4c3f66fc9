using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A collection of FCI albums. Creation takes a key and a title, with an optional GCI kind.
	/// </summary>
	public interface HCI : ICollection, ILoadable, HWH, IEnumerable, IEditable, ISyncVersioned, ICommittable
	{
		[IndexerName("SN")]
		FCI this[int I]
		{
			get;
		}

		FCI I(object I, string Z);

		/// <summary>
		/// This overload sets the GCI kind explicitly.
		/// </summary>
		FCI I(object I, GCI Z, string AB);

		FCI OD(object I);

		bool QN(FCI I);

		void Clear();

		bool RN(FCI I);

		void RemoveAt(int index);
	}
}
