/*
 * Writes a track's rows into several SQLite stores through the shared connections mo, mp and mq,
 * and rebuilds an OLG track from a query result row. OB registers where the file lives: it reuses
 * or creates a location-kind row on mo, lets PB reuse or create the base-location row on mp, then
 * writes the location row on mp. QB first lets SB pick a series order, then writes the item rows
 * on mo and mq, and RB sets the kind flag columns. TB and UB place a new track among sorted names
 * and shift later title orders by 100. TB keeps the cached list mi in step with the database, and
 * yi reads back the flag columns that RB writes.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading;
namespace A;
internal partial class WOG : VMG, HMG, IDisposable {
	private partial class JOG {
		public List<TOG>? BB { get; }

		private void OB(OLG track) {
			// The flag passed to QLG.I is true only when the second count is non-zero and the
			// first is zero; any other combination clears it.
			var extensionFlag = true;
			var firstCount = XOG.I(mo, MOG.JG, MRG.I(19367), true);
			var secondCount = XOG.I(mo, MOG.I, MRG.I(19367), true);
			if (secondCount == 0 || firstCount != 0) {
				extensionFlag = false;
			}
			var kindName = QLG.I(Path.GetExtension(track.LB), extensionFlag);
			// Reuses a location-kind row only when the lookup on mo returns exactly one match;
			// zero or several matches lead to a new row.
			SOG? locationKind = BB(kindName, true);
			if (locationKind != null) {
				track.LocationKindId = locationKind.I;
			} else {
				// The new id is one above the value yo reads from mo, so it follows the highest id
				// currently stored there.
				track.LocationKindId = yo(true) + 1;
				SQLiteParameter[] parameters = {
					new SQLiteParameter(MRG.I(19541), (object)track.LocationKindId),
					new SQLiteParameter(MRG.I(20773), (object)kindName)
				};
				XOG.I(mo, MOG.TG, parameters, false);
			}
			// PB must run before the location row is built, because the format values below read
			// track.BaseLocationId, which PB sets.
			PB(track);
			var format = MOG.UG;
			object[] values = [
				track.TB, track.BaseLocationId, track.Location?.Replace("'", "''"), track.MB,
				track.LocationKindId, (long)YNK.HB(track.RB), track.FK
			];
			var sql = string.Format(format, values);
			XOG.I(mp, sql, false);
		}

		private void PB(OLG track) {
			// The kind name is ignored on this path: the mp query takes no parameter, so any
			// single row it returns is taken as the base location.
			SOG? baseLocation = BB(string.Empty, false);
			if (baseLocation != null) {
				track.BaseLocationId = baseLocation.I;
				return;
			}
			// Unlike OB's new location kind, the new base-location id is the value yo returns,
			// with no +1 added.
			var baseLocationId = yo(false);
			var basePath = MRG.I(21938);
			track.BaseLocationId = baseLocationId;
			var sql = string.Format(MOG.SG, baseLocationId, (object)basePath);
			XOG.I(mp, sql, false);
		}

		/// <summary>
		/// Returns a row only when the query yields exactly one row; a null result, no rows or
		/// several rows all give null. The id and name come from the two requested columns, and the
		/// name column differs between the mo and mp branches.
		/// </summary>
		private SOG? BB(string? kindName, bool fromMediaDatabase) {
			ZKK? connection;
			string query;
			if (fromMediaDatabase) {
				SQLiteParameter[] parameters = [
					new SQLiteParameter(MRG.I(20773), (object?)kindName)
				];
				connection = mo;
				query = MOG.NG;
				var columns = new string[2] { MRG.I(21747), MRG.I(20262) };
				List<Dictionary<string, object?>>? rows = XOG.I(connection, query, parameters, columns);
				if (rows != null && rows.Count == 1) {
					var id = Convert.ToInt32(rows[0][MRG.I(21747)]);
					var name = rows[0][MRG.I(20262)]!.ToString();
					return new SOG(id, name);
				}
			} else {
				connection = mp;
				query = MOG.QG;
				var columns = new string[2]
				{ MRG.I(21747), MRG.I(21975) };
				List<Dictionary<string, object?>>? rows = XOG.I(connection, query, columns);
				if (rows != null && rows.Count == 1) {
					var id = Convert.ToInt32(rows[0][MRG.I(21747)]);
					var name = rows[0][MRG.I(21975)]!.ToString();
					return new SOG(id, name);
				}
			}

			return null;
		}

		/// <summary>
		/// Reads one integer column from mo or mp with a different query for each; OB adds 1 to the
		/// mo value before using it as a new id.
		/// </summary>
		private int yo(bool fromMediaDatabase) {
			int maxId;
			if (fromMediaDatabase) {
				maxId = XOG.I(mo, MOG.OG, MRG.I(21984), true);
			} else {
				maxId = XOG.I(mp, MOG.RG, MRG.I(21984), true);
			}

			return maxId;
		}

		private void QB(OLG track) {
			// SB must run first, because parameter 33 below takes the SeriesNameOrder that SB
			// sets.
			SB(track);
			var parameters = new SQLiteParameter[40];
			parameters[0] = new SQLiteParameter(MRG.I(19571), (object)track.TB);
			parameters[1] = new SQLiteParameter(MRG.I(20773), (object)(int)track.NHB);
			// A negative converted time is replaced with the current time, so the stored added
			// time is never negative. The same fallback is used for the modified time further
			// down.
			var addedTime = (long)YNK.HB(track.SB);
			if (addedTime < 0L) {
				addedTime = (long)YNK.HB(DateTime.Now);
			}
			parameters[2] = new SQLiteParameter(MRG.I(21995), (object)addedTime);
			parameters[3] = new SQLiteParameter(MRG.I(22022), (object)track.WM);
			// Kinds AB and FB give 0 and every other kind gives 1; the same value fills two
			// parameters.
			int flag = (track.RM == PMG.AB || track.RM == PMG.FB) ? 0 : 1;
			parameters[4] = new SQLiteParameter(MRG.I(22033), (object)flag);
			parameters[5] = new SQLiteParameter(MRG.I(22056), (object)flag);
			parameters[6] = new SQLiteParameter(MRG.I(22087), (object)track.PHB);
			parameters[7] = new SQLiteParameter(MRG.I(22116), (object)((OMG)track).QHB);
			parameters[8] = new SQLiteParameter(MRG.I(22137), (object)track.PM);
			parameters[9] = new SQLiteParameter(MRG.I(22154), (object)track.YCB);
			parameters[10] = new SQLiteParameter(MRG.I(22179), (object)track.ZCB);
			parameters[11] = new SQLiteParameter(MRG.I(22202), (object)track.EDB);
			parameters[12] = new SQLiteParameter(MRG.I(22225), (object)track.FDB);
			parameters[13] = new SQLiteParameter(MRG.I(22246), (object)track.GenreId);
			parameters[14] = new SQLiteParameter(MRG.I(22263), (object)track.AlbumId);
			parameters[15] = new SQLiteParameter(MRG.I(22280), (object)track.AlbumArtistId);
			parameters[16] = new SQLiteParameter(MRG.I(22299), (object)track.ComposerId);
			// From here on, a null or empty text field is replaced by BUG.I, so these columns
			// never receive an empty or null value from the track.
			parameters[17] = new SQLiteParameter(MRG.I(19354),
				!string.IsNullOrEmpty(track.BE) ? track.BE : BUG.I);
			parameters[18] = new SQLiteParameter(MRG.I(22322),
				!string.IsNullOrEmpty(track.SM) ? track.SM : BUG.I);
			parameters[19] = new SQLiteParameter(MRG.I(22337),
				!string.IsNullOrEmpty(track.TM) ? track.TM : BUG.I);
			parameters[20] = new SQLiteParameter(MRG.I(22350),
				!string.IsNullOrEmpty(track.BDB) ? track.BDB : BUG.I);
			parameters[21] = new SQLiteParameter(MRG.I(22375),
				!string.IsNullOrEmpty(track.CDB) ? track.CDB : BUG.I);
			parameters[22] = new SQLiteParameter(MRG.I(22394),
				!string.IsNullOrEmpty(track.SortName) ? track.SortName : BUG.I);
			parameters[23] = new SQLiteParameter(MRG.I(22415),
				!string.IsNullOrEmpty(track.OHB) ? track.OHB : BUG.I);
			parameters[24] = new SQLiteParameter(MRG.I(22438),
				!string.IsNullOrEmpty(track.PHB) ? track.PHB : BUG.I);
			parameters[25] = new SQLiteParameter(MRG.I(22459),
				!string.IsNullOrEmpty(((NMG)track).NHB) ? ((NMG)track).NHB : BUG.I);
			parameters[26] = new SQLiteParameter(MRG.I(22492),
				!string.IsNullOrEmpty(((NMG)track).QHB) ? ((NMG)track).QHB : BUG.I);
			parameters[27] = new SQLiteParameter(MRG.I(22519), (object)track.TitleOrder);
			parameters[28] = new SQLiteParameter(MRG.I(22542), (object)track.TrackArtistOrder);
			parameters[29] = new SQLiteParameter(MRG.I(22567), (object)track.AlbumOrder);
			parameters[30] = new SQLiteParameter(MRG.I(22590), (object)track.GenreOrder);
			parameters[31] = new SQLiteParameter(MRG.I(22613), (object)track.ComposerOrder);
			parameters[32] = new SQLiteParameter(MRG.I(22642), (object)track.AlbumArtistOrder);
			parameters[33] = new SQLiteParameter(MRG.I(22677), (object)track.SeriesNameOrder);
			var nameValue = !string.IsNullOrEmpty(((SMG)track).NHB) ? ((SMG)track).NHB : BUG.I;

			parameters[34] = new SQLiteParameter(MRG.I(22702), (object)nameValue);
			parameters[35] = new SQLiteParameter(MRG.I(22719),
				!string.IsNullOrEmpty(track.Grouping)
					? track.Grouping
					: BUG.I);
			parameters[36] = new SQLiteParameter(MRG.I(22738), !string.IsNullOrEmpty(track.CT) ? track.CT : BUG.I);
			parameters[37] = new SQLiteParameter(MRG.I(22763), (object)track.TrackArtistId);
			parameters[38] = new SQLiteParameter(MRG.I(22792), (object)track.PhysicalOrder);
			var modifiedTime = (long)YNK.HB(track.PCB);
			if (modifiedTime < 0L) {
				modifiedTime = (long)YNK.HB(DateTime.Now);
			}
			parameters[39] = new SQLiteParameter(MRG.I(22821), (object)modifiedTime);

			var format = MOG.WG;
			object[] values = [
				track.TB, track.RHB, track.XCB, track.VCB,
				track.NHB, 0, 0, 0
			];
			var itemSql = string.Format(format, values);
			var secondarySql = string.Format(MOG.XG, (object)track.TB);
			// Runs in this order: the parameterised insert on mo, the formatted item statement on
			// mo, and then the statement on mq, each keyed by track.TB.
			XOG.I(mo, MOG.VG, parameters, false);
			XOG.I(mo, itemSql, false);
			XOG.I(mq, secondarySql, false);
			// The artist row is written only for tracks whose PB is QMG.AB. yi sets PB to QMG.BB
			// for kinds EB and FB and for movies. Kind GB takes its name from SM and its extra
			// value from OHB; every other kind uses BE and BUG.I.
			if (track.PB == QMG.AB) {
				var artistParameters = new List<SQLiteParameter> { new SQLiteParameter(MRG.I(19541), (object)track.TB) };
				artistParameters.Add(new SQLiteParameter(MRG.I(20271),
					(object?)(track.RM == PMG.GB ? track.SM : track.BE)));
				artistParameters.Add(new SQLiteParameter(MRG.I(22848), track.RM == PMG.GB ? track.OHB : BUG.I));
				XOG.I(mo, MOG.YG, artistParameters.ToArray(), false);
			}

			// The extra statement keyed on PCB runs only for kinds CB and EB; the time statement
			// after it runs for every track.
			if (track.RM == PMG.CB || track.RM == PMG.EB) {
				var kindSql = string.Format(MOG.ZG, track.TB, (long)YNK.HB(track.PCB));
				XOG.I(mo, kindSql, false);
			}

			var timeSql = string.Format(MOG.AH, track.TB, (long)YNK.HB(track.ADB), (long)YNK.HB(track.PCB));
			XOG.I(mo, timeSql, false);
			// RB runs last and updates the flag columns of the rows written above.
			RB(track);
		}

		/// <summary>
		/// Picks flag column names from track.NHB. RB writes the same column keys that yi reads to
		/// rebuild the kind: 22978, 22909, 22949 and the movie column 22932.
		/// </summary>
		private void RB(OLG track) {
			var list = new List<string>();
			switch (track.NHB) {
				case RLG.DB:
					list.Add(MRG.I(22867));
					break;
				case RLG.Z:
					list.Add(MRG.I(22894));
					break;
				case RLG.HB:
					list.Add(MRG.I(22909));
					break;
				case RLG.IB:
					list.Add(MRG.I(22909));
					list.Add(MRG.I(22932));
					break;
				case RLG.BB:
					list.Add(MRG.I(22978));
					break;
				case RLG.CB:
					list.Add(MRG.I(22978));
					list.Add(MRG.I(22932));
					break;
				// A kind not listed here adds no columns, and RB then runs no statement.
				case RLG.AB:
					list.Add(MRG.I(22932));
					break;
				case RLG.EB:
					list.Add(MRG.I(22949));
					break;
				case RLG.FB:
					list.Add(MRG.I(22999));
					break;
			}

			var text = MRG.I(23020);
			// Every column except the last is joined with one separator and the last with another.
			// For RLG.IB, 22909 gets the 23064 separator and 22932 gets the 23053 one.
			for (var i = 0; i < list.Count; i++) {
				text = i != list.Count - 1
					? ZRG.I(text, list[i], MRG.I(23064))
					: ZRG.I(text, list[i], MRG.I(23053));
			}

			if (list.Count != 0) {
				text = ORG.I(text, string.Format(MRG.I(20711), track.TB));
				XOG.I(mo, text, false);
			}
		}

		private void SB(OLG track) {
			// The four scalars are read before any branch is chosen. seriesOrder uses column
			// 23077, and the other three read column 23100 with different queries.
			var seriesOrder = XOG.I(mo, MOG.BH, MRG.I(23077), true);
			var groupOrder = XOG.I(mo, MOG.CH, MRG.I(23100), true);
			var maxGroupOrder = XOG.I(mo, MOG.FH, MRG.I(23100), true);
			var lastGroupOrder = XOG.I(mo, MOG.DH, MRG.I(23100), true);
			if (track.RM == PMG.CB || track.RM == PMG.GB) {
				if (!string.IsNullOrEmpty(track.Grouping) || track.RM == PMG.GB) {
					if (track.RM != PMG.GB) {
						List<SQLiteParameter> list =
						[
							new SQLiteParameter(MRG.I(23129), (object?)track.GenreId),
							new SQLiteParameter(MRG.I(23138), (object?)track.Grouping),
							new SQLiteParameter(MRG.I(23151), (object?)track.AlbumId)
						];
						// For kind CB with a grouping, an existing order for the same genre,
						// grouping and album is reused. Otherwise the track takes maxGroupOrder +
						// 100, and the HH statement runs with maxGroupOrder. For example,
						// maxGroupOrder 300 gives order 400.
						var existingOrder = XOG.I(mo, MOG.EH, list.ToArray(), MRG.I(23077), true);
						if (existingOrder != 0) {
							track.SeriesNameOrder = existingOrder;
						} else {
							track.SeriesNameOrder = maxGroupOrder + 100;
							var sql = string.Format(MOG.HH, maxGroupOrder);
							XOG.I(mo, sql, true);
						}
					} else {
						// For kind GB, a zero current order falls back to seriesOrder − 100, or to
						// 0 when seriesOrder is also 0. For example, seriesOrder 500 gives
						// currentOrder 400, then order 500, and HH runs with 400.
						var currentOrder = XOG.I(mo, MOG.GH, string.Empty, true);
						if (currentOrder == 0) {
							currentOrder = ((seriesOrder == 0) ? 0 : (seriesOrder - 100));
						}

						track.SeriesNameOrder = currentOrder + 100;
						var sql = string.Format(MOG.HH, currentOrder);
						XOG.I(mo, sql, true);
					}
				} else if (groupOrder != 0) {
					track.SeriesNameOrder = groupOrder;
				} else if (seriesOrder != 0) {
					track.SeriesNameOrder = seriesOrder;
				} else if (maxGroupOrder != 0) {
					track.SeriesNameOrder = maxGroupOrder + 100;
				} else {
					track.SeriesNameOrder = 100L;
				}
			} else if (seriesOrder != 0) {
				track.SeriesNameOrder = seriesOrder;
			} else if (lastGroupOrder != 0) {
				if (groupOrder == 0) {
					track.SeriesNameOrder = lastGroupOrder + 100;
				} else {
					track.SeriesNameOrder = groupOrder + 100;
				}
			} else {
				track.SeriesNameOrder = 100L;
			}
		}

		private void TB(OLG track) {
			var state = new COG();
			state.ve = track;
			// An empty cache is reloaded from the database with PMG.Z, and its size and last sort
			// name are logged. mi must already be non-null, because it is dereferenced here.
			if (mi!.Count <= 0) {
				VPK.I(MRG.I(23160), UPK.Info);
				mi = BB(PMG.Z);
				var text = string.Format(MRG.I(23241), (object)mi.Count);
				if (mi.Count > 0) {
					text = string.Format(MRG.I(23360), mi.Count, (object)mi[mi.Count - 1].SortName);
				}

				VPK.I(text, UPK.Info);
			}

			// The converter delegate is created once and cached in nn for later calls.
			nn ??= xz;

			var list = mi.ConvertAll(nn);
			list.Add(state.ve);
			list.Sort(new QNG());
			// index is the track's position in the sorted list, which includes the track. Reading
			// mi[index - 1] relies on mi keeping the same sort order, so that it names the item
			// just before the track.
			var index = list.FindIndex(state.I);
			if (index != -1) {
				var previousName = string.Empty;

				var previousOrder = 0L;
				if (index > 0) {
					// For example, a previous TitleOrder of 700 gives mk 800. A previous order of
					// 0 or less, or index 0, gives (index + 1) * 100 instead.
					mk = mi[index - 1].TitleOrder <= 0
						? (index + 1) * 100
						: mi[index - 1].TitleOrder + 100;
					previousName = mi[index - 1].SortName;
					previousOrder = mi[index - 1].TitleOrder;
				} else {
					mk = (index + 1) * 100;
				}

				VPK.I(string.Format(MRG.I(23524), state.ve.SortName, mk, index, previousName, previousOrder, mi.Count), UPK.Info);
				var sql = string.Format(MOG.IH, mk);
				XOG.I(mo, sql, true);
				state.ve.TitleOrder = mk;
				// FB runs before the Insert, so only the items already cached with order mk or
				// above move up by 100; the new track keeps mk.
				FB(mk);
				mi.Insert(index, state.ve);
				return;
			}

			VPK.I(MRG.I(23768), UPK.Error);
		}

		/// <summary>
		/// Adds 100 to every cached item whose TitleOrder is at least fromOrder. A null or empty
		/// cache is left as it is.
		/// </summary>
		private void FB(long fromOrder) {
			if (mi == null || mi.Count <= 0) {
				return;
			}

			foreach (var item in mi) {
				if (item.TitleOrder >= fromOrder) {
					item.TitleOrder += 100L;
				}
			}
		}

		private void UB(OLG track) {
			var state = new DOG();
			state.vf = track;
			// UB does not use the mi cache: it builds a fresh list of OLG items from the sort
			// names on mo, so the new order comes only from the track's sorted position.
			var names = XOG.I(mo, MRG.I(23803), MRG.I(19477));
			var list = new List<OLG>();
			foreach (var name in names) {
				var item = new OLG { SortName = name.ToString() };
				list.Add(item);
			}

			no ??= ya;

			var sorted = list.ConvertAll(no);
			sorted.Add(state.vf);
			sorted.Sort(new QNG());
			var index = sorted.FindIndex(state.I);

			// For example, index 2 gives a TitleOrder of 300. A track that is not found in the
			// sorted list throws ArgumentException, and no statement runs.
			state.vf.TitleOrder = index != -1 ? (index + 1) * 100 : throw new ArgumentException(MRG.I(23900));

			var sql = string.Format(MOG.IH, state.vf.TitleOrder);
			XOG.I(mo, sql, true);
		}

		private bool ym() {
			// When all three connections are null, ym polls nk every 200 ms for at most 300 tries,
			// about 60 seconds, and returns nk's last value.
			if (mo == null && mp == null && mq == null) {
				var attempts = 0;
				if (nk) {
					return true;
				}

				while (!nk) {
					Thread.Sleep(200);
					attempts++;
					if (attempts == 300) {
						break;
					}
				}

				return nk;
			}

			// When any connection is set, the result is true only if mo and mp are non-null and mq
			// differs from GUG.I.
			return mo != null && mp != null && mq != GUG.I;
		}

		/// <summary>
		/// Single kinds DB, AB, BB and GB fill kindQuery with a fixed number. EB, FB and CB add
		/// their own text to baseQuery. Z and the two listed flag combinations share one suffix,
		/// and any other value is logged and throws ArgumentException.
		/// </summary>
		private string BB(PMG kind, string baseQuery, string kindQuery, string extraQuery) {
			switch (kind) {
				case PMG.DB:
					return string.Format(kindQuery, (object)8);
				case PMG.AB:
					return string.Format(kindQuery, (object)1);
				case PMG.BB:
					return string.Format(kindQuery, (object)2);
				case PMG.GB:
					return string.Format(kindQuery, (object)64);
				case PMG.EB:
					return ORG.I(baseQuery, MRG.I(23956));
				case PMG.FB:
					return ORG.I(baseQuery, MRG.I(24001));
				case PMG.CB:
					return ORG.I(baseQuery, MRG.I(24052));
				case PMG.Z:
				case PMG.AB | PMG.CB | PMG.DB | PMG.EB | PMG.FB:
				case PMG.AB | PMG.BB | PMG.CB | PMG.DB | PMG.EB | PMG.FB | PMG.GB:
					return ORG.I(baseQuery, MRG.I(23911));
				default:
					VPK.I(ASG.I(MRG.I(24095), (object)kind), UPK.Error);
					throw new ArgumentException(ASG.I(MRG.I(24138), (object)kind));
			}
		}

		private OLG? yi(Dictionary<string, object?> row) {
			try {
				var track = new OLG();
				track.TB = Convert.ToInt64(row[MRG.I(14650)]);
				// EUG.I returns non-null when a column holds no usable value. Missing id and order
				// columns become -1.
				if (EUG.I(row[MRG.I(24193)]) != null) {
					track.AlbumArtistId = -1L;
				} else {
					track.AlbumArtistId = Convert.ToInt64(row[MRG.I(24193)]);
				}

				if (EUG.I(row[MRG.I(24220)]) != null) {
					track.AlbumId = -1L;
				} else {
					track.AlbumId = Convert.ToInt64(row[MRG.I(24220)]);
				}

				if (EUG.I(row[MRG.I(24235)]) != null) {
					track.ComposerId = -1;
				} else {
					track.ComposerId = Convert.ToInt32(row[MRG.I(24235)]);
				}

				if (EUG.I(row[MRG.I(24256)]) != null) {
					track.GenreId = -1;
				} else {
					track.GenreId = Convert.ToInt32(row[MRG.I(24256)]);
				}

				if (EUG.I(row[MRG.I(21385)]) != null) {
					track.TrackArtistId = -1;
				} else {
					track.TrackArtistId = Convert.ToInt32(row[MRG.I(21385)]);
				}

				if (EUG.I(row[MRG.I(24271)]) != null) {
					track.AlbumArtistOrder = -1;
				} else {
					track.AlbumArtistOrder = Convert.ToInt32(row[MRG.I(24271)]);
				}

				if (EUG.I(row[MRG.I(24308)]) != null) {
					track.AlbumOrder = -1;
				} else {
					track.AlbumOrder = Convert.ToInt32(row[MRG.I(24308)]);
				}

				if (EUG.I(row[MRG.I(21402)]) != null) {
					track.TrackArtistOrder = -1;
				} else {
					track.TrackArtistOrder = Convert.ToInt32(row[MRG.I(21402)]);
				}

				if (EUG.I(row[MRG.I(24331)]) != null) {
					track.ComposerOrder = -1;
				} else {
					track.ComposerOrder = Convert.ToInt32(row[MRG.I(24331)]);
				}

				if (EUG.I(row[MRG.I(24360)]) != null) {
					track.SeriesNameOrder = -1;
				} else {
					track.SeriesNameOrder = Convert.ToInt32(row[MRG.I(24360)]);
				}

				if (EUG.I(row[MRG.I(24395)]) != null) {
					track.PhysicalOrder = -1;
				} else {
					track.PhysicalOrder = Convert.ToInt32(row[MRG.I(24395)]);
				}

				// UM is filled only when the reference column has a value; otherwise it is empty.
				var referenceValue = (EUG.I(row[MRG.I(24422)]) != null) ? uint.MaxValue : Convert.ToInt64(row[MRG.I(24422)]);
				track.UM = (referenceValue != uint.MaxValue) ? row[MRG.I(21752)]!.ToString() : string.Empty;
				if (EUG.I(row[MRG.I(24451)]) != null) {
					track.GenreOrder = -1;
				} else {
					// A GenreOrder that fails to convert is skipped, so the field keeps its
					// earlier value.
					try {
						track.GenreOrder = Convert.ToInt32(row[MRG.I(24451)]);
					} catch {
						// ignored
					}
				}

				if (EUG.I(row[MRG.I(19548)]) != null) {
					track.TitleOrder = -1L;
				} else {
					track.TitleOrder = Convert.ToInt32(row[MRG.I(19548)]);
				}

				track.TM = (EUG.I(row[MRG.I(24486)]) == null) ? row[MRG.I(24486)]!.ToString() : string.Empty;
				var firstKindFlag = Convert.ToInt32(row[MRG.I(22978)]);
				var secondKindFlag = Convert.ToInt32(row[MRG.I(22909)]);
				var thirdKindFlag = Convert.ToInt32(row[MRG.I(22949)]);
				track.IsMovie = Convert.ToInt32(row[MRG.I(22932)]) == 1;
				var kindValue = Convert.ToInt32(row[MRG.I(20262)]);
				track.QCB = kindValue;
				// kindValue 8 comes before the flags. The first, second and third flags are then
				// checked in that order, with the movie flag choosing the CB or IB variant. If no
				// flag is set, kindValue is cast to RLG directly.
				if (kindValue == 8) {
					track.NHB = RLG.DB;
				} else if (firstKindFlag == 1) {
					track.NHB = track.IsMovie ? RLG.CB : RLG.BB;
				} else if (secondKindFlag == 1) {
					track.NHB = track.IsMovie ? RLG.IB : RLG.HB;
				} else if (thirdKindFlag == 1) {
					track.NHB = RLG.EB;
				} else {
					track.NHB = (RLG)kindValue;
				}

				// RM is derived from the NHB kind just set, so the kind must be decided before
				// this line.
				track.RM = BB(track.NHB);
				track.BDB = (EUG.I(row[MRG.I(24497)]) == null) ? row[MRG.I(24497)]!.ToString() : string.Empty;
				track.SM = (EUG.I(row[MRG.I(24522)]) == null) ? row[MRG.I(24522)]!.ToString() : string.Empty;
				((OMG)track).QHB = Convert.ToInt32(row[MRG.I(21427)]);
				if (EUG.I(row[MRG.I(24535)]) == null) {
					track.XCB = Convert.ToInt32(row[MRG.I(24535)]);
				}

				((SMG)track).NHB =
					EUG.I(row[MRG.I(24550)]) == null
						? row[MRG.I(24550)]!.ToString()
						: string.Empty;
				track.CDB = (EUG.I(row[MRG.I(24565)]) == null) ? row[MRG.I(24565)]!
					.ToString() : string.Empty;
				track.CT =
					EUG.I(row[MRG.I(24582)]) == null
						? row[MRG.I(24582)]!.ToString()
						: string.Empty;
				track.FDB = Convert.ToInt32(row[MRG.I(24605)]);
				track.EDB = Convert.ToInt32(row[MRG.I(24624)]);
				track.PM = Convert.ToDouble(row[MRG.I(24645)]);
				track.BE = (EUG.I(row[MRG.I(24662)]) == null) ? row[MRG.I(24662)]!
					.ToString() : string.Empty;
				track.Grouping = (EUG.I(row[MRG.I(24673)]) == null) ? row[MRG.I(24673)]!
					.ToString() : string.Empty;
				track.RDB.Add(RRF.DB, track.Grouping);
				track.GeniusId = EUG.I(row[MRG.I(24690)]) != null
					? 0L
					: Convert.ToInt64(row[MRG.I(24690)]);
				// PB decides later whether QB writes an artist row: QMG.BB for kinds EB and FB and
				// for movies, QMG.AB for everything else.
				track.PB = ((track.NHB == RLG.EB || track.NHB == RLG.FB || track.IsMovie) ? QMG.BB : QMG.AB);
				var addedValue = EUG.I(row[MRG.I(24707)]) != null
					? 0L
					: Convert.ToInt64(row[MRG.I(24707)]);
				// A stored time of 0 or a missing one becomes DateTime.MinValue. RB copies the
				// added time.
				track.SB = addedValue == 0L ? DateTime.MinValue : YNK.CB(addedValue);
				track.RB = track.SB;
				var modifiedValue = EUG.I(row[MRG.I(24732)]) != null
					? 0L
					: Convert.ToInt64(row[MRG.I(24732)]);
				track.PCB = modifiedValue == 0L ? DateTime.MinValue : YNK.CB(modifiedValue);
				if (EUG.I(row[MRG.I(24757)]) == null) {
					track.VCB = Convert.ToInt32(row[MRG.I(24757)]);
				}

				track.YCB = Convert.ToInt32(row[MRG.I(24778)]);
				track.ZCB = Convert.ToInt32(row[MRG.I(24801)]);
				track.WM = Convert.ToInt32(row[MRG.I(24822)]);
				track.SortName =
					EUG.I(row[MRG.I(19477)]) != null
						? string.Empty
						: row[MRG.I(19477)]!.ToString();
				track.OHB =
					EUG.I(row[MRG.I(24831)]) != null
						? string.Empty
						: row[MRG.I(24831)]!.ToString();
				track.PHB =
					EUG.I(row[MRG.I(24854)]) != null
						? string.Empty
						: row[MRG.I(24854)]!.ToString();
				((NMG)track).NHB =
					EUG.I(row[MRG.I(24875)]) != null
						? string.Empty
						: row[MRG.I(24875)]!.ToString();
				((NMG)track).QHB =
					EUG.I(row[MRG.I(24910)]) != null
						? string.Empty
						: row[MRG.I(24910)]!.ToString();
				track.RDB.Add(RRF.HB, EUG.I(row[MRG.I(24937)]) != null
					? string.Empty
					: row[MRG.I(24937)]!.ToString());
				track.JDB = EUG.I(row[MRG.I(24956)]) != null
					? 0
					: Convert.ToInt32(row[MRG.I(24956)]);
				track.DDB = (EUG.I(row[MRG.I(24987)]) == null
					? Convert.ToInt32(row[MRG.I(24987)])
					: 0) == 1;
				// A missing linked id stores an empty entry. Otherwise the linked value is read
				// with a separate query on mo.
				var linkedId = (EUG.I(row[MRG.I(25016)]) == null) ? Convert.ToInt32(row[MRG.I(25016)]) : (-1);
				if (linkedId == -1) {
					track.RDB.Add(RRF.IB, string.Empty);
				} else {
					var value = Convert.ToString(mo!.I(string.Format(MOG.IB, linkedId)));
					track.RDB.Add(RRF.IB, value);
				}

				track.WCB = (EUG.I(row[MRG.I(25039)]) == null) ? Convert.ToInt32(row[MRG.I(25039)]) : 0;
				// VB runs on the filled track before it is returned. Any exception raised while
				// mapping is rethrown to the caller.
				VB(track);
				return track;
			} catch (Exception ex) {
				throw ex;
			}
		}
	}
}
