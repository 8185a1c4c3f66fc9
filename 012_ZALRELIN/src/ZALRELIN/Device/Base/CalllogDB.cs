/*
 * Base for call-log database access. GetDB picks CallLogDB8 for OS major version 8 and above, and
 * CallLogDB7 otherwise. The constructor opens one SqliteHelper set up for Unix-epoch UTC dates and
 * WAL journaling. Rows are written through UpdateTableByDataItem, which copies the new ROWID back
 * to items that were just inserted.
 */
namespace ZALRELIN.Device.Base {
	using System;
	using System.Data.SQLite;

	using System.IO;

	using ZALRELIN.Common.Data;
	using System.Diagnostics.CodeAnalysis;


	public abstract class CallLogDB {

		protected string dbPath;
		protected Version version;

		[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "helper")]
		protected ZALRELIN.Common.Data.SqliteHelper helper;

		public CallLogDB(string dbPath, Version version) {
			this.dbPath = dbPath;
			this.version = version;
			this.helper = new SqliteHelper(this.dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal,
				SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
		}

		~CallLogDB() {
			this.Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes the helper on both the Dispose path and the finalizer path, because disposing
		/// is never checked.
		/// </summary>
		public void Dispose(bool disposing) {
			if (this.helper != null) {
				this.helper.Dispose();
			}
		}

		public static ICallLogDB GetDB(Version version, string dbPath) {
			return GetDB(version, dbPath, false);
		}

		public static ICallLogDB GetDB(Version version, string dbPath, bool needCheckCreate) {
			if (version.Major >= 8) {
				return new CallLogDB8(dbPath, version, needCheckCreate);
			} else {
				return new CallLogDB7(dbPath, version, needCheckCreate);
			}
		}

		public bool Exists {
			get {
				return File.Exists(this.dbPath);
			}
		}

		private int GetLastInsertRowId() {
			return (int)this.helper.GetLastInsertRowId();
		}

		internal int UpdateTableByDataItem(string tableName, IDataItem dataItem, object currentObj) {
			return UpdateTableByDataItem(tableName, dataItem, null, currentObj);
		}

		internal int UpdateTableByDataItem(string tableName,IDataItem dataItem,object originalObj, object currentObj) {
			int r = SqliteHelperHelper.UpdateTableByDataItem(helper, tableName, dataItem.ItemState, originalObj, currentObj);
			// An id is written back only after a successful insert of a new item, and only if the
			// item exposes a writable int Id. The 64-bit ROWID is cast to int.
			if (r > 0 && dataItem.ItemState == DataItemState.NewItem) {
				IRWIntIdKeyDataItem item = dataItem as IRWIntIdKeyDataItem;
				if (item != null) {
					item.Id = GetLastInsertRowId();
				}
			}
			return r;
		}


		/// <summary>
		/// Raw row of the call table, where date and duration are 64-bit values.
		/// </summary>
		[System.Reflection.Obfuscation]
		protected class CallLogDBItem {
			public int id;
			public string address;
			public int flags;
			public long duration;
			public long date;
			public bool answered;
			public int originated;
			public int opt;
			public bool read;
			public string location;
		}
	}
}
