/*
 * Base IAsyncResult that keeps the completed flag, the synchronous flag, the user state and a lock
 * object, which derived tasks set and use. Its wait handle is a manual-reset event made only when
 * someone first asks for it. A handle made after completion starts signalled, so a late waiter
 * does not block. Dispose closes the event and drops it.
 */
using System;
using System.Threading;

namespace ZALRELIN.Device
{
	/// <summary>
	/// 異步操作調用結果
	/// </summary>
	public class AsyncResult : IAsyncResult, IDisposable
	{
		/// <summary>
		/// Stays null until AsyncWaitHandle is read; completion code sets it only when it exists.
		/// </summary>
		internal ManualResetEvent resetEvent = null;
		internal bool isCompleted = false;
		internal object invokeSyncObject = new Object();
		protected bool synchronous = false;
		protected object userState = null;

		public AsyncResult()
		{
		}

		WaitHandle IAsyncResult.AsyncWaitHandle { get { return this.AsyncWaitHandle; } }

		public EventWaitHandle AsyncWaitHandle
		{
			get
			{
				if (this.resetEvent == null)
				{
					// Double-checked creation: the lock keeps two racing readers from each making
					// an event.
					lock (this.invokeSyncObject)
					{
						if (this.resetEvent == null)
						{
							this.resetEvent = new ManualResetEvent(false);
							// Completion may already have passed with no event to set, so the new
							// handle must start signalled or waiters would block forever.
							if (this.isCompleted)
							{
								bool re1 = this.resetEvent.Set();
							}
						}
					}
				}
				return this.resetEvent;
			}
		}





		/// <summary>
		///获取指示异步操作是否同步完成的值
		/// </summary>
		/// <returns>如果异步操作同步完成，则为 true；否则为 false。</returns>
		public Boolean CompletedSynchronously { get { return (this.isCompleted && this.synchronous); } }

		public Boolean Synchronous { get { return this.synchronous; } }

		/// <summary>
		/// 获取一个值，该值指示异步操作是否已完成。
		/// </summary>
		/// <returns>如果操作已完成，则为 true；否则为 false。</returns>
		public Boolean IsCompleted { get { return this.isCompleted; } }

		/// <summary>
		/// 获取一个用户定义的对象，它限定或包含关于异步操作的信息
		/// </summary>
		/// <returns>用户定义的对象，它限定或包含关于异步操作的信息。</returns>
		public Object AsyncState { get { return this.userState; } }

		public Object UserState { get { return this.userState; } }
		public Object SyncRoot { get { return this.invokeSyncObject; } }
		~AsyncResult()
		{
			// false skips closing the event, since the finalizer must not touch other managed
			// objects.
			this.Dispose(false);
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.resetEvent != null)
				{
					this.resetEvent.Close();
					this.resetEvent = null;
				}
			}
		}
	}
}
