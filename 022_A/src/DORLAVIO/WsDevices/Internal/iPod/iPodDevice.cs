/*
 * Reads and edits the tracks of a media library that keeps data in two forms: rows changed by SQL
 * run against mo, mp and mq, and per-track plist XML files whose paths start at ml and are reached
 * through calls on mr. Every public edit first loads the track with GetTrack. A null or read-only
 * track fails the TrackUpdateRequest. An indirect track is changed with SQL and sets
 * isDataBaseChanged to true, while any other track has its plist file changed or deleted and
 * leaves the flag false. Edits that get past their checks append an iPodDbAction to ActionList.
 * The private helpers remove a track's rows and then prune the playlist items, albums, album
 * artists, artists and composers that no longer have tracks, shifting ordered rows down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Xml;
using WUL.Utilities;
using DORLAVIO.WsDevices;
using DORLAVIO.WsDevices.DeviceLibrary.PeriPherals.Apple.iOS.iPod;
using DORLAVIO.WsDevices.Internal.iPod;
using WUL.AlraRio.Internal;
using WUL.AlraRio.Metadata;
namespace DORLAVIO.WsDevices.Internal.iPod
{
	internal partial class iPodDevice
	{
		private partial class iPodDbImp
		{
			/// <summary>
			/// Each edit method adds one iPodDbAction wrapping its request here once the track has
			/// passed the null and read-only checks and, for plist edits, the plist has been
			/// loaded. Requests marked failed before that point add nothing.
			/// </summary>
			public List<iPodDbAction> ActionList
			{
				get;
			}

			/// <summary>
			/// SetMetaDataDocument adds a track id here whenever it rewrites that track's plist,
			/// and never adds the same id twice. Despite the name, these ids come from the branch
			/// taken for tracks that are not indirect.
			/// </summary>
			public List<long> IndirectList
			{
				get;
			}

			/// <summary>
			/// Starts from GetAllTracks(false) and then adds each track from GetNewTracks only if
			/// IsSameTrack finds no match already in the result. The match runs against the growing
			/// list, so duplicates among the new tracks collapse as well. Example: all tracks A and
			/// B, plus new tracks B2 and C where B2 matches B, gives A, B, C.
			/// </summary>
			public List<iPodTrack> GetTracks()
			{
				List<iPodTrack> r = new List<iPodTrack>();
				r.AddRange((IEnumerable<iPodTrack>)GetAllTracks(false));
				List<iPodTrack> inputTrackList = GetNewTracks();
				foreach (iPodTrack track in inputTrackList)
				{
					// The matcher holds the candidate so that its IsSameTrack method can act as
					// the Predicate for List.Find.
					TrackMatcher canTrack = new TrackMatcher();
					canTrack.track = track;
					iPodTrack result = r.Find(new Predicate<iPodTrack>(canTrack.IsSameTrack));
					if (result == null)
						r.Add(canTrack.track);
				}
				return r;
			}

			/// <summary>
			/// Looks in the database first and only falls back to the track's plist file. Exactly
			/// one row is parsed with ParseToEntry. With zero or several rows, the file is read
			/// when it exists. When neither source has the track, the ArgumentException below is
			/// caught together with any other failure, its message is logged under
			/// LogCategory.Database, and null is returned.
			/// </summary>
			public iPodTrack GetTrack(long trackId)
			{
				try {
					string sql = string.Format(SqlStatements.SelectTrackByIdSql, trackId);
					List<Dictionary<string, object>> records = QueryTrackRecords(sql);
					// The key is the id in uppercase hexadecimal placed into a format string; for
					// example, trackId 255 gives "ff" from Convert.ToString and then "FF". The
					// same key and path are rebuilt the same way in every method here that touches
					// a plist.
					string trackKeyString = string.Format(StringTable.Get(17995), Convert.ToString(trackId, 16).ToUpper());
					string trackMetadataFilePath = Path.Combine(ml, trackKeyString + StringTable.Get(18020));
					// Requires a count of exactly one. Two matching rows are not parsed, so the
					// lookup falls through to the file check.
					if (records != null && records.Count == 1)
						return ParseToEntry(records[0]);
					if (mr.FileExists(trackMetadataFilePath)) {
						FileInfo sourceFile = new FileInfo(trackMetadataFilePath);
						return GetTrackMetadata(sourceFile);
					}
					// Thrown only so that the catch below logs the message; callers see null, not
					// an exception.
					throw new ArgumentException(StringTable.Get(20234) + trackId + StringTable.Get(20249));
				} catch (Exception e) {
					LogRecorder.Record(e.Message, LogCategory.Database);
				}
				return null;
			}

			/// <summary>
			/// Returns the playlists holding the track, keeping only those for which the category
			/// count query returns a nonzero count. Indirect tracks take their candidate ids from
			/// SQL, and other tracks take them from an array in their plist. Ids keep the order of
			/// their source.
			/// </summary>
			public List<long> GetTrackPlaylistIds(long trackId, iPodMediaCategory category)
			{
				// GetTrack returns null for an unknown id, which yields an empty list.
				iPodTrack track = GetTrack(trackId);
				List<long> playlistIds = new List<long>();
				if (track == null)
					return playlistIds;
				// The category filter is built once and appended to every count query below, so
				// each candidate id costs one count query.
				string filter = BuildCategoryFilter(category, string.Empty, SqlStatements.PrimaryCategoryFilterSql, SqlStatements.SecondaryCategoryFilterSql);
				if (track.IsIndirect) {
					string sqlGetPlaylists = string.Format(SqlStatements.SelectTrackPlaylistIdsSql, trackId);
					List<object> ids = QueryColumnValues(mo, sqlGetPlaylists, StringTable.Get(14650));
					foreach (object id in ids) {
						long playlistId = Convert.ToInt64(id);
						string sqlCount = string.Format(SqlStatements.CountPlaylistInCategorySql, playlistId) + filter;
						int count = QueryCountValue(mo, sqlCount, StringTable.Get(20262));
						// A zero count means the playlist is outside the requested category, so
						// the id is dropped.
						if (count != 0)
							playlistIds.Add(playlistId);
					}
				} else {
					string fileName = string.Format(StringTable.Get(17995), Convert.ToString(trackId, 16).ToUpper());
					// This path is built from ml as in GetTrack, so both lookups read the same
					// file.
					string filePath = Path.Combine(ml, fileName + StringTable.Get(18020));
					FileInfo file = new FileInfo(filePath);
					XmlDocument xmlDoc = new XmlDocument();
					// A null resolver keeps XmlDocument from fetching external DTDs or entities
					// while it parses.
					xmlDoc.XmlResolver = null;
					// Loads straight from the file system by path rather than through mr as
					// GetMetaDataDocument does. A missing file throws here, and this method does
					// not catch the exception.
					xmlDoc.Load(file.FullName);
					PlistDictionary metaData = new PlistDictionary(xmlDoc);
					if (metaData.ContainsKey(StringTable.Get(20182))) {
						// A missing key or an empty array leaves the result empty.
						if (((PlistArray)metaData[StringTable.Get(20182)]).Count > 0) {
							PlistArray ids = (PlistArray)metaData[StringTable.Get(20182)];
							for (int i = 0; i < ids.Count; i++) {
								long playlistId = Convert.ToInt64(ids[i]);
								string sqlCount = string.Format(SqlStatements.CountPlaylistInCategorySql, playlistId) + filter;
								int count = QueryCountValue(mo, sqlCount, StringTable.Get(20262));
								if (count != 0)
									playlistIds.Add(playlistId);
							}
						}
					}
				}
				return playlistIds;
			}

			/// <summary>
			/// Reads a single long column with SelectMasterPlaylistIdSql. DeleteTrackFromPlaylists
			/// uses the result to decide whether the extra master-order statement runs.
			/// </summary>
			private long GetMasterPlaylistId()
			{
				long playlistId = DaoHelper.GetColumnLongValue(mo, SqlStatements.SelectMasterPlaylistIdSql, StringTable.Get(14650), false);
				return playlistId;
			}

			/// <summary>
			/// An indirect track loses its rows through three statements: two against mo and one
			/// against mq. Any other track loses its plist. When that plist is under ml it is
			/// deleted with File and the id is added to ng. Otherwise mr is asked to delete a file
			/// under mn whose name is prefixed by mt, and that call's result is returned. The
			/// action is recorded in ActionList even when that result is false.
			/// </summary>
			public bool DeleteTrack(long trackId, iPodWriteAdaptor adaptor, TrackUpdateRequest request, ref bool isDataBaseChanged)
			{
				iPodTrack track = GetTrack(trackId);
				if (track == null || track.IsReadOnly) {
					request.SetFailed();
					return false;
				}
				// The removal is recorded on the adaptor before any row or file is touched.
				WriteAdaptorHelper.RecordTrackRemoval(adaptor, trackId);
				bool result = true;
				if (track.IsIndirect) {
					string sqlRemoveTrack = string.Format(SqlStatements.RemoveTrackSql, trackId);
					string sqlRemoveTrackItem = string.Format(SqlStatements.RemoveTrackItemSql, trackId);
					string sqlRemoveTrackLibrary = string.Format(SqlStatements.RemoveTrackLibrarySql, trackId);
					DaoHelper.ExecuteCommand(mo, sqlRemoveTrack, true);
					DaoHelper.ExecuteCommand(mo, sqlRemoveTrackItem, false);
					DaoHelper.ExecuteCommand(mq, sqlRemoveTrackLibrary, true);
					isDataBaseChanged = true;
				} else {
					isDataBaseChanged = false;
					string fileName = string.Format(StringTable.Get(17995), Convert.ToString(trackId, 16).ToUpper());
					string filePath = Path.Combine(ml, fileName + StringTable.Get(18020));
					// Checks with File.Exists rather than mr.FileExists, which GetTrack uses for
					// the same path.
					if (File.Exists(filePath)) {
						File.Delete(filePath);
						result = true;
						ng.Add(trackId);
					} else {
						result = mr.DeleteFile(Path.Combine(mn, mt + fileName + StringTable.Get(18020)));
					}
				}
				ActionList.Add(new iPodDbAction(request));
				return result;
			}

			/// <summary>
			/// Indirect tracks get a parameterized update of the title. Other tracks have the title
			/// key in their plist overwritten, or added when it is absent, and the plist is written
			/// back through SetMetaDataDocument.
			/// </summary>
			public bool SetTrackTitle(long trackId, iPodWriteAdaptor adaptor, string title, TrackUpdateRequest request, ref bool isDataBaseChanged)
			{
				iPodTrack track = GetTrack(trackId);
				if (track == null || track.IsReadOnly) {
					request.SetFailed();
					return false;
				}
				WriteAdaptorHelper.RecordTitleChange(adaptor, trackId, title);
				if (track.IsIndirect) {
					// The title and the id are bound as named parameters rather than formatted
					// into the statement text.
					SQLiteParameter[] parameters = new SQLiteParameter[2];
					parameters[0] = new SQLiteParameter(StringTable.Get(20271), title);
					parameters[1] = new SQLiteParameter(StringTable.Get(19541), trackId);
					DaoHelper.ExecuteCommand(mo, SqlStatements.UpdateTrackTitleSql, parameters, false);
					isDataBaseChanged = true;
				} else {
					// GetMetaDataDocument throws when the plist file is missing, so that case
					// leaves this method by exception and not through the null branch below.
					PlistDictionary metaData = GetMetaDataDocument(trackId);
					if (metaData == null) {
						request.SetFailed();
						return false;
					}
					if (metaData.ContainsKey(StringTable.Get(20111))) {
						metaData[StringTable.Get(20111)] = title;
					} else {
						metaData.AddString(StringTable.Get(20111), title);
					}
					this.SetMetaDataDocument(trackId, metaData);
					isDataBaseChanged = false;
				}
				ActionList.Add(new iPodDbAction(request));
				return true;
			}

			/// <summary>
			/// An indirect track is appended at the end of the playlist order. A plist track has
			/// the playlist id appended to its id array, and the array is created when the key is
			/// absent. The plist branch does not check for an id already in the array, so adding
			/// the same playlist twice stores the id twice.
			/// </summary>
			public bool AddTrackToPlaylist(long trackId, iPodWriteAdaptor adaptor, long playlistId, TrackUpdateRequest request, ref bool isDataBaseChanged)
			{
				iPodTrack track = GetTrack(trackId);
				if (track == null || track.IsReadOnly) {
					request.SetFailed();
					return false;
				}
				WriteAdaptorHelper.RecordPlaylistAddition(adaptor, trackId, playlistId);
				if (track.IsIndirect) {
					// The max-order query is formatted with playlistId.
					string sqlGetMaxOrder = string.Format(SqlStatements.SelectMaxPlaylistOrderSql, playlistId);
					int maxOrder = DaoHelper.GetColumnIntValue(mo, sqlGetMaxOrder, StringTable.Get(20282), true);
					// The new item takes the highest existing order plus one; for example, a
					// playlist whose maximum order is 7 receives the track at order 8.
					string sqlInsertItem = string.Format(SqlStatements.InsertPlaylistItemSql, playlistId, trackId, maxOrder + 1);
					DaoHelper.ExecuteCommand(mo, sqlInsertItem, false);
					isDataBaseChanged = true;
				} else {
					PlistDictionary metaData = GetMetaDataDocument(trackId);
					if (metaData == null) {
						request.SetFailed();
						return false;
					}
					if (metaData.ContainsKey(StringTable.Get(20182))) {
						PlistArray playlistIds = (PlistArray)metaData[StringTable.Get(20182)];
						playlistIds.Add(playlistId);
					} else {
						PlistArray playlistIds = new PlistArray();
						playlistIds.Add(playlistId);
						metaData.Add(StringTable.Get(20182), playlistIds);
					}
					this.SetMetaDataDocument(trackId, metaData);
					isDataBaseChanged = false;
				}
				ActionList.Add(new iPodDbAction(request));
				return true;
			}

			/// <summary>
			/// An indirect track has its playlist item deleted and the later items shifted down. A
			/// plist track has the id removed from its playlist array. When the plist has no such
			/// array, or the array lacks the id, the request is failed and false is returned with
			/// isDataBaseChanged already set to false.
			/// </summary>
			public bool RemoveTrackFromPlaylist(long trackId, iPodWriteAdaptor adaptor, long playlistId, TrackUpdateRequest request, ref bool isDataBaseChanged)
			{
				iPodTrack track = GetTrack(trackId);
				if (track == null || track.IsReadOnly) {
					request.SetFailed();
					return false;
				}
				WriteAdaptorHelper.RecordPlaylistRemoval(adaptor, trackId, playlistId);
				if (track.IsIndirect) {
					string sqlGetOrder = string.Format(SqlStatements.SelectPlaylistItemOrderSql, playlistId, trackId);
					// The item's order is read before the delete, because the row no longer exists
					// afterward.
					string order = Convert.ToString(mo.ExecuteScalar(sqlGetOrder));
					string sqlDeleteItem = string.Format(SqlStatements.DeletePlaylistItemSql, trackId, playlistId);
					DaoHelper.ExecuteCommand(mo, sqlDeleteItem, true);
					// An empty or null scalar means no item row was found, so no shift runs.
					// Otherwise the removed order (for example 3) is passed with the playlist id
					// to DecreasePlaylistOrderSql.
					if (!string.IsNullOrEmpty(order)) {
						int orderIndex = Convert.ToInt32(order);
						string sqlDecreaseOrder = string.Format(SqlStatements.DecreasePlaylistOrderSql, playlistId, orderIndex);
						DaoHelper.ExecuteCommand(mo, sqlDecreaseOrder, true);
					}
					isDataBaseChanged = true;
					ActionList.Add(new iPodDbAction(request));
					return true;
				}
				PlistDictionary metaData = GetMetaDataDocument(trackId);
				if (metaData == null) {
					request.SetFailed();
					return false;
				}
				isDataBaseChanged = false;
				if (metaData.ContainsKey(StringTable.Get(20182))) {
					PlistArray playlistIds = (PlistArray)metaData[StringTable.Get(20182)];
					if (playlistIds.Contains(playlistId)) {
						playlistIds.Remove(playlistId);
						// The plist is written back only when the id was actually present and
						// removed.
						this.SetMetaDataDocument(trackId, metaData);
						ActionList.Add(new iPodDbAction(request));
						return true;
					}
				}
				request.SetFailed();
				return false;
			}

			/// <summary>
			/// Reads the track's plist file through mr into a byte array sized from the stream
			/// length, decodes it as UTF-8, and parses it with external resolution turned off. A
			/// missing file raises ArgumentException carrying the path, so in practice this method
			/// never returns null.
			/// </summary>
			private PlistDictionary GetMetaDataDocument(long trackId)
			{
				string sourceFileName = string.Format(StringTable.Get(17995), Convert.ToString(trackId, 16).ToUpper());
				string sourceFilePath = Path.Combine(ml, sourceFileName + StringTable.Get(18020));
				byte[] sourceBytes = null;
				if (mr.FileExists(sourceFilePath)) {
					using (Stream sourceStream = mr.OpenFile(sourceFilePath, VfsOpenMode.Read)) {
						sourceBytes = new byte[(int)sourceStream.Length];
						int readCount = sourceStream.Read(sourceBytes, 0, sourceBytes.Length);
					}
				} else {
					throw new ArgumentException(sourceFilePath);
				}
				string xml = Encoding.UTF8.GetString(sourceBytes);
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(xml);
				PlistDictionary metaData = new PlistDictionary(xmlDoc);
				return metaData;
			}

			/// <summary>
			/// Writes the plist back to the path GetMetaDataDocument reads, so a get, modify, set
			/// round trip replaces the file through mr.CreateFile. The id goes into IndirectList
			/// first.
			/// </summary>
			private void SetMetaDataDocument(long trackId, PlistDictionary metaData)
			{
				if (!IndirectList.Contains(trackId))
					IndirectList.Add(trackId);
				XmlDocument xmlDoc = metaData.ToXmlDocument();
				// The whole document's InnerXml is encoded as UTF-8, mirroring the decoding in
				// GetMetaDataDocument.
				byte[] sourceBytes = Encoding.UTF8.GetBytes(xmlDoc.InnerXml);
				string sourceFileName = string.Format(StringTable.Get(17995), Convert.ToString(trackId, 16).ToUpper());
				string sourceFilePath = Path.Combine(ml, sourceFileName + StringTable.Get(18020));
				using (Stream sourceStream = mr.CreateFile(sourceFilePath)) {
					sourceStream.Write(sourceBytes, 0, sourceBytes.Length);
				}
			}

			/// <summary>
			/// Deletes every row for one track. The media statement is chosen by kind: Song, Movie
			/// or HomeVideo, TvShow or MusicVideo, and the four podcast, audiobook and ITunesU
			/// kinds each map to one statement. The item rows then go from mo, the entity row from
			/// mp, and the library row from mq. Title-order and series-name-order rows are removed
			/// only when no other track still refers to them.
			/// </summary>
			private void DeleteTrackRecords(iPodTrackRecord track)
			{
				string sqlDeleteItem = string.Format(SqlStatements.DeleteItemSql, track.Id);
				string sqlDeleteItemExtra = string.Format(SqlStatements.DeleteItemExtraSql, track.Id);
				string sqlDeleteItemStats = string.Format(SqlStatements.DeleteItemStatsSql, track.Id);
				string sqlDeleteItemStore = string.Format(SqlStatements.DeleteItemStoreSql, track.Id);
				string sqlDeleteItemArtwork = string.Format(SqlStatements.DeleteItemArtworkSql, track.Id);
				string sqlDeleteItemSearch = string.Format(SqlStatements.DeleteItemSearchSql, track.Id);
				string sqlDeleteItemEntity = string.Format(SqlStatements.DeleteItemEntitySql, track.Id);
				string sqlDeleteItemLibrary = string.Format(SqlStatements.DeleteItemLibrarySql, track.Id);
				string sqlDeleteMedia = string.Empty;
				if (track.Kind == iPodMediaKind.Song) {
					sqlDeleteMedia = string.Format(SqlStatements.DeleteMusicMediaSql, track.MediaKindId);
				} else if (track.Kind == iPodMediaKind.Movie || track.Kind == iPodMediaKind.HomeVideo) {
					sqlDeleteMedia = string.Format(SqlStatements.DeleteMovieMediaSql, track.MediaKindId);
				} else if (track.Kind == iPodMediaKind.TvShow || track.Kind == iPodMediaKind.MusicVideo) {
					sqlDeleteMedia = string.Format(SqlStatements.DeleteTvShowMediaSql, track.MediaKindId);
				} else if (track.Kind == iPodMediaKind.Podcast || track.Kind == iPodMediaKind.VideoPodcast || track.Kind == iPodMediaKind.Audiobook || track.Kind == iPodMediaKind.ITunesU) {
					sqlDeleteMedia = string.Format(SqlStatements.DeleteOtherMediaSql, track.MediaKindId);
				} else {
					// An unknown kind throws before any statement has run, so nothing is deleted
					// for that track.
					throw new ArgumentException(StringTable.Get(20299));
				}
				DaoHelper.ExecuteCommand(mo, sqlDeleteMedia, false);
				DaoHelper.ExecuteCommand(mo, sqlDeleteItem, false);
				DaoHelper.ExecuteCommand(mo, sqlDeleteItemExtra, true);
				DaoHelper.ExecuteCommand(mo, sqlDeleteItemStats, true);
				DaoHelper.ExecuteCommand(mo, sqlDeleteItemStore, true);
				DaoHelper.ExecuteCommand(mo, sqlDeleteItemSearch, true);
				DaoHelper.ExecuteCommand(mo, sqlDeleteItemArtwork, true);
				DaoHelper.ExecuteCommand(mp, sqlDeleteItemEntity, false);
				DaoHelper.ExecuteCommand(mq, sqlDeleteItemLibrary, true);
				// Counted after the item rows are gone, so a zero means no remaining track shares
				// this title order.
				string sqlCountTitleOrder = string.Format(SqlStatements.CountTitleOrderSql, track.TitleOrder);
				int titleOrderCount = DaoHelper.GetColumnIntValue(mo, sqlCountTitleOrder, string.Empty, true);
				if (titleOrderCount == 0)
				{
					string sqlDeleteTitleOrder = string.Format(SqlStatements.DeleteTitleOrderSql, track.TitleOrder);
					DaoHelper.ExecuteCommand(mo, sqlDeleteTitleOrder, true);
				}
				// Series name orders below 100 are never counted or deleted.
				if (track.SeriesNameOrder >= 100)
				{
					int seriesNameOrderCount = DaoHelper.GetColumnIntValue(mo, string.Format(SqlStatements.CountSeriesNameOrderSql, track.SeriesNameOrder), string.Empty, true);
					if (seriesNameOrderCount == 0)
						DaoHelper.ExecuteCommand(mo, string.Format(SqlStatements.DeleteSeriesNameOrderSql, track.SeriesNameOrder), true);
				}
			}

			/// <summary>
			/// Collects the track's playlist ids and item orders before deleting its items, then
			/// shifts each playlist's later items down. The master playlist gets one more shift
			/// through its own statement. A null order is stored as -1, and that playlist is
			/// skipped in both shift steps.
			/// </summary>
			private void DeleteTrackFromPlaylists(iPodTrackRecord track)
			{
				List<long> playlistIds = new List<long>();
				List<int> orderIndices = new List<int>();
				string sqlGetTrackItems = string.Format(SqlStatements.SelectTrackPlaylistItemsSql, track.Id);
				string[] fieldNames = new string[2];
				fieldNames[0] = StringTable.Get(20360);
				fieldNames[1] = StringTable.Get(20387);
				// Each record gives a playlist id and an order, read by the two field names.
				// Either a null result or no rows leaves both lists empty, and then only the
				// delete statement runs.
				List<Dictionary<string, object>> results = DaoHelper.GetRecords(mo, sqlGetTrackItems, fieldNames);
				if (results != null)
				{
					if (results.Count > 0)
					{
						foreach (Dictionary<string, object> record in results)
						{
							playlistIds.Add(Convert.ToInt64(record[StringTable.Get(20360)]));
							if (!(record[StringTable.Get(20387)] is DBNull))
								orderIndices.Add(Convert.ToInt32(record[StringTable.Get(20387)]));
							else
								orderIndices.Add(-1);
						}
					}
				}
				long masterPlaylistId = GetMasterPlaylistId();
				string sqlDeleteTrackItems = string.Format(SqlStatements.DeleteTrackPlaylistItemsSql, track.Id);
				// Items are deleted before any shift so the shifts run without the removed row.
				DaoHelper.ExecuteCommand(mo, sqlDeleteTrackItems, true);
				// IndexOf gives -1 when the track was not in the master playlist, which skips the
				// master step below.
				int masterIndex = playlistIds.IndexOf(masterPlaylistId);
				for (int i = 0; i < playlistIds.Count; i++)
				{
					if (orderIndices[i] != -1)
					{
						string sqlDecreaseOrder = string.Format(SqlStatements.DecreasePlaylistOrderSql, playlistIds[i], orderIndices[i]);
						DaoHelper.ExecuteCommand(mo, sqlDecreaseOrder, true);
					}
				}
				// The loop above has already run DecreasePlaylistOrderSql for the master playlist.
				// Example: a track at master order 5 triggers that statement with 5 and also
				// DecreaseMasterPlaylistOrderSql with 5.
				if (masterIndex != -1 && orderIndices[masterIndex] != -1)
				{
					string sqlDecreaseMasterOrder = string.Format(SqlStatements.DecreaseMasterPlaylistOrderSql, orderIndices[masterIndex]);
					DaoHelper.ExecuteCommand(mo, sqlDecreaseMasterOrder, true);
				}
			}

			/// <summary>
			/// Does nothing unless both the album artist and the album are found. An album artist
			/// with no remaining count is deleted, and so is its name-order data when it has a sort
			/// name; otherwise its counts are updated. The album follows the same pattern. When an
			/// album is deleted and its own album artist differs from the track's, that other
			/// artist is checked and deleted as well if nothing remains for it.
			/// </summary>
			private void CleanUpAlbumAndAlbumArtist(iPodTrackRecord track)
			{
				AlbumArtistRecord albumArtist = GetAlbumArtist(track.AlbumArtistId);
				AlbumRecord album = GetAlbum(track.AlbumId);
				if (albumArtist == null || album == null)
					return;
				int artistCategoryCount = 0;
				int artistUserCategoryCount = 0;
				int artistRemainingCount = 0;
				// When the flags query does not return exactly one row, all three counts come back
				// as zero, and zero remaining leads to deletion below.
				GetAlbumArtistFlags(ref artistCategoryCount, ref artistUserCategoryCount, ref artistRemainingCount, track.AlbumArtistId);
				int albumCategoryCount = 0;
				int albumUserCategoryCount = 0;
				int albumArtistCategoryCount = 0;
				int albumRemainingCount = 0;
				int albumVariationCount = 0;
				GetAlbumFlags(ref albumCategoryCount, ref albumUserCategoryCount, ref albumArtistCategoryCount, ref albumRemainingCount, ref albumVariationCount, track.AlbumId);
				if (artistRemainingCount == 0)
				{
					DeleteAlbumArtist(albumArtist.Id, false);
					if (!string.IsNullOrEmpty(albumArtist.SortName))
						CleanUpAlbumArtistNameOrder(albumArtist.NameOrder);
				}
				else
				{
					UpdateAlbumArtistCounts(artistCategoryCount, artistUserCategoryCount, track.AlbumArtistId);
				}
				if (albumRemainingCount == 0)
				{
					DeleteAlbum(track.AlbumId, false);
					if (!string.IsNullOrEmpty(album.SortName))
						CleanUpAlbumNameOrder(album.NameOrder);
					if (album.AlbumArtistId != track.AlbumArtistId)
					{
						AlbumArtistRecord otherAlbumArtist = GetAlbumArtist(album.AlbumArtistId);
						if (otherAlbumArtist != null)
						{
							int otherCategoryCount = 0;
							int otherUserCategoryCount = 0;
							int otherRemainingCount = 0;
							GetAlbumArtistFlags(ref otherCategoryCount, ref otherUserCategoryCount, ref otherRemainingCount, album.AlbumArtistId);
							if (otherRemainingCount == 0)
							{
								DeleteAlbumArtist(album.AlbumArtistId, false);
								if (!string.IsNullOrEmpty(otherAlbumArtist.SortName))
									CleanUpAlbumArtistNameOrder(otherAlbumArtist.NameOrder);
							}
						}
					}
				}
				else
				{
					// The last argument tells UpdateAlbumCounts whether the track's album artist
					// was deleted just above.
					UpdateAlbumCounts(albumCategoryCount, albumUserCategoryCount, albumArtistCategoryCount, albumRemainingCount, albumVariationCount, album, track, artistRemainingCount == 0);
				}
			}

			/// <summary>
			/// With cleanUp set, CleanUpAlbumArtistsSql runs after the single delete; every caller
			/// shown here passes false.
			/// </summary>
			private void DeleteAlbumArtist(long albumArtistId, bool cleanUp)
			{
				string sqlDeleteAlbumArtist = string.Format(SqlStatements.DeleteAlbumArtistSql, albumArtistId);
				DaoHelper.ExecuteCommand(mo, sqlDeleteAlbumArtist, true);
				if (cleanUp)
				{
					DaoHelper.ExecuteCommand(mo, SqlStatements.CleanUpAlbumArtistsSql, true);
				}
			}

			private void DeleteAlbum(long albumId, bool cleanUp)
			{
				string sqlDeleteAlbum = string.Format(SqlStatements.DeleteAlbumSql, albumId);
				DaoHelper.ExecuteCommand(mo, sqlDeleteAlbum, true);
				if (cleanUp)
				{
					DaoHelper.ExecuteCommand(mo, SqlStatements.CleanUpAlbumsSql, true);
				}
			}

			/// <summary>
			/// Runs only when no album artist still uses this name order. It then removes the
			/// order, sort-map and sort-header rows for that value.
			/// </summary>
			private void CleanUpAlbumArtistNameOrder(long nameOrder)
			{
				string sqlCountNameOrder = string.Format(SqlStatements.CountAlbumArtistOrderSql, nameOrder);
				if (DaoHelper.GetColumnIntValue(mo, sqlCountNameOrder, StringTable.Get(19367), true) == 0)
				{
					string sqlDeleteOrder = string.Format(SqlStatements.DeleteAlbumArtistOrderSql, nameOrder);
					string sqlDeleteSortMap = string.Format(SqlStatements.DeleteAlbumArtistSortMapSql, nameOrder);
					string sqlDeleteSortHeader = string.Format(SqlStatements.DeleteAlbumArtistSortHeaderSql, nameOrder);
					DaoHelper.ExecuteCommand(mo, sqlDeleteOrder, true);
					DaoHelper.ExecuteCommand(mo, sqlDeleteSortMap, true);
					DaoHelper.ExecuteCommand(mo, sqlDeleteSortHeader, true);
				}
			}

			/// <summary>
			/// Same rule as CleanUpAlbumArtistNameOrder for albums, except that the sort header is
			/// deleted before the sort map.
			/// </summary>
			private void CleanUpAlbumNameOrder(long nameOrder)
			{
				string sqlCountNameOrder = string.Format(SqlStatements.CountAlbumOrderSql, nameOrder);
				if (DaoHelper.GetColumnIntValue(mo, sqlCountNameOrder, StringTable.Get(19367), true) == 0)
				{
					string sqlDeleteOrder = string.Format(SqlStatements.DeleteAlbumOrderSql, nameOrder);
					string sqlDeleteSortMap = string.Format(SqlStatements.DeleteAlbumSortMapSql, nameOrder);
					string sqlDeleteSortHeader = string.Format(SqlStatements.DeleteAlbumSortHeaderSql, nameOrder);
					DaoHelper.ExecuteCommand(mo, sqlDeleteOrder, true);
					DaoHelper.ExecuteCommand(mo, sqlDeleteSortHeader, true);
					DaoHelper.ExecuteCommand(mo, sqlDeleteSortMap, true);
				}
			}

			/// <summary>
			/// When ms is 1, only the category flags and the variation count are written. Otherwise
			/// the artist category flag and the remaining count are written too. Category counts
			/// become 0/1 flags; for example, a categoryCount of 4 is written as 1. The remaining
			/// and variation counts are written unchanged.
			/// </summary>
			private void UpdateAlbumCounts(int categoryCount, int userCategoryCount, int artistCategoryCount, int remainingCount,
			                               int variationCount, AlbumRecord album, iPodTrackRecord track, bool isAlbumArtistRemoved)
			{
				string sqlUpdateAlbumCounts = string.Empty;
				if (ms == 1)
				{
					sqlUpdateAlbumCounts =
						string.Format(SqlStatements.UpdateAlbumCountsSql,
						              (categoryCount == 0) ? 0 : 1,
						              (userCategoryCount == 0) ? 0 : 1,
						              variationCount,
						              album.Id);
				}
				else
				{
					sqlUpdateAlbumCounts =
						string.Format(SqlStatements.UpdateAlbumCountsWithArtistSql,
						              (categoryCount == 0) ? 0 : 1,
						              (userCategoryCount == 0) ? 0 : 1,
						              variationCount,
						              (artistCategoryCount == 0) ? 0 : 1,
						              remainingCount,
						              album.Id);
				}
				DaoHelper.ExecuteCommand(mo, sqlUpdateAlbumCounts, true);
				// When the deleted track was the album's representative, the first id from
				// SelectAlbumRepresentativeSql becomes the new one. With no rows, or an id of 0,
				// the representative is cleared instead.
				if (album.RepresentativeItemId == track.Id)
				{
					string sqlGetRepresentative = string.Format(SqlStatements.SelectAlbumRepresentativeSql, album.Id);
					List<object> results = DaoHelper.GetColumnValues(mo, sqlGetRepresentative, StringTable.Get(14650));
					long representativeId = 0;
					if (results != null)
					{
						if (results.Count != 0)
							representativeId = Convert.ToInt64(results[0]);
					}
					string sqlUpdateRepresentative = string.Empty;
					if (representativeId != 0)
						sqlUpdateRepresentative = string.Format(SqlStatements.SetAlbumRepresentativeSql, representativeId, album.Id);
					else
						sqlUpdateRepresentative = string.Format(SqlStatements.ClearAlbumRepresentativeSql, album.Id);
					DaoHelper.ExecuteCommand(mo, sqlUpdateRepresentative, false);
				}
				AlbumArtistRecord albumArtist = null;
				if (track.AlbumArtistId != album.AlbumArtistId)
					albumArtist = GetAlbumArtist(album.AlbumArtistId);
				// && binds tighter than ||, so this holds when the album's own artist was just
				// deleted, or when the album's artist differs from the track's and no longer
				// exists.
				if (isAlbumArtistRemoved && album.AlbumArtistId == track.AlbumArtistId || track.AlbumArtistId != album.AlbumArtistId && albumArtist == null)
				{
					string sqlGetAlbumArtist = string.Format(SqlStatements.SelectAlbumArtistOfAlbumSql, album.Id);
					List<object> albumArtistResults = DaoHelper.GetColumnValues(mo, sqlGetAlbumArtist, StringTable.Get(20416));
					if (albumArtistResults != null && albumArtistResults.Count != 0)
					{
						long albumArtistId = Convert.ToInt64(albumArtistResults[0]);
						// The album gets the artist id and that artist's name order from a single
						// statement.
						long albumArtistNameOrder = GetAlbumArtist(albumArtistId).NameOrder;
						string sqlUpdateAlbumArtist =
							string.Format(SqlStatements.SetAlbumArtistOfAlbumSql,
							              albumArtistId,
							              albumArtistNameOrder,
							              album.Id);
						DaoHelper.ExecuteCommand(mo, sqlUpdateAlbumArtist, false);
					}
				}
			}

			/// <summary>
			/// Both counts are written as 0/1 flags; for example, 3 becomes 1, and 0 or a negative
			/// value becomes 0.
			/// </summary>
			private void UpdateAlbumArtistCounts(int categoryCount, int userCategoryCount, long albumArtistId)
			{
				string sql = string.Format(SqlStatements.UpdateAlbumArtistCountsSql,
				                           categoryCount > 0 ? 1 : 0,
				                           userCategoryCount <= 0 ? 0 : 1,
				                           albumArtistId);
				DaoHelper.ExecuteCommand(mo, sql, false);
			}

			/// <summary>
			/// Parses the record only when exactly one row comes back using the field list my; zero
			/// or several rows give null.
			/// </summary>
			private AlbumArtistRecord GetAlbumArtist(long albumArtistId)
			{
				string sqlGetAlbumArtist = string.Format(SqlStatements.SelectAlbumArtistSql, albumArtistId);
				List<Dictionary<string, object>> results = DaoHelper.GetRecords(mo, sqlGetAlbumArtist, my);
				if (results != null)
				{
					if (results.Count == 1)
					{
						AlbumArtistRecord albumArtist = ParseAlbumArtist(results[0]);
						return albumArtist;
					}
				}
				return null;
			}

			/// <summary>
			/// Reads three counts by field name from a single parameterized query. If the result is
			/// null or does not have exactly one row, all three are set to zero rather than an
			/// error being raised.
			/// </summary>
			private void GetAlbumArtistFlags(ref int categoryCount, ref int userCategoryCount, ref int remainingCount, long albumArtistId)
			{
				string[] fieldNames = new string[3];
				fieldNames[0] = StringTable.Get(20437);
				fieldNames[1] = StringTable.Get(20456);
				fieldNames[2] = StringTable.Get(20471);
				SQLiteParameter[] selectParams = new SQLiteParameter[1];
				selectParams[0] = new SQLiteParameter(StringTable.Get(19541), albumArtistId);
				List<Dictionary<string, object>> appValues = DaoHelper.GetRecords(mo, SqlStatements.SelectAlbumArtistFlagsSql, selectParams, fieldNames);
				if (appValues != null)
				{
					if (appValues.Count == 1)
					{
						categoryCount = Convert.ToInt32(appValues[0][StringTable.Get(20437)]);
						userCategoryCount = Convert.ToInt32(appValues[0][StringTable.Get(20456)]);
						remainingCount = Convert.ToInt32(appValues[0][StringTable.Get(20471)]);
						return;
					}
				}
				categoryCount = userCategoryCount = remainingCount = 0;
			}

			/// <summary>
			/// When ms is 1, the album is read with SelectAlbumMusicSql and field list na;
			/// otherwise SelectAlbumOtherSql and mz are used. A null is returned unless exactly one
			/// row matches.
			/// </summary>
			private AlbumRecord GetAlbum(long albumId)
			{
				string sqlGetAlbum =
					string.Format(ms == 1 ? SqlStatements.SelectAlbumMusicSql :
					              SqlStatements.SelectAlbumOtherSql, albumId);
				List<Dictionary<string, object>> results =
					DaoHelper.GetRecords(mo, sqlGetAlbum, ms != 1 ? mz : na);
				if (results != null)
				{
					if (results.Count == 1)
					{
						AlbumRecord album = ParseAlbum(results[0]);
						return album;
					}
				}
				return null;
			}

			/// <summary>
			/// Reads five counts by field name, so the order of fieldNames does not need to match
			/// the assignments. Anything other than a single row zeroes all five outputs.
			/// </summary>
			private void GetAlbumFlags(ref int categoryCount, ref int userCategoryCount, ref int artistCategoryCount,
			                           ref int remainingCount, ref int variationCount, long albumId)
			{
				SQLiteParameter[] selectParams = new SQLiteParameter[1];
				selectParams[0] = new SQLiteParameter(StringTable.Get(19541), albumId);
				string[] fieldNames = new string[5];
				fieldNames[0] = StringTable.Get(20437);
				fieldNames[1] = StringTable.Get(20456);
				fieldNames[2] = StringTable.Get(20492);
				fieldNames[3] = StringTable.Get(20513);
				fieldNames[4] = StringTable.Get(20471);
				List<Dictionary<string, object>> appValues = DaoHelper.GetRecords(mo, SqlStatements.SelectAlbumFlagsSql, selectParams, fieldNames);
				if (appValues != null)
				{
					if (appValues.Count == 1)
					{
						categoryCount = Convert.ToInt32(appValues[0][StringTable.Get(20437)]);
						userCategoryCount = Convert.ToInt32(appValues[0][StringTable.Get(20456)]);
						artistCategoryCount = Convert.ToInt32(appValues[0][StringTable.Get(20492)]);
						remainingCount = Convert.ToInt32(appValues[0][StringTable.Get(20471)]);
						variationCount = Convert.ToInt32(appValues[0][StringTable.Get(20513)]);
						return;
					}
				}
				categoryCount = userCategoryCount = artistCategoryCount = remainingCount = variationCount = 0;
			}

			/// <summary>
			/// For Music tracks, first handles the track artist id. When nothing remains for it,
			/// the row is deleted, later artists are shifted, and its sort entry is deleted; the
			/// artist is then looked up again by TrackArtistOrder. For every category, the chosen
			/// artist is deleted when nothing remains and otherwise has its counts updated. For
			/// Music, the remaining count is taken from CountArtistOrderSql rather than from the
			/// flags.
			/// </summary>
			private void CleanUpTrackArtist(iPodTrackRecord track)
			{
				ArtistRecord artist = GetArtistById(track.TrackArtistId);
				if (track.Category == iPodMediaCategory.Music)
				{
					int trackArtistCategoryCount = 0;
					int trackArtistUserCategoryCount = 0;
					int trackArtistArtistCount = 0;
					int trackArtistRemainingCount = 0;
					// GetArtistFlags throws when the flags query does not return exactly one row,
					// so an unknown artist id aborts this method here.
					GetArtistFlags(ref trackArtistCategoryCount,
					               ref trackArtistUserCategoryCount,
					               ref trackArtistArtistCount,
					               ref trackArtistRemainingCount,
					               track.TrackArtistId);
					if (trackArtistRemainingCount == 0)
					{
						DeleteArtist(track.TrackArtistId, false);
						List<ArtistRecord> affectedArtists = GetArtistsForReorder(true, track.TrackArtistId);
						DaoHelper.ExecuteCommand(mo, string.Format(SqlStatements.ShiftArtistOrderSql, track.TrackArtistId), true);
						for (int i = 0; i < affectedArtists.Count; i++)
						{
							ArtistRecord affectedArtist = affectedArtists[i];
							// Each affected artist moves down one id, and its name order is set
							// equal to the new id; for example, id 7 becomes id 6 with name order
							// 6.
							affectedArtist.Id -= 1;
							affectedArtist.NameOrder = affectedArtist.Id;
							SetArtist(affectedArtist);
						}
						string sqlDeleteArtistSortEntry = string.Format(SqlStatements.DeleteArtistSortEntrySql, artist.Id);
						DaoHelper.ExecuteCommand(mo, sqlDeleteArtistSortEntry, true);
					}
					int artistCount = GetArtistCount();
					// Example: with 12 artists counted and a TrackArtistOrder of 112, the lookup
					// uses 4294967295; any other order is looked up as is.
					if (artistCount + 100 == track.TrackArtistOrder)
						artist = GetArtistByPersistentId(4294967295);
					else
						artist = GetArtistByPersistentId(track.TrackArtistOrder);
				}
				// No artist was found, either by id or by persistent id (which returns null for
				// values under 100), so there is nothing more to do.
				if (artist == null)
					return;
				int categoryCount = 0;
				int userCategoryCount = 0;
				int artistCategoryCount = 0;
				int remainingCount = 0;
				GetArtistFlags(ref categoryCount,
				               ref userCategoryCount,
				               ref artistCategoryCount,
				               ref remainingCount,
				               artist.Id);
				if (track.Category == iPodMediaCategory.Music)
				{
					remainingCount = DaoHelper.GetColumnIntValue(mo, string.Format(SqlStatements.CountArtistOrderSql, track.TrackArtistOrder), string.Empty, true);
				}
				if (remainingCount == 0)
				{
					// An artist whose name order is 4294967295 is removed with the extra cleanup
					// statement and without any shifting.
					if (artist.NameOrder == 4294967295)
						DeleteArtist(artist.Id, true);
					else
					{
						DeleteArtist(artist.Id, false);
						List<ArtistRecord> affectedArtists = GetArtistsForReorder(false, artist.Id);
						DaoHelper.ExecuteCommand(mo, string.Format(SqlStatements.ShiftArtistOrderSql, artist.Id), true);
						for (int i = 0; i < affectedArtists.Count; i++)
						{
							ArtistRecord affectedArtist = affectedArtists[i];
							// Only artists above the removed one move down. Example: after id 5 is
							// removed, id 8 with name order 800 becomes id 7 with 700, and name
							// order 4294967295 stays unchanged. Artists at or below id 5 keep
							// their values but are still written back.
							if (affectedArtist.Id > artist.Id)
							{
								affectedArtist.Id -= 1;
								if (affectedArtist.NameOrder != 4294967295)
									affectedArtist.NameOrder -= 100;
							}
							// The adjusted name order is carried over as the new name order.
							affectedArtist.NewNameOrder = affectedArtist.NameOrder;
							SetArtist(affectedArtist);
						}
						string sqlDeleteArtistRow = string.Format(SqlStatements.DeleteArtistRowSql, artist.Id);
						DaoHelper.ExecuteCommand(mo, sqlDeleteArtistRow, true);
					}
				}
				else
				{
					UpdateArtistCounts(categoryCount, userCategoryCount, artistCategoryCount, artist.Id);
				}
			}

			/// <summary>
			/// Unlike the album variants, this method throws ArgumentException when the flags query
			/// does not return exactly one row. It does not return zeros.
			/// </summary>
			private void GetArtistFlags(ref int categoryCount, ref int userCategoryCount, ref int artistCount,
			                            ref int remainingCount, int artistId)
			{
				SQLiteParameter[] selectParams = new SQLiteParameter[1];
				selectParams[0] = new SQLiteParameter(StringTable.Get(19541), artistId);
				string[] fieldNames = new string[4];
				fieldNames[0] = StringTable.Get(20437);
				fieldNames[1] = StringTable.Get(20456);
				fieldNames[2] = StringTable.Get(20471);
				fieldNames[3] = StringTable.Get(20536);
				List<Dictionary<string, object>> appValues = DaoHelper.GetRecords(mo, SqlStatements.SelectArtistFlagsSql, selectParams, fieldNames);
				if (appValues != null)
				{
					if (appValues.Count == 1)
					{
						categoryCount = Convert.ToInt32(appValues[0][StringTable.Get(20437)]);
						userCategoryCount = Convert.ToInt32(appValues[0][StringTable.Get(20456)]);
						remainingCount = Convert.ToInt32(appValues[0][StringTable.Get(20471)]);
						artistCount = Convert.ToInt32(appValues[0][StringTable.Get(20536)]);
						return;
					}
				}
				throw new ArgumentException(StringTable.Get(20557));
			}

			/// <summary>
			/// Returns null unless exactly one row comes back with field list nb.
			/// </summary>
			private ArtistRecord GetArtistById(int artistId)
			{
				string sqlGetArtist = string.Format(SqlStatements.SelectArtistByIdSql, artistId);
				List<Dictionary<string, object>> results = DaoHelper.GetRecords(mo, sqlGetArtist, nb);
				if (results != null)
				{
					if (results.Count == 1)
					{
						ArtistRecord artist = ParseArtist(results[0]);
						return artist;
					}
				}
				return null;
			}

			/// <summary>
			/// Values under 100 return null without running a query; for example, 50 gives null.
			/// </summary>
			private ArtistRecord GetArtistByPersistentId(long persistentId)
			{
				if (persistentId < 100)
					return null;
				string sqlGetArtist = string.Format(SqlStatements.SelectArtistByPersistentIdSql, persistentId);
				List<Dictionary<string, object>> results = DaoHelper.GetRecords(mo, sqlGetArtist, nb);
				if (results != null)
				{
					if (results.Count == 1)
					{
						ArtistRecord artist = ParseArtist(results[0]);
						return artist;
					}
				}
				return null;
			}

			/// <summary>
			/// The first two counts become 0/1 flags, while artistCategoryCount is written as is.
			/// </summary>
			private void UpdateArtistCounts(int categoryCount, int userCategoryCount, int artistCategoryCount, int artistId)
			{
				string sql = string.Format(SqlStatements.UpdateArtistCountsSql,
				                           categoryCount > 0 ? 1 : 0,
				                           userCategoryCount <= 0 ? 0 : 1,
				                           artistCategoryCount,
				                           artistId);
				DaoHelper.ExecuteCommand(mo, sql, false);
			}

			/// <summary>
			/// CleanUpArtistsSql runs after the delete only when cleanUp is set, which
			/// CleanUpTrackArtist does only for name order 4294967295.
			/// </summary>
			private void DeleteArtist(int artistId, bool cleanUp)
			{
				string sqlDeleteArtist = string.Format(SqlStatements.DeleteArtistSql, artistId);
				DaoHelper.ExecuteCommand(mo, sqlDeleteArtist, false);
				if (cleanUp)
				{
					DaoHelper.ExecuteCommand(mo, SqlStatements.CleanUpArtistsSql, true);
				}
			}

			private void CleanUpComposer(iPodTrackRecord track)
			{
				// GetComposer returns null for an unknown id, and then nothing is done.
				ComposerRecord composer = GetComposer(track.ComposerId);
				if (composer == null)
					return;
				int composerCategoryCount = 0;
				int composerRemainingCount = 0;
				GetComposerFlags(ref composerCategoryCount,
				                 ref composerRemainingCount,
				                 composer.Id);
				// With nothing remaining, the composer row is deleted. When its name order is not
				// 4294967295, the later composers are then shifted down and its sort entry is
				// removed.
				if (composerRemainingCount == 0)
				{
					string sql = string.Format(SqlStatements.DeleteComposerSql, composer.Id);
					DaoHelper.ExecuteCommand(mo, sql, false);
					if (composer.NameOrder != 4294967295)
					{
						// The full list is read before ShiftComposerOrderSql runs, so each record
						// still carries its old id for the comparison below.
						List<ComposerRecord> affectedComposers = GetComposerList();
						DaoHelper.ExecuteCommand(mo, string.Format(SqlStatements.ShiftComposerOrderSql, composer.Id), true);
						for (int i = 0; i < affectedComposers.Count; i++)
						{
							ComposerRecord affectedComposer = affectedComposers[i];
							// Only composers above the removed id are rewritten; unlike the artist
							// loop, the others are not written back. Example: removing id 4 turns
							// id 6 with name order 600 into id 5 with 500, stored as NewId and
							// NewNameOrder.
							if (affectedComposer.Id > composer.Id)
							{
								affectedComposer.Id -= 1;
								if (affectedComposer.NameOrder != 4294967295)
									affectedComposer.NameOrder -= 100;
								affectedComposer.NewId = affectedComposer.Id;
								affectedComposer.NewNameOrder = affectedComposer.NameOrder;
								SetComposerRecord(affectedComposer);
							}
						}
						string sqlDeleteComposerSortEntry = string.Format(SqlStatements.DeleteComposerSortEntrySql, composer.Id);
						DaoHelper.ExecuteCommand(mo, sqlDeleteComposerSortEntry, true);
					}
				}
				else if (composer.IsCategorized && composerCategoryCount == 0)
				{
					// Reached only for a categorized composer whose category count has dropped to
					// zero, so the count written is always zero.
					UpdateComposerCounts(composerCategoryCount, track.ComposerId);
				}
			}

			/// <summary>
			/// Returns null unless exactly one row comes back using the field list nd, and
			/// CleanUpComposer then stops.
			/// </summary>
			private ComposerRecord GetComposer(int composerId)
			{
				string sqlGetComposer = string.Format(SqlStatements.SelectComposerSql, composerId);
				List<Dictionary<string, object>> results = DaoHelper.GetRecords(mo, sqlGetComposer, nd);
				if (results != null)
				{
					if (results.Count == 1)
					{
						ComposerRecord composer = ParseComposer(results[0]);
						return composer;
					}
				}
				return null;
			}
		}
	}

}
