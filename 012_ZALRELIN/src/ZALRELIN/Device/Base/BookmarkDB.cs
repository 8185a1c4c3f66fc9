using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using ZALRELIN.Common.Data;
using ZALRELIN.Device;
namespace ZALRELIN.Device.Base {
	public class BookmarkDB : IBookmarkDB {
		protected string dbPath;
		protected Version version;
		protected SqliteHelper helper;

		public BookmarkDB(Version version, string dbPath) {
			this.version = version;
			this.dbPath = dbPath;
			this.helper = new SqliteHelper(this.dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
		}

		~BookmarkDB() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing) {
			if (helper != null) {
				helper.Dispose();
			}
		}

		public IList<BaseBookmarkRecord> GetItems() {
			List<BaseBookmarkRecord> records = new List<BaseBookmarkRecord>();
			if (Exists) {
				var dbItems = helper.ExecuteDataList<BookmarkDBItem>(BookmarkSql.SelectBookmarks);
				if (dbItems != null && dbItems.Count > 0) {
					foreach (var dbItem in dbItems) {
						BaseBookmarkRecord record = new BaseBookmarkRecord();
						dbItem.Fill(record);
						records.Add(record);
					}
				}
			}
			return records;
		}

		private int GetMaxPK() {
			return helper.ExecuteIntScalar("SELECT max(ROWID) FROM bookmarks", new SQLiteParameter[] { });
		}

		/// <summary>
		/// QueryGetBookmarksCount 获取书签条数
		/// </summary>
		/// <returns></returns>
		public int GetBookmarksCount() {
			return helper.ExecuteIntScalar("select count(*) from bookmarks where type = 0 and parent is not null");
		}

		public int DeleteCallItem(IBookmark bookmarkItem) {
			int rowsAffected = 0;
			if (bookmarkItem.Type == BookmarkType.Folder) {
				var ids = GetAllChilrenIds(bookmarkItem.Id);
				ids.Add(bookmarkItem.Id);
				foreach (var id in ids) {
					var pars = new SQLiteParameter[] { new SQLiteParameter("@id", id) };
					rowsAffected += helper.ExecuteNonQuery(BookmarkSql.DeleteBookmars, pars);
				}
			} else {
				var pars = new SQLiteParameter[] { new SQLiteParameter("@id", bookmarkItem.Id) };
				rowsAffected += helper.ExecuteNonQuery(BookmarkSql.DeleteBookmars, pars);
			}
			return rowsAffected;
		}

		public int GetLastInsertRowId() {
			return (int)helper.GetLastInsertRowId();
		}

		public int UpdateBookmarkItem(IBookmark item) {
			return 0;
		}

		/// <summary>
		/// ClearAllBookmarks 清除数据库
		/// </summary>
		public int ClearAll() {
			var count = 0;
			var rows = helper.ExecuteNonQuery(BookmarkSql.Clear1);
			if (rows > 0) {
				count += rows;
			}
			rows = helper.ExecuteNonQuery(BookmarkSql.Clear2);
			if (rows > 0) {
				count += rows;
			}
			rows = helper.ExecuteNonQuery(BookmarkSql.Clear3);
			if (rows > 0) {
				count += rows;
			}
			return count;
		}

		public void Commit() {
		}

		public bool Exists {
			get { return File.Exists(dbPath); }
		}

		private List<int> GetAllChilrenIds(int folerid) {
			List<int> ids = new List<int>();
			var pars = new SQLiteParameter[] { new SQLiteParameter("@id", folerid) };
			List<int> bookmarkids = helper.ExecuteDataList<int>(BookmarkSql.SelectFolderChildrenBookmarks, pars);
			ids.AddRange(bookmarkids);
			List<int> folderids = helper.ExecuteDataList<int>(BookmarkSql.SelectFolderChildrenFolder, pars);
			ids.AddRange(folderids);
			foreach (var folderid in folderids) {
				ids.AddRange(GetAllChilrenIds(folderid));
			}
			return ids;
		}
		static class BookmarkSql {
			public static string SelectBookmarks = "select id, parent as parentid, title, url, num_children, external_uuid as uid, type from bookmarks where parent is not null";
			public static string Clear1 = "DELETE FROM bookmark_title_words";
			public static string Clear2 = "DELETE FROM bookmarks";
			public static string Clear3 = "DELETE FROM folder_ancestors";
			public static string DeleteBookmars = "delete from bookmarks where id = @id";
			public static string SelectFolderChildrenBookmarks = "select id from bookmarks where parent = @id and type = 0";
			public static string SelectFolderChildrenFolder = "select id from bookmarks where parent = @id and type = 1";
		}

		[Obfuscation]
		class BookmarkDBItem {
			public int id;
			public int parentid;
			public string uid;
			public string title;
			public string url;
			public int num_children;
			public BookmarkType type;
			public void Fill(BaseBookmarkRecord item) {
				item.id = id;
				item.parentid = parentid;
				item.syncId = uid;
				item.childrencount = num_children;
				item.title = title;
				item.url = url;
				item.type = type;
			}
		}
	}

}
