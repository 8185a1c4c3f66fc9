/*
 * Reads and writes the call history SQLite database, creating it on request with one of two
 * schemas chosen by the major version. ZCALLRECORD turns a call item and one of its records into a
 * table row, and UpdateCallItem dispatches on the item's state to delete, update or insert that
 * row, taking each new key from the table's current maximum. Inserted keys are remembered in
 * maxKey, and Commit then writes the key counters in Z_PRIMARYKEY and ensures the properties row
 * exists, so Commit belongs after a batch of updates. GetItems reads rows back and rebuilds call
 * types from the originated flag and the duration.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Reflection;

using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Base
{
	public class CallLogDB8 : CallLogDB, ICallLogDB
	{
		/// <summary>
		/// Row shape for ZCALLRECORD whose field names match the table's column names; the
		/// constructor fills only the columns set below and leaves the rest at their defaults.
		/// </summary>
		private class ZCALLRECORD
		{
			[Obfuscation(Exclude = true)]
			public int Z_PK;
			[Obfuscation(Exclude = true)]
			public int Z_ENT;
			[Obfuscation(Exclude = true)]
			public int Z_OPT;
			[Obfuscation(Exclude = true)]
			public int ZANSWERED;
			[Obfuscation(Exclude = true)]
			public int ZCALLTYPE;
			[Obfuscation(Exclude = true)]
			public int ZDISCONNECTED_CAUSE;
			[Obfuscation(Exclude = true)]
			public int ZFACE_TIME_DATA;
			[Obfuscation(Exclude = true)]
			public int ZNUMBER_AVAILABILITY;
			[Obfuscation(Exclude = true)]
			public int ZORIGINATED;
			[Obfuscation(Exclude = true)]
			public int ZREAD;
			[Obfuscation(Exclude = true)]
			public DateTime ZDATE;
			[Obfuscation(Exclude = true)]
			public long ZDURATION;
			[Obfuscation(Exclude = true)]
			public string ZADDRESS;
			[Obfuscation(Exclude = true)]
			public string ZDEVICE_ID;
			[Obfuscation(Exclude = true)]
			public string ZISO_COUNTRY_CODE;
			[Obfuscation(Exclude = true)]
			public string ZLOCATION;
			[Obfuscation(Exclude = true)]
			public string ZNAME;
			[Obfuscation(Exclude = true)]
			public string ZUNIQUE_ID;

			[Obfuscation(Exclude = true)]
			public int ZCALL_CATEGORY;
			[Obfuscation(Exclude = true)]
			public int ZHANDLE_TYPE;
			[Obfuscation(Exclude = true)]
			public string ZSERVICE_PROVIDER;

			public ZCALLRECORD(ICallItem item, BaseCalllogRecord record, string countryCode)
			{
				ZANSWERED = ((record.duration.TotalMilliseconds > 0 && (record.calltype == CallType.OutgoingConnected || record.calltype == CallType.IncomingConnected)) ? 1 : 0);

				ZCALLTYPE = 1;
				// Built as the Unix epoch plus the seconds that ToEpoch2001 returns for item.Time;
				// GetItems reads the column back as an integer and passes it to DateTimeFrom2001.
				this.ZDATE = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.Globalization.CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc).AddSeconds(DateTimeUtils.ToEpoch2001(item.Time));
				this.ZADDRESS = record.number;
				// Fractional seconds are truncated: a 90.7 s call is stored as 90.
				this.ZDURATION = (long)record.duration.TotalSeconds;
				this.ZISO_COUNTRY_CODE = countryCode;
				// Each construction draws a fresh uppercase GUID, so every row object built here
				// carries its own identifier.
				this.ZUNIQUE_ID = Guid.NewGuid().ToString().ToUpper();
				this.ZREAD = item.Read ? 1 : 0;
				this.ZANSWERED = item.CallType == CallType.IncomingConnected ? 1 : 0;
				// Set to 1 for both outgoing types; this is the flag GetItems tests to tell
				// outgoing calls from incoming ones.
				this.ZORIGINATED = (item.CallType == CallType.OutgoingConnected || item.CallType == CallType.OutgoingUnanswerd) ? 1 : 0;
				// Entity 2 matches the CallRecord row that both create scripts seed into
				// Z_PRIMARYKEY.
				this.Z_ENT = 2;
				this.Z_OPT = 1;

				this.ZCALL_CATEGORY = 1;
				// A null or empty location is stored as this marker, which GetItems turns back
				// into an empty string.
				this.ZLOCATION = !string.IsNullOrEmpty(record.location) ? record.location : "<<RecentsNumberLocationNotFound>>";
				this.ZSERVICE_PROVIDER = "com.apple.Telephony";
				this.ZHANDLE_TYPE = 2;
			}
		}

		/// <summary>
		/// Row shape for ZCALLDBPROPERTIES, written only by UpdateCallProperties with entity 1.
		/// </summary>
		private class ZCALLDBPROPERTIES
		{
			[Obfuscation(Exclude = true)]
			public int Z_PK;
			[Obfuscation(Exclude = true)]
			public int Z_ENT;
			[Obfuscation(Exclude = true)]
			public int Z_OPT;
			[Obfuscation(Exclude = true)]
			public float ZTIMER_ALL;
			[Obfuscation(Exclude = true)]
			public float ZTIMER_INCOMING;
			[Obfuscation(Exclude = true)]
			public float ZTIMER_LAST;
			[Obfuscation(Exclude = true)]
			public float ZTIMER_LIFETIME;
			[Obfuscation(Exclude = true)]
			public float ZTIMER_OUTGOING;
		}

		/// <summary>
		/// Highest Z_PK added in this session; Commit writes it, or the table's largest key if
		/// higher, to Z_PRIMARYKEY. It stays 0 when
		/// nothing was added.
		/// </summary>
		private int maxKey = 0;



		#region SQL

		/// <summary>
		/// Schema for major version 9 and up: beyond the version-8 script it adds the
		/// ZCALL_CATEGORY, ZHANDLE_TYPE, ZLOCATION and ZSERVICE_PROVIDER columns, makes ZUNIQUE_ID
		/// unique, types ZADDRESS as BLOB and adds Z_MODELCACHE. Both scripts seed Z_PRIMARYKEY
		/// with entities 1 and 2 at Z_MAX 0.
		/// </summary>
		static readonly string[] createDB9Sqls = {
						"CREATE TABLE ZCALLDBPROPERTIES ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZTIMER_ALL FLOAT, ZTIMER_INCOMING FLOAT, ZTIMER_LAST FLOAT, ZTIMER_LIFETIME FLOAT, ZTIMER_OUTGOING FLOAT );",
						"CREATE TABLE ZCALLRECORD ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZANSWERED INTEGER, ZCALL_CATEGORY INTEGER, ZCALLTYPE INTEGER, ZDISCONNECTED_CAUSE INTEGER, ZFACE_TIME_DATA INTEGER, ZHANDLE_TYPE INTEGER, ZNUMBER_AVAILABILITY INTEGER, ZORIGINATED INTEGER, ZREAD INTEGER, ZDATE TIMESTAMP, ZDURATION FLOAT, ZDEVICE_ID VARCHAR, ZISO_COUNTRY_CODE VARCHAR, ZLOCATION VARCHAR, ZNAME VARCHAR, ZSERVICE_PROVIDER VARCHAR, ZUNIQUE_ID VARCHAR UNIQUE, ZADDRESS BLOB );" ,
						"CREATE INDEX ZCALLRECORD_ZDATE_INDEX ON ZCALLRECORD (ZDATE);" ,
						"CREATE TABLE Z_METADATA (Z_VERSION INTEGER PRIMARY KEY, Z_UUID VARCHAR(255), Z_PLIST BLOB);" ,
						"CREATE TABLE Z_MODELCACHE (Z_CONTENT BLOB);" ,
						"CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);" ,
						"INSERT INTO Z_PRIMARYKEY(Z_ENT, Z_NAME, Z_SUPER, Z_MAX) VALUES(1, 'CallDBProperties', 0, 0);" ,
						"INSERT INTO Z_PRIMARYKEY(Z_ENT, Z_NAME, Z_SUPER, Z_MAX) VALUES(2, 'CallRecord', 0, 0);"
						};

		static readonly string[] createDB8Sqls = {
						"CREATE TABLE ZCALLDBPROPERTIES ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZTIMER_ALL FLOAT, ZTIMER_INCOMING FLOAT, ZTIMER_LAST FLOAT, ZTIMER_LIFETIME FLOAT, ZTIMER_OUTGOING FLOAT );",
						"CREATE TABLE ZCALLRECORD ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZANSWERED INTEGER, ZCALLTYPE INTEGER, ZDISCONNECTED_CAUSE INTEGER, ZFACE_TIME_DATA INTEGER, ZNUMBER_AVAILABILITY INTEGER, ZORIGINATED INTEGER, ZREAD INTEGER, ZDATE TIMESTAMP, ZDURATION FLOAT, ZADDRESS VARCHAR, ZDEVICE_ID VARCHAR, ZISO_COUNTRY_CODE VARCHAR, ZNAME VARCHAR, ZUNIQUE_ID VARCHAR );",
						"CREATE INDEX ZCALLRECORD_ZDATE_INDEX ON ZCALLRECORD (ZDATE);",
						"CREATE TABLE Z_METADATA (Z_VERSION INTEGER PRIMARY KEY, Z_UUID VARCHAR(255), Z_PLIST BLOB);",
						"CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);" ,
						"INSERT INTO Z_PRIMARYKEY(Z_ENT, Z_NAME, Z_SUPER, Z_MAX) VALUES(1, 'CallDBProperties', 0, 0);" ,
						"INSERT INTO Z_PRIMARYKEY(Z_ENT, Z_NAME, Z_SUPER, Z_MAX) VALUES(2, 'CallRecord', 0, 0);"
						};

		#endregion SQL

		/// <summary>
		/// With needCheckCreateDB false no file or schema check runs, so the database at dbPath
		/// must already have the expected layout.
		/// </summary>
		public CallLogDB8(string dbPath, Version version, bool needCheckCreateDB)
			: base(dbPath, version)
		{
			if (needCheckCreateDB)
			{
				CheckCreateDB();
			}
		}

		/// <summary>
		/// Decides whether to create the file: a missing or zero-length file always needs it, and
		/// an existing one only when the probe query fails with a corrupt-database error, in which
		/// case the connection is closed and the file deleted first. Other SQLite errors are only
		/// logged and the file is kept.
		/// </summary>
		void CheckCreateDB()
		{
			FileInfo info = new FileInfo(dbPath);
			bool needCreate = !info.Exists || info.Length == 0;

			if (!needCreate && helper.Connection.State != ConnectionState.Open)
			{
				try
				{
					// The count is discarded; the query only checks that the file opens and reads
					// as a database.
					int count = helper.ExecuteIntScalar("select count(*) from ZCALLRECORD");
				}
				catch (SQLiteException e)
				{
					Loger.WriteLine(string.Format("Open the db {0} error: ", dbPath), e);
					if (e.ResultCode == SQLiteErrorCode.Corrupt)
					{
						needCreate = true;
						// Closed before info.Delete so the connection no longer uses the file
						// being removed.
						if (helper.Connection.State != ConnectionState.Closed)
						{
							helper.Connection.Close();
						}
						info.Delete();
					}
				}
			}

			if (needCreate)
			{
				// Any failure while creating the directory, file, schema or metadata is logged and
				// swallowed, so the constructor still returns and later queries meet whatever was
				// left behind.
				try
				{
					if (!info.Directory.Exists)
					{
						info.Directory.Create();
					}
					// Creates an empty file; the scripts below then build the tables through the
					// helper's connection.
					SQLiteConnection.CreateFile(dbPath);
					if (version.Major >= 9)
					{
						helper.ExecuteNonQuery(createDB9Sqls);
						// Metadata row: store settings and per-entity hashes serialized as a
						// binary property list and inserted as the Z_PLIST blob of Z_METADATA
						// version 1.
						NSDictionary dict = new NSDictionary();
						dict.Add("NSPersistenceFrameworkVersion", 641);
						dict.Add("_NSAutoVacuumLevel", 2);
						dict.Add("NSStoreModelVersionHashesVersion", 3);
						dict.Add("NSStoreType", "SQLite");

						NSArray versionIdentifiers = new NSArray();
						versionIdentifiers.Add("10");

						NSDictionary versionHashes = new NSDictionary();
						versionHashes.Add("CallDBProperties", Convert.FromBase64String("17ZAiizJtZXQ/bYqB4+u9pT9gnF72V/GbEDt7BEeUYE="));
						versionHashes.Add("CallRecord", Convert.FromBase64String("IW7Qc5zZuWWCiAQXEsfnvC/xCuJqvulv3SB58xtmNmI="));

						dict.Add("NSStoreModelVersionIdentifiers", versionIdentifiers);
						dict.Add("NSStoreModelVersionHashes", versionHashes);

						byte[] bytes = dict.GetBytes(NSPropertyListFormat.Binary);
						helper.ExecuteNonQuery("INSERT INTO Z_METADATA (Z_VERSION, Z_UUID, Z_PLIST) VALUES(1, '36de47f7-807e-4e81-a7db-73f414aad7b8', @Z_PLIST);",
							new SQLiteParameter("@Z_PLIST", bytes));
					}
					else
					{
						// Older layout with the same metadata shape, but a different framework
						// version, an empty version identifier and a different CallRecord hash.
						helper.ExecuteNonQuery(createDB8Sqls);

						NSDictionary dict = new NSDictionary();
						dict.Add("NSPersistenceFrameworkVersion", 519);
						dict.Add("_NSAutoVacuumLevel", 2);
						dict.Add("NSStoreModelVersionHashesVersion", 3);
						dict.Add("NSStoreType", "SQLite");

						NSArray versionIdentifiers = new NSArray();
						versionIdentifiers.Add(string.Empty);

						NSDictionary versionHashes = new NSDictionary();
						versionHashes.Add("CallDBProperties", Convert.FromBase64String("17ZAiizJtZXQ/bYqB4+u9pT9gnF72V/GbEDt7BEeUYE="));
						versionHashes.Add("CallRecord", Convert.FromBase64String("C4aoSi2412ESl8kIewl8SVQhCLuucdUDsvK8vdj90X4="));

						dict.Add("NSStoreModelVersionIdentifiers", versionIdentifiers);
						dict.Add("NSStoreModelVersionHashes", versionHashes);

						byte[] bytes = dict.GetBytes(NSPropertyListFormat.Binary);
						helper.ExecuteNonQuery("INSERT INTO Z_METADATA (Z_VERSION, Z_UUID, Z_PLIST) VALUES(1, '0A52DFCA-7FD4-4270-AA78-8CA6DA50F900', @Z_PLIST);",
							new SQLiteParameter("@Z_PLIST", bytes));
					}
				}
				catch (Exception e)
				{
					Loger.Write(e);
				}
			}
		}

		/// <summary>
		/// Call after a batch of UpdateCallItem calls. Example: maxKey 5 and a largest table key of
		/// 7 write 7 as the CallRecord Z_MAX; the properties row with key 1 is then ensured.
		/// </summary>
		public void Commit()
		{
			UpdateMaxPK(Math.Max(maxKey, GetMaxPK()));
			UpdateCallProperties(1);
		}

		/// <summary>
		/// Returns an empty list when the database does not exist or has no rows; the location
		/// column is read only for major version 9 and up, where the schema has it.
		/// </summary>
		public IList<BaseCalllogRecord> GetItems()
		{
			List<BaseCalllogRecord> items = new List<BaseCalllogRecord>();
			if (Exists)
			{
				string sql = "SELECT Z_PK as id,ZCALLTYPE as flags,ZANSWERED as answered,ZORIGINATED as originated, cast(ZDATE as Integer) as date,ZDURATION as duration,ZADDRESS as address, ZREAD as read ";
				if (version.Major >= 9)
				{
					sql += ", ZLOCATION as location";
				}
				sql += " FROM ZCALLRECORD";

				IList<CallLogDBItem> itemList = helper.ExecuteDataList<CallLogDBItem>(sql);
				if (itemList != null && itemList.Count > 0)
				{
					foreach (CallLogDBItem item in itemList)
					{
						// Call type comes only from originated and duration: originated 1 with
						// duration 0 gives OutgoingUnanswerd and with duration 12 gives
						// OutgoingConnected; any other originated value gives IncomingMissed for 0
						// and IncomingConnected otherwise.
						CallType ct;
						if (item.originated == 1)
						{
							ct = item.duration == 0 ? CallType.OutgoingUnanswerd : CallType.OutgoingConnected;
						}
						else
						{
							ct = item.duration == 0 ? CallType.IncomingMissed : CallType.IncomingConnected;
						}
						BaseCalllogRecord record = new BaseCalllogRecord()
						{
							id = item.id,
							calltype = ct,
							duration = TimeSpan.FromSeconds(item.duration),
							number = item.address,
							time = DateTimeUtils.DateTimeFrom2001((double)item.date),
							location = (item.location == "<<RecentsNumberLocationNotFound>>" ? string.Empty : item.location),
							read = item.read,
						};
						items.Add(record);
					}
				}
			}
			return items;
		}


		public int GetCallCount()
		{
			return helper.ExecuteIntScalar("SELECT count(*) FROM ZCALLRECORD");
		}

		int GetMaxPK()
		{
			return helper.ExecuteIntScalar("SELECT max(Z_PK) FROM ZCALLRECORD");
		}
		/// <summary>
		/// Writes the CallRecord counter in Z_PRIMARYKEY and returns the number of rows updated.
		/// </summary>
		int UpdateMaxPK(int maxPK)
		{
			return helper.ExecuteNonQuery("update Z_PRIMARYKEY set Z_MAX=@id where Z_NAME='CallRecord'",
				new SQLiteParameter("@id", maxPK));
		}
		/// <summary>
		/// Sets the CallDBProperties counter to maxPK, then inserts a ZCALLDBPROPERTIES row with
		/// that key and fixed timer values unless the select already returns that key. Returns the
		/// insert's count when a row was added, otherwise the counter update's count.
		/// </summary>
		int UpdateCallProperties(int maxPK)
		{
			int k = helper.ExecuteNonQuery("update Z_PRIMARYKEY set Z_MAX=@id where Z_NAME='CallDBProperties'",
				new SQLiteParameter("@id", maxPK));

			if (helper.ExecuteIntScalar("select Z_PK from ZCALLDBPROPERTIES where Z_PK=@id",
				new SQLiteParameter("@id", maxPK)) != maxPK)
			{
				ZCALLDBPROPERTIES item = new ZCALLDBPROPERTIES();
				item.Z_PK = maxPK;
				item.Z_ENT = 1;
				item.Z_OPT = 1;
				item.ZTIMER_ALL = 0;
				item.ZTIMER_INCOMING = 26573;
				item.ZTIMER_LAST = 0;
				item.ZTIMER_LIFETIME = 66218;
				item.ZTIMER_OUTGOING = 7500;
				k = helper.UpdateTableByDataItem("ZCALLDBPROPERTIES", DataItemState.Added, item);
			}
			return k;
		}


		/// <summary>
		/// Deletes by callItem.Id, which for items added in this session is the Z_PK assigned in
		/// UpdateCallItem.
		/// </summary>
		private int DeleteCallItem(ICallItem callItem)
		{
			return helper.ExecuteNonQuery("delete from ZCALLRECORD where Z_PK=@id",
						new SQLiteParameter("@id", callItem.Id));
		}

		/// <summary>
		/// States other than Deleted, Modified and Added write nothing and return 0.
		/// </summary>
		public int UpdateCallItem(ICallItem item, string countryCode)
		{
			int k = 0;
			switch (item.ItemState)
			{
				case DataItemState.Deleted:
					{
						return DeleteCallItem(item);
					}
				case DataItemState.Modified:
					{
						// Both rows come from the same item and country code and differ only in
						// the record passed; the base UpdateTableByDataItem receives the original
						// and the new row together.
						ZCALLRECORD originItem = new ZCALLRECORD(item, (BaseCalllogRecord)item.OriginalRecord, countryCode);
						ZCALLRECORD newItem = new ZCALLRECORD(item, (BaseCalllogRecord)item.Record, countryCode);
						k = UpdateTableByDataItem("ZCALLRECORD", item, originItem, newItem);
						break;
					}
				case DataItemState.Added:
					{
						ZCALLRECORD newItem = new ZCALLRECORD(item, (BaseCalllogRecord)item.Record, countryCode);
						// The next key is one past the table's current maximum, read fresh for
						// each insert: with a largest Z_PK of 41 the new row gets 42.
						newItem.Z_PK = GetMaxPK() + 1;
						k = UpdateTableByDataItem("ZCALLRECORD", item, newItem);
						// The id is assigned even when no row was written, but maxKey moves only
						// when k is positive.
						item.Id = newItem.Z_PK;
						if (k > 0)
						{
							this.maxKey = newItem.Z_PK;
						}
						break;
					}
			}
			return k;
		}

		/// <summary>
		/// Removes every call row and returns the number deleted; the Z_PRIMARYKEY counters are
		/// left as they are.
		/// </summary>
		public int ClearAll()
		{
			return helper.ExecuteNonQuery("delete FROM ZCALLRECORD");
		}
	}
}
