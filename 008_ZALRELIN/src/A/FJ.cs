/*
 * Immutable record of one media category: its position, its display title and its
 * MediaCategoryType. All three are set once in the constructor and read through WC, GC and CJ.
 */
using System;
using ZALRELIN.Device;

namespace A
{
	internal class FJ : MJH, ANH
	{
		private int index;

		private string title;

		private MediaCategoryType category;

		public FJ(int index, string title, MediaCategoryType category)
		{
			this.index = index;
			this.title = title;
			this.category = category;
		}

		public int WC
		{
			get
			{
				return this.index;
			}
		}

		public string GC
		{
			get
			{
				return this.title;
			}
		}

		public MediaCategoryType CJ
		{
			get
			{
				return this.category;
			}
		}
	}
}
