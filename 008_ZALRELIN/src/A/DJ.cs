/*
 * Holds the item list that CJ's sync fills and offers lookups on it. Both UD overloads scan the
 * list in order and return the first match, or null. JB does not search this list; it asks the
 * media source's KL instead. The KJH members pass straight through to the DataItemList base.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
	internal class DJ : DataItemList<ZIH, ZIH>, KJH, System.Collections.ICollection, System.Collections.IEnumerable
	{
		private QNH playlistSource;

		private VNH mediaSource;

		public DJ(VNH mediaSource, QNH playlistSource)
		{
			this.mediaSource = mediaSource;
			this.playlistSource = playlistSource;
		}

		public ZIH UD(string name)
		{
			foreach (ZIH current in this)
			{
				// string.Compare without options is culture-sensitive and case-sensitive, so names
				// that differ only in letter case do not match.
				if (string.Compare(current.NC, name) == 0)
				{
					return current;
				}
			}
			return null;
		}

		public ZIH UD(object id)
		{
			foreach (ZIH current in this)
			{
				// Comparing against an object operand tests references, so an equal value held in
				// a separate object, such as a second boxed 5, is not found.
				if (current.WC == id)
				{
					return current;
				}
			}
			return null;
		}

		public ZIH JB(string name, MediaCategoryType category)
		{
			return this.mediaSource.KL.JB(name, category);
		}

		bool KJH.TL(ZIH item)
		{
			return base.Contains(item);
		}

		void KJH.Clear()
		{
			base.Clear();
		}

		bool KJH.UL(ZIH item)
		{
			return base.Remove(item);
		}

		void KJH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		ZIH KJH.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
