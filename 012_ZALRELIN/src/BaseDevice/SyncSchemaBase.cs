/*
 * Reads and writes synchronizable items in a device's SQLite database file, converting between
 * SynchronizableModel objects and private row classes whose field names match the table columns.
 * The SQL text and the titles of special folders come from StringTable, which decodes an embedded
 * resource once and returns length-prefixed UTF-16 strings by byte offset. Reads go through
 * SQLiteSyncableItem.CopyTo. Writes build SyncableItemTree rows and choose insert, update or
 * delete from the wrapper's DbOperation, and a folder delete is expanded recursively to all of its
 * descendants.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Data.SQLite;
namespace BaseDevice
{
	public class SynchronizableModelSchemaDevice : SynchronizableModelSchemaBase, IDisposable
	{
		protected string DeviceDBFilePath;

		protected Version DeviceDBVersion;

		protected SQLiteDatabase DB;

		/// <summary>
		/// Opens the connection in the constructor with Unix-epoch UTC dates and WAL journaling;
		/// the instance holds that connection until it is disposed.
		/// </summary>
		public SynchronizableModelSchemaDevice(string path, Version DbVer)
		{
			this.DeviceDBFilePath = path;
			this.DeviceDBVersion = DbVer;
			this.DB = new SQLiteDatabase(this.DeviceDBFilePath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
		}

		~SynchronizableModelSchemaDevice()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			if (this.DB != null)
			{
				this.DB.Dispose();
			}
		}

		public void BeginTransaction()
		{
		}

		public void EndTransaction()
		{
			this.DB.ExecuteNonQuery(Sql.Commit);
		}

		/// <summary>
		/// Returns a new list on each call. A missing database file, or a query that yields null or
		/// no rows, gives an empty list rather than null.
		/// </summary>
		public IList<SynchronizableModel> GetAllModels()
		{
			List<SynchronizableModel> list = new List<SynchronizableModel>();
			if (this.exists)
			{
				List<SQLiteSyncableItem> list2 = this.DB.ExecuteQuery<SQLiteSyncableItem>(Sql.SelectAll);
				if (list2 != null && list2.Count > 0)
				{
					foreach (SQLiteSyncableItem current in list2)
					{
						SynchronizableModel model = new SynchronizableModel();
						current.CopyTo(model);
						list.Add(model);
					}
				}
			}
			return list;
		}

		public int QueryItemCount()
		{
			// Runs the statement at StringTable offset 66 with no parameters and returns its
			// scalar result.
			return this.DB.ExecuteScalar(StringTable.Get(66), new SQLiteParameter[0]);
		}

		/// <summary>
		/// For a folder that is not special, every id from GetDescendantIds is deleted one row at a
		/// time before the folder itself, and the return value is the sum of rows removed. Example:
		/// a folder holding two bookmarks and a subfolder with one bookmark deletes 4 descendants
		/// plus itself and returns 5 when each delete hits one row. A special folder deletes only
		/// its own row.
		/// </summary>
		public int DeleteItem(ISyncableItem model)
		{
			int num = 0;
			if (model.Type == SyncableItemType.SyncableFolder && model.DirectoryType != SpecialDirectoryType.Special)
			{
				List<int> list = this.GetDescendantIds(((IIdentifiedItem)model).Id);
				foreach (int current in list)
				{
					SQLiteParameter[] pparams = new SQLiteParameter[1];
					pparams[0] = new SQLiteParameter(StringTable.Get(204), current);
					num += this.DB.ExecuteNonQuery(Sql.DeleteById, pparams);
				}
			}
			SQLiteParameter[] pparams2 = new SQLiteParameter[1];
			pparams2[0] = new SQLiteParameter(StringTable.Get(204), ((IIdentifiedItem)model).Id);
			num += this.DB.ExecuteNonQuery(Sql.DeleteById, pparams2);
			return num;
		}

		public int GetLastInsertId()
		{
			return (int)this.DB.GetLastInsertRowId();
		}

		private int ExecuteUpdate(string table, IDatabaseSyncItem item, object obj)
		{
			return this.ExecuteUpdate(table, item, null, obj);
		}

		private int ExecuteUpdate(string table, IDatabaseSyncItem item, object param0, object param1)
		{
			// After a successful insert, the database's last row id is written back into the item,
			// so later updates and deletes target the new row; other operations leave Id
			// unchanged.
			int num = SQLiteDatabaseUtility.ExecuteUpdate(this.DB, table, ((IApiSyncBase)item).DbOperation, param0, param1);
			if (num > 0 && ((IApiSyncBase)item).DbOperation == DatabaseOperation.Insert)
			{
				item.Id = this.GetLastInsertId();
			}
			return num;
		}

		/// <summary>
		/// Insert passes one row built from Model. Update passes rows built from both OriginalModel
		/// and Model, so the helper receives the old and new values. Delete goes to DeleteItem, and
		/// any other operation writes nothing and returns 0.
		/// </summary>
		public int UpdateModel(SynchronizableModelApiBase<SynchronizableModel> model)
		{
			int num = 0;
			switch (model.DbOperation)
			{
			case DatabaseOperation.Insert:
			{
				SyncableItemTree row = new SyncableItemTree(model, model.Model);
				num = this.ExecuteUpdate(StringTable.Get(211), (IDatabaseSyncItem)model, row);
				break;
			}
			case DatabaseOperation.Delete:
				return this.DeleteItem(model);
			case DatabaseOperation.Update:
			{
				SyncableItemTree original = new SyncableItemTree(model, model.OriginalModel);
				SyncableItemTree row = new SyncableItemTree(model, model.Model);
				num = this.ExecuteUpdate(StringTable.Get(211), (IDatabaseSyncItem)model, original, row);
				break;
			}
			}
			return num;
		}

		public int ExecuteBatch()
		{
			return this.DB.ExecuteNonQuery(Sql.BatchStatements, new SQLiteParameter[0]);
		}

		public bool exists
		{
			get
			{
				return File.Exists(this.DeviceDBFilePath);
			}
		}

		/// <summary>
		/// Collects the direct child item ids and child folder ids, then recurses into each child
		/// folder, so each level's ids come before the contents of its folders; a folder with no
		/// children yields an empty list.
		/// </summary>
		private List<int> GetDescendantIds(int parentId)
		{
			List<int> result = new List<int>();
			SQLiteParameter[] pparams = new SQLiteParameter[1];
			pparams[0] = new SQLiteParameter(StringTable.Get(204), parentId);
			List<int> values = this.DB.ExecuteQuery<int>(Sql.SelectChildItemIds, pparams);
			result.AddRange(values);
			List<int> values2 = this.DB.ExecuteQuery<int>(Sql.SelectChildFolderIds, pparams);
			result.AddRange(values2);
			foreach (int current in values2)
			{
				result.AddRange(this.GetDescendantIds(current));
			}
			return result;
		}

		/// <summary>
		/// Each statement's text is fetched from StringTable once, the first time Sql is used; the
		/// numbers are byte offsets into the decoded table.
		/// </summary>
		private static class Sql
		{
			public static string SelectAll;

			public static string[] BatchStatements;

			public static string DeleteById;

			public static string SelectChildItemIds;

			public static string SelectChildFolderIds;

			public static string Commit;

			static Sql()
			{
				Sql.SelectAll = StringTable.Get(230);
				string[] array = new string[3];
				array[0] = StringTable.Get(606);
				array[1] = StringTable.Get(671);
				array[2] = StringTable.Get(782);
				Sql.BatchStatements = array;
				Sql.DeleteById = StringTable.Get(839);
				Sql.SelectChildItemIds = StringTable.Get(912);
				Sql.SelectChildFolderIds = StringTable.Get(1025);
				Sql.Commit = StringTable.Get(1138);
			}
		}

		private class SQLiteSyncableItem
		{
			public int id;

			public int parentid;

			public string uid;

			public string title;

			public string url;

			public int num_children;

			public SyncableItemType type;

			public SQLiteItemSpecialId special_id;

			public int position;

			public int editable;

			public int deletable;

			public bool syncable;

			public byte[] icon;

			public SQLiteSyncableItem()
			{
			}

			/// <summary>
			/// Copies the columns straight to the model. For the three special ids it then marks
			/// the folder Special and replaces the stored title with a fixed StringTable string;
			/// every other id becomes Normal and keeps its stored title.
			/// </summary>
			public void CopyTo(SynchronizableModel model)
			{
				model.Id = this.id;
				model.ParentId = this.parentid;
				model.Uid = this.uid;
				model.ChildCount = this.num_children;
				model.Title = this.title;
				model.Url = this.url;
				model.Type = this.type;
				model.Position = this.position;
				model.Editable = this.editable;
				model.Deletable = this.deletable;
				model.Syncable = this.syncable;
				model.SpecialId = (SpecialItemType)this.special_id;
				model.Icon = this.icon;
				switch (this.special_id)
				{
				case SQLiteItemSpecialId.Favorites:
					model.DirectoryType = SpecialDirectoryType.Special;
					model.Title = StringTable.Get(1374);
					break;
				case SQLiteItemSpecialId.ShowOnDevice:
					model.DirectoryType = SpecialDirectoryType.Special;
					model.Title = StringTable.Get(1393);
					break;
				case SQLiteItemSpecialId.MobileBookmarks:
					model.DirectoryType = SpecialDirectoryType.Special;
					model.Title = StringTable.Get(1418);
					break;
				default:
					model.DirectoryType = SpecialDirectoryType.Normal;
					break;
				}
			}
		}

		private class SyncableItemTree
		{
			public int id;

			public SQLiteItemSpecialId special_id;

			public int parent;

			public int type;

			public string title;

			public string url;

			public int num_children;

			public int editable;

			public int deletable;

			public int hidden;

			public int order_index;

			public string external_uuid;

			public int read;

			public int added;

			public int deleted;

			public int dav_generation;

			public int archive_status;

			public int web_filter_status;

			public bool syncable;

			public int hidden_ancestor_count;

			public bool fetched_icon;

			public byte[] icon;

			/// <summary>
			/// Builds a row from a model with fixed flags: editable, deletable and added are set to
			/// 1, and syncable is false; the model's own Editable, Deletable and Syncable values
			/// are not copied. fetched_icon records whether Icon is non-null. Each special id gets
			/// a fixed title, and ShowOnDevice and MobileBookmarks are also marked hidden.
			/// </summary>
			public SyncableItemTree(SynchronizableModelApiBase<SynchronizableModel> tm, SynchronizableModel info)
			{
				this.id = info.Id;
				this.parent = info.ParentId;
				this.external_uuid = info.Uid;
				this.title = info.Title;
				this.url = info.Url;
				this.type = (int)info.Type;
				this.num_children = info.ChildCount;
				this.order_index = info.Position;
				this.editable = 1;
				this.deletable = 1;
				this.hidden = 0;
				this.added = 1;
				this.deleted = 0;
				this.hidden_ancestor_count = 0;
				this.syncable = false;
				this.icon = info.Icon;
				this.fetched_icon = info.Icon != null;
				this.special_id = (SQLiteItemSpecialId)info.SpecialId;
				SQLiteItemSpecialId sQLiteItemSpecialId = this.special_id;
				if (sQLiteItemSpecialId != SQLiteItemSpecialId.Favorites)
				{
					switch (sQLiteItemSpecialId)
					{
					case SQLiteItemSpecialId.ShowOnDevice:
						this.title = StringTable.Get(1492);
						this.hidden = 1;
						return;
					case SQLiteItemSpecialId.MobileBookmarks:
						this.title = StringTable.Get(1535);
						this.hidden = 1;
						return;
					}
				}
				else
				{
					this.title = StringTable.Get(1467);
				}
			}
		}

		/// <summary>
		/// The casts in CopyTo and in the row constructor depend on SpecialItemType using these
		/// same numbers.
		/// </summary>
		public enum SQLiteItemSpecialId
		{
			None = 0,
			Favorites = 1,
			ShowOnDevice = 3,
			MobileBookmarks = 5
		}
	}
	internal class StringTable
	{
		internal static readonly byte[] data;

		static StringTable()
		{
			// The resource name is stored as Base64 and turned into UTF-8 text before the lookup;
			// the whole table is decoded once, here.
			if (StringTable.data == null)
			{
				string text = "QmFzZURldmljZSQ=";
				byte[] array = Convert.FromBase64String(text);
				text = Encoding.UTF8.GetString(array, 0, array.Length);
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
				StringTable.data = ResourceDecoder.Decode(97L, manifestResourceStream);
			}
		}

		public StringTable()
		{
		}

		/// <summary>
		/// Reads a length prefix at pos. A clear top bit gives a one-byte length of 0 to 127, top
		/// bits 10 give a 14-bit length over two bytes, and top bits 11 give a 30-bit length over
		/// four bytes. The length counts the bytes of UTF-16LE text that follow; zero or less
		/// returns an empty string, and results are interned. Example: bytes 0x81 0x04 give
		/// (1&lt;&lt;8)|4 = 260 bytes, which is 130 characters.
		/// </summary>
		internal static string Get(int pos)
		{
			int num = 0;
			if ((StringTable.data[pos] & 128) == 0)
			{
				num = (int)StringTable.data[pos];
				pos++;
			}
			else if ((StringTable.data[pos] & 64) == 0)
			{
				num = (int)((StringTable.data[pos] & 127) << 8);
				num |= (int)StringTable.data[pos + 1];
				pos += 2;
			}
			else
			{
				num = (int)((StringTable.data[pos] & 63) << 24);
				num |= (int)((int)StringTable.data[pos + 1] << 16);
				num |= (int)((int)StringTable.data[pos + 2] << 8);
				num |= (int)StringTable.data[pos + 3];
				pos += 4;
			}
			if (num < 1)
			{
				return string.Empty;
			}
			string @string = Encoding.Unicode.GetString(StringTable.data, pos, num);
			return string.Intern(@string);
		}
	}
}
