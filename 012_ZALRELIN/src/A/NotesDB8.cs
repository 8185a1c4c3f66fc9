using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Device;

namespace A {
	/// <summary>
	/// Memo store backed by the SQLite file at fl.
	/// </summary>
	public class NotesDB8: HVB, FVB, IDisposable {
		private static readonly string[] createStatements;

		/// <summary>
		/// With initialize false, the file is neither checked nor created.
		/// </summary>
		public NotesDB8(string path, Version version, bool initialize): base(path, version) {
			if (initialize) {
				EnsureDatabase();
			}
		}

		/// <summary>
		/// A missing or zero-length file is created. An existing file is probed with a query. A
		/// Corrupt result closes the connection and deletes the file so it can be recreated.
		/// </summary>
		private void EnsureDatabase() {
			FileInfo fileInfo = new FileInfo(fl);
			bool flag = !fileInfo.Exists || fileInfo.Length == 0L;
			if (!flag) {
				// The probe runs only while the connection is not open yet.
				if (fn.I.State != System.Data.ConnectionState.Open) {
					try {
						int num = fn.Z(TWB.I(22764), BXB.I(0));
					} catch (SQLiteException ex) {
						VPK.I(string.Format(TWB.I(8074), fl), ex);
						// Other SQLite errors are logged and the existing file is kept.
						if (ex.ResultCode == SQLiteErrorCode.Corrupt) {
							flag = true;
							if (fn.I.State != System.Data.ConnectionState.Closed) {
								fn.I.Close();
							}

							// The connection is closed first so the delete does not hit an open
							// handle.
							fileInfo.Delete();
						}
					}
				}
			}

			if (flag) {
				try {
					// CreateFile needs the parent directory to exist.
					if (!fileInfo.Directory.Exists) {
						fileInfo.Directory.Create();
					}

					SQLiteConnection.CreateFile(fl);
					int num2 = fn.I(NotesDB8.createStatements, BXB.I(0));
				} catch (Exception ex2) {
					VPK.I(ex2);
				}
			}
		}

		/// <summary>
		/// Returns one fixed RecMemo category with id 1.
		/// </summary>
		public IList<IOSNoteFolderRecord> I() {
			IOSNoteFolderRecord item = new IOSNoteFolderRecord();
			((BaseNoteFolderRecord)item).I = 1;
			item.ez = TWB.I(22803);
			item.I = string.Empty;
			item.fa = EYH.RecMemo;
			List<IOSNoteFolderRecord> list = new List<IOSNoteFolderRecord>();
			list.Add(item);
			return list;
		}

		/// <summary>
		/// When IB is false, or the query returns null or no rows, the result is an empty list and
		/// never null.
		/// </summary>
		public IList<BaseNoteRecord> Z(INoteFolder parent) {
			List<BaseNoteRecord> list = new List<BaseNoteRecord>();
			if (IB) {
				List<NotesDB8.MemoRow> list2 = fn.I<NotesDB8.MemoRow>(NotesDB8.Queries.SelectMemos);
				if (list2 != null && list2.Count > 0) {
					NotesDB8.MemoRow current;
					using (List<NotesDB8.MemoRow>.Enumerator enumerator = list2.GetEnumerator()) {
						while (enumerator.MoveNext()) {
							current = enumerator.Current;
							BaseNoteRecord memo = new BaseNoteRecord();
							current.CopyTo(memo);
							list.Add(memo);
						}
					}
				}
			}

			return list;
		}

		public IList<BaseIOSNoteAttachmentRecord> AB(INote item) {
			return null;
		}

		/// <summary>
		/// Deletes the memo row and then its body row with the same id parameter. Returns the sum
		/// of both affected-row counts.
		/// </summary>
		public int JB(INote record) {
			int num = 0;
			SQLiteParameter[] array = BXB.I(1);
			array[0] = new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)record).TB);
			SQLiteParameter[] para = array;
			num += fn.I(NotesDB8.Queries.DeleteMemo, para);
			return num + fn.I(NotesDB8.Queries.DeleteMemoBody, para);
		}

		public int jk() {
			return (int)fn.I();
		}

		private int QueryCount() {
			return fn.Z(TWB.I(22814), BXB.I(0));
		}

		public int BB() {
			return fn.Z(TWB.I(22871), BXB.I(0));
		}

		public int CB() {
			return 0;
		}

		public int DB(INoteAttachmentItem item) {
			return 0;
		}

		public int EB(INote item) {
			return 0;
		}

		public int FB(INoteFolder item) {
			return 0;
		}

		/// <summary>
		/// The return value counts only the first three clear queries.
		/// </summary>
		public int GB() {
			int num = 0;
			num += fn.I(NotesDB8.Queries.ClearQuery1);
			num += fn.I(NotesDB8.Queries.ClearQuery2);
			num += fn.I(NotesDB8.Queries.ClearQuery3);
			SQLiteParameter[] array = BXB.I(1);
			array[0] = new SQLiteParameter(TWB.I(22924), System.Data.DbType.AnsiString);
			SQLiteParameter[] para = array;
			int num2 = fn.I(NotesDB8.Queries.ClearQuery4, para);
			int num3 = fn.I(NotesDB8.Queries.ClearQuery5, para);
			return num;
		}

		public void HB() {
		}

		/// <summary>
		/// Fills the 18 statements that create the schema, in order, for EnsureDatabase.
		/// </summary>
		static NotesDB8() {
			string[] array = DXB.I(18);
			array[0] = TWB.I(22933);
			array[1] = TWB.I(23309);
			array[2] = TWB.I(23449);
			array[3] = TWB.I(23645);
			array[4] = TWB.I(24545);
			array[5] = TWB.I(24660);
			array[6] = TWB.I(24755);
			array[7] = TWB.I(24854);
			array[8] = TWB.I(25176);
			array[9] = TWB.I(25312);
			array[10] = TWB.I(25662);
			array[11] = TWB.I(25777);
			array[12] = TWB.I(26153);
			array[13] = TWB.I(26276);
			array[14] = TWB.I(26526);
			array[15] = TWB.I(26850);
			array[16] = TWB.I(26961);
			array[17] = TWB.I(27143);
			NotesDB8.createStatements = array;
		}

		/// <summary>
		/// Row shape that the SELECT maps into. The field names must match the query columns.
		/// </summary>
		private class MemoRow {
			public int id;
			public int bodyId;
			public int isDelete;
			public int store;
			public DateTime creatTime;
			public DateTime modifyTime;
			public string author;
			public string summary;
			public string title;
			public string content;
			/// <summary>
			/// The content is copied to BB before GVB.I touches the field. When the content ends up
			/// null or empty and a title exists, the title stands in as the body.
			/// </summary>
			public void CopyTo(BaseNoteRecord target) {
				target.I = this.id;
				target.fe = this.creatTime;
				target.ff = this.modifyTime;
				target.fc = this.author;
				target.Z = this.summary;
				target.AB = this.title;
				target.fd = false;
				target.BB = this.content;
				HVB.GVB.I(ref this.content);
				if (string.IsNullOrEmpty(this.content) && !string.IsNullOrEmpty(target.AB)) {
					target.BB = target.AB;
				}
			}
		}

		private static class Queries {
			public static string SelectMemos = TWB.I(27347);
			public static string DeleteMemo = TWB.I(28193);
			public static string DeleteMemoBody = TWB.I(28262);
			public static string ClearQuery1 = TWB.I(28343);
			public static string ClearQuery2 = TWB.I(28378);
			public static string ClearQuery3 = TWB.I(28421);
			public static string ClearQuery4 = TWB.I(28468);
			public static string ClearQuery5 = TWB.I(28585);
		}
	}
}
