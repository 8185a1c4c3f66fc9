/*
 * Change-tracked collection of BDI items, looked up by a string alone or by a string together with
 * a media category.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using ZALRELIN;
using Device = ZALRELIN.Device;

namespace A
{
	public interface DDI : ICollection, HWH, IEnumerable
	{
		[IndexerName("SN")]
		BDI this[int I]
		{
			get;
		}

		BDI I(string I);

		BDI I(string I, Device.MediaCategoryType Z);

		void Clear();

		bool RN(BDI I);

		void RemoveAt(int index);
	}
}
