/*
 * Progress report for one step of a batch, holding the item index and count, a separate value and
 * maximum pair, and the item collection. IsFirst and IsLast work out position from index and count
 * only.
 */
using System;
using System.Collections;

namespace A
{
	public class ItemProgressEventArgs : EventArgs
	{
		private int index;

		private int count;

		private int value;

		private int maximum;

		private ICollection items;

		public int Count
		{
			get
			{
				return count;
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
		}

		public int Value
		{
			get
			{
				return value;
			}
		}

		public int Maximum
		{
			get
			{
				return maximum;
			}
		}

		public bool IsFirst
		{
			get
			{
				return index == 0;
			}
		}

		public bool IsLast
		{
			get
			{
				// With a count of 0, any index counts as last; with a count of 5, index 4 or
				// higher is last.
				if (count != 0)
				{
					return index >= count - 1;
				}
				return true;
			}
		}

		public ICollection Items
		{
			get
			{
				return items;
			}
		}

		public ItemProgressEventArgs(int index, int count, int value, int maximum, ICollection items)
		{
			this.index = index;
			this.count = count;
			this.value = value;
			this.maximum = maximum;
			this.items = items;
		}
	}
}
