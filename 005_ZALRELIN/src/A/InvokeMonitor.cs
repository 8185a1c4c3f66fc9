/*
 * Runs queued work items one at a time on a worker, and copies stream data while reporting
 * progress. InvokeMonitor implements ISynchronizeInvoke by wrapping each delegate in an
 * InvokeAsyncResult and passing it to its nested ThreadMonitor. That monitor drains a locked queue
 * either on a dedicated background thread woken by an AutoResetEvent or, in auto-suspend mode, on
 * a thread-pool callback that ends when the queue empties. Each item runs under a lock on the
 * context object, after Invoking handlers may cancel it, and EndInvoke waits on an event that GD
 * sets even on failure. MonitoredWriteStream and InvokeStreamCopier report percentages to an LMJ
 * context; StreamCopier copies plainly.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Collections;
using System.ComponentModel;

namespace A
{
	/// <summary>
	/// 带入队出队监视的写数据流
	/// </summary>
	internal class MonitoredWriteStream : System.IO.Stream
	{
		/// <param name="baseStream">设备流</param>
		/// <param name="context">上下文</param>
		/// <param name="fileSize">文件总大小</param>
		public MonitoredWriteStream(System.IO.Stream baseStream,LMJ context,long fileSize)
		{
			// fileSize is the divisor for progress in Write. writtenLength starts at zero and only
			// grows.
			this.baseStream = baseStream;
			this.context = context;
			this.fileSize = fileSize;
		}
		
		public override bool CanRead
		{
			get
			{
				return baseStream.CanRead;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return baseStream.CanSeek;
			}
		}
		
		public override bool CanWrite
		{
			get 
			{
				return baseStream.CanWrite;
			}
		}

		public override void Flush()
		{
			baseStream.Flush();
		}

		public override long Length
		{
			get 
			{
				return baseStream.Length;
			}
		}

		public override long Position
		{
			get
			{
				return baseStream.Position;
			}
            set
            {
                // Moving the position does not adjust writtenLength, so progress keeps counting
                // every byte written, including bytes written again.
                baseStream.Position = value;
            }
		}

		/// <summary>
		/// Reads pass straight through and count nothing; only Write reports progress.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			return baseStream.Read(buffer,offset,count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			baseStream.Write(buffer,offset,count);
			writtenLength+=count;
			// writtenLength is capped at fileSize so the percent never exceeds 100. With fileSize
			// 1000 and writes of 400, 400 and 400, it reads 40, 80, then 100 rather than 120. A
			// fileSize of 0 makes the long division throw DivideByZeroException.
			if(fileSize< writtenLength) writtenLength = Math.Min(fileSize,writtenLength);
			
			int percent = (int)(writtenLength*100/fileSize);
			
			// NMJ.I receives the percent with cancelState and operationHandle by reference, so
			// their values carry over between writes. A true result aborts the caller's write with
			// OperationException, after the bytes have already reached baseStream.
			if(NMJ.I(context,ref cancelState,ref operationHandle,percent))
			{
				throw new OperationException();
			}
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			return baseStream.Seek(offset,origin);
		}

		public override void SetLength(long value)
		{
			baseStream.SetLength(value);
		}
		/// <summary>
		/// 设备流
		/// </summary>
		System.IO.Stream baseStream;
		/// <summary>
		/// 上下文
		/// </summary>
		LMJ context;
		/// <summary>
		/// 文件总大小
		/// </summary>
		long fileSize;
		/// <summary>
		/// 已写长度
		/// </summary>
		long writtenLength;
		/// <summary>
		/// 取消句柄
		/// </summary>
		IHK cancelState;
		/// <summary>
		/// 操作句柄
		/// </summary>
		int operationHandle;
	}

	internal class InvokeStreamCopier
	{
		/// <param name="sourceStream"></param>
		/// <param name="destinationStream"></param>
		/// <param name="invokeContext"></param>
		/// <param name="completed"></param>
		/// <param name="bufferSize"></param>
		public InvokeStreamCopier(System.IO.Stream sourceStream,System.IO.Stream destinationStream,LMJ invokeContext,ZALRELIN.Device.SyncCompletedHandler completed,int bufferSize)
			:this(sourceStream,destinationStream,invokeContext,completed,bufferSize,true)
		{
		}
		
		/// <param name="sourceStream"></param>
		/// <param name="destinationStream"></param>
		/// <param name="invokeContext"></param>
		/// <param name="completed"></param>
		/// <param name="bufferSize"></param>
		/// <param name="notifyCompleted"></param>
		public InvokeStreamCopier(System.IO.Stream sourceStream,System.IO.Stream destinationStream,LMJ invokeContext,ZALRELIN.Device.SyncCompletedHandler completed,int bufferSize,bool notifyCompleted)
		{
			// Every argument except completed is checked, and a bufferSize of zero or less is
			// rejected.
			if(sourceStream == null) throw new ArgumentNullException(WOJ.I(39572));
			if(destinationStream == null) throw new ArgumentNullException(WOJ.I(39591));
			if(invokeContext == null) throw new ArgumentNullException(WOJ.I(39612));
			if(bufferSize <= 0) throw new ArgumentNullException(WOJ.I(39633));

			this.sourceStream = sourceStream;
			this.destinationStream = destinationStream;
			this.invokeContext = invokeContext;
			this.completed = completed;
			this.bufferSize = bufferSize;
			// notifyCompleted decides whether Copy reports 100 percent, calls OC and raises
			// completed when it ends. The shorter constructor sets it to true.
			this.notifyCompleted = notifyCompleted;
		}

		public void Copy()
		{
			// SC and CB are set before copying. These are the values later passed to
			// SyncCompletedEventArgs, unless cancellation or an exception replaces them.
			invokeContext.SC = IHK.I;
			invokeContext.CB = string.Empty;

			byte[] buffer = PPJ.I(this.bufferSize);
			int length;
			long copylength = 0;
			
			try
			{
				// Length is read inside the try, so a source that cannot report its length lands
				// in the catch before anything is copied.
				long fileSize = this.sourceStream.Length;

				while((length = this.sourceStream.Read(buffer,0,QPJ.I(buffer)))>0)
				{
					copylength+= length;
					// PC is checked under a lock on QC after each read and before the write. On
					// cancellation the chunk just read is therefore not written, and SC becomes
					// IHK.AB.
					lock(this.invokeContext.QC)
					{
						if(this.invokeContext.PC)
						{
							this.invokeContext.SC = IHK.AB;
							break;
						}
					}

					// Each chunk is flushed before progress for it is reported.
					this.destinationStream.Write(buffer,0,length);
					this.destinationStream.Flush();
					// Progress is the share of bytes copied so far, capped at 100; for example, 50
					// of 200 bytes gives 25.
					this.invokeContext.JC(Math.Min(((int)((double)copylength/(double)fileSize*100)),100));
				}
			}
			catch(Exception e)
			{
				// Any exception ends the copy at that chunk and is not passed to the caller. The
				// message is logged through VPK.I, SC becomes IHK.Z and CB a fixed table string.
				VPK.I(string.Format(WOJ.I(39468),e.Message),UPK.Z);
				this.invokeContext.SC = IHK.Z;
				this.invokeContext.CB = WOJ.I(39519);
			}

			// With notifyCompleted set, JC(100) and OC run after success, cancellation and failure
			// alike. Without it, none of the completion steps here run.
			if(notifyCompleted)
			{
				this.invokeContext.JC(100);

				this.invokeContext.OC();

				// completed is optional; its event args carry the final SC and CB.
				if(this.completed != null)
					this.completed(this,new ZALRELIN.Device.SyncCompletedEventArgs(null,this.invokeContext.SC,0,this.invokeContext.CB));
			}
		}

		System.IO.Stream sourceStream;
		System.IO.Stream destinationStream;		
		LMJ invokeContext;
		ZALRELIN.Device.SyncCompletedHandler completed;
		int bufferSize;
		bool notifyCompleted = true;
	}

	internal class StreamCopier
	{
		/// <param name="sourceStream"></param>
		/// <param name="destinationStream"></param>
		/// <param name="bufferSize"></param>
		public StreamCopier(System.IO.Stream sourceStream,System.IO.Stream destinationStream,int bufferSize)
		{
			if(sourceStream == null) throw new ArgumentNullException(WOJ.I(39572));
			if(destinationStream == null) throw new ArgumentNullException(WOJ.I(39591));
			if(bufferSize <= 0) throw new ArgumentNullException(WOJ.I(39633));

			this.sourceStream = sourceStream;
			this.destinationStream = destinationStream;
			this.bufferSize = bufferSize;
		}

		public void Copy()
		{
			// There is no progress, cancellation or exception handling here. A failing read or
			// write propagates to the caller and leaves the destination partly written.
			byte[] buffer = PPJ.I(bufferSize);
			int length;
			
			long fileSize = this.sourceStream.Length;

			// Copying ends when Read returns 0; every chunk is flushed after it is written.
			while((length = this.sourceStream.Read(buffer,0,QPJ.I(buffer)))>0)
			{
				this.destinationStream.Write(buffer,0,length);
				this.destinationStream.Flush();
			}
		}

		System.IO.Stream sourceStream;
		System.IO.Stream destinationStream;		
		int bufferSize;
	}
	
	public class InvokeEventArgs : EventArgs
	{
		internal InvokeEventArgs(INJ invokeObject)
		{
			this.cancel = false;
			this.invokeObject = invokeObject;
		}

		internal InvokeEventArgs(bool cancel,INJ invokeObject)
		{
			this.cancel = cancel;
			this.invokeObject = invokeObject;
		}

		public bool Cancel
		{
			get 
			{
				return cancel;
			}
			// Invoking handlers set this to true to skip the item. Run reads it only after all
			// handlers have run on the same args object.
			set
			{
				cancel = value;
			}
		}

		public INJ InvokeObject
		{
			get 
			{
				return invokeObject;
			}
		}

		bool cancel;
		INJ invokeObject;
	}
	
	/// <summary>
	/// 该类用于创建一个线程，使某个核定商户端在线程被锁定时不会被操作。
	/// </summary>
	public class InvokeMonitor : ISynchronizeInvoke,IDisposable
	{

		private ThreadMonitor threadMonitor;
		private bool disposed;
		/// <summary>
		/// 线程监视初始化
		/// </summary>
		/// <param name="apartmentState">线程类型</param>
		/// <param name="autoSuspend">是否自动暂停线程</param>
		/// <param name="context">构造函数的上下文对象</param>
		public InvokeMonitor(ApartmentState apartmentState,bool autoSuspend,object context)
		{
			// The worker is created with autoStart false, so in dedicated mode nothing runs until
			// Start. In auto-suspend mode the first Enqueue starts a pool run.
			threadMonitor = new ThreadMonitor(this,apartmentState,false,autoSuspend,context);
		}
		
		/// <summary>
		/// 销毁时对象释放
		/// </summary>
		~InvokeMonitor()
		{
			// The finalizer calls only the overridable Dispose(false) and leaves threadMonitor
			// alone.
			Dispose(false);
		}

		/// <summary>
		/// 显式对象释放
		/// </summary>
		public void Dispose()
		{
			// Dispose(true) runs first for subclasses. The worker is then stopped, which in
			// dedicated mode waits for the current item to finish.
			Dispose(true);
			threadMonitor.Dispose();
			GC.SuppressFinalize(this);
			disposed = true;
		}

		/// <summary>
		/// 释放资源子类 重写
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// 重启线程
		/// </summary>
		public void Start()
		{
			// ThreadMonitor.IsAlive is always true in auto-suspend mode, so this call does nothing
			// there.
			if(!threadMonitor.IsAlive)
			{
				threadMonitor.Start();
			}
		}

		/// <summary>
		/// 安排委托在线程中进行处理
		/// </summary>
		/// <param name="invokeObject"></param>
		public void Enqueue(INJ invokeObject)
		{
			// Items queued before Start in dedicated mode stay queued and run once the thread
			// starts.
			threadMonitor.Enqueue(invokeObject);
		}

		/// <summary>
		/// 移除指定的委托对象，防止由threadmonitor空间调用的方法中的代码被执行
		/// </summary>
		/// <param name="invokeObject">委托对象</param>
		/// <returns></returns>
		public bool Remove(INJ invokeObject)
		{
			// Returns false for an item that is not in the queue. This includes one already taken
			// by the worker, which then still runs.
			return threadMonitor.Remove(invokeObject);
		}

		/// <summary>
		/// 在包含该已处理的应用程序的线程上异步执行指定委托。
		/// 异步操作的结果可以通过从 BeginInvoke 返回的 IAsyncResult 和 EndInvoke 来获取。
		/// </summary>
		/// <param name="method"></param>
		/// <param name="args"></param>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public IAsyncResult BeginInvoke(Delegate method, object[] args, AsyncCallback callback, object state)
		{
			// Returns at once. The delegate runs later on the worker, and the callback, if any, is
			// called there after the delegate returns.
			InvokeAsyncResult asyncResult = new InvokeAsyncResult(method,args,state,callback);
			threadMonitor.Enqueue(asyncResult);

			return asyncResult;
		}
		
		/// <summary>
		/// 同上
		/// </summary>
		/// <param name="method"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public IAsyncResult BeginInvoke(Delegate method, object[] args)
		{
			return BeginInvoke(method,args,null,RPJ.I);
		}
		
		/// <summary>
		/// 检索由特定异步操作所返回的值
		/// </summary>
		/// <param name="result"></param>
		/// <returns>异步操作返回的对象</returns>
		public object EndInvoke(IAsyncResult result)
		{
			// Blocks until GD sets the item's event. Only results of this class pass the cast, and
			// ReturnValue stays null when the delegate threw.
			result.AsyncWaitHandle.WaitOne();
			InvokeAsyncResult asyncResult = (InvokeAsyncResult)result;
			return asyncResult.ReturnValue;
		}

		/// <summary>
		/// 在连接此线程的主线程上同步执行指定的委托
		/// </summary>
		/// <param name="method"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public object Invoke(Delegate method, object[] args)
		{
			// Waits for its own queued item. Calling it from an item already running on the worker
			// waits on an item queued behind the caller, so it does not return.
			IAsyncResult result = BeginInvoke(method,args);
			return EndInvoke(result);
		}
		
		/// <summary>
		/// 是否需要同步（用于事件激发前检查是否需要在正确的线程上执行操作，如果需要，请用Invoke方法执行该操作）
		/// </summary>
		public bool InvokeRequired
		{
			get
			{
				// True when the caller is not on the worker thread, as ISynchronizeInvoke expects.
				return !Thread.CurrentThread.ManagedThreadId.Equals(threadMonitor.ThreadId);
			}
		}

		/// <summary>
		/// 是否已释放资源
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				return disposed;
			}
		}

		/// <summary>
		/// 队列是否为空
		/// </summary>
		public bool IsQueueEmpty
		{
			get
			{
				return threadMonitor.IsEmpty;
			}
		}

		/// <summary>
		/// 线程是否在运行
		/// </summary>
		public bool IsAlive
		{
			get
			{
				return threadMonitor.IsAlive;
			}
		}
		
		/// <summary>
		/// 线程上下文对象
		/// </summary>
		public object Context
		{
			get
			{
				return threadMonitor.Context;
			}
		}

		/// <summary>
		/// 激活化处理结束事件
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnInvokeCompleted(EventArgs e)
		{
			// Copying the handler to a local stops a concurrent unsubscribe from nulling it
			// between the check and the call. Both events are raised on the worker thread.
			EventHandler handler = InvokeCompleted;
			if(handler != null)
			{
				handler(this,e);
			}
		}

		/// <summary>
		/// 激活化处理开始事件
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnInvoking(InvokeEventArgs e)
		{
			ENJ handler = Invoking;
			if(handler != null)
			{
				handler(this,e);
			}
		}

		/// <summary>
		/// 同步处理结束事件
		/// </summary>
		public event System.EventHandler InvokeCompleted;
		
		/// <summary>
		/// 同步处理开始事件
		/// </summary>
		public event ENJ Invoking;

		class ThreadMonitor : IDisposable
		{
			/// <summary>
			/// 线程监视器类构造函数
			/// </summary>
			/// <param name="parent">父类对象</param>
			/// <param name="apartmentState">运行得到线程类型（多线程、单线程）</param>
			/// <param name="autoStart">是否立即启动线程</param>
			/// <param name="autoSuspend">是否自动暂停线程</param>
			/// <param name="context">线程上下文</param>
			public ThreadMonitor(InvokeMonitor parent,ApartmentState apartmentState,bool autoStart,bool autoSuspend,object context)
			{
				// stateLock guards stopped, which starts true until Start or Enqueue clears it.
				stateLock = new object();
				this.parent = parent;
				stopped = true;
				this.context = context;

				// A null context is replaced because Run locks on it for every item.
				if(context == null)
				{
					this.context = new object();
				}
				//2.	建立线程
				thread = HRJ.I;
				signal = new AutoResetEvent(false);
				queue = new Queue();

				this.apartmentState = apartmentState;
				this.autoSuspend = autoSuspend;

				// autoStart is honoured only in dedicated mode, and InvokeMonitor always passes
				// false.
				if(!autoSuspend)
				{
					if(autoStart)
					{
						Start();
					}
				}
			}
			
			/// <summary>
			/// 销毁时释放
			/// </summary>
			~ThreadMonitor()
			{
				// Dispose(false) does nothing, so finalization does not stop the thread.
				Dispose(false);
			}
		
			
			/// <summary>
			/// 显式释放
			/// </summary>
			public void Dispose()
			{
				Dispose(true);
				//垃圾回收器收集对象 停止线程释放资源
				GC.SuppressFinalize(this);
			}

			
			//显式对象释放
			protected virtual void Dispose(bool disposing)
			{
				// Only explicit disposal stops the worker.
				if(disposing)
				{
					Stop();
				}
			}

			//启动线程
			public void Start()
			{
				// In dedicated mode, Stopped is cleared, the thread is created when the field is
				// null, and then it is started. In auto-suspend mode each call queues one Run on
				// the thread pool; Enqueue clears Stopped before calling it.
				if(!autoSuspend)
				{
					Stopped = false;

					if(thread == null)
					{
						CreateThread();
					}

                    Debug.Assert(thread != HRJ.I);
                    Debug.Assert(!thread.IsAlive);

					thread.Start();
				}
				else
				{
					ThreadPool.QueueUserWorkItem(new WaitCallback(Run));
				}
			}
		
			//停止线程
			public void Stop()
			{
				if(!autoSuspend)
				{
                    Debug.Assert(thread != HRJ.I);

					//如无线程未启动直接返回
					if(thread == null || !thread.IsAlive)
					{
						return;
					}

                    // Stopped is set before signalling so the woken loop sees it and leaves. Join
                    // then waits for Run to return, and the signal is closed afterwards, so
                    // Enqueue in dedicated mode must not follow Stop: setting the closed event
                    // throws ObjectDisposedException.
                    Stopped = true;
					
					//不管是一次执行成功还是一次未执行然后统一退出统一Join等待线程消亡.
					this.signal.Set();
				

					//线程合并 不合并则会出现未知异常
					thread.Join();

					if(signal != null)
					{
						signal.Close();
					}
				}
				else
				{
					// In auto-suspend mode only the flag changes. A running pool loop stops before
					// its next item, and an item already running finishes.
					Stopped = true;
				}
			}

			//创建线程
			private void CreateThread()
			{
				// A background thread does not keep the process alive. The apartment state must be
				// set before the thread starts, which is why it is set here.
				thread = new Thread(new ParameterizedThreadStart(Run));

				thread.IsBackground = true;

				//线程类型设置
				thread.SetApartmentState(apartmentState);
				thread.Name = WOJ.I(39654);
			}

			
			//线程具体处理
			public void Run(object state)
			{
				// Stopped is checked again before each item, so Stop takes effect between items
				// rather than only when the queue drains.
				while(!Stopped)
				{
					while(!IsEmpty)
					{
						if(Stopped)
						{
                            return;
						}
						
						// The queue may have been emptied between IsEmpty and Dequeue by Remove;
						// then nothing is dequeued.
						INJ invokeObject = IRJ.I;

						lock(this.queue.SyncRoot)
						{
							if(this.queue.Count > 0)
							{
								invokeObject = (INJ)this.queue.Dequeue();
							}
						}

						//针对操作进行线程同步加锁
						lock(context)
						{
							// Items run while the context lock is held, so items never overlap and
							// code that locks Context waits for the current item.
							if(invokeObject != null)
							{	
								InvokeEventArgs e = new InvokeEventArgs(invokeObject);
							    
								// Invoking handlers run before the item and can set Cancel to skip
								// it.
								parent.OnInvoking(e);
								
								//只要可以执行就执行操作
								if(!e.Cancel)
								{
									try
									{
										invokeObject.GD();
									}
									catch(Exception ex)
									{
										// Exceptions from GD are logged through VPK.I and
										// swallowed, so one failing item does not end the loop.
										// InvokeAsyncResult still sets its event in a finally
										// block, so EndInvoke returns.
										VPK.I(ex.Message,UPK.Z);
									}
								}
							}
						}

						// InvokeCompleted fires each time the queue is found empty after an item,
						// including a cancelled one.
						if(IsEmpty)
						{
							parent.OnInvokeCompleted(System.EventArgs.Empty);
						}
					}

					// In auto-suspend mode the run marks itself stopped only if the queue is still
					// empty while stateLock is held; an item enqueued after that finds Stopped
					// true, and Enqueue starts a new pool run. In dedicated mode the thread waits
					// on signal, and a Set that arrived while items were running leaves it
					// signalled, so the wait returns at once.
					if(autoSuspend)
					{
						lock(this.stateLock)
						{
							if(IsEmpty)
							{
								this.stopped = true;
							}
						}
					}
					else
					{
						//如果没有操作 线程挂起
						this.signal.WaitOne();
					}
				}
			}

			/// <summary>
			/// 异步处理函数
			/// </summary>
			/// <param name="invokeObject"></param>
			public void Enqueue(INJ invokeObject)
			{
				//队列带同步发射
				lock(this.queue.SyncRoot)
				{
					// Run, Remove and IsEmpty take the same SyncRoot lock.
					this.queue.Enqueue(invokeObject);
				}

				// In auto-suspend mode a stopped worker is restarted by queueing a new pool run,
				// so no signal is needed. Otherwise the signal wakes the dedicated thread, or
				// stays set until it next waits.
				if(autoSuspend)
				{
					if(Stopped)
					{
						Stopped = false;
						Start();
						return;
					}
				}
				
				//发射线程启动作为参数作为信号通知
				this.signal.Set();
			}

	
			/// <summary>
			/// 移除指定的委托对象
			/// </summary>
			/// <param name="invokeObject"></param>
			/// <returns></returns>
			public bool Remove(INJ invokeObject)
			{
				lock(this.queue.SyncRoot)
				{
					// Contains uses Equals, while the rebuild below compares references. It drops
					// every reference-equal copy and keeps the rest in order.
					if(!queue.Contains(invokeObject))
					{
						return false;
					}

					bool removed = false;

					Queue remaining = new Queue();

					while(this.queue.Count >0)
					{
						object item = this.queue.Dequeue();

						if(item!= invokeObject)
						{
							remaining.Enqueue(item);
						}
						else
						{
							removed = true;
						}
					}
					this.queue = remaining;

					return removed;
				}
			}

			//线程状态访问
			private bool Stopped
			{
				get
				{
					// stateLock makes reads and writes of stopped consistent between the worker
					// and callers.
					lock(this.stateLock)
					{
						return this.stopped;
					}
				}
				// 线程状态设置做线程同步
				set
				{
					lock(this.stateLock)
					{
						this.stopped = value;
					}
				}
			}
			
		
			/// <summary>
			/// 若为空则为true
			/// </summary>
			public bool IsEmpty
			{
				get
				{
					lock(this.queue.SyncRoot)
					{
						if(this.queue.Count>0)
						{
							return false;
						}
						return true;
					}
				}
			}

			// 判断是否为活线程
			public bool IsAlive
			{
				get
				{
					// In auto-suspend mode this is always true, whether or not a pool run is
					// active.
					if(autoSuspend || thread != null && thread.IsAlive)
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
					// The thread exists only after Start in dedicated mode; otherwise this returns
					// -1, which matches no thread.
					if(thread == null)
					{
						return -1;
					}
					Debug.Assert(thread != HRJ.I,WOJ.I(39707));

					return thread.ManagedThreadId;
				}
			}
			
			/// <summary>
			/// 用户定义的上下文对象
			/// </summary>
			public object Context
			{
				get 
				{
					return context;
				}
			}
			
			//线程辅助变量
			/// <summary>
			/// 线程是否已停止
			/// </summary>
			private bool stopped;
			private Thread thread;
			private ApartmentState apartmentState;
			private object stateLock;
			private object context;
			/// <summary>
			/// 执行信号
			/// </summary>
			protected AutoResetEvent signal;
			private Queue queue;
			private InvokeMonitor parent;

			/// <summary>
			/// 自动暂停
			/// </summary>
			bool autoSuspend;
		}
	}

	public class InvokeAsyncResult : IAsyncResult, INJ
	{
		/// <param name="method"></param>
		/// <param name="args"></param>
		/// <param name="asyncState"></param>
		/// <param name="userCallback"></param>
		public InvokeAsyncResult(Delegate method, object[] args, object asyncState, AsyncCallback userCallback)
		{
			AsyncState = asyncState;
			this.method = method;
			this.args = args;
			this.userCallback = userCallback;
		}

		/// <summary>
		/// 异步调用方法状态
		/// </summary>
		/// <param name="method"></param>
		/// <param name="args"></param>
		/// <param name="asyncState"></param>
		public InvokeAsyncResult(Delegate method, object[] args, object asyncState) : this(method,args,asyncState,KRJ.I)
		{
		}

		public void GD()
		{
			try
			{
				// DynamicInvoke wraps exceptions from the target in TargetInvocationException. On
				// a throw, IsCompleted stays false, the callback is skipped, and the exception
				// reaches Run.
				returnValue = method.DynamicInvoke(args);
				this.IsCompleted = true;
				
				if(userCallback != null)
				{
					userCallback(this);
				}
			}
			finally
			{
				// Setting the event in finally releases waiters in EndInvoke even when the
				// delegate throws.
				this.completedEvent.Set();
			}
		}

		public object AsyncState
		{
			get 
			{
				return asyncState;
			}
			protected set
			{
				asyncState = value;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return completedEvent;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				// Items are run by the worker loop after BeginInvoke has returned, so this reports
				// false.
				return false;
			}
		}

		public bool IsCompleted
		{
			get
			{
				lock(this.syncRoot)
				{
					return this.isCompleted;
				}
			}
			protected internal set
			{
				lock(this.syncRoot)
				{
					this.isCompleted = value;
				}
			}
		}

		public object ReturnValue
		{
			get
			{
				return this.returnValue;
			}
		}
		
		/// <summary>
		/// A ManualResetEvent stays set once signalled, so every later wait on AsyncWaitHandle
		/// returns at once.
		/// </summary>
		protected ManualResetEvent completedEvent = new ManualResetEvent(false);
		private object[] args;
		private object returnValue;
		private Delegate method;
		private AsyncCallback userCallback;
		bool isCompleted;
		private object asyncState;
		private object syncRoot = new object();
	}
}
