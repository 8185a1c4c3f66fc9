/*
 * Loads bookmarks from a backup's bookmark database into one BookmarkList. Load wraps OnLoadWorker
 * in an AsyncTask and starts it. The worker marks the manager Loading, clears the list, runs
 * BookmarkDBParseTask on the path from the device's BackupDiretoryInfo, accepts changes, and ends
 * in Loaded or LoadFailed.
 */
using System.Collections.Generic;
using ZALRELIN.Data;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
	internal class BookmarkManager : IBrowserMarkManager, IMobileResManager, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
        public BookmarkManager(iTunesBackupDevice device)
        {
			this.Device = device;
            this.Bookmarks = new BookmarkList(this);
        }

		public BookmarkList Bookmarks { get; private set; }
        IBookmarkList IBrowserMarkManager.Bookmarks { get { return Bookmarks; } }
		
		public iTunesBackupDevice Device { get; private set; }
		
		public SyncState SyncState { get; private set; }
		
		public int SyncVersion { get { return this.Bookmarks.SyncVersion; } }
		
		public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Read | MobileSyncSupports.Write; } }
		
		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			// Always asks for a forced reload and returns the started task.
			AsyncTask task = this.GetLoadTask(true, completed, userState);
			task.Start();
			return task;
		}
		
		public AsyncTask GetLoadTask(bool forceReload, SyncCompletedHandler completed, object userState)
		{
			return new AsyncTask(this.OnLoadWorker, forceReload, completed, userState);
		}
		
		/// <summary>
		/// The worker state is the boolean given to GetLoadTask, which the worker casts back.
		/// </summary>
		private bool OnLoadWorker(AsyncTask task, object userState)
		{
			this.SyncState = SyncState.Loading;

			bool force = (bool)userState;

			bool result = false;
			// Cleared first because the parse task skips ids already present; otherwise old items
			// would survive a reload.
			this.Bookmarks.ListClear();
			
			// This is an empty string when the database file is absent.
			string dbPath = this.Device.BackupDiretoryInfo.BookmarkDBFullPath;
			
			BookmarkDBParseTask t = new BookmarkDBParseTask(this, dbPath);
			// Runs the parse inside this task and takes its boolean result.
			result = task.ExecuteTask(t);
			
			// Runs whether or not the parse succeeded; only SyncState records a failure.
			this.Bookmarks.AcceptChanges();

			if (result)
			{
				this.SyncState = SyncState.Loaded;
			}
			else
			{
				this.SyncState = SyncState.LoadFailed;
			}

			return result;
		}
		
		public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
		{
			return null;
		}
		
		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			return null;
		}
		
		private void Clear(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Success)
			{
				this.Bookmarks.ListClear();
				this.SyncState = SyncState.Loaded;
			}
			else
			{
				this.SyncState = SyncState.LoadFailed;
			}
		}
		
		public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.List; } }
		
		public IAsyncTask Save(SyncCompletedHandler completed, object userState)
		{
			return null;
		}
		
		private void SaveCompleted(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Success)
			{
				this.Bookmarks.AcceptChanges();
			}
		}
	}
}
