/*
 * Loads calendars and events from a backup's calendar database into two lists. Load builds an
 * AsyncTask around OnLoadWorker and starts it. The worker marks the manager Loading and clears
 * both lists. It then runs one CalendarDBParseTask with this manager and the calendar path from
 * the device's BackupDiretoryInfo, accepts changes on both lists, and ends in Loaded or
 * LoadFailed.
 */
using System.Collections.Generic;
using ZALRELIN.Data;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
	internal class CalendarManager : ICalendarManager, IMobileResManager, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
        public CalendarManager(iTunesBackupDevice device)
        {
			this.Device = device;
			
            this.Calendars = new CalendarList(this);
            this.Events = new CalendarEventList(this);
        }

		public CalendarEventList Events { get; private set; }
        ICalendarEventList ICalendarManager.Events { get { return Events; } }
		
        public CalendarList Calendars { get; private set; }
        ICalendarList ICalendarManager.Calendars { get { return Calendars; } }
		
		public iTunesBackupDevice Device { get; private set; }
		
		public SyncState SyncState { get; private set; }
		
		/// <summary>
		/// The sum of both list versions, so a change in either list moves it; versions 2 and 3
		/// give 5.
		/// </summary>
		public int SyncVersion { get { return this.Events.SyncVersion + this.Calendars.SyncVersion; } }
		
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
		/// The boolean state comes from the forceReload argument of GetLoadTask.
		/// </summary>
		private bool OnLoadWorker(AsyncTask task, object userState)
		{
			this.SyncState = SyncState.Loading;

			bool force = (bool)userState;

			bool result = false;
			// Both lists are cleared before parsing so a reload doesn't mix old and new items.
			this.Calendars.ListClear();
			this.Events.ListClear();
			
			// The path is an empty string when the calendar database is absent, and the parse
			// task's result then decides success.
			CalendarDBParseTask t = new CalendarDBParseTask(this, this.Device.BackupDiretoryInfo.CalendarDBFullPath);
			result = task.ExecuteTask(t);
			
			// Changes are accepted on both lists whatever the result; only SyncState reports a
			// failure.
			this.Calendars.AcceptChanges();
			this.Events.AcceptChanges();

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
		
		/// <summary>
		/// On a successful result, empties both lists and marks the manager Loaded; any other
		/// result sets LoadFailed.
		/// </summary>
		private void Clear(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Success)
			{
				this.Calendars.ListClear();
				this.Events.ListClear();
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
				this.Calendars.AcceptChanges();
				this.Events.AcceptChanges();
			}
		}
	}
}
