using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Mono.iPod.ipoddevice {
	internal class PPG : YXH, ICollection, IEnumerable {
		private IPG device;
		/// <summary>
		/// Filled only in the constructor and never changed afterwards.
		/// </summary>
		private List <ZXH> categories;

		public PPG (IPG device)
		{
			this.categories = new List <ZXH> ();
			this.device = device;
			List <ZALRELIN.Device.MediaCategoryType> list = new List <ZALRELIN.Device.MediaCategoryType> ();
			// If `device` is not an `APG`, the `as` cast yields null and this line throws
			// `NullReferenceException`.
			PMG capdb = (device as APG).NHB.EC ();
			
			// Each flag is tested as a full mask, so a flag counts only when all of its bits are
			// set.
			if ((capdb & PMG.AB) == PMG.AB)
				list.Add (ZALRELIN.Device.MediaCategoryType.Music);
			if ((capdb & PMG.BB) == PMG.BB)
				list.Add (ZALRELIN.Device.MediaCategoryType.Video);
			if ((capdb & PMG.CB) == PMG.CB)
				list.Add (ZALRELIN.Device.MediaCategoryType.AudioBookmark);
			if ((capdb & PMG.EB) == PMG.EB)
				list.Add (ZALRELIN.Device.MediaCategoryType.Photo);
			if ((capdb & PMG.GB) == PMG.GB)
				list.Add (ZALRELIN.Device.MediaCategoryType.Contact);
			if ((capdb & PMG.FB) == PMG.FB)
				list.Add (ZALRELIN.Device.MediaCategoryType.ToDoList);
			if ((capdb & PMG.DB) == PMG.DB)
				list.Add (ZALRELIN.Device.MediaCategoryType.CalendarEvent);
			if ((capdb & PMG.IB) == PMG.IB)
				list.Add (ZALRELIN.Device.MediaCategoryType.Note);
			
			// Ids are positions in the filtered list, not fixed per type. With only `AB` and `EB`
			// set, Music gets id 0 and Photo gets id 1.
			int i = 0;
			foreach (ZALRELIN.Device.MediaCategoryType mediaCategoryType in list)
				this.categories.Add (new QPG (i++, this.GetCategoryTitle (mediaCategoryType), mediaCategoryType));
		}
		
		/// <summary>
		/// For a type with no case, `format` stays empty, `BJN.I` is not called, and `string.Empty`
		/// is returned.
		/// </summary>
		private string GetCategoryTitle (ZALRELIN.Device.MediaCategoryType mediaCategoryType)
		{
			string resourceName = string.Empty;
			string format = string.Empty;
			string libraryName = string.Empty;
			
			switch (mediaCategoryType) {
			case ZALRELIN.Device.MediaCategoryType.Music:
				format = "LibraryCount (Music)";
				libraryName = "ipoddevice";
				break;
			case ZALRELIN.Device.MediaCategoryType.Video:
				format = "LibraryCount (Videos)";
				libraryName = "ipoddevice";
				break;
			case ZALRELIN.Device.MediaCategoryType.Photo:
				format = "LibraryCount (Photos)";
				libraryName = "ipoddevice";
				break;
			case ZALRELIN.Device.MediaCategoryType.AudioBookmark:
				format = "LibraryCount (Audio Bookmarks)";
				libraryName = "ipoddevice";
				break;
			case ZALRELIN.Device.MediaCategoryType.Contact:
				format = "LibraryCount (Contacts)";
				libraryName = "ipoddevice";
				break;
			case ZALRELIN.Device.MediaCategoryType.CalendarEvent:
				format = "LibraryCount (Calendar Events)";
				libraryName = "ipoddevice";
				break;
			case ZALRELIN.Device.MediaCategoryType.ToDoList:
				format = "LibraryCount (To Do Lists)";
				libraryName = "ipoddevice";
				break;
			case ZALRELIN.Device.MediaCategoryType.Note:
				format = "LibraryCount (Notes)";
				libraryName = "ipoddevice";
				break;
			}
			if (!string.IsNullOrEmpty (format))
				resourceName = BJN.I (format, libraryName);
			
			return resourceName;
		}
		
		/// <summary>
		/// Uses `List.Contains`, so the result follows the default equality of the stored items.
		/// </summary>
		public bool I (ZXH value)
		{
			return this.categories.Contains (value);
		}

		/// <summary>
		/// `IndexerName` gives the indexer the name `Z` for languages that call it by name. An
		/// index out of range throws from `List`.
		/// </summary>
		[IndexerName ("Z")]
		public ZXH this [int index] {
			get { return this.categories [index]; }
		}

		public void CopyTo (Array array, int index)
		{
			((ICollection) this.categories).CopyTo (array, index);
		}

		public int Count {
			get { return this.categories.Count; }	
		}
		public bool IsSynchronized {
			get { return true; }
		}
		
		/// <summary>
		/// Returns the internal list itself, so callers who lock on it lock the same object.
		/// </summary>
		public object SyncRoot {
			get { return this.categories; }
		}
		
		public IEnumerator GetEnumerator ()
		{
			return (IEnumerator) this.categories.GetEnumerator ();
		}
	}
	
	/// <summary>
	/// Immutable holder for one category: its sequential id (`TB`), its title and its
	/// `MediaCategoryType` (`BL`).
	/// </summary>
	internal class QPG : ZXH, IRecordTitle, IIntIdentifiable {
		private int id;
		private string title;
		private ZALRELIN.Device.MediaCategoryType mediaCategoryType;

		public QPG (int id, string title, ZALRELIN.Device.MediaCategoryType mediaCategoryType)
		{
			this.id = id;
			this.title = title;
			this.mediaCategoryType = mediaCategoryType;
		}
		
		public string Title {
			get { return this.title; }
		}
		public ZALRELIN.Device.MediaCategoryType BL {
			get { return this.mediaCategoryType; }
		}
		public int TB {
			get { return this.id; }
		}
	}
}
