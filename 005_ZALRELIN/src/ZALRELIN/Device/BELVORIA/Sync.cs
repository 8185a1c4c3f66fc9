/*
 * Copies streams with progress reporting and runs queued commands one at a time on a background
 * worker. WriteProcessStream forwards everything to an inner stream and, after each write, turns
 * the running byte count into a percentage for IProgressHelper.Async, throwing
 * WirteProcessStreamUserAbortException when that call returns true. StreamProcessCopyer copies
 * chunk by chunk, checking IProgress.UserAbort under its SyncRoot lock and recording Running,
 * UserAbort or Error before optionally firing completion; StreamCopyer is the same loop without
 * progress. Synchronizer feeds ICommand items to a private WorkThread that runs them in queue
 * order on a dedicated thread or on thread-pool work items, raising a cancellable TaskExecuting
 * before each command and QueueEmpty after the last. DelegateAsyncTask wraps a delegate as both
 * ICommand and IAsyncResult, so the ISynchronizeInvoke methods run delegates on that worker and
 * wait on its ManualResetEvent.
 */
namespace ZALRELIN.Device.BELVORIA
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using ZALRELIN.Common;
	using Tasks;

	/// <summary>
	/// Thrown from WriteProcessStream.Write when IProgressHelper.Async returns true; the message is
	/// always "UserAbort".
	/// </summary>
	public class WirteProcessStreamUserAbortException : Exception
	{
		public WirteProcessStreamUserAbortException() : base("UserAbort")
		{
			
		}
	}

	/// <summary>
	/// Every member forwards to the wrapped stream; only Write adds work, counting bytes and
	/// reporting progress against an expected total.
	/// </summary>
	internal class WriteProcessStream : Stream
	{
		private Stream stream;
		private IProgress progress;
		/// <summary>
		/// Expected total in bytes, used as the denominator of the percentage in Write.
		/// </summary>
		private long writeSize=0;
	
		/// <summary>
		/// Running count of bytes written, held at or below writeSize so the percentage cannot pass
		/// 100.
		/// </summary>
		private long hasWriteLength=0;
		/// <summary>
		/// This field and oldPercent are passed by ref to IProgressHelper.Async on every write, so
		/// whatever that call stores in them carries over from one write to the next.
		/// </summary>
		private SyncResult syncResult;
		private int oldPercent;

		public WriteProcessStream(Stream stream, IProgress progress, long writeSize)
		{
			this.stream = stream;
			this.progress = progress;
			this.writeSize = writeSize;
		}

		public override bool CanRead
		{
			get { return stream.CanRead; }
		}

		public override bool CanSeek
		{
			get { return stream.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return stream.CanWrite; }
		}

		public override void Flush()
		{
			stream.Flush();
		}

		public override long Length
		{
			get { return stream.Length; }
		}

		public override long Position
		{
			get
			{
				return stream.Position;
			}
			set
			{
				stream.Position = value;
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return stream.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			stream.Write(buffer, offset, count);
			
			// The count grows only after the inner write returns; if that write throws, the count
			// stays as it was.
			this.hasWriteLength += count;

			// Clamp: with writeSize 1000, two writes of 600 give 1200, which becomes 1000, so the
			// percentage is 100 rather than 120.
			if(this.writeSize < this.hasWriteLength)
			{	
				this.hasWriteLength = Math.Min(this.writeSize,this.hasWriteLength);
			}

			// Multiplying before dividing keeps integer precision: 250 of 1000 bytes gives
			// 25000/1000 = 25.
			int percent = (int)(this.hasWriteLength*100/this.writeSize);

			// The abort exception is thrown after the chunk has already reached the inner stream.
			if(IProgressHelper.Async(this.progress,ref syncResult,ref this.oldPercent,percent) == true)
			{
				throw new WirteProcessStreamUserAbortException();
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return stream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			stream.SetLength(value);
		}
	}

	/// <summary>
	/// Copies srcStream to destStream in bufferSize chunks, reporting progress and an outcome
	/// through IProgress and optionally through the complete delegate.
	/// </summary>
	internal class StreamProcessCopyer
	{
		private Stream srcStream;
		private Stream destStream;
		private IProgress progress;
		private SyncCompletedHandler complete;
		private int bufferSize;
		/// <summary>
		/// When false, Excute skips the final OnProgress(100), FireComplete and the complete
		/// callback.
		/// </summary>
		private bool invokeComplete=true;

		public StreamProcessCopyer(Stream srcStream,Stream destStream,IProgress progress,SyncCompletedHandler complete,int bufferSize,bool invokeComplete)
		{
			if(srcStream == null)
			{
				throw new ArgumentNullException("srcStream");
			}

			if(destStream == null)
			{
				throw new ArgumentNullException("destStream");
			}
			
			if(progress == null)
			{
				throw new ArgumentNullException("controller");
			}
			
			if(bufferSize <=0)
			{
				throw new ArgumentNullException("bufferSize");	
			}

			this.srcStream = srcStream;
			this.destStream = destStream;
			this.progress = progress;
			this.complete = complete;
			this.bufferSize = bufferSize;
			this.invokeComplete = invokeComplete;
		}

		/// <summary>
		/// Same as the main constructor with invokeComplete set to true.
		/// </summary>
		public StreamProcessCopyer(Stream srcStream,Stream destStream,IProgress progress,SyncCompletedHandler complete,int bufferSize):this(srcStream,destStream,progress,complete,bufferSize,true)
		{
			
		}
		/// <summary>
		/// 复制文件
		/// </summary>
		public void Excute()
		{
			// Reset before the copy so an abort or error reported below belongs to this run.
			this.progress.SyncResult = SyncResult.Running;

			this.progress.ErrorText = string.Empty;
			
			byte[] buffer = new byte[this.bufferSize];
			
			int readBytes=0;
			long countReadBytes = 0;

			try
			{
				// Length is read once; the percentage below is bytes read so far over this value,
				// e.g. 1024 of 4096 gives 25.
				long length = this.srcStream.Length;
			
				while((readBytes = this.srcStream.Read(buffer,0,buffer.Length)) > 0)
				{
					countReadBytes += readBytes;

					// The abort check sits between reading a chunk and writing it, so on abort the
					// chunk just read is dropped and the loop ends with UserAbort.
					lock(this.progress.SyncRoot)
					{
						if(this.progress.UserAbort == true)
						{
							this.progress.SyncResult = SyncResult.UserAbort;
							break;
						}
					}

					this.destStream.Write(buffer,0,readBytes);
					// Flushed after every chunk so the destination holds all data read so far.
					this.destStream.Flush();
					// Math.Min caps the value at 100 in case more bytes are read than Length
					// reported at the start.
					this.progress.OnProgress(Math.Min((int)((double)countReadBytes/(double)length*100.0),100));
				}
			}
			catch(Exception ex)
			{
				// Any exception from Length, Read, Write, Flush or OnProgress ends the copy here;
				// it is logged and turned into Error, and the completion steps below still run.
				Loger.WriteLine(string.Format("Stream Copy Exception:{0}",ex.Message),LogLevel.Exception);

				this.progress.SyncResult = SyncResult.Error;
				this.progress.ErrorText = "Read Stream or Write Error";
			}

			// Runs for every outcome; this method sets no success state of its own, so a normal
			// finish reports whatever SyncResult holds after Running.
			if(this.invokeComplete == true)
			{
				this.progress.OnProgress(100);
				this.progress.FireComplete();	

				if(this.complete != null) 
				{
					// The copier is passed as sender; the other arguments are null, the final
					// SyncResult, 0 and the ErrorText.
					this.complete(this,new SyncCompletedEventArgs(null,this.progress.SyncResult,0,this.progress.ErrorText));
				}
			}
		}
	}
	
	/// <summary>
	/// Plain chunked copy with no progress or abort check; exceptions from either stream reach the
	/// caller.
	/// </summary>
	internal class StreamCopyer
	{
		private Stream srcStream;
		private Stream destStream;
		private int bufferSize;
		
		public StreamCopyer(Stream srcStream,Stream destStream,int bufferSize)
		{
			if(srcStream == null)
			{
				throw new ArgumentNullException("srcStream");
			}

			if(destStream == null)
			{
				throw new ArgumentNullException("destStream");
			}
			
			if(bufferSize <=0)
			{
				throw new ArgumentNullException("bufferSize");	
			}

			this.srcStream = srcStream;
			this.destStream = destStream;
			this.bufferSize = bufferSize;
		}

		/// <summary>
		/// 复制文件
		/// </summary>
		public void Excute()
		{
			byte[] buffer = new byte[this.bufferSize];
			
			int readBytes=0;
			long countReadBytes = 0;

			
			long length = this.srcStream.Length;
			
			// Loops until Read returns 0, flushing the destination after each chunk.
			while((readBytes = this.srcStream.Read(buffer,0,buffer.Length)) > 0)
			{
				countReadBytes += readBytes;
				this.destStream.Write(buffer,0,readBytes);
				this.destStream.Flush();
			}
		}
	}

#region

	/// <summary>
	/// Passed to each TaskExecuting handler before a command runs; setting Cancel to true makes the
	/// worker skip that command.
	/// </summary>
	public class CommadExecuteArgs : EventArgs
	{
		private bool cancel;
		private ICommand commmad;

		internal CommadExecuteArgs(ICommand cmd)
		{
			this.cancel = false;
			this.commmad = cmd;
		}

		internal CommadExecuteArgs(bool cancel,ICommand cmd)
		{
			this.cancel = cancel;
			this.commmad = cmd;
		}

		public bool Cancel
		{
			get
			{
				return this.cancel;
			}
			set
			{
				this.cancel = value;
			}
		}

		public ICommand Commmad
		{
			get
			{
				return this.commmad;
			}
		}
	}

	/// <summary>
	/// Runs queued commands on one worker and implements ISynchronizeInvoke on top of that queue.
	/// </summary>
	public class Synchronizer : ISynchronizeInvoke,IDisposable
	{
		#region InnerClass

		/// <summary>
		/// Owns the queue of ICommand items and the loop that drains it, either on its own thread
		/// or on thread-pool work items.
		/// </summary>
		private class WorkThread : IDisposable
		{
			#region local member

			private Thread workingThread;

			
			private ApartmentState threadApartment;

			/// <summary>
			/// True when no drain loop should be running; read and written only under
			/// endLoopSyncRoot.
			/// </summary>
			private bool isEndLoop;
			/// <summary>
			/// Wakes the dedicated thread after an enqueue or Stop; a Set with no waiter stays
			/// signalled, so the next WaitOne returns at once.
			/// </summary>
			protected AutoResetEvent resetEvent;
			private Queue workItemQueue;
			private Synchronizer owner;
			
			private bool useThreadPool;

			/// <summary>
			/// Held while each command and its TaskExecuting event run; exposed so outside code can
			/// keep out of a running command.
			/// </summary>
			private object syncRoot;
			
			private readonly object endLoopSyncRoot = new object();
			#endregion

			#region constructors

			/// <summary>
			/// autoStart applies only to the dedicated-thread mode; a null syncRoot is replaced by
			/// a private object.
			/// </summary>
			public WorkThread(Synchronizer owner,ApartmentState state,bool autoStart,bool useThreadPool,object syncRoot)
			{
				this.owner = owner;
				// Starts true so that, in pool mode, the first enqueue sees no running loop and
				// queues one.
				this.isEndLoop = true;

				this.syncRoot = syncRoot;

				if(syncRoot == null)
				{
					this.syncRoot = new object();
				}

				this.workingThread = null;

				this.resetEvent = new AutoResetEvent(false);
			
				this.workItemQueue = new Queue();
			
				this.threadApartment = state;

				this.useThreadPool = useThreadPool;
				
				if(!useThreadPool)
				{
					if(autoStart)
					{
						Start();
					}
				}
			}

			~WorkThread()
			{
				Dispose(false);
			}

			#endregion constructors

			#region Method

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			protected virtual void Dispose(bool disposing)
			{
				if(disposing)
				{
					Stop();
				}
			}

			/// <summary>
			/// Dedicated mode starts one thread that cannot be restarted once it has run; pool mode
			/// queues another ThreadProc on every call.
			/// </summary>
			public void Start()
			{
				if(!this.useThreadPool)
				{
					EndLoop = false;
			
					if(workingThread == null)
					{
						CreateWorkingThread();
					}
					Debug.Assert(workingThread != null);
			
					Debug.Assert(!workingThread.IsAlive);

					workingThread.Start();
				}
				else
				{
					ThreadPool.QueueUserWorkItem(new WaitCallback(this.ThreadProc));
				}
			}

			/// <summary>
			/// Dedicated mode sets the flag, wakes the thread and joins it, so Stop waits for any
			/// command in progress; pool mode only sets the flag.
			/// </summary>
			public void Stop()
			{
				if(!this.useThreadPool)
				{
					Debug.Assert(workingThread != null);

					if(workingThread == null || !workingThread.IsAlive)
					{
						return ;
					}
			
					EndLoop = true;
			
					resetEvent.Set();

					workingThread.Join();

					if(this.resetEvent != null)
					{
						this.resetEvent.Close();
					}
				}
				else
				{
					EndLoop = true;
				}
			}
		
			private void CreateWorkingThread()
			{
				this.workingThread = new Thread(new ParameterizedThreadStart(ThreadProc));
				// A background thread does not keep the process alive; the apartment must be set
				// before the thread starts.
				this.workingThread.IsBackground = true;
				this.workingThread.SetApartmentState(this.threadApartment);
				this.workingThread.Name = "Synchronizer Worker Thread";
			}

			/// <summary>
			/// 工作线程过程
			/// </summary>
			/// <param name="param">参数</param>
			public void ThreadProc(object param)
			{	
				while(!EndLoop)
				{
					while(!QueueEmpty)
					{
						// Checked before each command, so Stop takes effect between commands and
						// leaves the rest queued.
						if(EndLoop)
						{
							return;
						}

						ICommand asyncTask = null;

						// The item may be gone by now if RemoveTask emptied the queue after the
						// QueueEmpty check, in which case asyncTask stays null.
						lock(this.workItemQueue.SyncRoot)
						{
							if(this.workItemQueue.Count > 0)
							{
								asyncTask = (ICommand)this.workItemQueue.Dequeue();
							}
						}

						// Commands run outside the queue lock, so other threads can enqueue or
						// remove while one runs.
						lock(this.syncRoot)
						{
							if(asyncTask != null)
							{
								CommadExecuteArgs evt = new CommadExecuteArgs(asyncTask);

								this.owner.OnTaskExecuting(evt);

								if(!evt.Cancel)
								{
									try
									{
										asyncTask.Execute();
									}
									catch(Exception ex)
									{
										// Exceptions are logged and dropped so one failing command
										// does not stop the loop.
										Loger.WriteLine(string.Format("Command Execute Exception:{0}",ex.Message),LogLevel.Exception);
									}
								}
							}						
						}

						// Raised on the worker after the command that left the queue empty, so it
						// can fire once per burst of work.
						if(QueueEmpty)
						{
							this.owner.OnQueueEmpty(EventArgs.Empty);
						}
					}

					// The exit decision is made under endLoopSyncRoot, the lock EnqueueTask holds
					// while adding an item and testing isEndLoop, so a new item either is seen
					// here or causes a new pool item.
					if(useThreadPool)
					{
						lock(this.endLoopSyncRoot)
						{
							if(QueueEmpty)
							{
								this.isEndLoop = true;
							}
						}
					}
					else
					{
						// Sleeps until EnqueueTask or Stop signals the event.
						resetEvent.WaitOne();
					}
				}
			}
			
			public void EnqueueTask(ICommand task)
			{
				bool startPool = false;

				lock(this.endLoopSyncRoot)
				{
					lock(this.workItemQueue.SyncRoot)
					{
						this.workItemQueue.Enqueue(task);
					}

					if(this.useThreadPool && this.isEndLoop == true)
					{
						this.isEndLoop = false;
						startPool = true;
					}
				}

				// EndLoop is cleared before Start so only one enqueue starts a new pool item; the
				// queue check and restart share the loop's lock with the worker's exit check.
				if(startPool)
				{
					this.Start();
				}
				else
				{
					resetEvent.Set();
				}
			}

			/// <summary>
			/// Rebuilds the queue without any entry that is the same reference as task, keeping the
			/// order of the rest; returns false once the worker has already dequeued it.
			/// </summary>
			public bool RemoveTask(ICommand task)
			{
				lock(this.workItemQueue.SyncRoot)
				{
					if(this.workItemQueue.Contains(task))
					{
						bool result = false;

						Queue queue = new Queue();

						while(this.workItemQueue.Count > 0)
						{
							object data = this.workItemQueue.Dequeue();

							if(data != task)
							{
								queue.Enqueue(data);
							}
							else
							{
								result = true;
							}
						}

						this.workItemQueue = queue;

						return result;
					}

					return false;
				}
			}
			
			#endregion

			#region Properties

			/// <summary>
			/// 结束循环属性  是否结束工作线程线程的循环
			/// </summary>
			private bool EndLoop
			{
				get
				{
					lock(this.endLoopSyncRoot)
					{
						return isEndLoop;
					}
				}
				set
				{
					lock(this.endLoopSyncRoot)
					{
						isEndLoop = value;
					}
				}
			}
			
			/// <summary>
			/// 任务列队中的任务数属性  == 0 表示为空
			/// </summary>
			public bool QueueEmpty
			{
				get
				{
					lock(this.workItemQueue.SyncRoot)
					{
						if(this.workItemQueue.Count > 0)
						{
							return false;
						}

						return true;
					}
						
				}
			}
			
		
			/// <summary>
			/// Always true in pool mode, since there is no thread to check.
			/// </summary>
			public bool IsStart
			{
				get
				{
					if(this.useThreadPool || (this.workingThread != null && this.workingThread.IsAlive))
					{
						return true;
					}
					
					return false;
				}
			}

			public int ThreadId
			{
				get
				{
					// Only valid with a dedicated thread; in thread-pool mode, or before Start,
					// workingThread is null and -1 is returned.
					return this.workingThread != null ? this.workingThread.ManagedThreadId : -1;
				}
			}

			public object SyncRoot
			{
				get
				{
					return this.syncRoot;
				}
			}
			
			#endregion
		}

		#endregion

		private WorkThread workThread;
		private bool disposed;

		/// <summary>
		/// The worker is built without autoStart: dedicated mode needs Start, while pool mode
		/// starts on the first enqueue.
		/// </summary>
		public Synchronizer(ApartmentState apartment,bool useThreadPool,object syncRoot)
		{
			this.workThread = new WorkThread(this,apartment,false,useThreadPool,syncRoot);
		}

		~Synchronizer()
		{
			Dispose(false);
		}
		#region Method

		/// <summary>
		/// Stopping the worker joins the dedicated thread, so Dispose waits for the current command
		/// to finish.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			this.workThread.Dispose();
			GC.SuppressFinalize(this);
			this.disposed = true;
		}
		
		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// In pool mode IsStart is always true, so this does nothing there.
		/// </summary>
		public void Start()
		{
			if(!workThread.IsStart)
			{
				workThread.Start();
			}
		}
		/// <summary>
		/// Queues the command and returns at once, with no handle to wait on.
		/// </summary>
		public void BeginInvoke(ICommand asyncTask)
		{
			this.workThread.EnqueueTask(asyncTask);
		}

		public bool RemoveInvoke(ICommand asyncTask)
		{
			return this.workThread.RemoveTask(asyncTask);
		}
	
	
		#endregion
		#region ISynchronizeInvoke 成员

		/// <summary>
		/// The task itself is returned as the IAsyncResult; callback runs on the worker after the
		/// delegate returns.
		/// </summary>
		public IAsyncResult BeginInvoke(Delegate method, object[] args, AsyncCallback callback, object asyncState)
		{
			DelegateAsyncTask asyncTask = new DelegateAsyncTask(method,args,asyncState,callback);
			this.workThread.EnqueueTask(asyncTask);			
			return asyncTask;
		}

		public IAsyncResult BeginInvoke(Delegate method, object[] args)
		{
			return BeginInvoke(method,args,null,null);
		}

		/// <summary>
		/// Blocks until the task's event is set; result must come from this class's BeginInvoke,
		/// and a delegate that threw yields null.
		/// </summary>
		public object EndInvoke(IAsyncResult result)
		{	
			result.AsyncWaitHandle.WaitOne();
			DelegateAsyncTask task = (DelegateAsyncTask)result;
			return task.MethodReturnedValue;
		}

		/// <summary>
		/// Waits for the worker, so calling it from a command running on that worker waits on an
		/// item only that worker can run.
		/// </summary>
		public object Invoke(Delegate method, object[] args)
		{
			IAsyncResult result = BeginInvoke(method,args);
			
			return EndInvoke(result);
		}

		public bool InvokeRequired
		{
			get
			{
				// True unless the caller is on the dedicated worker thread.
				return Thread.CurrentThread.ManagedThreadId != this.workThread.ThreadId;
			}
		}
		#endregion

		public bool Disposed
		{
			get
			{
				return this.disposed;
			}
		}

		public bool IsQueueEmpty
		{
			get
			{
				return workThread.QueueEmpty;
			}
		}

		public bool IsActive
		{
			get
			{
				return workThread.IsStart;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this.workThread.SyncRoot;
			}
		}
	
		#region Event

		private EventHandler onQueueEmpty;

		/// <summary>
		/// Lock-free add: the swap succeeds only if the field still holds the delegate read,
		/// otherwise the loop retries with the newer value.
		/// </summary>
		public event EventHandler QueueEmpty
		{
			add
			{
				EventHandler handler = this.onQueueEmpty;

				EventHandler prevHandler;

				do
				{
					prevHandler = handler;
					handler = (EventHandler)Delegate.Combine(prevHandler,value);
					handler = (EventHandler)Interlocked.CompareExchange(ref this.onQueueEmpty, handler, prevHandler);
				}
				while (handler != prevHandler);

			}
			// Same retry loop as add, with Delegate.Remove.
			remove
			{
				EventHandler handler = this.onQueueEmpty;

				EventHandler prevHandler;

				do
				{
					prevHandler = handler;
					handler = (EventHandler)Delegate.Remove(prevHandler,value);
					handler = (EventHandler)Interlocked.CompareExchange(ref this.onQueueEmpty, handler, prevHandler);
				}
				while (handler != prevHandler);

			}
		}

		private CommadExecuteHandler onTaskExecuting;

		public event CommadExecuteHandler TaskExecuting
		{
			add
			{
				CommadExecuteHandler handler = this.onTaskExecuting;

				CommadExecuteHandler prevHandler;

				do
				{
					prevHandler = handler;
					handler = (CommadExecuteHandler)Delegate.Combine(prevHandler,value);
					handler = (CommadExecuteHandler)Interlocked.CompareExchange(ref this.onTaskExecuting, handler, prevHandler);
				}
				while (handler != prevHandler);

			}
			remove
			{
				CommadExecuteHandler handler = this.onTaskExecuting;

				CommadExecuteHandler prevHandler;

				do
				{
					prevHandler = handler;
					handler = (CommadExecuteHandler)Delegate.Remove(prevHandler,value);
					handler = (CommadExecuteHandler)Interlocked.CompareExchange(ref this.onTaskExecuting, handler, prevHandler);
				}
				while (handler != prevHandler);

			}
		}
		
		/// <summary>
		/// The field is copied first so a concurrent remove cannot make it null between the check
		/// and the call.
		/// </summary>
		protected virtual void OnQueueEmpty(EventArgs e)
		{
			EventHandler eventhandler = this.onQueueEmpty;

			if(eventhandler != null)
			{
				eventhandler(this,e);
			}
		}

		/// <summary>
		/// All handlers get the same args object, so Cancel holds the value left by the last
		/// handler that set it.
		/// </summary>
		protected virtual void OnTaskExecuting(CommadExecuteArgs e)
		{
			CommadExecuteHandler eventhandler = this.onTaskExecuting;

			if(eventhandler != null)
			{
				eventhandler(this,e);
			}
		}


		#endregion
	}
	#endregion
	
	#region Tasks

	/// <summary>
	/// Runs a delegate as a queued command and exposes the result and a wait handle to the caller.
	/// </summary>
	public class DelegateAsyncTask : IAsyncResult,ICommand
	{
		private object[] args;
		private object returnValue;

		private Delegate method;
		private AsyncCallback callBack;
		private object asyncState;

		private bool isCompleted;
		/// <summary>
		/// A manual-reset event stays set, so EndInvoke calls made after completion return at once.
		/// </summary>
		protected ManualResetEvent resetEvent=new ManualResetEvent(false);
		private object asyncRoot = new object();

		public DelegateAsyncTask(Delegate method, object[] args, object asyncState, AsyncCallback callBack)
		{
			this.AsyncState = asyncState;
			this.method = method;
			this.args = args;
			this.callBack = callBack;
		}

		public DelegateAsyncTask(Delegate method, object[] args, object asyncState):this(method,args,asyncState,null)
		{
			
		}

		#region ICommad

		/// <summary>
		/// IsCompleted and the callback follow only a normal return; the event is set in finally,
		/// so waiters are released even when the delegate throws.
		/// </summary>
		public void Execute()
		{
			try
			{
				this.returnValue = this.method.DynamicInvoke(this.args);

				this.IsCompleted = true;

				if(callBack != null)
				{
					callBack(this);
				}
			}
			finally
			{
				this.resetEvent.Set();
			}
		}

		#endregion

		#region IAsyncResult Members

		public object AsyncState
		{
			get
			{
				return this.asyncState;
			}
			protected set
			{
				this.asyncState = value;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return this.resetEvent;
			}
		}

		/// <summary>
		/// Always false, because the delegate runs on the worker, never on the caller's thread.
		/// </summary>
		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		public bool IsCompleted
		{
			get
			{
				lock(this.asyncRoot)
				{
					return this.isCompleted;
				}
			}
			protected internal set
			{
				lock(this.asyncRoot)
				{
					this.isCompleted = value;
				}
			}
		}

		#endregion

		public object MethodReturnedValue
		{
			get
			{
				return this.returnValue;
			}
		}
	}
	#endregion
}
