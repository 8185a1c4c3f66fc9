/*
 * Reads reminders from an SQLite database into BaseIOSReminderRecord objects, deletes them, and
 * defines the field records for reminders, attachments, SMS messages and threads. ReminderDB picks
 * one of three row queries by device version and receives the rows from its ZKK connection as TVB
 * objects. Each TVB then copies itself into a new record, decoding the semicolon-separated repeat
 * specifier on the way. Writes go through BB, which acts only on Deleted items, and through the EB
 * overloads. These pass statement, change state and parameter objects to SqliteHelperHelper and
 * then copy the new row id back after an insert.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using ZALRELIN;
using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// Reminder record that adds two string fields to BaseReminderRecord; TVB.I fills them from the row's uid and
	/// uuid columns.
	/// </summary>
	public class BaseIOSReminderRecord : BaseReminderRecord
	{
		public string I;
		public string Z;
	}
	/// <summary>
	/// Field bag for one reminder; BaseReminder exposes these fields through named properties, and gh holds
	/// the day or number list parsed from the repeat specifier.
	/// </summary>
	public class BaseReminderRecord : HTB
	{
		public int I;
		public string gb;
		public string Z;
		public DateTime gc;
		public DateTime gd;
		public DateTime AB;
		public DateTime BB;
		public TCI ge;
		public int gf;
		public int gg;
		public int[] gh;
		public UCI gi;
		public DayOfWeek gj;
		public DateTime CB;
		public VCI gk;
		public string gl;
		public string gm;
		public string gn;
	}
	/// <summary>
	/// Typed property facade over a BaseReminderRecord; every property reads or writes the backing object BT
	/// directly, so the two always agree.
	/// </summary>
	public abstract class BaseReminder<I> : GTB<I>, SCI, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, IIntIdentifiable, ISyncItem where I : BaseReminderRecord, new()
	{
		public BaseReminder()
		{
		}
		public BaseReminder(I I) : base(I)
		{
		}
		public int TB
		{
			get
			{
				return BT.I;
			}
			set
			{
				BT.I = value;
			}
		}
		public string Title
		{
			get
			{
				return BT.gb;
			}
			set
			{
				BT.gb = value;
			}
		}
		public string CT
		{
			get
			{
				return BT.Z;
			}
			set
			{
				BT.Z = value;
			}
		}
		public DateTime RB
		{
			get
			{
				return BT.gc;
			}
			set
			{
				BT.gc = value;
			}
		}
		public DateTime SB
		{
			get
			{
				return BT.gd;
			}
			set
			{
				BT.gd = value;
			}
		}
		public DateTime RW
		{
			get
			{
				return BT.AB;
			}
			set
			{
				BT.AB = value;
			}
		}
		public DateTime SW
		{
			get
			{
				return BT.BB;
			}
			set
			{
				BT.BB = value;
			}
		}
		public TCI GT
		{
			get
			{
				return BT.ge;
			}
			set
			{
				BT.ge = value;
			}
		}
		public DateTime AX
		{
			get
			{
				return BT.CB;
			}
			set
			{
				BT.CB = value;
			}
		}
		public int VT
		{
			get
			{
				return BT.gg;
			}
			set
			{
				BT.gg = value;
			}
		}
		public int TW
		{
			get
			{
				return BT.gf;
			}
			set
			{
				BT.gf = value;
			}
		}
		public int[] ZW
		{
			get
			{
				return BT.gh;
			}
			set
			{
				BT.gh = value;
			}
		}
		public UCI UW
		{
			get
			{
				return BT.gi;
			}
			set
			{
				BT.gi = value;
			}
		}
		public DayOfWeek VW
		{
			get
			{
				return BT.gj;
			}
			set
			{
				BT.gj = value;
			}
		}
		public VCI WW
		{
			get
			{
				return BT.gk;
			}
			set
			{
				BT.gk = value;
			}
		}
		public string XW
		{
			get
			{
				return BT.gl;
			}
			set
			{
				BT.gl = value;
			}
		}
		public string YW
		{
			get
			{
				return BT.gm;
			}
			set
			{
				BT.gm = value;
			}
		}
		public string XT
		{
			get
			{
				return BT.gn;
			}
			set
			{
				BT.gn = value;
			}
		}
	}
	public class ReminderDB : RVB, IDisposable
	{
		private static class SVB
		{
			public static string I = TWB.I(63425);
			public static string Z = TWB.I(65527);
			public static string AB = TWB.I(67691);
			public static string BB = TWB.I(69819);
			public static string CB = TWB.I(69912);
			public static string DB = TWB.I(70150);
			public static string EB = TWB.I(70308);
			public static string FB = TWB.I(70520);
		}
		private class TVB
		{
			public int id;
			public string title;
			public string description;
			public string uid;
			public string uuid;
			public DateTime createtime;
			public DateTime modifytime;
			public DateTime duetime;
			public DateTime completiontime;
			public bool recurrences;
			public int priority;
			public string listtitle;
			public string addresstitle;
			public string address;
			public int interval;
			public int frequency;
			public int week_start;
			public string specifier;
			public DateTime endrepeattime;
			private static Dictionary<string, int> dayIndexes;
			public void I(BaseIOSReminderRecord I)
			{
				((BaseReminderRecord)I).I = id;
				I.I = uid;
				I.gc = createtime;
				I.gd = modifytime;
				I.AB = duetime;
				I.BB = completiontime;
				((BaseReminderRecord)I).Z = description;
				I.gn = address;
				I.gm = addresstitle;
				I.gl = listtitle;
				// Either of two list titles, matched ignoring case, is replaced by one fixed
				// title; any other title is kept as read.
				if (string.Equals(listtitle, TWB.I(71342), StringComparison.OrdinalIgnoreCase) || string.Equals(listtitle, TWB.I(71357), StringComparison.OrdinalIgnoreCase))
				{
					I.gl = TWB.I(71410);
				}
				I.gk = (VCI)priority;
				I.gb = title;
				I.Z = uuid;
				I.gf = interval;
				I.ge = (TCI)frequency;
				I.CB = endrepeattime;
				// gh is assigned only when recurrences is set and a specifier exists, so otherwise
				// it stays null. Each ';'-separated part longer than two characters is read as a
				// two-character prefix followed by a comma-separated value list. Shorter parts are
				// skipped.
				if (recurrences && !string.IsNullOrEmpty(specifier))
				{
					List<int> list = new List<int>();
					string[] array = specifier.Split(new char[]
					{
						';'
					});
					for (int i = 0; i < array.Length; i++)
					{
						string text = array[i];
						if (text.Length > 2)
						{
							string a = text.Substring(0, 2);
							string text2 = text.Substring(2, text.Length - 2);
							if (a == TWB.I(71429))
							{
								string[] array2 = text2.Split(new char[]
								{
									','
								});
								for (int j = 0; j < array2.Length; j++)
								{
									string text4 = array2[j];
									// A recognised day code adds its DayOfWeek value, where Sunday
									// is 0. Otherwise, an entry of four or more characters is read
									// as a number followed by a day code. That entry sets gi and
									// gj instead of adding to the list, so a leading "-1" sets gi
									// to -1, and a later entry of this kind overwrites an earlier
									// one.
									DayOfWeek dayOfWeek = ParseDay(text4);
									if ((int)dayOfWeek >= 0)
									{
										list.Add((int)dayOfWeek);
									}
									else if (text4.Length >= 4)
									{
										string s = text4.Substring(0, 2);
										int num2;
										if (int.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out num2))
										{
											I.gi = (UCI)num2;
										}
										I.gj = ParseDay(text4.Substring(2, 2));
									}
								}
							}
							else if (a == TWB.I(71434) || a == TWB.I(71439))
							{
								string[] array3 = text2.Split(new char[]
								{
									','
								});
								for (int j = 0; j < array3.Length; j++)
								{
									string text5 = array3[j];
									int num3;
									if (int.TryParse(text5, NumberStyles.Number, CultureInfo.InvariantCulture, out num3))
									{
										list.Add(num3);
									}
								}
							}
						}
					}
					I.gh = list.ToArray();
				}
			}
			/// <summary>
			/// Leading zeros are trimmed before lookup, so "00" becomes empty and is not found. The
			/// table index runs Monday-first and the switch maps it to DayOfWeek, so index 6
			/// returns Sunday, whose value is 0. An unknown code returns (DayOfWeek)(-1), which the
			/// caller tests with &gt;= 0.
			/// </summary>
			private DayOfWeek ParseDay(string value)
			{
				DayOfWeek result;
				string text = value.TrimStart(new char[]
				{
					'0'
				});
				if (text != null)
				{
					if (ReminderDB.TVB.dayIndexes == null)
					{
						ReminderDB.TVB.dayIndexes = new Dictionary<string, int>(7)
						{
							{
								TWB.I(71444),
								0
							},
							{
								TWB.I(71449),
								1
							},
							{
								TWB.I(71454),
								2
							},
							{
								TWB.I(71459),
								3
							},
							{
								TWB.I(71464),
								4
							},
							{
								TWB.I(71469),
								5
							},
							{
								TWB.I(71474),
								6
							}
						};
					}
					int num;
					if (ReminderDB.TVB.dayIndexes.TryGetValue(text, out num))
					{
						switch (num)
						{
						case 0:
							result = DayOfWeek.Monday;
							return result;
						case 1:
							result = DayOfWeek.Tuesday;
							return result;
						case 2:
							result = DayOfWeek.Wednesday;
							return result;
						case 3:
							result = DayOfWeek.Thursday;
							return result;
						case 4:
							result = DayOfWeek.Friday;
							return result;
						case 5:
							result = DayOfWeek.Saturday;
							return result;
						case 6:
							result = DayOfWeek.Sunday;
							return result;
						}
					}
				}
				result = (DayOfWeek)(-1);
				return result;
			}
		}
		protected string go;
		protected Version gp;
		protected ZKK gq;
		~ReminderDB()
		{
			EB(false);
		}
		/// <summary>
		/// The connection is built once here with Unix-epoch UTC dates and WAL journaling, and
		/// every query below goes through gq.
		/// </summary>
		public ReminderDB(string I, Version Z)
		{
			this.gp = Z;
			this.go = I;
			this.gq = new ZKK(this.go, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
		}
		public void Dispose()
		{
			EB(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Disposes the connection whichever way it is called; the flag is not consulted.
		/// </summary>
		public void EB(bool I)
		{
			if (this.gq != null)
			{
				this.gq.Dispose();
			}
		}
		private int EB()
		{
			return this.gq.Z(TWB.I(63122), new SQLiteParameter[0]);
		}
		public int Z()
		{
			return this.gq.Z(TWB.I(63193), new SQLiteParameter[0]);
		}
		public IList<BaseIOSReminderRecord> AB()
		{
			List<BaseIOSReminderRecord> list = new List<BaseIOSReminderRecord>();
			// A missing database file yields an empty list rather than an error.
			if (this.I)
			{
				string i;
				// The query is chosen by version. Versions 7.1 and 7.1.1 use SVB.I, 8.4 uses
				// SVB.Z, and 9.0 or later uses SVB.AB.
				if (this.gp < new Version(7, 1, 2))
				{
					i = ReminderDB.SVB.I;
				}
				else if (this.gp < new Version(9, 0))
				{
					i = ReminderDB.SVB.Z;
				}
				else
				{
					i = ReminderDB.SVB.AB;
				}
				List<ReminderDB.TVB> list2 = this.gq.I<ReminderDB.TVB>(i);
				if (list2 != null && list2.Count > 0)
				{
					foreach (ReminderDB.TVB current in list2)
					{
						BaseIOSReminderRecord oVB = new BaseIOSReminderRecord();
						current.I(oVB);
						list.Add(oVB);
					}
				}
			}
			return list;
		}
		/// <summary>
		/// Only a Deleted item changes the database, and BB returns the count from EB(SCI).
		/// Modified and every other state return 0 without touching it.
		/// </summary>
		public int BB(SCI I)
		{
			int result = 0;
			switch (((IDeviceItem)I).FAB)
			{
			case IWH.Deleted:
				return this.EB(I);
			case IWH.Modified:
				return result;
			}
			return result;
		}
		/// <summary>
		/// Runs SVB.BB and then SVB.CB through gq.I, discards both results and returns 0.
		/// </summary>
		public int CB()
		{
			int minusMinPos = this.gq.I(ReminderDB.SVB.BB);
			int priority = this.gq.I(ReminderDB.SVB.CB);
			return 0;
		}
		public void DB()
		{
		}
		/// <summary>
		/// Binds the item's integer TB as the single parameter of the delete statement.
		/// </summary>
		private int EB(SCI I)
		{
			return this.gq.I(TWB.I(63304), new SQLiteParameter[]
			{
				new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)I).TB)
			});
		}
		/// <summary>
		/// Narrows the long from gq.I() to int. EB below calls it right after a successful insert
		/// to give the new item its TB.
		/// </summary>
		private int FB()
		{
			return (int)this.gq.I();
		}
		internal int EB(string I, IDeviceItem Z, object AB)
		{
			return this.EB(I, Z, null, AB);
		}
		/// <summary>
		/// Passes FAB and both parameter objects through; the three-argument overload sends null as
		/// the first. After an Added change that touched at least one row, TB is set from FB when
		/// the item implements IWritableIntIdentifiable.
		/// </summary>
		internal int EB(string I, IDeviceItem Z, object AB, object BB)
		{
			int num = SqliteHelperHelper.I(this.gq, I, Z.FAB, AB, BB);
			if (num > 0 && Z.FAB == IWH.Added)
			{
				IWritableIntIdentifiable sBI = Z as IWritableIntIdentifiable;
				if (sBI != null)
				{
					sBI.TB = this.FB();
				}
			}
			return num;
		}
		public bool I
		{
			get
			{
				return File.Exists(this.go);
			}
		}
	}
	public class BaseAttachmentRecord : HTB
	{
		public int I;
		public string gs;
		public string Z;
		public string AB;
		public string BB;
		public string CB;
		public DateTime gt;
		public DateTime gu;
		public long gv;
		public MediaType gw;
	}
	public class BaseSmsRecord : HTB
	{
		public int I;
		public int Z;
		public string gx;
		public string gy;
		public string AB;
		public GEI gz;
		public DateTime ha;
		public KEI hb;
		public bool hc;
		public bool hd;
	}
	public class BaseThreadRecord : HTB
	{
		public int I;
		public int Z;
		public int AB;
		/// <summary>
		/// Starts as an empty array, so readers need no null check until something replaces it.
		/// </summary>
		public string[] hg = new string[0];
		public DateTime he;
		public bool hf;
		public JEI[] hh;
		public string hi;
		public KEI hj;
	}
	public class IOSAttachmentRecord : BaseAttachmentRecord
	{
		public string I;
		public string Z;
		public bool hk;
		public string AB;
		public string BB;
		/// <summary>
		/// This class hides Z, AB and BB, so the base-qualified writes reach BaseAttachmentRecord's
		/// fields. The name goes through ZOK.AB and is cut to 100 characters, so a 150-character
		/// name keeps its first 100. The extension comes from RPK.DB without leading dots. An empty
		/// AB is derived from the extension through HQK.Z, and an Undefined type is derived from AB
		/// through GQK.Z.
		/// </summary>
		public void EB(string I, string Z, string AB, MediaType BB)
		{
			if (!string.IsNullOrEmpty(Z))
			{
				Z = ZOK.AB(Z);
				if (Z.Length > 100)
				{
					Z = Z.Substring(0, 100);
				}
			}
			string str = RPK.DB(Z).TrimStart(new char[]
			{
				'.'
			});
			if (string.IsNullOrEmpty(AB))
			{
				AB = HQK.Z(str);
			}
			if (BB == MediaType.Undefined)
			{
				BB = GQK.Z(AB);
			}
			// Each call assigns a fresh upper-case GUID string, so repeated calls give different
			// ids.
			this.I = Guid.NewGuid().ToString().ToUpper();
			this.CB = I;
			base.Z = Z;
			this.gw = BB;
			base.BB = AB;
			base.AB = str;
		}
		/// <summary>
		/// CB and base.Z both come from RPK.I of the ZOK.Z result, while gs keeps the argument
		/// unchanged. Both timestamps get the same local DateTime.Now, and gv is reset to 0.
		/// </summary>
		public void EB(string I)
		{
			string str = ZOK.Z(I, ' ');
			this.I = Guid.NewGuid().ToString().ToUpper();
			this.CB = RPK.I(str);
			base.Z = RPK.I(str);
			this.gs = I;
			string str2 = RPK.DB(str).TrimStart(new char[]
			{
				'.'
			});
			base.AB = str2;
			base.BB = HQK.Z(str2);
			this.gw = GQK.Z(base.BB);
			this.gu = (this.gt = DateTime.Now);
			this.gv = 0L;
		}
	}
	public class IOSSmsRecord : BaseSmsRecord
	{
		public int I;
		public int Z;
		public int AB;
		public string hl;
		public DateTime hm;
		public DateTime hn;
		public byte[] ho;
		public byte[] hp;
		public string hq;
		public byte[] hr;
	}
	public class IOSThreadRecord : BaseThreadRecord
	{
		public string I;
		public bool hs;
		public string Z;
		public string AB;
		public string BB;
		public string CB;
		public string DB;
		public List<int> ht = new List<int>();
	}
}
