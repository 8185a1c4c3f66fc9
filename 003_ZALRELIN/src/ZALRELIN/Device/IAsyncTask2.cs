namespace ZALRELIN.Device
{
	using System;

	/// <summary>
	/// Defines interface to access the asynchronous tasks.
	/// </summary>
	public interface IAsyncTask2 : IAsyncTask, IDisposable
	{
		/// <summary>
		/// Gets a value represents the result of this asynchronous operation.
		/// </summary>
		object Result { get; }

		/// <summary>
		/// Gets a value indicating a generic error code of this asynchronous operation.
		/// </summary>
		int ErrorCode { get; }

		/// <summary>
		/// Gets a value represents detailed error of this asynchronous operation.
		/// </summary>
		string ErrorText { get; }

		/// <summary>
		/// Gets an instance of <see cref="Exception"/> if this asynchronous operation has failed.
		/// </summary>
		Exception Error { get; }

		/// <summary>
		/// 异步操作完成回调 (使用SynchronizingObject对象保证线程)
		/// </summary>
		event SyncCompletedHandler Completed;

		/// <summary>
		/// 开始执行异步操作.
		/// </summary>
		event EventHandler Canceling;

		/// <summary>
		/// Waits for the pending asynchronous operation to complete.
		/// If the operation still running non-blocking, the current thread will instead be blocked.
		/// While blocked, it will continue to process messages and raise events as if
		/// it is non-blocking operation.
		/// At the same time, the operation result will be return.
		/// </summary>
		/// <returns>
		/// the operation result if the asynchronous operation completes;
		/// otherwise throw an instance of <see cref="TimeoutException"/>.
		/// </returns>
		/// <exception cref="TimeoutException">The operation was timeout.</exception>
		object WaitResult(int millisecondsTimeout);
	}
}
