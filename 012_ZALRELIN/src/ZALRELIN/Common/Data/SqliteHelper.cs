using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;
using ZALRELIN.Serialization;

namespace ZALRELIN.Common.Data
{
	/// <summary>
	/// One SQLite database file. The connection opens on the first statement and stays open until
	/// Close or Dispose; a statement after Close opens it again. Errors are thrown to the caller.
	/// </summary>
	public class SqliteHelper : IDisposable
	{
		/// <summary>
		/// A table's adapter, with its INSERT/UPDATE/DELETE built from "select * from" the table,
		/// the table holding the pending rows, and the serializer that fills them.
		/// </summary>
		public class DataTableSerializer
		{
			public DataSerializer serializer;
			public SQLiteDataAdapter dataAdapter;
			public DataTable table;
		}

		private readonly string dbPath;
		private readonly bool exists;
		private readonly SQLiteDateFormats dateFormat;
		private readonly DateTimeKind dateKind;
		private SQLiteConnection connection;
		private readonly Dictionary<string, DataTableSerializer> serializers = new Dictionary<string, DataTableSerializer>();

		public SqliteHelper(string dbPath)
			: this(dbPath, SQLiteDateFormats.ISO8601, DateTimeKind.Unspecified)
		{
		}

		public SqliteHelper(string dbPath, SQLiteDateFormats dateFormat, DateTimeKind dateKind)
			: this(dbPath, dateFormat, dateKind, SQLiteJournalModeEnum.Default, SQLiteConnectionFlags.Default)
		{
		}

		public SqliteHelper(string dbPath, SQLiteDateFormats dateFormat, DateTimeKind dateKind,
			SQLiteJournalModeEnum journalMode, SQLiteConnectionFlags flags)
			: this(dbPath, null, false, dateFormat, dateKind, journalMode, flags)
		{
		}

		public SqliteHelper(string dbPath, string password, bool failIfMissing, SQLiteConnectionFlags flags)
			: this(dbPath, password, failIfMissing, SQLiteDateFormats.ISO8601, DateTimeKind.Unspecified, SQLiteJournalModeEnum.Default, flags)
		{
		}

		private SqliteHelper(string dbPath, string password, bool failIfMissing, SQLiteDateFormats dateFormat,
			DateTimeKind dateKind, SQLiteJournalModeEnum journalMode, SQLiteConnectionFlags flags)
		{
			this.dbPath = dbPath;
			this.exists = File.Exists(dbPath);
			this.dateFormat = dateFormat;
			this.dateKind = dateKind;
			SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
			builder.DataSource = dbPath;
			builder.DateTimeFormat = dateFormat;
			builder.DateTimeKind = dateKind;
			builder.JournalMode = journalMode;
			builder.FailIfMissing = failIfMissing;
			if (!string.IsNullOrEmpty(password))
				builder.Password = password;
			this.connection = new SQLiteConnection(builder.ConnectionString);
			this.connection.Flags = flags;
		}

		public SQLiteConnection Connection
		{
			get { return connection; }
		}

		/// <summary>Whether the file was there when this helper was made.</summary>
		public bool Exists
		{
			get { return exists; }
		}

		public bool DataBaseExists
		{
			get { return File.Exists(dbPath); }
		}

		private SQLiteCommand CreateCommand(string sql, SQLiteParameter[] parameters)
		{
			if (connection.State != ConnectionState.Open)
				connection.Open();
			SQLiteCommand cmd = new SQLiteCommand(sql, connection);
			if (parameters != null)
			{
				foreach (SQLiteParameter p in parameters)
				{
					if (p != null)
						cmd.Parameters.Add(p);
				}
			}
			return cmd;
		}

		public int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
		{
			using (SQLiteCommand cmd = CreateCommand(sql, parameters))
			{
				return cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Runs the statements in one transaction, each with the same parameters, and returns the
		/// rows they changed together. A failure rolls all of them back and is thrown.
		/// </summary>
		public int ExecuteNonQuery(string[] sqls, params SQLiteParameter[] parameters)
		{
			if (connection.State != ConnectionState.Open)
				connection.Open();
			int rows = 0;
			using (SQLiteTransaction transaction = connection.BeginTransaction())
			{
				foreach (string sql in sqls)
				{
					using (SQLiteCommand cmd = CreateCommand(sql, parameters))
					{
						cmd.Transaction = transaction;
						rows += cmd.ExecuteNonQuery();
					}
					// The same parameter objects go to the next command.
				}
				transaction.Commit();
			}
			return rows;
		}

		/// <summary>
		/// Runs sqls[i] with parameters[i] in one transaction; false (and nothing kept) when one
		/// of them fails.
		/// </summary>
		public bool ExecuteTransaction(string[] sqls, SQLiteParameter[][] parameters)
		{
			if (connection.State != ConnectionState.Open)
				connection.Open();
			using (SQLiteTransaction transaction = connection.BeginTransaction())
			{
				try
				{
					for (int i = 0; i < sqls.Length; i++)
					{
						SQLiteParameter[] ps = parameters != null && i < parameters.Length ? parameters[i] : null;
						using (SQLiteCommand cmd = CreateCommand(sqls[i], ps))
						{
							cmd.Transaction = transaction;
							cmd.ExecuteNonQuery();
						}
					}
					transaction.Commit();
					return true;
				}
				catch (Exception ex)
				{
					Loger.Write("ExecuteTransaction error:", ex);
					transaction.Rollback();
					return false;
				}
			}
		}

		public object ExecuteScalar(string sql, params SQLiteParameter[] parameters)
		{
			using (SQLiteCommand cmd = CreateCommand(sql, parameters))
			{
				return cmd.ExecuteScalar();
			}
		}

		/// <summary>The first column of the first row; 0 when there is no row or it is NULL.</summary>
		public int ExecuteIntScalar(string sql, params SQLiteParameter[] parameters)
		{
			object value = ExecuteScalar(sql, parameters);
			return value == null || value is DBNull ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		/// <summary>The first column of the first row; null when there is no row or it is NULL.</summary>
		public string ExecuteStringScalar(string sql, params SQLiteParameter[] parameters)
		{
			object value = ExecuteScalar(sql, parameters);
			return value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>The reader keeps the connection busy until it is disposed.</summary>
		public SQLiteDataReader ExecuteReader(string sql, params SQLiteParameter[] parameters)
		{
			using (SQLiteCommand cmd = CreateCommand(sql, parameters))
			{
				return cmd.ExecuteReader();
			}
		}

		public DataTable ExecuteDataTable(string sql, params SQLiteParameter[] parameters)
		{
			using (SQLiteCommand cmd = CreateCommand(sql, parameters))
			using (SQLiteDataReader reader = cmd.ExecuteReader())
			{
				DataTable table = new DataTable();
				table.Load(reader);
				return table;
			}
		}

		public DataTable ExecuteQuery(string sql, params SQLiteParameter[] parameters)
		{
			return ExecuteDataTable(sql, parameters);
		}

		/// <summary>The first column of every row, converted to T.</summary>
		public List<T> ExecuteList<T>(string sql, params SQLiteParameter[] parameters)
		{
			List<T> list = new List<T>();
			using (SQLiteCommand cmd = CreateCommand(sql, parameters))
			using (SQLiteDataReader reader = cmd.ExecuteReader())
			{
				while (reader.Read())
					list.Add((T)ConvertValue(reader.GetValue(0), typeof(T)));
			}
			return list;
		}

		/// <summary>
		/// One T per row. A simple T (number, string, enum…) takes the first column; any other T
		/// gets each column in the field or property of the same name (case ignored). NULL columns
		/// and columns with no member leave the member as it was.
		/// </summary>
		public List<T> ExecuteDataList<T>(string sql, params SQLiteParameter[] parameters)
		{
			if (IsSimpleType(typeof(T)))
				return ExecuteList<T>(sql, parameters);
			List<T> list = new List<T>();
			using (SQLiteCommand cmd = CreateCommand(sql, parameters))
			using (SQLiteDataReader reader = cmd.ExecuteReader())
			{
				MemberInfo[] members = new MemberInfo[reader.FieldCount];
				for (int i = 0; i < reader.FieldCount; i++)
					members[i] = FindMember(typeof(T), reader.GetName(i));
				while (reader.Read())
				{
					T item = (T)Activator.CreateInstance(typeof(T), true);
					for (int i = 0; i < members.Length; i++)
					{
						if (members[i] == null || reader.IsDBNull(i))
							continue;
						FieldInfo field = members[i] as FieldInfo;
						if (field != null)
							field.SetValue(item, ConvertValue(reader.GetValue(i), field.FieldType));
						else
						{
							PropertyInfo prop = (PropertyInfo)members[i];
							prop.SetValue(item, ConvertValue(reader.GetValue(i), prop.PropertyType), null);
						}
					}
					list.Add(item);
				}
			}
			return list;
		}

		/// <summary>The first row as ExecuteDataList makes it, or default(T) when there is none.</summary>
		public T ExecuteDataItem<T>(string sql, params SQLiteParameter[] parameters)
		{
			List<T> list = ExecuteDataList<T>(sql, parameters);
			return list.Count > 0 ? list[0] : default(T);
		}

		public long GetLastInsertRowId()
		{
			return connection.LastInsertRowId;
		}

		public bool TableExists(string tableName)
		{
			return ExecuteIntScalar("select count(*) from sqlite_master where type='table' and name=@name",
				new SQLiteParameter("@name", tableName)) > 0;
		}

		/// <summary>
		/// The adapter, table and serializer for tableName, made on first use and kept, so rows
		/// added to the table wait there until the adapter's next Update.
		/// </summary>
		public DataTableSerializer GetSerializer(string tableName, Type objType)
		{
			DataTableSerializer dts;
			if (!serializers.TryGetValue(tableName, out dts))
			{
				if (connection.State != ConnectionState.Open)
					connection.Open();
				dts = new DataTableSerializer();
				dts.dataAdapter = new SQLiteDataAdapter("select * from " + tableName, connection);
				SQLiteCommandBuilder builder = new SQLiteCommandBuilder(dts.dataAdapter);
				dts.dataAdapter.InsertCommand = builder.GetInsertCommand();
				dts.dataAdapter.UpdateCommand = builder.GetUpdateCommand();
				dts.dataAdapter.DeleteCommand = builder.GetDeleteCommand();
				dts.table = new DataTable(tableName);
				dts.dataAdapter.FillSchema(dts.table, SchemaType.Source);
				// The serializer fills key columns too (the original row of an update). The table
				// keeps the rows it has written, so it may hold a key twice (a row added, then
				// changed): it checks no keys, the database does.
				dts.table.PrimaryKey = null;
				dts.table.Constraints.Clear();
				foreach (DataColumn column in dts.table.Columns)
				{
					column.ReadOnly = false;
					column.Unique = false;
				}
				dts.dataAdapter.RowUpdated += (sender, e) => OnRowUpdated(dts, e);
				serializers.Add(tableName, dts);
			}
			if (dts.serializer == null || dts.serializer.objType != objType)
				dts.serializer = new DataSerializer(dts.table, objType);
			return dts;
		}

		/// <summary>
		/// A row just inserted gets the key the database gave it, and so does its object.
		/// </summary>
		private void OnRowUpdated(DataTableSerializer dts, System.Data.Common.RowUpdatedEventArgs e)
		{
			if (e.StatementType != StatementType.Insert || e.Status != UpdateStatus.Continue || e.RecordsAffected <= 0)
				return;
			foreach (DataColumn column in dts.table.Columns)
			{
				if (column.AutoIncrement)
				{
					long id = connection.LastInsertRowId;
					e.Row[column] = Convert.ChangeType(id, column.DataType);
					if (dts.serializer != null)
						dts.serializer.WriteBack(e.Row, column.ColumnName, id);
				}
			}
		}

		public void Close()
		{
			if (connection != null && connection.State != ConnectionState.Closed)
				connection.Close();
		}

		public void Dispose()
		{
			foreach (DataTableSerializer dts in serializers.Values)
			{
				// The adapter leaves its commands open; their statements must end before the connection.
				foreach (SQLiteCommand cmd in new[] { dts.dataAdapter.SelectCommand, dts.dataAdapter.InsertCommand,
					dts.dataAdapter.UpdateCommand, dts.dataAdapter.DeleteCommand })
				{
					if (cmd != null)
						cmd.Dispose();
				}
				dts.dataAdapter.Dispose();
			}
			serializers.Clear();
			if (connection != null)
				connection.Dispose();
		}

		private static bool IsSimpleType(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
				|| type == typeof(DateTime) || type == typeof(byte[]) || type == typeof(Guid);
		}

		private static MemberInfo FindMember(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;
			FieldInfo field = type.GetField(name, flags);
			if (field != null && !field.IsInitOnly)
				return field;
			PropertyInfo prop = type.GetProperty(name, flags);
			if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
				return prop;
			return null;
		}

		/// <summary>
		/// A column value as the member's type. A number read into a DateTime counts in the
		/// helper's date format (Unix seconds, or ticks).
		/// </summary>
		private object ConvertValue(object value, Type type)
		{
			if (value == null || value is DBNull)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsInstanceOfType(value))
				return value;
			if (target.IsEnum)
				return Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (target == typeof(DateTime))
			{
				if (value is string)
					return SQLiteConvert.ToDateTime((string)value, dateFormat, dateKind, null);
				if (dateFormat == SQLiteDateFormats.Ticks)
					return new DateTime(Convert.ToInt64(value, CultureInfo.InvariantCulture), dateKind);
				if (dateFormat == SQLiteDateFormats.JulianDay)
					return SQLiteConvert.ToDateTime(Convert.ToDouble(value, CultureInfo.InvariantCulture), dateKind);
				DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, dateKind);
				return epoch.AddSeconds(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			}
			if (target == typeof(Guid))
				return value is byte[] ? new Guid((byte[])value) : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
			if (target == typeof(string) && value is byte[])
				return System.Text.Encoding.UTF8.GetString((byte[])value);
			return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
		}
	}
}
