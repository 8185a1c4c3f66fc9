/*
 * Keeps one StatItem for each of ten kinds of data on a BackupDevice and exposes them through
 * IDataStatistics. Reset raises syncVersion, returns the state to Idle and zeroes the count and
 * size of every item. Load does no work and returns a DummyAsyncTask built with false, together
 * with the caller's callback and user state.
 */
namespace ZALRELIN.Device.Backup
{
	/// <summary>
	/// 读同步数据
	/// </summary>
	internal class Statistics : IDataStatistics, IMobileReadSync
	{

		private BackupDevice device;
		private SyncState syncState;
		private int syncVersion;

		private StatItem contacts;
		private StatItem sms;
		private StatItem photos;
		private StatItem musics;
		private StatItem movies;
		private StatItem apps;
		private StatItem calllog;
		private StatItem events;
		private StatItem medias;
		private StatItem	playlists;

		internal Statistics(BackupDevice device)
		{
			this.device = device;
			this.contacts = new StatItem();
			this.sms = new StatItem();
			this.photos = new StatItem();
			this.movies = new StatItem();
			this.musics = new StatItem();
			this.apps = new StatItem();
			this.events = new StatItem();
			this.calllog = new StatItem();
			this.medias = new StatItem();
			this.playlists = new StatItem();
		}
		public SyncState SyncState { get { return this.syncState; } }
		public int SyncVersion { get { return this.syncVersion; } }
		public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }
		public IStatItem Contacts { get { return this.contacts; } }
		public IStatItem Sms { get { return this.sms; } }
		/// <summary>
		/// AppInfo is backed by the apps field.
		/// </summary>
		public IStatItem AppInfo { get { return this.apps; } }
		public IStatItem Photos { get { return this.photos; } }
		public IStatItem Musics { get { return this.musics; } }
		public IStatItem Movies { get { return this.movies; } }
		public IStatItem Calllog { get { return this.calllog; } }
		public IStatItem Events { get { return this.events; } }
		public IStatItem Playlists { get { return this.playlists; } }
		public IStatItem Medias { get { return this.medias; } }

		/// <summary>
		/// The version rises on every reset, so SyncVersion read before a reset differs from the
		/// value read after it.
		/// </summary>
		internal void Reset()
		{
			this.syncVersion++;
			// Only counts and sizes are zeroed below; each item's statState and IsDirtied are left
			// as they were.
			this.syncState = SyncState.Idle;
			this.contacts.Reset();
			this.sms.Reset();
			this.photos.Reset();
			this.movies.Reset();
			this.musics.Reset();
			this.apps.Reset();
			this.events.Reset();
			this.calllog.Reset();
			this.medias.Reset();
			this.playlists.Reset();
		}

		/// <summary>
		/// 未实现
		/// </summary>
		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			// Nothing is read from the device; the callback and userState are handed to the dummy
			// task as they are.
			return new DummyAsyncTask(false, callback, userState);
		}
	}
}
