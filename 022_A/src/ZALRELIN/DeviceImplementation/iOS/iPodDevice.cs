/*
 * Keeps a media device's track database in sync by copying its database files into a fresh local
 * folder, editing a local shadow copy, and writing the results back to the device. A refresh
 * through I(force, cRef) pulls the device files and a hash file into the local folder, builds the
 * _dbHandler merge state and checks that at least one collection qualifies. Every mutating
 * operation brackets its work with Z() and AB(): Z raises a nesting counter and blocks refreshes,
 * and the outermost AB pushes artwork, database files, the hash file and the shadow database to
 * the device, then completes or fails the queued callbacks. State shared across calls includes the
 * shadow handle _database, the _dbHandler queues, the _databaseChanged flag and the in-memory ID
 * lists used to hand out unique IDs.
 */
using WsMediaInfo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Data.SQLite;
using System.Runtime.InteropServices;

using ZALRELIN.Device;
using ZALRELIN.Device.Connection;
using ZALRELIN.DeviceConnection;
using ZALRELIN.DeviceConnection.iOS;
using ZALRELIN.Multimedia;
using ZALRELIN.VirtualFS;
using ZALRELIN.Utilities;
using ZALRELIN.MobileDevice.DirectoryAccess.iOS;
using ZALRELIN.Media.Metadata;
using ZALRELIN.Device.Base;
using ZALRELIN.AlraRio.MediaInfo;
using ZALRELIN.Multimedia.MetadataTagLib;
using ZALRELIN.Database.SQLite;
using ZALRELIN.Tasks;
using ZALRELIN.Logging;
using ZALRELIN.Device.Helpers;

namespace ZALRELIN.DeviceImplementation.iOS
{
	internal partial class iPodDevice : VMG, HMG, System.IDisposable
	{
		public DHK FC
		{
			get
			{
				return DHK.DefaultOnlyTwoLevelsNavigation;
			}
		}

		/// <summary>
		/// True while the handler still holds queued added, removed, ID-list or pending entries,
		/// and false before the handler exists; I() skips refreshing while this is true so queued
		/// work is not discarded.
		/// </summary>
		public bool BB
		{
			get
			{
				if (_dbHandler == null)
					return false;
				else
					return (_dbHandler.AddedEntries.Count > 0) || (_dbHandler.RemovedEntries.Count > 0) || (_dbHandler.DB.Count > 0) || (_dbHandler.PendingEntries.Count > 0);
			}
		}

		public AHK GC
		{
			get
			{
				return _deviceType;
			}
		}

		/// <summary>
		/// Appends a colon unless the path already contains the marker from MRG.I(13956);
		/// GenerateSaveLimitKey applies it to every title read from the save-limit object.
		/// </summary>
		private static string ConvertTitlePath(string _path)
		{
			return !_path.Contains(MRG.I(13956)) ? _path + @":" : _path;
		}

		/// <summary>
		/// Converter used by QB to seed _writtenFileVideoIDs from the collection list.
		/// </summary>
		private static long GetTrackID(LNG track)
		{
			return track.I;
		}

		#region members

		private GNG _DeviceInfo;
		private AHK _deviceType = AHK.iPod;
		private string _iPodRoot;
		private NMG _connection;
		private string _iPodDBDirectory;
		private string _iTunesDB;
		private string _deviceControl;
		/// <summary>
		/// Artwork folder relative to _iPodRoot; AB writes or deletes .ithmb files in it, and
		/// GetLatestInternalDatabase copies SF.ReferenceDB files out of it.
		/// </summary>
		private string _Artwork = MRG.I(18550);
		private string _LocalDBDirectory;
		private string _localWorkDirectory;
		private string _iTunesDB_Shadow;
		private ELG _saveLimit;
		private JLG _database;
		/// <summary>
		/// Order matters: CopyInternalDatabaseToDevice reads index 4 as the reference file and
		/// index 5 as the chapter file.
		/// </summary>
		private readonly string[] _iPodDBNames = { "dbinfo.cgdb", "imginfo.cgdb", "cover_flow_1.ithmb", "ArtworkDB", "reference_db.cgdb", "ChapterDB" };
		/// <summary>
		/// Environment.TickCount in milliseconds at the last refresh or skipped refresh, compared
		/// with _NO_TIMEOUT in I().
		/// </summary>
		private int _lastTimeWhereModified;
		private const int _NO_TIMEOUT = 5000;
		/// <summary>
		/// Raw bytes of the hash file, read whole by GenerateSaveLimitKey.
		/// </summary>
		private byte[] _sKey;
		/// <summary>
		/// Nesting depth of Z/AB pairs; the device is written only when it drops back to zero.
		/// </summary>
		private int _saveCount = 0;
		private bool _databaseChanged;
		private bool _otherSupportedFilesAdded;
		private JOG _dbHandler = null;
		private bool _saveLimitValid = true;

		/// <summary>
		/// IDs already handed out or read from the handler; NB retries random IDs until one is
		/// absent here.
		/// </summary>
		private List<long> _writtenFileTrackIDs = new List<long>();
		private List<string> _newlyAddedTracks = new List<string>();

		/// <summary>
		/// Cleared by Z and restored in AB's finally block, so a refresh cannot replace the handler
		/// during an open save.
		/// </summary>
		private bool _synchronizationAllowed = true;

		/// <summary>
		/// Playlist and collection IDs in use, seeded once by QB and extended by TB.
		/// </summary>
		private List<long> _writtenFileVideoIDs = new List<long>();
		private List<string> _trackLocations = new List<string>();

		private bool _ioSuspended;

		#endregion

		#region Constructor

		/// <summary>
		/// Throws ArgumentException when device is null or path is empty. The local working folder
		/// is deleted and recreated, so every instance starts from an empty local copy; I/O
		/// failures there are only logged and do not stop construction.
		/// </summary>
		public iPodDevice(GNG device, string path)
		{
			if (device == null || string.IsNullOrEmpty(path))
			{
				throw new System.ArgumentException("Can't create new instance of iPodDevice");
			}
			_DeviceInfo = device;
			_iPodRoot = path;
			_iPodDBDirectory = Path.Combine(path, MRG.I(18469));
			_iTunesDB = Path.Combine(path, MRG.I(16974));
			_deviceControl = Path.Combine(path, MRG.I(17233));
			_connection = _DeviceInfo.TB;

			_LocalDBDirectory = ZOK.I(BRG.I, device.FB, "ipod_loc");

			_localWorkDirectory = Path.Combine(_LocalDBDirectory, MRG.I(18627));
			_iTunesDB_Shadow = Path.Combine(_LocalDBDirectory, MRG.I(18642));
			try
			{
				if (Directory.Exists(_LocalDBDirectory))
				{
					DirectoryInfo di = new DirectoryInfo(_LocalDBDirectory);
					di.Delete(true);
				}
				DirectoryInfo directoryInfo = Directory.CreateDirectory(_LocalDBDirectory);
			}
			catch (System.Exception e)
			{
				VPK.I(e.Message, UPK.Quiet);
			}
		}

		#endregion

		#region checking the internal db

		/// <summary>
		/// Checks five of the six database names (ChapterDB is not required) under the MRG.I(1494)
		/// subfolder of the given folder and returns false at the first missing file.
		/// </summary>
		private bool InternalDBIsComplete(String folder)
		{
			bool retVal = true;
			string[] dbFiles = { "dbinfo.cgdb", "imginfo.cgdb", "cover_flow_1.ithmb", "ArtworkDB", "reference_db.cgdb" };
			string dirToCheck = Path.Combine(folder, MRG.I(1494));
			foreach (string dbFile in dbFiles)
			{
				string filePath = Path.Combine(dirToCheck, dbFile);
				if (!File.Exists(filePath))
				{
					retVal = false;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// On failure the callback gets status Failure with code -5; a null cRef only yields false.
		/// </summary>
		private bool CheckHashInfo(JKG cRef)
		{
			if (!JNG.I(_saveLimit, _deviceControl, _connection, _DeviceInfo.XB))
			{
				return ReportFailure(cRef, MRG.I(13813), -5);
			}
			return true;
		}

		/// <summary>
		/// With force the whole local folder is removed first, so nothing from an earlier copy
		/// survives.
		/// </summary>
		private bool GetLatestInternalDatabase(bool force, JKG cRef)
		{
			bool retValue = true;
			if (Directory.Exists(_LocalDBDirectory))
			{
				if (force)
					Directory.Delete(_LocalDBDirectory, true);
			}
			if (!(Directory.Exists(_LocalDBDirectory)))
			{
				DirectoryInfo directoryInfo = Directory.CreateDirectory(_LocalDBDirectory);
			}

			// Every one of the six names must exist on the device: the first missing one ends the
			// method with code -20. A failed copy of an existing file is only logged.
			foreach (string str in _iPodDBNames)
			{
				if (_connection.IB(Path.Combine(_iPodDBDirectory, str)))
				{
					if (!BNG.IF(_connection, Path.Combine(_iPodDBDirectory, str), Path.Combine(_LocalDBDirectory, str), new KKG()))
					{
						VPK.I(string.Concat(MRG.I(17462), str), UPK.Quiet);
					}
				}
				else
				{
					return ReportFailure(cRef, MRG.I(17511), -20);
				}
			}

			string artworkDir = Path.Combine(_iPodRoot, _Artwork);
			if (Directory.Exists(artworkDir))
			{
				DirectoryInfo di = new DirectoryInfo(artworkDir);
				FileInfo[] missFiles = di.GetFiles("SF.ReferenceDB.*", SearchOption.TopDirectoryOnly);
				foreach (FileInfo sf in missFiles)
				{
					if (sf.Name.StartsWith("SF.ReferenceDB"))
					{
						if (!BNG.IF(_connection, sf.FullName, Path.Combine(_LocalDBDirectory, sf.Name), new KKG()))
						{
							VPK.I("Can't find one reference database files. Because of that wrong device information can displayed! ", UPK.Quiet);
						}
					}
				}
			}
			// The hash file and the save-limit key are only loaded after CheckHashInfo succeeds,
			// and only when the device control folder exists.
			retValue = CheckHashInfo(cRef);
			if (retValue)
			{
				if (Directory.Exists(_deviceControl))
				{
					string hashFile = Path.Combine(_deviceControl, MRG.I(13753));
					if (!BNG.IF(_connection, hashFile, Path.Combine(_localWorkDirectory, MRG.I(13753)), new KKG()))
					{
						VPK.I("Unable to copy the empty database file from cesp-location to local location" +
						  " while check internal database!", UPK.Quiet);
					}
					GenerateSaveLimitKey(ref _saveLimit);
				}
			}
			return retValue;
		}

		/// <summary>
		/// Copies the device database to the local shadow path and reopens _database on it, closing
		/// any previous handle first so only one stays open.
		/// </summary>
		private bool GetLatestShadowFileFromIPod()
		{
			bool retValue = true;
			if (File.Exists(_iTunesDB))
			{
				if (!BNG.IF(_connection, _iTunesDB, _iTunesDB_Shadow, new KKG()))
				{
					VPK.I("Unable to copy local shadow database from the ipod database root to the newly created" +
							  "shadow db file for processing!", UPK.Quiet);
				}
				if (_database != null)
				{
					ULG.vz(_database);
					_database = null;
				}
				retValue = OpenShadowDatabase(out _database);
				if (retValue)
				{
					// Dumps the freshly opened shadow database only when bit 2 of the logging
					// flags is set.
					if (((int)VPK.I & 2) == 2)
					{
						DumpDatabase("Database content after cleanup");
					}
					long numArtists;
					// A database whose artist count cannot be read counts as a failed load.
					if (!ULG.I(_database, out numArtists))
					{
						retValue = false;
					}
				}
			}
			else
				retValue = false;
			return retValue;
		}

		#endregion

		#region initial methods

		/// <summary>
		/// If the shadow cannot be fetched, _database is assigned from ULG.I(this, _DeviceInfo,
		/// _iTunesDB) and the fetch is retried once; the second result is returned as is.
		/// </summary>
		private bool Initialize()
		{
			VPK.I("Attempt to get database file", UPK.Normal);
			bool retVal = GetLatestShadowFileFromIPod();
			if (!retVal)
			{
				_database = ULG.I(this, _DeviceInfo, _iTunesDB);
				retVal = GetLatestShadowFileFromIPod();
			}
			return retVal;
		}

		/// <summary>
		/// Completeness is checked in the device folder _DeviceInfo.QB, not in the local copy; any
		/// failure is reported with code -20 when cRef is given.
		/// </summary>
		private bool Initialize(JKG cRef)
		{
			VPK.I("Attempt to merge database file(s)", UPK.Normal);
			bool retVal = true;
			try
			{
				if (!InternalDBIsComplete(_DeviceInfo.QB))
				{
					if (cRef != null)
					{
						cRef.RC = -20;
						cRef.CB = MRG.I(17783);
						cRef.SC = IHK.Failure;
						cRef.OC();
					}
					return false;
				}

				// The handler is created once and reused; xe() is called before xf() on every run,
				// and the xf() result decides success.
				if (_dbHandler == null)
					_dbHandler = new JOG(_LocalDBDirectory, _iPodDBNames, _iPodRoot, _connection, GetDeviceGeneration(_DeviceInfo));
				_dbHandler.xe();
				retVal = _dbHandler.xf();
				if (!retVal && cRef != null)
				{
					cRef.RC = -20;
					cRef.CB = MRG.I(17783);
					cRef.SC = IHK.Failure;
					cRef.OC();
				}
			}
			catch (System.Exception e)
			{
				retVal = false;
				VPK.I(string.Format(MRG.I(17844), e), UPK.Quiet);
			}
			return retVal;
		}

		public bool I(JKG cRef)
		{
			return I(false, cRef);
		}

		/// <summary>
		/// Refreshes the local copy in four steps, each of which stops the method on failure: fetch
		/// device files, rebuild the handler, check for a qualifying collection, then complete
		/// cRef.
		/// </summary>
		public bool I(bool force, JKG cRef)
		{
			bool retVal = true;

			if (cRef != null)
			{
				if (!QLG.I(cRef, 30, 50))
				{
					return false;
				}
			}

			// Since && binds tighter than ||, this reads (!force && within 5000 ms) || BB ||
			// !_synchronizationAllowed: even a forced refresh is skipped while entries are queued
			// or a Z/AB bracket is open. A skip still restarts the timer, so calls at ticks 0,
			// 4000 and 8000 are all skipped.
			if (!force && System.Environment.TickCount - _lastTimeWhereModified <= _NO_TIMEOUT || (BB || !_synchronizationAllowed))
			{
				_lastTimeWhereModified = System.Environment.TickCount;
				return true;
			}
			_lastTimeWhereModified = System.Environment.TickCount;
			// Dropping the handler makes Initialize(cRef) build a new one from the freshly copied
			// files.
			if (force && _dbHandler != null)
			{
				_dbHandler.xe();
				_dbHandler = null;
			}

			retVal = GetLatestInternalDatabase(force, cRef);
			if (!retVal)
			{
				return retVal;
			}

			retVal = Initialize(cRef);
			if (!retVal)
			{
				return retVal;
			}

			// The failure is reported with code -2 when no collection passes CheckForiTunesDB.
			if (!CheckForiTunesDB())
			{
				if (cRef != null)
				{
					cRef.RC |= 0x10001;
					cRef.CB = MRG.I(17899);
				}
				return ReportFailure(cRef, MRG.I(17899), -2);
			}
			_lastTimeWhereModified = System.Environment.TickCount;

			if (cRef != null)
				cRef.OC();
			return true;
		}

		/// <summary>
		/// Calling QB here also seeds _writtenFileVideoIDs the first time it runs; returns false on
		/// an empty list.
		/// </summary>
		private bool CheckForiTunesDB()
		{
			UMG[] result = QB();
			for (int i = 0; i < result.Length; i++)
			{
				UMG collection = result[i];
				if (collection.GB)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// load encrypted info out of the HashFile at iPod
		/// </summary>
		private void GenerateSaveLimitKey(ref ELG saveLimit)
		{
			// Reads the hash file from the local work folder with a single Read call, releases any
			// previous COM object in saveLimit and creates a new one from the type handle returned
			// by WRG.I(). A zero result from AB marks the key valid and reloads _newlyAddedTracks.
			// LB passes a local variable, so there only the flag and the title list change and
			// _saveLimit stays as it was.
			using (System.IO.Stream fs = new FileStream(Path.Combine(_localWorkDirectory, MRG.I(13753)), FileMode.Open, FileAccess.Read))
			{
				_sKey = new byte[fs.Length];
				fs.Read(_sKey, 0, (int)fs.Length);
				if (saveLimit != null)
				{
					Marshal.ReleaseComObject(saveLimit);
				}
				saveLimit = (ELG)Activator.CreateInstance(Type.GetTypeFromHandle(WRG.I()));
				if (saveLimit.AB(_sKey, _sKey.Length) == 0)
				{
					string[] titles;
					JNG.I(saveLimit, out titles);
					_newlyAddedTracks.Clear();
					_newlyAddedTracks.AddRange(titles);
					_newlyAddedTracks = _newlyAddedTracks.ConvertAll(ConvertTitlePath);
					JNG.I(_sKey, Path.Combine(_LocalDBDirectory, @"backup_iTunesDB"));
					_saveLimitValid = true;
				}
				else
				{
					_saveLimitValid = false;
				}
			}
		}

		/// <summary>
		/// Always returns false, so callers can return its result directly; the third argument
		/// becomes the callback's RC.
		/// </summary>
		private bool ReportFailure(JKG cRef, string error, int remainLocalDatabaseChanges)
		{
			if (cRef != null)
			{
				cRef.SC = IHK.Failure;
				cRef.RC = remainLocalDatabaseChanges;
				cRef.CB = error;
				cRef.OC();
			}
			return false;
		}
		#endregion

		#region IACarrier Functions

		/// <summary>
		/// Opens the shadow database on first use, then raises the nesting count.
		/// </summary>
		public void Z()
		{
			if (_database == null)
			{
				Initialize();
			}
			_saveCount++;
			_synchronizationAllowed = false;
		}

		/// <summary>
		/// Only the call that brings _saveCount to zero writes to the device; calls with the count
		/// already at zero do nothing.
		/// </summary>
		public void AB()
		{
			if (_saveCount > 0)
			{
				_saveCount--;
				if (_saveCount == 0)
				{
					try
					{
						// Artwork file names are the uppercase hex of the ID, e.g. 255 gives "FF"
						// and Artwork/FF.ithmb. A local copy is uploaded; without one the device
						// file is deleted.
						foreach (long deletedID in _dbHandler.DB)
						{
							string artworkName = string.Format("{0:X}", Convert.ToString(deletedID, 16).ToUpper());
							string devicePath = Path.Combine(_iPodRoot, Path.Combine(_Artwork, artworkName + ".ithmb"));
							string localPath = Path.Combine(_LocalDBDirectory, artworkName + ".ithmb");
							if (File.Exists(localPath))
							{
								using (System.IO.FileStream copyStream = new FileStream(localPath,
											  FileMode.Open,
											  FileAccess.Read))
								{
									if (!BNG.WJ(_connection, devicePath, copyStream))
									{
										throw new ArgumentException("File can't be copied!");
									}
								}
							}
							else
							{
								_connection.HB(devicePath);
							}
						}

						// If the artwork update fails, the method returns here without writing the
						// database or completing callbacks. The queues stay filled for the next
						// flush, and the finally block still re-enables synchronization.
						if (_databaseChanged)
						{
							bool updateArtwork = _dbHandler.yr();
							_dbHandler.yn();
							_dbHandler.yq();
							if (!updateArtwork)
							{
								VPK.I(
								  "It wasn't possible to update the artwork-content." +
								  System.Environment.NewLine +
								  "Synchronize artwork failed!", UPK.Quiet);
								return;
							}
							// The handler is closed while its files are copied to the device and
							// reopened afterwards.
							_dbHandler.xe();

							CopyInternalDatabaseToDevice();

							_dbHandler.xf();
						}
						// The save-limit state is written into the local hash file. If that fails,
						// the device copy is fetched back over it (when CheckHashInfo passes);
						// otherwise the local file replaces the one in the device control folder.
						if (_saveLimit != null)
						{
							string file = Path.Combine(_localWorkDirectory, MRG.I(13753));
							bool needDeleted = false;
							using (Stream hashInfoStream = _connection.Z(file, MMG.BB))
							{
								if (!JNG.I(_saveLimit, hashInfoStream))
								{
									needDeleted = true;
								}
							}
							if (needDeleted)
							{
								if (CheckHashInfo(null))
									File.Copy(Path.Combine(_deviceControl, MRG.I(13753)), file, true);
							}
							else
							{
								File.Copy(file, Path.Combine(_deviceControl, MRG.I(13753)), true);
							}
							_otherSupportedFilesAdded = false;
						}

						// The shadow database is rewritten when a change was flagged or deletions
						// are queued. Qualifying videos get artwork first, generation 1 devices
						// get the extra ULG.vt pass, and the result is uploaded over the device
						// database.
						if (_databaseChanged || _dbHandler.DB.Count != 0)
						{
							List<LNG> videos = ULG.vp(_database);
							if (videos != null)
							{
								foreach (LNG video in videos)
								{
									if (video.EB || (video.HB == TMG.FB || video.HB == TMG.HB))
									{
										GenerateArtworkForTrack(video);
									}
								}
							}

							using (Stream iTunesStream = _connection.Z(_iTunesDB_Shadow, MMG.BB))
							{
								bool isValid = ULG.I(_database, _DeviceInfo.JB, _DeviceInfo.FB, iTunesStream);
								if (!isValid)
								{
									throw new ArgumentException("Database can't be written!");
								}
							}
							if (GetDeviceGeneration(_DeviceInfo) == 1)
							{
								ULG.vt(_iTunesDB_Shadow, _DeviceInfo.go);
							}

							DumpDatabase(MRG.I(18091));
							using (System.IO.FileStream copyStream = new FileStream(_iTunesDB_Shadow, FileMode.Open, FileAccess.Read))
							{
								if (!BNG.WJ(_connection, _iTunesDB, copyStream))
								{
									throw new ArgumentException("File can't be copied!");
								}
							}
							_databaseChanged = false;
						}

						// Callbacks are completed only after the device writes above succeed. An
						// exception skips them; the catch block then completes them as failed.
						foreach (UOG added in _dbHandler.AddedEntries)
						{
							// Disposes the source data held by each added entry before its
							// callback completes as Success.
							if (added.I != null)
								added.I.Dispose();

							((TOG)added).I.SC = IHK.Success;
							((TOG)added).I.OC();
						}
						// Removes each listed file from the device if it still exists; a Cancelled
						// status is kept, any other becomes Success.
						foreach (VOG removed in _dbHandler.RemovedEntries)
						{
							foreach (OLG entry in removed.I)
							{
								if (_connection.IB(entry.LB))
								{
									_connection.HB(entry.LB);
								}
							}
							if (((TOG)removed).I.SC != IHK.Cancelled)
								((TOG)removed).I.SC = IHK.Success;
							((TOG)removed).I.OC();
						}

						foreach (TOG pending in _dbHandler.PendingEntries)
						{
							pending.I.SC = IHK.Success;
							pending.I.OC();
						}
						// The ID list DB is cleared only on success; the catch block leaves it, so
						// those artwork IDs are handled again at the next flush.
						_dbHandler.AddedEntries.Clear();
						_dbHandler.RemovedEntries.Clear();
						_dbHandler.DB.Clear();
						_dbHandler.PendingEntries.Clear();
					}
					catch (System.Exception e)
					{
						// Every queued callback fails with the exception message and RC 0.
						foreach (UOG added in _dbHandler.AddedEntries)
						{
							if (added.I != null)
								added.I.Dispose();
							ReportFailure(((TOG)added).I, e.Message, 0);
						}
						foreach (VOG removed in _dbHandler.RemovedEntries)
							ReportFailure(((TOG)removed).I, e.Message, 0);
						foreach (TOG pending in _dbHandler.PendingEntries)
							ReportFailure(pending.I, e.Message, 0);
						_dbHandler.AddedEntries.Clear();
						_dbHandler.RemovedEntries.Clear();
						_dbHandler.PendingEntries.Clear();
					}
					finally
					{
						_synchronizationAllowed = true;
					}
				}
			}
		}

		/// <summary>
		/// Builds the shadow database and the handler only when no handler exists yet; later calls
		/// do nothing.
		/// </summary>
		public void CB()
		{
			if (_dbHandler == null)
			{
				if (_database == null)
				{
					Initialize();
				}
				ULG.I(_database, _iPodDBDirectory, _DeviceInfo.JB, _DeviceInfo.FB, _DeviceInfo.hd);
				Initialize(null);
			}
		}

		public void DB()
		{
		}

		/// <summary>
		/// AC and CC only set or clear _ioSuspended and always return true.
		/// </summary>
		public bool AC()
		{
			_ioSuspended = true;
			return true;
		}

		public bool CC()
		{
			_ioSuspended = false;
			return true;
		}

		/// <summary>
		/// For a track already in the shadow database, its artwork entries are passed to XB from
		/// index artworkCount-1 down to 0. Otherwise a new entry is created through UB, with the
		/// second flag set to 1 only for type TMG.FB. Then the track is linked to every item of one
		/// media type (FB uses PMG.CB, HB uses PMG.EB) or, by default, to its PMG.Z parents.
		/// </summary>
		private void GenerateArtworkForTrack(LNG track)
		{
			long thisTrackID = track.I;

			bool succeed = false;
			if (ULG.I(_database, thisTrackID))
			{
				int artworkCount;
				if (_database.SB(thisTrackID, out artworkCount) == 0)
				{
					for (int artIdx = artworkCount - 1; artIdx >= 0; artIdx--)
					{
						long artworkID;
						if (_database.TB(thisTrackID, artIdx, out artworkID) == 0)
						{
							_database.XB(thisTrackID, artworkID);
						}
					}
				}
				succeed = true;
			}
			else
			{
				succeed = _database.UB(thisTrackID, 0, 0, 24, track.HB != TMG.FB ? 0 : 1, 0, 0L, 0, (int)track.HB, 0, (int)YNK.EB(track.BB), track.Z) == 0;
			}

			if (succeed)
			{
				switch (track.HB)
				{
					case TMG.FB:
						foreach (SMG item in HB(PMG.CB))
						{
							ULG.I(_database, thisTrackID, item.TB);
						}
						break;

					case TMG.HB:
						foreach (SMG item in HB(PMG.EB))
						{
							ULG.I(_database, thisTrackID, item.TB);
						}
						break;

					default:
						long[] parentIDs = SB(thisTrackID, PMG.Z);
						foreach (long parentID in parentIDs)
						{
							ULG.I(_database, thisTrackID, parentID);
						}
						break;
				}
			}
		}
		#endregion

		#region General database operations

		public bool EB(out int count, PMG mediaType)
		{
			return _dbHandler.BB(out count, mediaType);
		}

		public bool FB(out long result, PMG mediaType, JKG cRef)
		{
			return _dbHandler.BB(out result, mediaType, cRef);
		}

		/// <summary>
		/// The change flag is set even when the handler call throws, and AB runs in every case, so
		/// the outermost call flushes to the device before returning.
		/// </summary>
		public bool GB(PMG mediaType, JKG cRef)
		{
			Z();
			try
			{
				return _dbHandler.BB(mediaType, _database, _saveLimit,
											_newlyAddedTracks.ToArray(), _localWorkDirectory,
												cRef);
			}
			finally
			{
				_databaseChanged = true;
				AB();
			}
		}

		/// <summary>
		/// With both QMG.Z and QMG.AB set, all media types from EC() are returned through the PMG
		/// overload; either flag alone queries the handler, and neither flag returns null.
		/// </summary>
		public SMG[] HB(QMG mix)
		{
			if ((mix & QMG.Z) == QMG.Z)
			{
				if ((mix & QMG.AB) == QMG.AB)
				{
					return HB(EC());
				}
			}
			if ((mix & QMG.AB) == QMG.AB)
			{
				return _dbHandler.BB(QMG.AB).ToArray();
			}
			if ((mix & QMG.Z) == QMG.Z)
			{
				return _dbHandler.BB(QMG.Z).ToArray();
			}
			return null;
		}

		/// <summary>
		/// The first call seeds the ID and location lists used by NB and OB, and only when one of
		/// them is empty.
		/// </summary>
		public SMG[] HB(PMG mediaType)
		{
			List<OLG> mediaElements = _dbHandler.BB(mediaType);

			if (_writtenFileTrackIDs.Count == 0 || _trackLocations.Count == 0)
			{
				foreach (OLG _me in mediaElements)
				{
					_writtenFileTrackIDs.Add(_me.TB);
					_trackLocations.Add(_me.Location);
				}
			}
			return mediaElements.ToArray();
		}

		public SMG IB(long itemID)
		{
			return _dbHandler.BB(itemID);
		}

		/// <summary>
		/// The shadow database is updated before the handler, and both happen inside one Z/AB
		/// bracket.
		/// </summary>
		public bool JB(SMG item, JKG cRef)
		{
			Z();
			try
			{
				ULG.I(_database, item);
				return _dbHandler.BB(item, cRef);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				_databaseChanged = true;
				AB();
			}
		}

		/// <summary>
		/// Unlike the sibling methods, any exception becomes false here, while the change flag is
		/// still set and AB still runs.
		/// </summary>
		public bool KB(long itemID, JKG cRef)
		{
			Z();
			try
			{
				if (_database == null)
				{
					bool retVal = Initialize();
				}
				return _dbHandler.BB(itemID, _database, _saveLimit,
										_newlyAddedTracks.ToArray(), _localWorkDirectory, cRef);
			}
			catch (System.Exception)
			{
				return false;
			}
			finally
			{
				_databaseChanged = true;
				AB();
			}
		}

		/// <summary>
		/// cRef must be non-null because OC is called on it without a check. Returns false for an
		/// unknown id, for PHB == 2, or when the save-limit key stays invalid after one reload. The
		/// artwork variant closest to height and width is chosen from the list JNG.I builds with
		/// 320. If that artwork file is missing on the device, the method returns false without
		/// completing cRef.
		/// </summary>
		public bool LB(long id, IDataTarget inputInfo, int width, int height, JKG cRef)
		{
			OLG runningComponent = _dbHandler.BB(id);
			if (runningComponent == null)
			{
				cRef.OC();
				VPK.I(MRG.I(18149), UPK.Quiet);
				return false;
			}
			if (runningComponent.PHB == 2)
			{
				cRef.OC();
				if (!_saveLimitValid)
				{
					VPK.I(MRG.I(18166), UPK.Quiet);
				}
				return false;
			}
			if (!_saveLimitValid)
			{
				ELG saveLimit = null;
				GenerateSaveLimitKey(ref saveLimit);
				if (!_saveLimitValid)
				{
					cRef.OC();
					if (!_saveLimitValid)
					{
						VPK.I(MRG.I(18189), UPK.Quiet);
					}
					return false;
				}
			}

			int imgFmt;
			ING[] subset = JNG.I(320, _saveLimit, id, runningComponent.QHB, _deviceControl, out imgFmt);
			if (subset == null || subset.Length == 0)
			{
				cRef.OC();
				return false;
			}
			ING selected = JNG.I(height, width, subset);
			bool writeSucceed = false;
			if (_connection.IB(selected.ArtworkFilePath))
			{
				using (System.IO.Stream artworkInputStream = _connection.Z(selected.ArtworkFilePath, MMG.Z))
				{
					using (System.IO.Stream requestedInputStream = inputInfo.FF(FileOptions.SequentialScan))
					{
						writeSucceed = JNG.I(selected, artworkInputStream, requestedInputStream, cRef);
					}
				}
				cRef.OC();
			}
			return writeSucceed;
		}

		/// <summary>
		/// Copies the stored device file into the target in 1 MiB chunks; cRef must be non-null for
		/// the unknown-id path.
		/// </summary>
		public bool MB(long inputTrackID, IDataTarget fileStream, JKG cRef)
		{
			SMG item = IB(inputTrackID);
			if (item == null)
			{
				cRef.OC();
				return false;
			}
			try
			{
				using (System.IO.Stream currentFile = _connection.Z(item.LB, MMG.Z))
				{
					using (System.IO.Stream newFile = fileStream.FF(FileOptions.SequentialScan))
					{
						CRG streamCopier = new CRG(currentFile, newFile, cRef, null, 1024 * 1024);
						streamCopier.I();
					}
				}
				return true;
			}
			catch (Exception e)
			{
				VPK.I(e.Message, UPK.Quiet);
				return false;
			}
		}

		/// <summary>
		/// Draws from QLG.I() until the value is not in _writtenFileTrackIDs, then reserves it so
		/// it cannot be handed out twice.
		/// </summary>
		public bool NB(out long newUniqueID, PMG mediaType)
		{
			bool notUnique = true;
			newUniqueID = 0;
			//do a loop, because we have to generate a unique ID for the entries
			while (notUnique)
			{
				newUniqueID = QLG.I();
				notUnique = _writtenFileTrackIDs.Contains(newUniqueID);
			}
			_writtenFileTrackIDs.Add(newUniqueID);
			return true;
		}

		/// <summary>
		/// Adds one file: checks the device, lazily loads the database and handler, then inside a
		/// Z/AB bracket reads tags, copies the file, updates the shadow database and queues the
		/// entry. cRef completes only at the flush in AB.
		/// </summary>
		public bool OB(long id, string title, string url, string albumPath, IDataSource fileContent,
											   PMG mediaType,
											   JKG cRef)
		{
			VPK.I(string.Concat(MRG.I(18214), title), UPK.Verbose);
			// Failure here is reported with code -36 and happens before Z(), so no AB runs.
			if (!NLG.I(_DeviceInfo))
			{
				string text = MRG.I(15072);
				VPK.I(text, UPK.Quiet);
				if (cRef != null)
				{
					cRef.CB = text;
					cRef.RC = -36;
					cRef.SC = IHK.Failure;
					cRef.OC();
				}
				return false;
			}
			if (_database == null)
			{
				Initialize();
			}
			if (_dbHandler == null)
			{
				ULG.I(_database, _iPodDBDirectory, _DeviceInfo.JB, _DeviceInfo.FB, _DeviceInfo.hd);
				Initialize(null);
			}
			if (_saveLimit == null)
			{
				CheckHashInfo(null);
			}
			Z();
			System.Drawing.Bitmap artworkFromFile;
			OLG newEntry;
			try
			{
				newEntry = new OLG();
				using (System.IO.Stream streamFromAudioFileToPut = fileContent.QF(FileOptions.RandomAccess))
				{
					if (streamFromAudioFileToPut == null || !streamFromAudioFileToPut.CanRead)
					{
						cRef.OC();
						return false;
					}
					DriveInfo currentDrive = new DriveInfo(_iPodRoot);
					// At least 1 MiB has to stay free: a 10 MiB file needs more than 11 MiB
					// available on the drive of _iPodRoot.
					if (streamFromAudioFileToPut.Length + (1 * 1024 * 1024) >= currentDrive.AvailableFreeSpace)
					{
						if (cRef != null)
						{
							cRef.CB = MRG.I(18249);
							cRef.SC = IHK.Failure;
							cRef.OC();
						}
						VPK.I(MRG.I(18274), UPK.Quiet);
						return false;
					}
					newEntry.TB = id;
					if (!NLG.I(newEntry, url, streamFromAudioFileToPut, mediaType, _iPodRoot, _trackLocations, out artworkFromFile))
					{
						VPK.I(string.Concat(MRG.I(18305), url), UPK.Quiet);
						if (cRef != null)
						{
							cRef.SC = IHK.Failure;
							cRef.OC();
						}
						return false;
					}
					// An album path that exists on the device and contains the device folder
					// (case-insensitively) replaces the stored path. Its Location is then built
					// from the album folder name, the MRG.I(504) separator and the url.
					if (!string.IsNullOrEmpty(albumPath))
					{
						if (_connection.IB(albumPath))
						{
							if (albumPath.ToLower().Contains(_DeviceInfo.QB.ToLower()))
							{
								newEntry.LB = albumPath;
								string parentFolder = Path.GetDirectoryName(albumPath);
								string foldernameOfAlbum = Path.GetFileNameWithoutExtension(parentFolder);
								newEntry.Location = string.Concat(foldernameOfAlbum, MRG.I(504), url);
								_trackLocations.Add(newEntry.Location);
							}
						}
					}

					// The full path is kept for the copy; the stored path keeps everything from
					// the first directory separator on, with '/' separators, e.g. "E:\Music\a.mp3"
					// becomes "/Music/a.mp3". A path without a separator makes Substring throw, so
					// the catch returns false.
					string pathToProcessFile = newEntry.LB;
					newEntry.LB = newEntry.LB.Substring(newEntry.LB.IndexOf(Path.DirectorySeparatorChar));
					newEntry.LB = newEntry.LB.Replace(Path.DirectorySeparatorChar, '/');
					_dbHandler.BB(newEntry, artworkFromFile);

					if (artworkFromFile != null)
					{
						JNG.I(_newlyAddedTracks.ToArray(), _saveLimit, artworkFromFile, newEntry.TB, newEntry.QHB, _deviceControl);
						_otherSupportedFilesAdded = true;
					}
					// Types PMG.CB and PMG.EB also update the video collections in the shadow
					// database.
					if (newEntry.RM == PMG.CB || newEntry.RM == PMG.EB)
					{
						List<LNG> videos = ULG.vp(_database);
						ULG.I(_database, videos, (SMG)newEntry, _DeviceInfo.XB);
					}

					// The file is written only if absent. The stream is rewound because tag
					// reading has already consumed it, and the target directory is created first
					// when missing.
					if (!File.Exists(pathToProcessFile))
					{
						string newDirectory = Path.GetDirectoryName(pathToProcessFile);
						if (!_connection.GB(newDirectory))
						{
							_connection.EB(newDirectory);
						}
						streamFromAudioFileToPut.Position = 0;
						using (System.IO.Stream tempDataStream = _connection.Z(pathToProcessFile, MMG.BB))
						{
							CRG streamCopier = new CRG(streamFromAudioFileToPut, tempDataStream, cRef, null, 1024 * 1024, false);
							streamCopier.I();
						}
					}

					if (_database != null)
					{
						int imgSize = (artworkFromFile != null) ? (artworkFromFile.Width * artworkFromFile.Height) : 0;
						ULG.I(_database, (SMG)newEntry, newEntry.RM, newEntry.QHB, imgSize, _DeviceInfo.XB);
						ULG.CB(_database, newEntry.TB);
						_databaseChanged = true;
					}

					// The entry goes to AddedEntries, so cRef reports Success or Failure only
					// after AB has written the device.
					_dbHandler.AddedEntries.Add(new UOG(newEntry, fileContent, artworkFromFile, cRef));
					return true;
				}
			}
			catch (System.Exception e)
			{
				VPK.I(e.Message, UPK.Quiet);
				return false;
			}
			finally
			{
				_databaseChanged = true;
				AB();
			}
		}

		public bool PB(long id, PMG type, out long outId)
		{
			outId = id;
			return true;
		}

		/// <summary>
		/// Video IDs are seeded only while the list is empty, so later calls do not duplicate them.
		/// </summary>
		public UMG[] QB()
		{
			List<LNG> collections = _dbHandler.xg();
			if (_writtenFileVideoIDs.Count == 0)
			{
				_writtenFileVideoIDs.AddRange(collections.ConvertAll(GetTrackID));
			}
			return collections.ToArray();
		}

		public UMG RB(long id)
		{
			return _dbHandler.wy(id);
		}

		public long[] SB(long id, PMG collectionType)
		{
			return _dbHandler.BB(id, collectionType).ToArray();
		}

		/// <summary>
		/// Same retry scheme as NB, but checked against _writtenFileVideoIDs.
		/// </summary>
		public bool TB(out long playlistID)
		{
			long chance = 0;
			//do a loop, because we have to generate a unique ID for the entries
			{
				bool isActive = true;
				while (isActive)
				{
					chance = QLG.I();
					isActive = _writtenFileVideoIDs.Contains(chance);
				}
			}
			_writtenFileVideoIDs.Add(chance);
			playlistID = chance;
			return true;
		}

		public bool UB(long id, string name, out UMG playlist, JKG cRef)
		{
			Z();
			try
			{
				playlist = _dbHandler.BB(id, name, cRef);
				ULG.I(_database, playlist);
				return true;
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// A playlist change only forces a database rewrite on generation 1 devices; on
				// other generations any pending change flag is left as it is.
				_databaseChanged |= GetDeviceGeneration(_DeviceInfo) == 1;
				AB();
			}
		}

		public bool VB(long playlistID, out long outPlaylistID)
		{
			outPlaylistID = playlistID;
			return true;
		}

		/// <summary>
		/// The handler gets _databaseChanged by reference and decides itself whether the change
		/// needs a database rewrite.
		/// </summary>
		public bool WB(long itemID, JKG cRef)
		{
			Z();
			try
			{
				return _dbHandler.BB(itemID, _database, cRef, ref _databaseChanged);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				AB();
			}
		}

		public bool XB(long pid, string title, JKG cRef)
		{
			Z();
			try
			{
				return _dbHandler.BB(pid, _database, title, cRef, ref _databaseChanged);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				AB();
			}
		}

		public bool YB(long pid, long artistID, JKG cRef)
		{
			Z();
			try
			{
				return _dbHandler.BB(pid, _database, artistID, cRef, ref _databaseChanged);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				AB();
			}
		}

		public bool ZB(long pid, long albumID, JKG cRef)
		{
			Z();
			try
			{
				return _dbHandler.CB(pid, _database, albumID, cRef, ref _databaseChanged);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				AB();
			}
		}

		/// <summary>
		/// Device types whose name contains "ipod." (case-insensitive) leave out PMG.BB and PMG.GB.
		/// </summary>
		public PMG EC()
		{
			if (_DeviceInfo.JB.ToLower().Contains("ipod."))
			{
				return PMG.AB | PMG.CB | PMG.DB | PMG.EB | PMG.FB;
			}
			else
				return PMG.AB | PMG.BB | PMG.CB | PMG.DB | PMG.EB | PMG.FB | PMG.GB;
		}

		/// <summary>
		/// Closes the handler; the shadow database reference is dropped without a ULG.vz call.
		/// </summary>
		public void Dispose()
		{
			if (_dbHandler != null)
				_dbHandler.xe();

			if (_database != null)
			{
				_database = null;
			}
		}
		#endregion

		#region device specific operations, only internal use

		/// <summary>
		/// Maps device value 0x10 to 1, 0x11 to 2 and 0x12 to 3; any other value throws, which
		/// stops handler creation and the flush in AB.
		/// </summary>
		private int GetDeviceGeneration(GNG device)
		{
			if (device.XB == 0x10)
				return 0x1;
			if (device.XB == 0x11)
				return 0x2;
			if (device.XB == 0x12)
				return 0x3;
			throw new System.ArgumentException("No database exist for this UDID");
		}

		/// <summary>
		/// Uploads only when OKG.I succeeds with the chapter and reference files. Each local file
		/// that exists replaces its device copy, and a failed upload throws into AB's catch.
		/// </summary>
		private void CopyInternalDatabaseToDevice()
		{
			string referenceFile = Path.Combine(_LocalDBDirectory, _iPodDBNames[4]);
			string chapterFile = Path.Combine(_LocalDBDirectory, _iPodDBNames[5]);
			if (OKG.I(chapterFile, referenceFile, _DeviceInfo.FB, _DeviceInfo.hd))
			{
				if (!_connection.GB(_iPodDBDirectory))
				{
					_connection.EB(_iPodDBDirectory);
				}
				foreach (string dbName in _iPodDBNames)
				{
					if (File.Exists(Path.Combine(_LocalDBDirectory, dbName)))
					{
						using (System.IO.FileStream copyStream = new FileStream(Path.Combine(_LocalDBDirectory, dbName), FileMode.Open, FileAccess.Read))
						{
							if (!BNG.WJ(_connection, Path.Combine(_iPodDBDirectory, dbName), copyStream))
							{
								throw new ArgumentException("File can't be copied!");
							}
						}
					}
				}
			}
			else
			{
				VPK.I("Can't get informations from iPod which database version is used and which firewireID it has! This can cause errors, because these informations are required.", UPK.Quiet);
			}
		}

		/// <summary>
		/// Writes the database to "&lt;key&gt;.shadow" in the local folder, overwriting any earlier
		/// dump with the same key.
		/// </summary>
		private void DumpDatabase(string modifyDataWithKey)
		{
			string filepath = Path.Combine(_LocalDBDirectory, modifyDataWithKey + ".shadow");
			FileStream file = new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
			try
			{
				ULG.Z(_database, file);
			}
			finally
			{
				if (file != null)
					file.Dispose();
			}
		}

		private bool OpenShadowDatabase(out JLG database)
		{
			return ULG.I(_connection, _iTunesDB_Shadow, 1, out database);
		}
		#endregion
	}
}
