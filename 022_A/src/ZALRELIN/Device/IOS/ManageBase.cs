using System;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Base of the library manager: the player it works on and that player's media database.
    /// A transaction keeps the database edits of the tasks between BeginTransaction and Commit, and
    /// writes them to the player once, when the commit task runs on the write connection.
    /// </summary>
    internal class IOSLibManageBase : IDisposable
    {
        protected PodDevice device;

        public IOSLibManageBase(PodDevice device)
        {
            this.device = device;
        }

        ~IOSLibManageBase()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal PodDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// Null until the base device has its database (before it is connected).
        /// </summary>
        public IMediaDB MediaDB
        {
            get { return device.BaseDevice.MediaDB; }
        }

        public bool BeginTransaction()
        {
            MediaDB.SuspendSync();
            return true;
        }

        /// <summary>
        /// The edits already made stay in the database; ending the transaction writes them when the
        /// last task queued before it has run.
        /// </summary>
        public void Rollback()
        {
            device.MediaWriteConn.AddTaskDelayCommit(AsyncTask.NewTask(string.Empty, PerformSync, null, null));
        }

        public IAsyncTask Commit(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = AsyncTask.NewTask(string.Empty, PerformSync, callback, userState);
            device.MediaWriteConn.AddTaskDelayCommit(task);
            return task;
        }

        private bool PerformSync(AsyncTask task)
        {
            MediaDB.PerformSync();
            return true;
        }
    }

    /// <summary>
    /// Base of the managers of one media type (the movie manager): the player, its database and
    /// its two media connections.
    /// </summary>
    internal class MediaManageBase : IDisposable
    {
        protected PodDevice device;
        protected MediaCapacitability capacitabilities;

        public MediaManageBase(PodDevice device, MediaType mediaType)
        {
            this.device = device;
        }

        ~MediaManageBase()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public PodDevice Device
        {
            get { return device; }
        }

        public IMediaDB MediaDB
        {
            get { return device.BaseDevice.MediaDB; }
        }

        public IAsyncTaskScheduler ReadConn
        {
            get { return device.MediaReadConn; }
        }

        public Transaction WriteConn
        {
            get { return device.MediaWriteConn; }
        }
    }

    /// <summary>
    /// The music side of the player's library.
    /// </summary>
    internal class IOSMusicManager
    {
        /// <summary>
        /// The audio files the player takes.
        /// </summary>
        internal static string[] supportFileExtensions = new string[] { "mp3", "m4a", "m4p", "m4b", "aac", "wav", "aif", "m4r" };
    }
}
