using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

using ZALRELIN.Serialization;
using ZALRELIN.Device;
using ZALRELIN.Common;

namespace ZALRELIN.Common.Data
{
	/// <summary>
	/// A helper for <see cref="SqliteHelper"/>.
	/// </summary>
	public static class SqliteHelperHelper
	{
		/// <summary>
		/// Update data item to the sqlite database.
		/// </summary>
		/// <param name="TableName">The table name to process.</param>
		/// <param name="currentData">Data object containing current version data.</param>
		/// <returns></returns>
		public static int UpdateTableByDataItem(this SqliteHelper This, string tableName, DataItemState itemState, object currentData)
		{
			// With no original data, only the Added and Deleted states have what they need.
			// Modified needs the original row to build the update condition.
			return UpdateTableByDataItem(This, tableName, itemState, null, currentData);
		}
		/// <summary>
		/// Update data item to the sqlite database.
		/// </summary>
		/// <remarks>
		/// The original object is only useful if an edit condition is specified.
		/// </remarks>
		/// <param name="TableName">The table name to process.</param>
		/// <param name="itemState">The object state.</param>
		/// <param name="originalData">Data object containing original version data.</param>
		/// <param name="currentData">Data object containing current version data.</param>
		/// <returns></returns>
		public static int UpdateTableByDataItem
			(this SqliteHelper This, string tableName, DataItemState itemState, object originalData, object currentData)
		{
			// The serializer is looked up by the original object's type first and the current
			// one's type second, so the two must share a type. If both are null, objType stays
			// null.
			Type objType = null;
			if (originalData != null)
				objType = originalData.GetType();
			else if (currentData != null)
				objType = currentData.GetType();
			// The row is added to the serializer's table before the connection is opened. The
			// adapter then pushes every pending row in that table, not just this item.
			SqliteHelper.DataTableSerializer dts = This.GetSerializer(tableName, objType);
			dts.serializer.Serialize(originalData, currentData, itemState);
			if (This.Connection.State != ConnectionState.Open)
				This.Connection.Open();
			try
			{
				// Returns the number of rows the adapter wrote. An error is logged and reported as
				// -1; the rows left unwritten are dropped and the connection closed (the failed
				// statement is not reset, and reopening prepares it anew), so the next update runs.
				return dts.dataAdapter.Update(dts.table);
			}
			catch (Exception exp)
			{
				Loger.Write("UpdateTableByDataItem error:", exp);
				dts.table.RejectChanges();
				This.Close();
			}
			return -1;
		}

		/// <summary>
		/// Serialize data item to the sqlite database.
		/// </summary>
		/// <remarks>
		/// The original object is only useful if an edit condition is specified.
		/// </remarks>
		/// <param name="This"></param>
		/// <param name="originalData">Data object containing original version data.</param>
		/// <param name="currentData">Data object containing current version data.</param>
		/// <param name="itemState">The object state.</param>
		/// <returns>The data table.</returns>
		public static DataTable Serialize(this DataSerializer This, object originalData, object currentData, DataItemState itemState)
		{
			// The row is attached to the table before it is filled, so RowState starts as Added.
			// That state is what the Added case sends as an INSERT.
			DataRow row = This.table.NewRow();
			This.table.Rows.Add(row);
			switch (itemState)
			{
			case DataItemState.Added:
				This.Serialize(This.objType, This.fieldInfos, This.propInfos, currentData, row);
				break;
			// Deleting an Added row only detaches it from the table without emitting a DELETE. So
			// the row's values are whatever the adapter sees at that point.
			case DataItemState.Deleted:
				This.Serialize(This.objType, This.fieldInfos, This.propInfos, currentData, row);
				// prepare delete with predefined data.
				row.Delete();
				break;
			// The original values are loaded and then accepted so the row becomes Unchanged with
			// those values as its Original version. The edit then turns it into Modified, so the
			// adapter issues an UPDATE keyed on the old values.
			case DataItemState.Modified:
				This.Serialize(This.objType, This.fieldInfos, This.propInfos, originalData, row);
				// Accept the change or delete next call will fail.
				row.AcceptChanges();
				row.BeginEdit();
				This.Serialize(This.objType, This.fieldInfos, This.propInfos, currentData, row);
				row.EndEdit();
				break;
			}
			// Any other state leaves an empty Added row in the table, and the adapter will try to
			// insert it.
			return This.table;
		}

	}
}
