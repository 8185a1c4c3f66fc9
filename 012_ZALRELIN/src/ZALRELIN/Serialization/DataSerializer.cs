using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ZALRELIN.Serialization
{
	/// <summary>
	/// Writes an object's public fields and properties into the columns of the same name (case
	/// ignored) of a table's row; members with no column are skipped. The key the database gives
	/// a new row is written back to the object that row came from.
	/// </summary>
	public class DataSerializer
	{
		public readonly DataTable table;
		public readonly Type objType;
		public readonly FieldInfo[] fieldInfos;
		public readonly PropertyInfo[] propInfos;

		public DataSerializer(DataTable table, Type objType)
		{
			this.table = table;
			this.objType = objType;
			if (objType != null)
			{
				this.fieldInfos = objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
				this.propInfos = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			}
			else
			{
				this.fieldInfos = new FieldInfo[0];
				this.propInfos = new PropertyInfo[0];
			}
		}

		/// <summary>A null obj leaves the row as it is.</summary>
		private readonly Dictionary<DataRow, object> rowObjects = new Dictionary<DataRow, object>();

		public void Serialize(Type type, FieldInfo[] fields, PropertyInfo[] props, object obj, DataRow row)
		{
			if (obj == null)
				return;
			rowObjects[row] = obj;
			foreach (FieldInfo field in fields)
				SetColumn(row, field.Name, field.GetValue(obj));
			foreach (PropertyInfo prop in props)
			{
				if (prop.CanRead && prop.GetIndexParameters().Length == 0)
					SetColumn(row, prop.Name, prop.GetValue(obj, null));
			}
		}

		private static void SetColumn(DataRow row, string name, object value)
		{
			DataColumn column = row.Table.Columns[name];
			if (column == null)
				return;
			if (value == null)
				row[column] = DBNull.Value;
			else if (value.GetType().IsEnum)
				row[column] = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
			else
				row[column] = value;
		}

		/// <summary>
		/// Sets the member named like the column on the object the row was written from.
		/// </summary>
		public void WriteBack(DataRow row, string name, object value)
		{
			object obj;
			if (!rowObjects.TryGetValue(row, out obj))
				return;
			rowObjects.Remove(row);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;
			FieldInfo field = obj.GetType().GetField(name, flags);
			if (field != null && !field.IsInitOnly)
			{
				field.SetValue(obj, Convert.ChangeType(value, field.FieldType));
				return;
			}
			PropertyInfo prop = obj.GetType().GetProperty(name, flags);
			if (prop != null && prop.CanWrite)
				prop.SetValue(obj, Convert.ChangeType(value, prop.PropertyType), null);
		}
	}
}
