/*
 * Change-tracked collection of IDI media items, looked up or created by a string, by a string with
 * a media category, or by an object key.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
	public interface HDI : HWH, ICollection, IEnumerable
	{
		[IndexerName("SN")]
		IDI this[int I]
		{
			get;
		}

		IDI I(string I);

		IDI I(string I, ZALRELIN.Device.MediaCategoryType Z);

		IDI OD(string I);

		IDI OD(object I);

		bool QN(IDI I);

		void Clear();

		bool RN(IDI I);

		void RemoveAt(int index);
	}
}
