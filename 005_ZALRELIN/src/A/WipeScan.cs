using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;

namespace A
{
	internal class WipeScan
	{
		private QJJ callback;


		private UJJ handle;


		private List<CLJ> items;


		private LMJ progress;


		private string dataPath;


		private int count;


		private RecoverDataType dataType;


		private NLJ connection;

		/// <summary>
		/// The handle is made at once. If ZJJ throws, handle stays null and each later method
		/// retries.
		/// </summary>
		public WipeScan(NLJ info)
		{
			items = new List<CLJ>();
			items.Clear();
			callback = new QJJ(this.I);
			CreateHandle(out handle);
			dataPath = string.Empty;
			count = 0;
			dataType = RecoverDataType.DT_NONE;
			connection = info;
		}

		/// <summary>
		/// Returns the collected items as an array.
		/// </summary>
		public CLJ[] I()
		{
			return items.ToArray();
		}

		/// <summary>
		/// Called once per report. For kinds 7, 8 and 10 to 13 it first calls handle.Z; it then
		/// passes percent to progress, stores and logs the report, and always returns 0.
		/// </summary>
		public int I(RecoverDataType kind, int itemCount, int percent, int size, string infoOne, string infoTwo)
		{
			int kindValue = (int)kind;
			if (kindValue == 7 || kindValue == 8 || (kindValue >= 10 && kindValue <= 13))
			{
				handle.Z();
			}
			progress.JC(percent);
			CLJ item = new CLJ
			{
				I = kind,
				dn = itemCount,
				Z = percent,
				dp = infoOne,
				dq = infoTwo
			};
			items.Add(item);
			VPK.I(WOJ.I(20708) + kind + WOJ.I(20717) + itemCount + WOJ.I(20728) + percent + WOJ.I(20739) + infoOne + WOJ.I(20752) + infoTwo, UPK.Debug);
			return 0;
		}

		/// <summary>
		/// Scans one data kind. It takes the file name from UKJ.I, resolves it under folder and
		/// runs ZJJ with the caller's callback. It returns false for an empty folder, a handle that
		/// cannot be made, or any non-zero code.
		/// </summary>
		public bool I(RecoverDataType kind, string folder, QJJ scanCallback)
		{
			bool result = true;
			if (string.IsNullOrEmpty(folder))
			{
				return false;
			}
			string filePath = string.Empty;
			// Stored before the scan, so the later count and detail lookups read databases in this
			// folder.
			dataPath = folder;
			try
			{
				if (handle == null)
				{
					CreateHandle(out handle);
				}
				if (handle == null)
				{
					return false;
				}
				bool legacy = true;
				// legacy is false only when the major version is above 5; it selects which file
				// name UKJ.I returns.
				if (connection.Z.Major > 5)
				{
					legacy = false;
				}
				string fileName = UKJ.I(kind, legacy);
				if (kind == RecoverDataType.DT_TYPE_VOICEMAIL)
				{
					// Above major 5, the voicemail file is looked for beside connection.Z, under
					// HB and a fixed subfolder. If the file is missing, the method returns false
					// without scanning.
					if (connection.Z.Major > 5)
					{
						string directoryName = System.IO.Path.GetDirectoryName(connection.Z);
						string path = System.IO.Path.Combine(directoryName, WOJ.I(18203));
						string path2 = System.IO.Path.Combine(path, connection.HB);
						string path3 = System.IO.Path.Combine(path2, WOJ.I(9705));
						filePath = System.IO.Path.Combine(path3, fileName);
						bool exists = MNJ.I(filePath);
						if (!exists)
						{
							return false;
						}
					}
					else
					{
						filePath = System.IO.Path.Combine(folder, fileName);
					}
				}
				else
				{
					filePath = System.IO.Path.Combine(folder, fileName);
				}
				int code = ZJJ.I(kind, handle, filePath, scanCallback);
				if (code == -5)
				{
					result = false;
				}
				VPK.I(XOJ.I(WOJ.I(20767), code.ToString()), UPK.Debug);
				if (code != 0)
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				VPK.I(XOJ.I(WOJ.I(20812), ex.Message), UPK.Debug);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns true when ZJJ.I(handle) gives 0, creating the handle first if needed.
		/// </summary>
		public bool lh()
		{
			bool result = true;
			try
			{
				if (handle == null)
				{
					CreateHandle(out handle);
				}
				if (handle == null)
				{
					return false;
				}
				result = (ZJJ.I(handle) == 0);
			}
			catch (Exception ex)
			{
				VPK.I(XOJ.I(WOJ.I(1101), ex.Message), UPK.Debug);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Checks whether an entry exists for video, email or voicemail, using dataPath from the
		/// last scan. KQJ and KPJ tests of each value pick a query on the first value, on the
		/// second, or on both. The one-value email query also needs valueThree to be 0. Any other
		/// kind returns false.
		/// </summary>
		public bool I(RecoverDataType kind, string valueOne, string valueTwo, int valueThree = 0)
		{
			bool result = true;
			string query = string.Empty;
			string fileName = string.Empty;
			if (kind == RecoverDataType.DT_TYPE_VIDEO)
			{
				fileName = WOJ.I(15511);
				if (KQJ.I(valueOne, WOJ.I(20847)) && KPJ.I(valueTwo, WOJ.I(20847)))
				{
					query = NPJ.I(WOJ.I(20862), EscapeSql(valueOne), WOJ.I(20965));
				}
				else if (KPJ.I(valueOne, WOJ.I(20847)) && KQJ.I(valueTwo, WOJ.I(20847)))
				{
					query = NPJ.I(WOJ.I(20968), EscapeSql(valueTwo), WOJ.I(20965));
				}
				else
				{
					string[] parts = IPJ.I(5);
					parts[0] = WOJ.I(20862);
					parts[1] = EscapeSql(valueOne);
					parts[2] = WOJ.I(21079);
					parts[3] = EscapeSql(valueTwo);
					parts[4] = WOJ.I(20965);
					query = LQJ.I(parts);
				}
			}
			else if (kind == RecoverDataType.DT_TYPE_EMAIL)
			{
				fileName = WOJ.I(15754);
				if (KQJ.I(valueOne, WOJ.I(20847)) && KPJ.I(valueTwo, WOJ.I(20847)) && valueThree == 0)
				{
					query = NPJ.I(WOJ.I(21122), EscapeSql(valueOne), WOJ.I(20965));
				}
				else if (KPJ.I(valueOne, WOJ.I(20847)) && KQJ.I(valueTwo, WOJ.I(20847)))
				{
					query = NPJ.I(WOJ.I(21215), EscapeSql(valueTwo), WOJ.I(20965));
				}
				else
				{
					string[] parts = IPJ.I(5);
					parts[0] = WOJ.I(21122);
					parts[1] = EscapeSql(valueOne);
					parts[2] = WOJ.I(21304);
					parts[3] = EscapeSql(valueTwo);
					parts[4] = WOJ.I(20965);
					query = LQJ.I(parts);
				}
			}
			else if (kind == RecoverDataType.DT_TYPE_VOICEMAIL)
			{
				// Voicemail with either value failing the KPJ test, or with valueThree not
				// positive, is counted without a query and returns true.
				if (KPJ.I(valueOne, WOJ.I(20847)) || KPJ.I(valueTwo, WOJ.I(20847)) || valueThree <= 0)
				{
					count++;
					return true;
				}
				fileName = WOJ.I(15997);
				string[] parts = IPJ.I(6);
				parts[0] = WOJ.I(21331);
				parts[1] = EscapeSql(valueOne);
				parts[2] = WOJ.I(21483);
				parts[3] = EscapeSql(valueTwo);
				parts[4] = WOJ.I(21530);
				parts[5] = valueThree.ToString();
				query = LQJ.I(parts);
			}
			else
			{
				return false;
			}
			string text = System.IO.Path.Combine(dataPath, fileName);
			result = QueryCount(text, query);
			return result;
		}

		/// <summary>
		/// Accepts only photo and call kinds. It strips characters matching a fixed pattern from
		/// number, queries a fixed database under dataPath, and appends the first three non-null
		/// columns of every row to details. An empty details gives false even when the query ran.
		/// </summary>
		public bool I(RecoverDataType kind, string number, out string details)
		{
			bool result = true;
			details = string.Empty;
			if (kind != RecoverDataType.DT_TYPE_PHOTO)
			{
				if (kind != RecoverDataType.DT_TYPE_CALL)
				{
					return false;
				}
			}
			string arg = WOJ.I(15349);
			string text = System.IO.Path.Combine(dataPath, arg);
			SQLiteConnection sQLiteConnection = FQJ.I;
			try
			{
				result = MNJ.I(text, out sQLiteConnection);
				if (result)
				{
					number = Regex.Replace(number, WOJ.I(21585), string.Empty);
					string query = NPJ.I(WOJ.I(21594), EscapeSql(number), WOJ.I(20965));
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(query, sQLiteConnection))
					{
						using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
						{
							while (sQLiteDataReader.Read())
							{
								if (!sQLiteDataReader.IsDBNull(0))
								{
									details = XOJ.I(details, sQLiteDataReader.GetString(0));
								}
								if (!sQLiteDataReader.IsDBNull(1))
								{
									details = XOJ.I(details, sQLiteDataReader.GetString(1));
								}
								if (!sQLiteDataReader.IsDBNull(2))
								{
									details = XOJ.I(details, sQLiteDataReader.GetString(2));
								}
							}
							sQLiteDataReader.Close();
						}
					}
				}
			}
			catch (Exception ex)
			{
				VPK.I(XOJ.I(WOJ.I(21826), ex.Message), UPK.Debug);
				result = false;
			}
			// Runs after the try on both paths, so the connection is always passed to MNJ.I.
			MNJ.I(sQLiteConnection);
			if (string.IsNullOrEmpty(details))
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Runs ZJJ on a single file. A missing file returns false before the call is made.
		/// </summary>
		public bool I(RecoverDataType kind, string file)
		{
			bool result = true;
			try
			{
				if (handle == null)
				{
					CreateHandle(out handle);
				}
				if (handle == null)
				{
					return false;
				}
				if (!System.IO.File.Exists(file))
				{
					return false;
				}
				result = (ZJJ.I(kind, handle, file) == 0);
			}
			catch (Exception ex)
			{
				VPK.I(XOJ.I(WOJ.I(21873), ex.Message), UPK.Debug);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// On an exception newHandle stays null and the error is logged. Callers test handle for
		/// null, not the return value.
		/// </summary>
		private bool CreateHandle(out UJJ newHandle)
		{
			bool result = true;
			newHandle = null;
			try
			{
				newHandle = ZJJ.I();
			}
			catch (Exception ex)
			{
				VPK.I(XOJ.I(WOJ.I(21922), ex.Message), UPK.Debug);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Doubles single quotes so that a value can sit inside a quoted SQL literal, and passes
		/// null through unchanged. Example: it's becomes it''s.
		/// </summary>
		private static string EscapeSql(string value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Replace("'", "''");
		}

		/// <summary>
		/// Copies the database, overwriting, to a path made from the original plus a fixed suffix,
		/// and queries the copy, not the original. Only the first row is read: a positive first
		/// column returns true and adds one to count, while zero, a negative value or null returns
		/// false. With no rows, the result is whatever opening the copy returned.
		/// </summary>
		private bool QueryCount(string databasePath, string query)
		{
			bool result = true;
			if (string.IsNullOrEmpty(databasePath))
			{
				return false;
			}
			string text = XOJ.I(databasePath, WOJ.I(21969));
			bool copied = LNJ.AB(databasePath, text, true);
			SQLiteConnection sQLiteConnection = FQJ.I;
			try
			{
				result = MNJ.I(text, out sQLiteConnection);
				using (SQLiteCommand sQLiteCommand = new SQLiteCommand(query, sQLiteConnection))
				{
					using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
					{
						while (sQLiteDataReader.Read())
						{
							if (!sQLiteDataReader.IsDBNull(0))
							{
								if (sQLiteDataReader.GetInt32(0) > 0)
								{
									result = true;
									count++;
								}
								else
								{
									result = false;
								}
							}
							else
							{
								result = false;
							}
							break;
						}
						sQLiteDataReader.Close();
					}
				}
			}
			catch (Exception ex)
			{
				VPK.I(XOJ.I(WOJ.I(21980), ex.Message), UPK.Debug);
				result = false;
			}
			MNJ.I(sQLiteConnection);
			return result;
		}

		/// <summary>
		/// Raised by QueryCount and by the voicemail shortcut; callers can reset it.
		/// </summary>
		public int Count
		{
			get
			{
				return count;
			}
			set
			{
				count = value;
			}
		}

		public RecoverDataType DataType
		{
			get
			{
				return dataType;
			}
			set
			{
				dataType = value;
			}
		}
	}
}
