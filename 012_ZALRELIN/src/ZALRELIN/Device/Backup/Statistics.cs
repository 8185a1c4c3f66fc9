/*
 * Tracks item counts and total sizes for twelve data categories of one device, such as contacts,
 * messages, media, apps and books. The constructor builds one StatItem per category, and the
 * IStatItem properties hand out those same instances rather than copies. Reset increments
 * SyncVersion, returns SyncState to None, and zeroes and marks dirty every item in place, so a
 * caller holding an older SyncVersion or item reference can see that the totals were cleared. Load
 * does no reading itself, and SyncSupports reports read-only access.
 */
namespace ZALRELIN.Device.Backup
{
    internal class Statistics : IDataStatistics, IMobileReadSync
    {
        private IMobileDevice device;
        /// <summary>
        /// Only Reset assigns this in the class, always setting SyncState.None.
        /// </summary>
        private SyncState syncState;
        /// <summary>
        /// Starts at 0 and goes up by one on each Reset, so a reader that saved an earlier value
        /// can tell the totals were cleared since then.
        /// </summary>
        private int syncVersion;
        private StatItem contacts;
        private StatItem sms;
        private StatItem mms;
        private StatItem photos;
        private StatItem musics;
        private StatItem movies;
        private StatItem apps;
        private StatItem calllog;
        private StatItem events;
        private StatItem medias;
        private StatItem playlists;
        private StatItem books;

        /// <summary>
        /// Every category gets its own StatItem here, so no property ever returns null. The
        /// parameterless StatItem constructor marks each one dirtied before any counts exist.
        /// </summary>
        internal Statistics(IMobileDevice device)
        {
            this.device = device;
            contacts = new StatItem();
            sms = new StatItem();
            mms = new StatItem();
            photos = new StatItem();
            movies = new StatItem();
            musics = new StatItem();
            apps = new StatItem();
            events = new StatItem();
            calllog = new StatItem();
            medias = new StatItem();
            playlists = new StatItem();
            books = new StatItem();
        }

        /// <summary>
        /// Items are reset in place, not replaced, so IStatItem references that callers already
        /// hold see the zeroed count and size and the dirty flag.
        /// </summary>
        internal void Reset()
        {
            syncVersion++;
            syncState = SyncState.None;
            contacts.Reset();
            sms.Reset();
            mms.Reset();
            photos.Reset();
            movies.Reset();
            musics.Reset();
            apps.Reset();
            events.Reset();
            calllog.Reset();
            medias.Reset();
            playlists.Reset();
            books.Reset();
        }

        /// <summary>
        /// Nothing is read or counted here. The result is a DummyAsyncTask built from false, the
        /// callback and the user state, and no StatItem is touched.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return new DummyAsyncTask(false, callback, userState);
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            // Fixed at Read for every instance.
            get { return MobileSyncSupports.Read; }
        }

        public IStatItem Contacts
        {
            get { return contacts; }
        }

        public IStatItem Sms
        {
            get { return sms; }
        }

        public IStatItem MMS
        {
            get { return mms; }
        }

        /// <summary>
        /// Backed by the apps field, despite the different name.
        /// </summary>
        public IStatItem AppInfo
        {
            get { return apps; }
        }

        public IStatItem Photos
        {
            get { return photos; }
        }

        public IStatItem Musics
        {
            get { return musics; }
        }

        public IStatItem Movies
        {
            get { return movies; }
        }

        public IStatItem Calllog
        {
            get { return calllog; }
        }

        public IStatItem Events
        {
            get { return events; }
        }

        public IStatItem Playlists
        {
            get { return playlists; }
        }

        public IStatItem Medias
        {
            get { return medias; }
        }

        public IStatItem Books
        {
            get { return books; }
        }
    }

    /// <summary>
    /// Holds one category's item count and total size. IsDirtied is true for an item built empty or
    /// just reset, and false for one built with a known count and size.
    /// </summary>
    internal class StatItem : IStatItem
    {
        private long size;
        private int count;
        private bool isDirtied;
        internal SyncState statState;

        public StatItem()
        {
            isDirtied = true;
        }

        public StatItem(int count, long size)
        {
            this.count = count;
            this.size = size;
            isDirtied = false;
        }

        public void Reset()
        {
            count = 0;
            size = 0;
            isDirtied = true;
        }

        public long Size
        {
            get { return size; }
            set { size = value; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public bool IsDirtied
        {
            get { return isDirtied; }
            set { isDirtied = value; }
        }
    }
}
