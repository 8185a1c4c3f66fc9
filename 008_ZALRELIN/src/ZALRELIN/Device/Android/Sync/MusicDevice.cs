/*
 * Keeps an in-memory copy of the device's music library: the tracks live in the data set
 * collection, and albums, artists and genres are built from the same paged responses. LoadAsync
 * lets MediaListLoader page through the device, and it calls LoadList_Response once per page. That
 * handler rebuilds the lists on the first page and carries reserved placeholder files over into
 * the new list. SubmitAsync turns pending track changes into one packet job. ClearAsync sends
 * remove queries and then empties every local list. mSyncState moves through Loading, Saving,
 * Loaded and Error as these jobs start and finish.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Sync
{
	internal class MusicDevice : IMusicDevice, IMediaDevice, IDeviceComponent, ISyncDevice, ISyncHandler, ISyncSource, ISyncTarget, ISupportOrder, ISupportFileFilter, ISupportItemTypes
	{
		/// <summary>
		/// Sort orders offered to callers; the 3.1 list has six entries, and the 3.0 list is the
		/// same without the fifth.
		/// </summary>
		private static string[] OMIF31Order;
		private static string[] OMIF30Order;
		/// <summary>
		/// Cached order list; it is set only after a MIF version with a nonzero major number has
		/// been read.
		/// </summary>
		private string[] mSupportOrderList;

		private DeviceTasks mTasks;

		private StorageMusicDataSetCollection mDataSetCollection;
		private EntitySourceList mAlbumCollection;
		private EntitySourceList mArtistCollection;
		private EntitySourceList mGenreCollection;
		private MusicPlaylistSourceList mPlaylistCollection;

		private SyncState mSyncState;

		/// <summary>
		/// Files flagged Reserve, keyed by lower-cased URL; rebuilt on the first page of every
		/// load.
		/// </summary>
		private Dictionary<string, MusicFile> mReserved = new Dictionary<string, MusicFile>();
		/// <summary>
		/// Category id to instance, so every track with the same album id in one load shares one
		/// CategoryFile and the album list gets one entry.
		/// </summary>
		private Dictionary<int, CategoryFile> mAlbumMap = new Dictionary<int, CategoryFile>();
		private Dictionary<int, CategoryFile> mArtistMap = new Dictionary<int, CategoryFile>();
		private Dictionary<int, CategoryFile> mGenreMap = new Dictionary<int, CategoryFile>();

		public MusicDevice(DeviceTasks mTasks)
		{
			this.mTasks = mTasks;

			mDataSetCollection = new StorageMusicDataSetCollection(this);

			mAlbumCollection = new EntitySourceList();
			mArtistCollection = new EntitySourceList();
			mGenreCollection = new EntitySourceList();
			mPlaylistCollection = new MusicPlaylistSourceList(mTasks);
		}

		static MusicDevice()
		{
			OMIF31Order = new string[]
			{
				ResourceStrings.Get(5482),
				ResourceStrings.Get(5489),
				ResourceStrings.Get(5496),
				ResourceStrings.Get(5503),
				ResourceStrings.Get(5510),
				ResourceStrings.Get(5519)
			};
			OMIF30Order = new string[]
			{
				ResourceStrings.Get(5482),
				ResourceStrings.Get(5489),
				ResourceStrings.Get(5496),
				ResourceStrings.Get(5503),
				ResourceStrings.Get(5519)
			};
		}

		/// <summary>
		/// Resets the state to None and empties every local list without talking to the device.
		/// </summary>
		internal void ClearList()
		{
			mSyncState = SyncState.None;

			mDataSetCollection.ListClear();
			mAlbumCollection.Clear();
			mArtistCollection.Clear();
			mGenreCollection.Clear();
			mPlaylistCollection.ClearList();
		}

		#region [ Sync ] 实现

		public AsyncJob LoadAsync(AsyncCallbackHandler asyncCallback, object asyncState)
		{
			// Uses a default page size of 20 and no progress handler.
			return LoadAsync(20, null, asyncCallback, asyncState);
		}

		public AsyncJob LoadAsync(int pageSize, ProgressHandler progress, AsyncCallbackHandler asyncCallback, object asyncState)
		{
			// LoadList_Response later sets Loaded on the last page or Error on a failed page.
			mSyncState = SyncState.Loading;
			return MediaListLoader.Load(mTasks.Connection, pageSize, new IQResponseEventHandler(LoadList_Response), progress, asyncCallback, asyncState);
		}

		public AsyncJob SubmitAsync(AsyncCallbackHandler asyncCallback, object asyncState)
		{
			return SubmitAsync(asyncCallback, null, asyncState);
		}

		public AsyncJob SubmitAsync(AsyncCallbackHandler asyncCallback, ItemCallbackHandler itemCallback, object asyncState)
		{
			mSyncState = SyncState.Saving;
			// Submit_Callback runs as the task's own callback next to the caller's, so the device
			// state is updated.
			PacketJobTask task = new PacketJobTask(mTasks.Connection, new AsyncCallbackHandler(Submit_Callback), asyncCallback, asyncState);
			MusicFile[] changes = mDataSetCollection.GetChanges();
			int index = 0;
			while (index < changes.Length)
			{
				// CreateSubmitTask returns null when no packet is needed, for example for a
				// deleted file whose Id is 0, which it completes locally.
				task.Add(changes[index].CreateSubmitTask(itemCallback, asyncState));
				index++;
			}
			task.Start();
			return task;
		}

		private void Submit_Callback(object sender, AsyncResultArgs args)
		{
			// On failure the state stays at Saving.
			if (args.Status == AsyncStatus.Succeeded)
			{
				mSyncState = SyncState.Loaded;
			}
		}

		/// <summary>
		/// Returns null for a null node; otherwise it reuses the instance cached for the id or
		/// creates one, caching it and appending it to the visible list. For example, two tracks
		/// with album id 7 yield one CategoryFile.
		/// </summary>
		private CategoryFile GetCategory(MediaCategoryNode node, Dictionary<int, CategoryFile> categories, EntitySourceList list)
		{
			CategoryFile category = null;
			if (node != null)
			{
				if (!categories.TryGetValue(node.id, out category))
				{
					category = new CategoryFile(node.id, node.name);
					categories.Add(node.id, category);
					list.Add(category);
				}
			}
			return category;
		}

		private void LoadList_Response(object sender, IQResponseEventArgs args)
		{
			if (args.State == IQResponseType.response)
			{
				Dictionary<string, MusicFile> reserved = mReserved;
				// On the first page the old list is walked backwards, so removing by index leaves
				// the indices still to visit valid. Only files with the Reserve flag survive,
				// stored by lower-cased URL; every other file is dropped.
				if (args.IsFirstPage)
				{
					reserved.Clear();
					mAlbumMap.Clear();
					mArtistMap.Clear();
					mGenreMap.Clear();
					for (int index = mDataSetCollection.Count - 1; index >= 0; index--)
					{
						MusicFile file = (MusicFile)mDataSetCollection[index];
						mDataSetCollection.ListRemoveAt(index);
						if ((file.FieldChanged & MediaFieldFlag.Reserve) == MediaFieldFlag.Reserve)
						{
							reserved.Add(file.Url.ToLower(), file);
						}
					}
					mDataSetCollection.Clear();
					mAlbumCollection.Clear();
					mArtistCollection.Clear();
					mGenreCollection.Clear();
				}

				AudioResponse response = args.GetResponse<AudioResponse>();
				if (response.items != null)
				{
					// These maps persist across pages, like the collections themselves, and are
					// reset on the first page.
					Dictionary<int, CategoryFile> albums = mAlbumMap;
					Dictionary<int, CategoryFile> artists = mArtistMap;
					Dictionary<int, CategoryFile> genres = mGenreMap;
					AudioNode[] nodes = response.items;
					int index = 0;
					while (index < nodes.Length)
					{
						AudioNode node = nodes[index];
						CategoryFile album = GetCategory(node.album, albums, mAlbumCollection);
						CategoryFile artist = GetCategory(node.artist, artists, mArtistCollection);
						CategoryFile genre = GetCategory(node.genre, genres, mGenreCollection);
						MusicFile file;
						// The reserved map is filled on the first page and kept for later pages,
						// so any page can match a reserved file.
						if (reserved.TryGetValue(node.path.ToLower(), out file))
						{
							// A matched placeholder keeps its object identity: its flag is cleared
							// and its data is overwritten from the device node.
							file.ClearReserve();
							file.Update(node, album, artist, genre);
						}
						else
						{
							file = new MusicFile(this, node, album, artist, genre);
							mDataSetCollection.ListAdd(file);
						}
						// Accepting changes makes the loaded values the baseline, so a load is not
						// reported as pending edits.
						file.AcceptChanges();
						index++;
					}
				}

				// Every reserved file, matched or not, is put back into the collection once, after
				// the first page; later pages that match one update that same object in place.
				if (args.IsFirstPage)
				{
					foreach (MusicFile file in reserved.Values)
					{
						mDataSetCollection.Add(file);
					}
				}

				if (args.IsLastPage)
				{
					mSyncState = SyncState.Loaded;
				}
			}
			else
			{
				// Any non-response state marks the whole load as Error.
				mSyncState = SyncState.Error;
			}
		}

		public AsyncJob ClearAsync(AsyncCallbackHandler asyncCallback, object asyncState)
		{
			PacketJobTask task = new PacketJobTask(mTasks.Connection, new AsyncCallbackHandler(Clear_Callback), asyncCallback, asyncState);
			// Two remove queries run in one task; only the first has a handler, and that handler
			// also empties the playlists.
			task.Add(new IQPacket(IQPacketType.set, new MediaIQQuery(ResourceStrings.Get(5643), MediaAction.remove)), new IQResponseEventHandler(ClearAudio_Response), null);
			task.Add(new IQPacket(IQPacketType.set, new MediaIQQuery(ResourceStrings.Get(5660), MediaAction.remove)), null, null);
			task.Start();
			return task;
		}

		private void ClearAudio_Response(object sender, IQResponseEventArgs args)
		{
			// When the state is the enum's default value, the handler clears the playlists itself:
			// it loads them if they are not Loaded, clears them, submits, and blocks on each job.
			// If that submit succeeds, it rewrites the state to response, so the task counts this
			// step as succeeded.
			if (args.State == default(IQResponseType))
			{
				AsyncJob job;
				if (((ISyncSource)Playlists).SyncState != SyncState.Loaded)
				{
					job = ((ISyncSource)Playlists).LoadAsync(null, null);
					job.Wait();
				}
				Playlists.Clear();
				job = ((ISyncTarget)Playlists).SubmitAsync(null, null);
				if (job.Wait())
				{
					args.State = IQResponseType.response;
				}
				// In both branches the local playlist list ends up empty and marked Loaded.
				mPlaylistCollection.ListClear();
				mPlaylistCollection.SyncState = SyncState.Loaded;
			}
			else
			{
				mPlaylistCollection.ListClear();
				mPlaylistCollection.SyncState = SyncState.Loaded;
			}
		}

		private void Clear_Callback(object sender, AsyncResultArgs args)
		{
			if (args.Status == AsyncStatus.Succeeded)
			{
				// Local lists are emptied only after the device side succeeded; otherwise the
				// state becomes Error and the lists are kept.
				mDataSetCollection.ListClear();
				mPlaylistCollection.ListClear();
				mArtistCollection.Clear();
				mAlbumCollection.Clear();
				mGenreCollection.Clear();
				mSyncState = SyncState.Loaded;
			}
			else
			{
				mSyncState = SyncState.Error;
			}
		}

		public AsyncJob SyncProcess(SyncRule rule, AsyncCallbackHandler asyncCallback, object asyncState)
		{
			// Ignore, and Load when already Loaded, finish at once through a CompletedJob; any
			// rule not listed here throws.
			switch (rule)
			{
				case SyncRule.Ignore:
					return new CompletedJob(true, asyncCallback, asyncState);
				case SyncRule.Load:
					if (SyncState == SyncState.Loaded)
					{
						return new CompletedJob(true, asyncCallback, asyncState);
					}
					return LoadAsync(asyncCallback, asyncState);
				case SyncRule.Clear:
					return ClearAsync(asyncCallback, asyncState);
				default:
					throw new ArgumentOutOfRangeException(ResourceStrings.Get(137));
			}
		}

		public AsyncJob ReverseSyncProcess(SyncRule rule, AsyncCallbackHandler asyncCallback, object asyncState)
		{
			return null;
		}

		#endregion

		#region [ Device ] 实现

		public PacketConnection Connection
		{
			get { return mTasks.Connection; }
		}

		public DeviceTasks Tasks
		{
			get { return mTasks; }
		}

		public SyncDirection SupportSyncDirection
		{
			get { return SyncDirection.Both; }
		}

		public SyncState SyncState
		{
			get { return mSyncState; }
		}

		public int SyncVersion
		{
			// The sum of the two versions changes whenever either collection's version changes.
			get { return ((IVersioned)mDataSetCollection).Version + ((IVersioned)mPlaylistCollection).Version; }
		}

		public SyncType SupportSyncType
		{
			get { return SyncType.All; }
		}

		public string[] SupportOrderList
		{
			get
			{
				// Versions with major 0, and any exception while reading the version, return the
				// 3.1 list without caching it, so the next call reads the version again. A version
				// of 3.0 caches the 3.0 list; 3.1 or 4.2 caches the 3.1 list.
				if (mSupportOrderList != null)
				{
					return mSupportOrderList;
				}
				try
				{
					Version mifVersion = mTasks.MobileDevice.MIFVersion;
					if (mifVersion.Major == 0)
					{
						return OMIF31Order;
					}
					if (mifVersion.CompareTo(new Version(3, 1)) >= 0)
					{
						mSupportOrderList = OMIF31Order;
					}
					else
					{
						mSupportOrderList = OMIF30Order;
					}
					return mSupportOrderList;
				}
				catch
				{
					return OMIF31Order;
				}
			}
		}

		public FileFilter SupportFileFilter
		{
			// A new filter for audio files is created on every read.
			get { return FileFilters.Create(FileCategory.Audio); }
		}

		public ItemTypes SupportItemTypes
		{
			get { return ItemTypes.All; }
		}

		#endregion

		#region [ Media ] 实现

		public ISyncItemChangeList SyncChanges
		{
			get { return mDataSetCollection; }
		}

		public IEntitySourceList ArtistList
		{
			get { return mArtistCollection; }
		}

		public IEntitySourceList AlbumList
		{
			get { return mAlbumCollection; }
		}

		public IEntitySourceList GenreList
		{
			get { return mGenreCollection; }
		}

		public IPlaylistCollection Playlists
		{
			get { return mPlaylistCollection; }
		}

		#endregion
	}
}
