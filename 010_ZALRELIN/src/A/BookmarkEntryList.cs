using System.Collections.Generic;
using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class BookmarkEntryList:A.PUB<A.ZZ,A.AWH>, A.ZVH, System.Collections.Generic.IEnumerable<A.AWH>
	{
		private const string BookmarkListFile = "Bookmark.list";
		private A.YZ owner;
		private int lastId;

		public BookmarkEntryList(A.YZ owner)
		{
			this.owner = owner;
		}

		protected override bool IR(A.ITK task, object state)
		{
			A.QDB list = new A.QDB();
			list.Bookmarks = base.GetRecords<A.RDB>();
			bool saved = owner.I.RC.NHB(A.KHB.I(581), list);
			if (saved) base.AcceptChanges();
			return saved;
		}

		protected override bool XQ(A.ITK task, object state)
		{
			base.ListClear();

			A.QDB list = owner.I.RC.NHB<A.QDB>(A.KHB.I(581));
			if (list != null)
			{
				A.RDB record;
				A.RDB[] records = list.Bookmarks;
				for (int i = 0; i < A.WIB.I(records); i++)
				{
					record = records[i];
					A.ZZ bookmark = new A.ZZ(owner, record);
					if (bookmark.TB > lastId) lastId = bookmark.TB;
					base.ListAdd(bookmark);
					bookmark.AU();
				}
			}
			return true;
		}

		public A.AWH I(string title, string url, int parentId, A.BWH type)
		{
			A.ZZ bookmark = new A.ZZ(owner, title, url, parentId, type);
			bookmark.TB = ++lastId;
			this.Add(bookmark);
			return bookmark;
		}

		public A.AWH OD(int id)
		{
			foreach (A.AWH bookmark in this)
			{
				if (bookmark.TB == id) return bookmark;
			}
			return null;
		}

		void A.ZVH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		void A.ZVH.Clear()
		{
			base.Clear();
		}

		A.AWH A.ZVH.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
