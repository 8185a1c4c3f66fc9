/*
 * Holds progress and error state for one operation without doing any work itself. Callers set the
 * result, error text and code, report percentages through OnProgress, and end with FireComplete.
 * FireComplete pins ProgressPercentage at 100 and raises Complete. IProgressHelper gives
 * long-running loops one call that checks for cancellation under the progress object's SyncRoot
 * lock and otherwise forwards a percentage.
 */
using System;

namespace ZALRELIN.Device.BELVORIA
{
	internal class Progress : IProgress, ITaskProgresser
	{
		/// <summary>
		/// One shared instance returned by Empty; state written to it is seen by every user of
		/// Empty.
		/// </summary>
		private static Progress empty = new Progress();
		private string errorText;
		private SyncResult syncResult;
		private int errorCode;
		private bool userAbort;
		private object syncRoot;

		private int progressPercentage;
		private bool isComplete;

#region IProgress Members
		public Progress()
		{
		}

		public void OnProgress(int percent)
		{
			this.progressPercentage = percent;
		}

		public void FireComplete()
		{
			isComplete = true;
			OnComplete(EventArgs.Empty);
		}

		protected virtual void OnComplete(EventArgs e)
		{
			EventHandler handler = Complete;
			if (handler != null)
				handler(this, e);
		}

		public event EventHandler Complete;

		public int ProgressPercentage
		{
			get 
			{
				if (isComplete)
					return 100;
				return progressPercentage;
			}
		}

#endregion

		public bool UserAbort
		{
			get { return userAbort; }
		}

#region ISyncRootProvider 成员

		public object SyncRoot
		{ 
			get 
			{
				// Created on first access and then reused as the lock object.
				if (syncRoot == null)
					syncRoot = new object();
				return syncRoot;
			}
		}

#endregion

#region IErrorTextProvider 成员

		public string ErrorText
		{
			get { return this.errorText; }
			set { this.errorText = value; }
		}

#endregion

#region ISyncResultProvider 成员

		public SyncResult SyncResult
		{
			get { return syncResult; }
			set { syncResult = value; }
		}

#endregion

#region IErrorCodeProvider 成员

		public int ErrorCode
		{
			get { return this.errorCode;}
			set { this.errorCode = value; }
		}

#endregion

        public static Progress Empty
        {
            get { return empty; }
        }
	}

	internal static class IProgressHelper
	{
		/// <summary>
		/// Returns true when the caller should stop, and then sets syncResult to UserCanceled
		/// through the ref argument. Otherwise progress is forwarded only when the percent changed,
		/// and oldPercent is updated so that repeated calls with the same value stay silent.
		/// </summary>
		public static bool Async(IProgress asyncTask,
			ref SyncResult syncResult, ref int oldPercent, int currentPercent)
		{
			lock (asyncTask.SyncRoot)
			{
				if (asyncTask.UserAbort)
				{
					syncResult = SyncResult.UserCanceled;
					return true;
				}
			}

			if (currentPercent != oldPercent)
			{
				oldPercent = currentPercent;
				asyncTask.OnProgress(oldPercent);
			}

			return false;
		}

		/// <summary>
		/// Unlike the overload above, this writes UserCanceled onto the progress object itself and
		/// forwards every percent, whether or not it changed.
		/// </summary>
		public static bool Async(IProgress progress, int percent)
		{
			lock (progress.SyncRoot)
			{
				if (progress.UserAbort)
				{
					progress.SyncResult = SyncResult.UserCanceled;
					return true;
				}
			}
			progress.OnProgress(percent);
			return false;
		}
	}
}
