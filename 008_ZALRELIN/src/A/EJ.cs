/*
 * Read-only collection of the media categories that CJ exposes through PI. The constructor builds
 * one FJ each for MusicList and VideoList, in that order. Each title comes from GetCategoryTitle,
 * which picks two UN.I keys and joins them through AWM.I. Indexing, Count, CopyTo and enumeration
 * all go straight to the inner list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZALRELIN.Device;

namespace A
{
	internal class EJ : LJH, System.Collections.ICollection, System.Collections.IEnumerable
	{
		private CJ owner;

		private List<MJH> categories = new List<MJH>();

		public EJ(CJ owner)
		{
			this.owner = owner;
			List<MediaCategoryType> list = new List<MediaCategoryType>();
			list.Add(MediaCategoryType.MusicList);
			list.Add(MediaCategoryType.VideoList);
			// The counter starts at 0, so MusicList gets index 0 and VideoList index 1, matching
			// each category's position in the list.
			int num = 0;
			foreach (MediaCategoryType current in list)
			{
				this.categories.Add(new FJ(num++, this.GetCategoryTitle(current), current));
			}
		}

		private string GetCategoryTitle(MediaCategoryType category)
		{
			string text = string.Empty;
			string text2 = string.Empty;
			string text3 = string.Empty;
			// The constructor asks only for MusicList and VideoList, but other category types also
			// get titles here; any type without a case leaves text2 empty.
			switch (category)
			{
				case MediaCategoryType.MusicList:
					text2 = UN.I(4256);
					text3 = UN.I(4291);
					break;
				case MediaCategoryType.VideoList:
					text2 = UN.I(4302);
					text3 = UN.I(4337);
					break;
				case MediaCategoryType.Podcast:
					text2 = UN.I(4348);
					text3 = UN.I(4387);
					break;
				case MediaCategoryType.History:
					text2 = UN.I(4464);
					text3 = UN.I(4503);
					break;
				case MediaCategoryType.PlayList:
					text2 = UN.I(4518);
					text3 = UN.I(4563);
					break;
				case MediaCategoryType.RecentAdded:
					text2 = UN.I(4584);
					text3 = UN.I(4621);
					break;
				case MediaCategoryType.Movies:
					text2 = UN.I(4402);
					text3 = UN.I(4445);
					break;
				case MediaCategoryType.TVProgram:
					text2 = UN.I(4634);
					text3 = UN.I(4679);
					break;
			}
			// When no case matched, AWM.I is skipped and the empty title is returned.
			if (!string.IsNullOrEmpty(text2))
			{
				text = AWM.I(text2, text3);
			}
			return text;
		}

		public bool I(MJH item)
		{
			return this.categories.Contains(item);
		}

		/// <summary>
		/// IndexerName sets the compiled property name of this indexer to Z instead of the default
		/// Item, which matters to other .NET languages and to reflection.
		/// </summary>
		[IndexerName("Z")]
		public MJH this[int index]
		{
			get
			{
				return this.categories[index];
			}
		}

		public void CopyTo(System.Array array, int index)
		{
			((System.Collections.ICollection)this.categories).CopyTo(array, index);
		}

		public int Count
		{
			get
			{
				return this.categories.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Hands out the inner list itself, so code that locks on SyncRoot shares a lock with
		/// anything else locking that list.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this.categories;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.categories.GetEnumerator();
		}
	}
}
