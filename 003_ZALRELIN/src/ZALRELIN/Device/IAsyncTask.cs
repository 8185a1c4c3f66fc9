namespace ZALRELIN.Device
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Defines interface to access the asynchronous tasks.
	/// </summary>
	public interface IAsyncTask : IAsyncResult
	{
		/// <summary>
		/// Gets a value indicating whether the asynchronous operation completed sucessfully.
		/// </summary>
		bool IsSuccessCompleted { get; }

		/// <summary>
		/// Gets a value indicating whether the cancellation has been requested and being executed.
		/// </summary>
		bool IsCancelled { get; }

		/// <summary>
		/// Gets a value for an object to use as a lock to synchronize the AsyncTask execution.
		/// </summary>
		object SyncRoot { get; }
		
		/// <summary>
		/// Something to report on this asynchronous operation.
		/// </summary>
		event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Request cancel pending AsyncTask execution.
		/// </summary>
		void Cancel();

		/// <summary>
		/// Waits for this asynchronous operation to complete.
		/// </summary>
		/// <returns>
		/// true if the asynchronous operation completes;false if the asynchronous operation wasn't completed.
		/// </returns>
		bool WaitDone();

		/// <summary>
		/// Waits for this asynchronous operation to complete.
		/// </summary>
		/// <param name="millisecondsTimeout">The amount of time to wait. In milliseconds.</param>
		/// <returns>
		/// true if the asynchronous operation completes; false if the asynchronous operation wasn't completed.
		/// </returns>
		bool WaitDone(int millisecondsTimeout);
	}
}
