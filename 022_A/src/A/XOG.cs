/*
 * Static helpers that run SQL through a ZKK database and shape the result: one runs a statement
 * and checks that it touched rows, two read a single value as an int or a long, one reads a column
 * from every row into a list, and one returns chosen columns as one dictionary per row. Each has
 * an overload without parameters that passes null; in the single-value path that null switches to
 * database.I(sql) and reads its result as text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using MediaTagLib;
using WUL.Multimedia;
using WUL.Utilities;
using ZALRELIN.Device;
namespace A
{
    internal class XOG
    {
        public static void I(ZKK database, string sql, bool allowNoRows)
        {
            XOG.I(database, sql, (SQLiteParameter[])null, allowNoRows);
        }
        /// <summary>
        /// Zero affected rows throw ArgumentException with the SQL appended unless allowNoRows is
        /// true; null parameters select the overload of database.I that takes only the SQL.
        /// </summary>
        public static void I(ZKK database, string sql, SQLiteParameter[] parameters, bool allowNoRows)
        {
            int affected = 0;
            if (parameters != null)
            {
                affected = database.I(sql, parameters);
            }
            else 
            {
                affected = database.I(sql);
            }
            if (affected == 0 && !allowNoRows)
            {
                throw new ArgumentException(MRG.I(81192) + sql);
            }
        }
        public static int I(ZKK database, string sql, string column, bool allowEmpty)
        {
            return XOG.I(database, sql, (SQLiteParameter[])null, column, allowEmpty);
        }
        /// <summary>
        /// A null from GetValue, possible only when allowEmpty is true, becomes 0, so an empty
        /// result and a stored 0 look the same. On the parameterless path the value is text, which
        /// Convert.ToInt32 parses, e.g. "17" becomes 17; non-numeric text throws FormatException
        /// and values past the int range throw OverflowException.
        /// </summary>
        public static int I(ZKK database, string sql, SQLiteParameter[] parameters, string column, bool allowEmpty)
        {
            object value = GetValue(database, sql, parameters, column, allowEmpty);
            if (value != null)
            {
                return Convert.ToInt32(value);
            }
            else 
            {
                return 0;
            }
        }
        public static long yv(ZKK database, string sql, string column, bool allowEmpty)
        {
            return yw(database, sql, (SQLiteParameter[])null, column, allowEmpty);
        }
        /// <summary>
        /// Same path as the int version but converted with Convert.ToInt64, so values above
        /// 2,147,483,647 fit.
        /// </summary>
        public static long yw(ZKK database, string sql, SQLiteParameter[] parameters, string column, bool allowEmpty)
        {
            object value = GetValue(database, sql, parameters, column, allowEmpty);
            if (value != null)
            {
                return Convert.ToInt64(value);
            }
            else 
            {
                return 0;
            }
        }
        public static List<object> I(ZKK database, string sql, string column)
        {
            return XOG.I(database, sql, (SQLiteParameter[])null, column);
        }
        /// <summary>
        /// Collects the named column from every row in row order, DBNull values included; no rows
        /// give an empty list. The parameters go to database.I even when they are null.
        /// </summary>
        public static List<object> I(ZKK database, string sql, SQLiteParameter[] parameters, string column)
        {
            List<object> values = new List<object>(); 
            using (DataTable table = database.I(sql, parameters))
            {
                if (table.Rows != null)
                {
                    if (table.Rows.Count > 0)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            values.Add(row[column]);
                        }
                    }
                }
            }
            return values;
        }
        public static List<Dictionary<string, object>> I(ZKK database, string sql, string[] columns)
        {
            return XOG.I(database, sql, (SQLiteParameter[])null, columns);
        }
        /// <summary>
        /// Each row becomes a new dictionary keyed by the requested column names; a name that is
        /// not in the table makes the DataRow indexer throw ArgumentException.
        /// </summary>
        public static List<Dictionary<string, object>> I(ZKK database, string sql, SQLiteParameter[] parameters, string[] columns)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>(); 
            using (DataTable table = database.I(sql, parameters))
            {
                if (table.Rows != null)
                {
                    if (table.Rows.Count > 0)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            Dictionary<string, object> values = new Dictionary<string, object>(); 
                            string column; 
                            for (int index = 0; index < columns.Length; index++)
                            {
                                column = columns[index];
                                values[column] = row[column];
                            }
                            rows.Add(values);
                        }
                    }
                }
            }
            return rows;
        }
        /// <summary>
        /// With parameters, exactly one row is expected: more than one throws, while no rows, a
        /// null table or a DBNull value fall through. Without parameters the result of
        /// database.I(sql) is turned into a string and empty text falls through. A fall-through
        /// returns null when allowEmpty is true and otherwise throws ArgumentException naming the
        /// column and the SQL.
        /// </summary>
        private static object GetValue(ZKK database, string sql, SQLiteParameter[] parameters, string column, bool allowEmpty)
        {
            if (parameters != null)
            {
                using (DataTable table = database.I(sql, parameters))
                {
                    if (table != null)
                    {
                        if (table.Rows.Count > 0)
                        {
                            if (table.Rows.Count != 1)
                            {
                                throw new ArgumentException(MRG.I(81211) + sql);
                            }
                            else if (table.Rows[0][column] != DBNull.Value)
                            {
                                return table.Rows[0][column];
                            }
                        }
                    }
                }
            }
            else 
            {
                string text = Convert.ToString(database.I(sql));
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }
            if (allowEmpty)
            {
                return null;
            }
            throw new ArgumentException(MRG.I(81230) + column + MRG.I(8999) + sql);
        }
    }
}
