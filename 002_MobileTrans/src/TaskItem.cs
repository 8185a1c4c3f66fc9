/*
 * Base class for a schedulable unit of work with a TaskState machine, execution on the thread pool
 * or the caller's thread, IAsyncResult-style completion and XML persistence. Start moves a task to
 * Waiting and asks its TaskManager to schedule it; the scheduler calls DoScheduleStart, which
 * raises Started, marks it Running and runs DoWork, and DoWork calls Initialize once and then the
 * derived OnWork. Control calls such as Pause, Stop, Cancel and Failed mostly record
 * requestedState, which OnWork sees through the Cancel and Pause flags set by OnProgressChanged.
 * DoCompleted turns that request into the final state, raises Completed and signals the wait
 * handle. Host and UnHost bind the task to a manager and decide when it is disposed;
 * MultiStepTaskItem adds a persisted step enum.
 */
using System;
using System.Xml;
using System.Threading;
using System.ComponentModel;
using ZALRELIN.Device;

namespace MobileTrans
{
	/// <summary>
	/// 任务类,该类用于管理单个任务.
	/// </summary>
	public abstract class TaskItem : IDisposable,ITaskSerializable,IAsyncTask,IAsyncResult
	{
		/// <summary>
		/// 保存任务为XML节点时使用的名称
		/// </summary>
		public const string XmlNodeName = "Task";
		
		/// <summary>
		/// 保存任务为XML节点时,用于标识其派生类名称的属性名称
		/// </summary>
		public const string ClassAttrName = "ClassName";
		
		private TaskManager			taskManager;
		private int					id;
		/// <summary>
		/// Shared by all instances: GenId increments it and Load raises it to the highest loaded
		/// Id, so new tasks never reuse a loaded id; e.g. loading Id 7 while maxid is 3 makes the
		/// next new task get 8.
		/// </summary>
		private static int			maxid;
		private string				name;
		private string				taskType;
		private int					progressPercentage;
		private TaskExecuteMode		taskExecuteMode;
		private object				taskExecuteArgs;
		/// <summary>
		/// Text restored from the XML "StateText" attribute; while non-empty it overrides the state
		/// name in StateText, and Start clears it.
		/// </summary>
		protected string            saveStateText;
		private bool				isInitialized;
		private bool				saved;
		private bool				isWorking;
		private bool				isHosted;
		private object				invokeSyncObject = new object();
		private bool				isDisposed;
		private bool				isCompleted;
		private TaskState			state;
		/// <summary>
		/// Pending state asked for by control calls, or None; OnProgressChanged turns it into the
		/// Cancel and Pause flags, and DoCompleted uses it to pick the final state.
		/// </summary>
		private	TaskState			requestedState = TaskState.None;
		/// <summary>
		/// State captured by Pause (or restored from "SaveState" by Load) that RestartResume uses
		/// to decide how to continue; Stop, Resume and DoCompleted reset it to None.
		/// </summary>
		private TaskState			savedBeforePauseState = TaskState.None;
		private	ProgressChangedEventHandler
									progressChanged;
		private	TaskStateChangedEventHandler
									stateChanged;
		private TaskEventHandler 	stateTextChanged;
		private TaskEventHandler 	started;
		private	TaskCompletedEventHandler
									completed;
		private TaskEventHandler	nameChanged;
		/// <summary>
		/// Created on first use by AsyncWaitHandle, set by Complete and reset by Start.
		/// </summary>
		private ManualResetEvent	resetEvent;
		/// <summary>
		/// When true, a task that ends Finished is unhosted in OnCompleted; Cancelled tasks are
		/// unhosted regardless.
		/// </summary>
		private bool				removeOnCompleted = true;
		private bool				countWorking = true;
		
        protected string errorText;

        /// <summary>
        /// 当派生类必须实现该方法.进行如下步骤:
        /// 1.检查是否取消操作,如果有,则转至必要的操作,并调用Cancel方法.
        /// 2.调用OnProgressChanged并指定对应的参数.
        /// 如果OnProgressChanged返回true,则说明正在取消操作,应该结束task操作,退出.
        /// 派生类必须实现该方法.
        /// </summary>
        protected abstract void OnWork(object args);
		
		
		/// <summary>
		/// 初始化任务
		/// </summary>
		public TaskItem()
		{
			this.id = GenId();
		}
		
		/// <summary>
		/// 初始化任务项目对象
		/// </summary>
		/// <param name="name">任务名称</param>
		/// <param name="taskType">任务类型id</param>
		public TaskItem(string name,string taskType):this()
		{
			this.name = name;
			this.taskType = taskType;
		}
		
		/// <summary>
        /// 初始化任务
        /// </summary>
        /// <param name="node">XML节点</param>
        public TaskItem(XmlElement node)
        {
            Load(node);
        }

		
		/// <summary>
		/// 获取任务的父容器对象
		/// </summary>
		public TaskManager Owner
		{
			get
			{
				return this.taskManager;
			}
		}
		
		/// <summary>
		/// 获取任务项目在父容器中的索引号
		/// </summary>
		public int Index
		{
			get
			{
				if(taskManager != null)
				{
					return taskManager.Tasks.IndexOf(this);
				}
				// Returns -1 while the task has no manager.
				return -1;
			}
		}


        /// <summary>
        /// 获取任务ID
        /// </summary>
        public int Id
        {

            get
            {
                return this.id;
            }
        }

        /// <summary>
		/// 获取或设置任务项目名称
		/// </summary>
		public string Name
		{
			get
			{
				return (this.name == null ? string.Empty : this.name);
			}
			set
			{
				if(value != this.name)
				{
					this.name = value;
					this.OnNameChanged(new TaskEventArgs(this));
				}
			}
		}
		
		/// <summary>
		/// 获取任务类型名称
		/// </summary>
		public string TaskType
		{
			get
			{
				return this.taskType;
			}
			protected set
			{
				this.taskType = value;
			}
		}
		
		/// <summary>
		/// 获取是否能够暂停
		/// </summary>
		public virtual bool CanPause
		{
			get
			{
				// The base class allows pausing only while Waiting; derived classes may override
				// this.
				switch(this.State)
				{
				case	TaskState.Waiting:
						return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// 获取或设置状态
		/// </summary>
		public TaskState State
		{
			get
			{
				return this.state;
			}
			// Raises StateChanged, which is forwarded to the manager, and then StateTextChanged,
			// but only on a real change; NotifyStateChanged forces both events without a change.
			private set
			{
				if(value != this.state)
				{
					TaskState oldValue = this.state;
					this.state = value;
					this.OnStateChanged(new TaskStateChangedEventArgs(this,oldValue,value));
					
					//触发OnStateTextChanged
					this.OnStateTextChanged(new TaskEventArgs(this));
				}
			}
		}

        /// <summary>
        /// 获取或设置要求操作状态
        /// </summary>
        public TaskState RequestedState
        {
            get
            {
                return this.requestedState;
            }
            set
            {
                // Goes through RequestToState, which may change State at once or only record the
                // request.
                RequestToState(value);
            }
        }

		/// <summary>
        /// 获取或设置任务完成之后是否自动移除
        /// </summary>
        protected bool RemoveOnCompleted
        {
            get
            {
                return removeOnCompleted;
            }
            set
            {
                removeOnCompleted = value;
            }
        }
		
		/// <summary>
        /// 获取状态文本描述
        /// </summary>
        public virtual string StateText
        {
            get
            {
                // Restored text wins over the state name, so a reloaded task shows the text it had
                // when saved until Start clears it.
                if (!string.IsNullOrEmpty(this.saveStateText))
                {
                    return this.saveStateText;
                }

                switch (this.state)
                {
                    case TaskState.None:
                        return string.Empty;
                    case TaskState.Waiting:
                        return "Pending";
                    case TaskState.Running:
                        return "Running";
                    case TaskState.Paused:
                        return "Paused";
                    case TaskState.Stopped:
                        return "Stopped";
                    case TaskState.Failed:
                        return "Failed";
                    case TaskState.Cancelled:
                        return "Cancelled";
                    case TaskState.Finished:
                        return "Finished";
               }
                return "Unknown";
            }
        }

        public string ErrorText
        {
            get { return errorText; }
        }
		
		/// <summary>
		/// 获取是否正在运行
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return (this.state == TaskState.Running);
			}
		}
		
		/// <summary>
		/// 获取是否正在运行或暂停
		/// </summary>
		public bool IsRunningOrPaused
		{
			get
			{
				return (this.state == TaskState.Running || this.state == TaskState.Paused);
			}
		}
		
		/// <summary>
		/// 获取是否已经取消
		/// </summary>
		public bool IsCancelled
		{
			get
			{
				// Becomes true as soon as a cancel is requested, before the worker has stopped;
				// IsFailed and IsStopped follow the same rule.
				return (this.state == TaskState.Cancelled || this.requestedState == TaskState.Cancelled);
			}
		}

        /// <summary>
        /// 获取任务是否失败或者要求失败
        /// </summary>
        public bool IsFailed
        {
            get
            {
                return (this.State == TaskState.Failed || this.requestedState == TaskState.Failed);
            }
        }

        /// <summary>
        /// 获取任务是否停止或者要求停止
        /// </summary>
        public bool IsStopped
        {
            get
            {
                return (this.State == TaskState.Stopped || this.requestedState == TaskState.Stopped);
            }
        }

        /// <summary>
        /// 获取任务是否正在执行
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return this.isWorking;
            }
        }

        /// <summary>
        /// 是否工作正常
        /// </summary>
        public bool IsWorkingWell
        {
            get
            {
                // True only while a worker is active and nothing other than Running has been
                // requested.
                return this.isWorking && (this.requestedState == TaskState.None || this.requestedState == TaskState.Running);
            }
        }
		
		/// <summary>
		/// 获取的进度百分比
		/// </summary>
		public int ProgressPercentage
		{
			get
			{
				return this.progressPercentage;
			}
			protected set
			{
				this.progressPercentage = value;
			}
		}

        /// <summary>
        /// 在脚本当中是否统计！
        /// </summary>
        public bool CountWorking
        {
            get { return countWorking; }
            protected set { countWorking = value; }
        }
		
	
		/// <summary>
		/// 附加在TaskItem上的数据.
		/// </summary>
		/// <remarks>
		/// Load和Save不会保存它.
		/// </remarks>
		public object Tag
		{
			get;
			set;
		}
		
		/// <summary>
		/// 同步操作锁定根对象
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this.invokeSyncObject;
			}
		}
		
		
		/// <summary>
		/// 获取任务是否已经保存为XML节点
		/// </summary>
		public bool Saved
		{
			get
			{
				return this.saved;
			}
		}
		

		/// <summary>
		/// 任务进度改变时发生
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged
		{
			add		{	progressChanged += value;	}
			remove	{	progressChanged -= value;	}
		}
		
		/// <summary>
		/// 获取异步操作是否已完成的信号量
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get
			{
				// Lazy creation checked twice, the second time under the same lock that Complete
				// uses, so a handle first requested after completion starts out signalled and
				// waiters do not block.
				if(this.resetEvent == null)
				{
					lock(invokeSyncObject)
					{
						if(this.resetEvent == null)
						{
							this.resetEvent = new ManualResetEvent(false);
							if(this.isCompleted)
								this.resetEvent.Set();
						}
					}
				}
				return this.resetEvent;
			}
		}
		
		/// <summary>
		/// 任务是否已经完成
		/// </summary>
		public bool IsCompleted
		{
			get
			{
				return this.isCompleted;
			}
		}
		
		/// <summary>
		/// 任务是否已经完成且成功.
		/// </summary>
		public bool IsSuccessCompleted
		{
			get
			{
				return isCompleted && this.state == TaskState.Finished;
			}
		}
		
		/// <summary>
		/// IAsyncResult接口属性.是否已经同步完成
		/// </summary>
		public bool CompletedSynchronously
		{
			get
			{
				// Only a task run in Synchronous mode reports synchronous completion.
				return this.isCompleted && this.Synchronous;
			}
		}

		/// <summary>
		/// 任务是否是同步操作
		/// </summary>
		public bool Synchronous
		{
			get
			{
				return taskExecuteMode == TaskExecuteMode.Synchronous;
			}
		}

		/// <summary>
		/// 返回所有的参数
		/// </summary>
		public object AsyncState
		{
			get
			{
				// The args passed to Start are not exposed here; this is always null.
				return null;
			}
		}
		
		/// <summary>
		/// 状态改变时发生
		/// </summary>
		public event TaskStateChangedEventHandler StateChanged
		{
			add		{	stateChanged += value;	}
			remove	{	stateChanged -= value;	}
		}
		
		/// <summary>
		/// 任务的状态描述文本发生变化时发生
		/// </summary>
		public event TaskEventHandler StateTextChanged
		{
			add		{	stateTextChanged += value;	}
			remove	{	stateTextChanged -= value;	}
		}
		
		/// <summary>
		/// 任务名称发生变化时发生
		/// </summary>
		public event TaskEventHandler NameChanged
		{
			add		{	nameChanged += value;	}
			remove	{	nameChanged	-= value;	}
		}

		/// <summary>
		/// 开始执行任务时发生
		/// </summary>
		public event TaskEventHandler Started
		{
			add		{ started += value; }
			remove	{ started -= value; }
		}

		/// <summary>
		/// 工作线程结束时发生
		/// </summary>
		public event TaskCompletedEventHandler Completed
		{
			add		{ completed += value; }
			remove	{ completed -= value; }
		}
		
		/// <summary>
		/// 当派生类实现该方法时,可以进行初始化设置,例如注册线程终止处理方法.
		/// </summary>
		protected virtual void Initialize(object args)
		{}
		
		/// <summary>
		/// 激发 Started 事件
		/// </summary>
		protected virtual void OnStarted(TaskEventArgs e)
		{
			// isWorking and Running are set before the worker is queued, so the scheduler's
			// running count includes this task at once.
			this.isWorking = true;
			this.State = TaskState.Running;
			TaskEventHandler h = this.started;
			if(h != null)
				h(this,e);
			if(this.taskManager != null)
				this.taskManager.InvokeTaskStarted(e);
		}
		
		/// <summary>
		/// 激发 ProgressChanged 事件
		/// </summary>
		/// <param name="e">事件参数</param>
		protected virtual void OnProgressChanged(CancelableTaskProgressChangedEventArgs e)
		{
			// The percentage is always stored, but the event is held back while Paused. The args
			// then carry the requested Cancel or Pause back to OnWork; e.g. after Cancel() the
			// next report returns e.Cancel true.
			this.progressPercentage = e.ProgressPercentage;
			if(this.state != TaskState.Paused)
			{
				ProgressChangedEventHandler h = this.progressChanged;
				if(h != null)
					h(this,e);
			}
			e.Cancel	= this.RequestedState == TaskState.Cancelled;
			e.Pause		= this.RequestedState == TaskState.Paused;
		}
		
		/// <summary>
		/// 激发 StateChanged 事件
		/// </summary>
		protected virtual void OnStateChanged(TaskStateChangedEventArgs e)
		{
			TaskStateChangedEventHandler h = this.stateChanged;
			if(h != null)
				h(this,e);
			if(this.taskManager != null)
				this.taskManager.InvokeTaskStateChanged(e);
		}

		/// <summary>
		/// 激发 StateTextChanged 事件.
		/// </summary>
		protected virtual void OnStateTextChanged(TaskEventArgs e)
		{
			TaskEventHandler h = this.stateTextChanged;
			if(h != null)
				h(this,e);
		}

        /// <summary>
        /// 激发 NameChanged 事件.
        /// </summary>
        protected virtual void OnNameChanged(TaskEventArgs e)
        {
            TaskEventHandler h = this.nameChanged;
            if (h != null)
                h(this, e);
        }

		/// <summary>
		/// 激发 Completed 事件
		/// </summary>
		protected virtual void OnCompleted(TaskCompletedEventArgs e)
		{
			TaskCompletedEventHandler h = this.completed;
			if(h != null)
				h(this,e);
			// Handlers run before isWorking is cleared and before the manager is notified.
			this.isWorking = false;			
			if(this.taskManager != null)
				this.taskManager.InvokeTaskCompleted(e);
			// A cancelled task, or a finished one with removeOnCompleted, is unhosted; since
			// isWorking is now false, UnHost disposes it, which removes it from the manager's
			// list. Failed or stopped tasks that are still hosted stay listed.
			if(e.CompletedState == TaskState.Cancelled ||
				(e.CompletedState == TaskState.Finished && this.removeOnCompleted))
				this.UnHost();
			else
			{
				// A task that was unhosted while its worker ran is disposed and detached here,
				// when the worker ends.
				if(!this.isHosted)
				{
					this.Dispose();	// 对象已经不被"使用",如果用户在完成事件中
									// 没有持有任何对该对象的引用，即使用from 对象)为null
									// 则可以由GC垃圾回收集器释放.
					this.taskManager = null;
				}
			}
		}
		
		/// <summary>
		/// 请求改变任务状态
		/// </summary>
		/// <param name="newState"></param>
		/// <remarks>
		/// Cancel状态为异步.
		/// </remarks>
		protected void RequestToState(TaskState newState)
		{
			// Does nothing when the target equals the current State. Failed and Cancelled take
			// effect at once from Stopped, None, Waiting, Running or Paused. Paused is accepted
			// only from Running or Waiting, and Stopped only from Waiting, Running or Paused.
			// Waiting and Running are always passed on, and None or Finished are ignored.
			if(newState != this.State)
			{
				switch(newState)
				{
				case	TaskState.Failed:
				case	TaskState.Cancelled:
					if(this.state == TaskState.Stopped || this.state == TaskState.None ||
						this.state == TaskState.Waiting ||
						this.state == TaskState.Running ||
						this.state == TaskState.Paused)
					{
						this.requestedState	= newState;	// 直接改变主状态,即中断
						// State changes here, before the worker exits; DoCompleted later applies
						// the same requested state again.
						this.State = newState;			// 由于即时改变状态,因此,可以免此调用OnStopped，这
						// 可以监视状态改变,迅速地执行主处理过程结束.
					}
					break;
				
				case	TaskState.Paused:
						if(this.State == TaskState.Running || this.State == TaskState.Waiting)
						{
							this.SetRequestState(newState);
						}
						break;
				case	TaskState.Waiting:
				case	TaskState.Running:
						this.SetRequestState(newState);
						break;
				case	TaskState.Stopped :
						if(this.State == TaskState.Waiting || this.IsRunningOrPaused)
						{
							this.SetRequestState(newState);
						}
						break;
				}
			}
		}
		
		/// <summary>
		/// 结束线程操作,包含取消,暂停等状态的线程终止.
		/// </summary>
		protected void Complete()
		{
			// Uses the same lock as AsyncWaitHandle, so a handle created at the same moment cannot
			// miss the signal.
			lock(this.invokeSyncObject)
			{
				this.isCompleted = true;
				if(this.resetEvent != null)
					this.resetEvent.Set();
			}
		}
		
		/// <summary>
		/// 析构,释放控件占用的资源.
		/// </summary>
		~TaskItem()
		{
			// Runs only when Dispose was not called, since Dispose suppresses finalization.
			this.Dispose(false);
			this.isDisposed = true;
		}
				
        /// <summary>
        /// 析构,释放控件占用的资源.
        /// </summary>
        public void Dispose()
		{
			if(!this.isDisposed)
			{
				// The flag is set first, so only the first Dispose call runs Dispose(true).
				this.isDisposed = true;
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// 析构,释放控件占用的资源.
		/// </summary>
		/// <param name="disposing">在dispose方法中调用时为true，为false则派生类可以调用该方法,尽可以安全引用它的各个引用对象.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Ignores disposing; the task is removed from its manager's list only when no worker
			// is active, otherwise it stays listed.
			if(!this.isWorking)
			{
				TaskManager tm = this.taskManager;
				if(tm != null)
				{
					tm.Tasks.Remove(this);// 如果没有任何线程工作,则直接移除任务
				}
			}
		}
		
		private static int GenId()
		{
			// The first id in a process is 1, since maxid starts at 0.
			maxid++;
			return maxid;
		}
		
		internal void NotifyStateChanged()
		{
			// Reports the current state as both the old and the new value, so listeners can
			// refresh without any change.
			this.OnStateChanged(new TaskStateChangedEventArgs(this,this.State,this.State));
			this.OnStateTextChanged(new TaskEventArgs(this));
		}

        /// <summary>
        /// The worker body, run on a pool thread or inline on the caller's thread. A task already
        /// Finished skips OnWork and goes straight to completion. Initialize runs only once for
        /// each object, not on every restart. An exception from OnWork sets Failed and is dropped
        /// without filling ErrorText.
        /// </summary>
        internal void DoWork(object args)
        {
            this.isCompleted = false;
            this.isWorking = true;
            try
            {
                if (this.State != TaskState.Finished)
                {
                    if (this.progressPercentage == 0)
                        this.OnProgressChanged(new CancelableTaskProgressChangedEventArgs(this.progressPercentage, null));
                    if (!isInitialized)
                    {
                        isInitialized = true;
                        Initialize(args);
                    }

                    OnWork(args);
                }
            }
            catch (Exception)
            {
                this.State = TaskState.Failed;
            }
            finally
            {
                try
                {
                    // Completion runs here in both asynchronous and synchronous mode.
                    this.DoCompleted(args);
                }
            
                catch (Exception)
                {
                    // If completion itself throws, the wait handle is still signalled, so WaitDone
                    // callers are not left blocked.
                    this.Complete();
                }
            }
        }
		
		/// <summary>
		/// 执行完毕
		/// </summary>
		protected virtual void DoCompleted(object args)
		{
			// A requested Stopped, Finished, Failed or Cancelled becomes the final state; other
			// requests do not.
			switch(this.requestedState)
			{
                case TaskState.Stopped:
                case TaskState.Finished:
                case TaskState.Failed:
			    case TaskState.Cancelled:
			        this.State = this.requestedState;
                    break;
            }

            this.savedBeforePauseState = TaskState.None;

		    // Any state still active counts as normal completion; e.g. a task Paused when OnWork
		    // returns ends Finished.
		    if (State == TaskState.Running || State == TaskState.Waiting || State == TaskState.Paused)
			    this.State	= TaskState.Finished;
			
			// A finished task always ends with a 100% report.
			if(this.State == TaskState.Finished && this.progressPercentage < 100)
				this.OnProgressChanged(new CancelableTaskProgressChangedEventArgs(100, null));
			
			// Set before Completed is raised, so IsCompleted and IsSuccessCompleted are already
			// true inside its handlers; the wait handle is set only after them.
			this.isCompleted	= true;

            TaskCompletedEventArgs e = new TaskCompletedEventArgs(this, this.State);
            OnCompleted(e);
 
			this.Complete();
			
			
		}
		
		
		/// <summary>
		/// ITaskSerializable接口实现
		/// </summary>
		bool ITaskSerializable.Load(XmlElement node)
		{
			return this.Load(node);
		}
		
		bool ITaskSerializable.Save(XmlElement node)
		{
			return this.Save(node);
		}

        /// <summary>
        /// 将任务托管到任务管理器,如果任务处于等待状态则请求调度.
		/// </summary>
		protected virtual void Host(TaskManager taskManager)
		{
			// Hosting happens only once; a task already Waiting asks its new manager to schedule
			// it at once.
			if(!this.isHosted)
			{
				this.taskManager = taskManager;
				this.isHosted = true;
				if(this.state == TaskState.Waiting && taskManager != null)
				{
					taskManager.DoSchedule(this, TaskScheduleReason.TaskRequest);
				}
			}
		}
		
		internal void HostIt(TaskManager taskManager)
		{
			this.Host(taskManager);
		}
		
		internal void UnHostIt()
		{
			this.UnHost();
		}
		
		/// <summary>
		/// 派生类可以实现该方法,从TaskControl中移走任务.根据不同的类型,可以有不同的意义.
		/// 基类默认没有任何要求
		/// </summary>
		protected virtual void UnHost()
        {
			// A task with an active worker is not disposed here; OnCompleted disposes it when the
			// worker ends, because isHosted is now false.
			this.isHosted = false;
			if(!this.isWorking)
			{
				this.Dispose();
				this.taskManager = null;
			}
		}
		
		/// <summary>
		/// 启动任务处理,以调度模式开始
		/// </summary>
		/// <param name="execMode">执行模式</param>
		/// <param name="args">附加参数</param>
		public virtual void Start(TaskExecuteMode execMode,object args)
		{
			// From None, Waiting, Stopped or Failed, the completion flag, handle, request and
			// restored text are reset, and the mode and args are stored before rescheduling.
			// Cancelled tasks are removed instead. Paused tasks are rescheduled with their old
			// mode and args. Running and Finished tasks are left as they are.
			switch(this.State)
			{
			case	TaskState.None:
			case	TaskState.Waiting:
			case	TaskState.Stopped:
			case	TaskState.Failed:
					this.saveStateText = null;
					this.isCompleted = false;
					if(this.resetEvent != null)
						this.resetEvent.Reset();
					this.requestedState	= TaskState.None;
					this.taskExecuteMode = execMode;
					this.taskExecuteArgs = args;
					this.DoScheduleTask();
					break;
			case	TaskState.Cancelled:
				    // 已经被取消，则复位，则将移走
					this.Remove();
					break;
			case	TaskState.Paused :
					// 如果不希望继续则可以调用Restart方法重新启动
					this.DoScheduleTask();
					break;
			}
		}
		
		private void DoScheduleTask()
		{
			// Progress goes back to 0 and is reported only if it was not already 0. Without a
			// manager the task stays Waiting until Host schedules it.
			this.State = TaskState.Waiting;// 转至等待状态					
			if(this.progressPercentage != 0)
			{
				this.progressPercentage = 0;
				this.OnProgressChanged(new CancelableTaskProgressChangedEventArgs(this.progressPercentage, null));
			}
			if(this.taskManager != null)
			{
				this.taskManager.DoSchedule(this,TaskScheduleReason.TaskRequest);
			}
		}
		
		/// <summary>
		/// 以异步方式开始工作
		/// </summary>
		/// <param name="args">附加参数</param>
		public void Start(object args)
		{
			this.Start(TaskExecuteMode.Asynchronous, args);
		}
		
		/// <summary>
		/// 以异步方式开始工作
		/// </summary>
		public void Start()
		{
			this.Start(TaskExecuteMode.Asynchronous, null);
		}
		
		/// <summary>
		/// 由调度器调用,不得使用该方法直接启动工作线程
		/// </summary>
		public virtual void DoScheduleStart()
		{
			// Meant to be called by the scheduler. If a worker is still alive, e.g. a paused one,
			// the call goes through Resume. Otherwise a Waiting task raises Started and a worker
			// begins. A Finished task skips Started and runs DoWork only for completion. In
			// Synchronous mode the call blocks until DoWork has finished.
			switch(this.State)
			{
			case	TaskState.Waiting:	// 等待状态转换为运行状态
			case    TaskState.Finished: //已经完成状态转换为运行状态
					if(this.isWorking)
					{
						this.Resume();
					}
					else
					{
						// 线程状态转换为工作状态
						if(this.State != TaskState.Finished)
							this.OnStarted(new TaskEventArgs(this));
						// 实际启动工作线程
					    if (this.taskExecuteMode == TaskExecuteMode.Asynchronous)
					    {
					        ThreadPool.QueueUserWorkItem(DoWork, taskExecuteArgs);
					    }
					    else
					    {
					        this.DoWork(taskExecuteArgs);
					    }
					}
					break;
			case	TaskState.Paused:	// 从暂停状态恢复
					this.Resume();
					break;
			}
		}
		
		/// <summary>
		/// 重新启动处理
		/// </summary>
		public void Restart()
		{
			// Reuses the mode and args from the last Start.
			switch(this.State)
			{
			case	TaskState.None:
			case	TaskState.Waiting:
			case	TaskState.Stopped:
			case	TaskState.Failed:
				    // 重新启动服务，执行任何命令
					this.Start(this.taskExecuteMode, this.taskExecuteArgs);
					break;
			case	TaskState.Paused:
					// 在暂停时重新启动
					this.Resume();
					break;
			}
		}
		
		/// <summary>
		/// 停止操作
		/// </summary>
		public virtual void Stop()
		{
            switch(this.State)
            {
            case TaskState.Waiting:
            case TaskState.Running:
            case TaskState.Paused:
                this.savedBeforePauseState = TaskState.None;
                // From Waiting the state becomes Stopped at once; from Running or Paused this only
                // records the request, and DoCompleted applies it when OnWork returns.
                this.RequestedState = TaskState.Stopped;
                break;
            }
		}

		/// <summary>
		/// 终止操作,在派生类操作中,如果希望暂停,则应该调用该实现方法,同时注意在指定的状态触发暂停操作
		/// </summary>
		public virtual void Pause()
		{
            switch(this.State)
            {
            case TaskState.Waiting:
            case TaskState.Running:
                // Records the state being paused for RestartResume; SetRequestState then sets
                // State to Paused at once from either Waiting or Running.
                this.savedBeforePauseState = this.State;
                this.RequestedState = TaskState.Paused;
                break;
            }
		}
		
		/// <summary>
		/// 如果任务被暂停，恢复继续执行。或者
		/// 如果任务没有被暂停，则能够从以前的状态重启运行。
		/// </summary>
		public virtual void RestartResume()
		{
		    // Only when no worker is active: a task paused while Waiting is restarted, one paused
		    // while Running or Finished goes back to DoScheduleStart, and any other saved value
		    // does nothing.
		    if(!this.IsWorking)
			{
				switch(this.savedBeforePauseState)
				{
				case	TaskState.Waiting:
						this.Restart();
						break;
					
				case	TaskState.Running:
				case	TaskState.Finished:
						this.DoScheduleStart();
						break;
				}
			}
		}

        public virtual void Resume()
        {
            switch (this.State)
            {
                // With a live worker, asking for Running sets State to Running at once, because
                // Waiting is not Running or Paused. Without a worker the task is started directly,
                // without the scheduler.
                case TaskState.Waiting:
                    if (this.isWorking)
                    {
                        this.RequestedState = TaskState.Running; // 状态改变，停止暂停
                        this.savedBeforePauseState = TaskState.None; //复位，说明执行下去
                    }
                    else
                        this.DoScheduleStart();
                    break;
                case TaskState.Paused:
                    // Paused goes back to Waiting with progress reset to 0. When the scheduler
                    // calls DoScheduleStart, the live worker takes the Waiting branch above and
                    // becomes Running.
                    this.DoScheduleTask(); // 重新调度,如果调度器允许继续运行,则恢复执行
                    break;
                case TaskState.None:
                case TaskState.Stopped:
                case TaskState.Failed:
                    if (this.savedBeforePauseState != TaskState.None)
                        this.Restart();
                    this.Restart();
                    break;
            }
        }
		
		/// <summary>
		/// 失败处理
		/// </summary>
		public virtual void Failed()
		{
            switch(this.State)
            {
		    case TaskState.Waiting:
		    case TaskState.Running:
		    case TaskState.Paused:
		        // A pending cancel or stop is not overridden by failure; from Waiting, Running or
		        // Paused, RequestToState makes the state Failed at once.
		        if (this.RequestedState != TaskState.Cancelled && this.RequestedState != TaskState.Stopped)
		        {
		            this.RequestedState = TaskState.Failed;
		        }
		        break;            
            }
		}
		
		/// <summary>
		/// 失败处理
		/// </summary>
		/// <param name="ex">异常参数</param>
		public void Failed(Exception ex)
		{
			this.Failed();
			// The message is stored after the state change, so StateChanged handlers still see the
			// previous error text.
			if(ex != null)
				this.errorText = ex.Message;
		}
		
		/// <summary>
		/// 失败处理
		/// </summary>
		/// <param name="errorText">错误消息文本</param>
		public void Failed(string errorText)
		{
			this.Failed();
			this.errorText = errorText;
		}
		
		/// <summary>
		/// 终止任务
		/// </summary>
		/// <remarks>
		/// 实际上Cancel没有真正终止任务，只是要求终止。
		/// </remarks>
		public virtual void Cancel()
		{
			TaskState lastState	= this.State;
			this.RequestedState		= TaskState.Cancelled;
		    // For None or Waiting, RequestToState has already set State to Cancelled; the method
		    // returns without raising Completed.
		    if (this.State == TaskState.None || this.State == TaskState.Waiting)
		    {
		        this.State = this.RequestedState;
		        return;
            }
            
            // A task with no worker or no manager is completed here as Cancelled, which unhosts it
            // and signals waiters. This happens even when the state could not change, e.g. a
            // Finished task. A hosted task with a running worker completes through its worker
            // instead.
            if(!this.isWorking || !this.isHosted)
		    {
				// 如果没有工作,则直接抛弃任务!!
				this.OnCompleted(new TaskCompletedEventArgs(this,TaskState.Cancelled));
				this.Complete();
			}
		}
		
		/// <summary>
		/// 移除任务的处理
		/// </summary>
		public virtual bool Remove()
		{
			// Returns true when the task had a manager and was removed from its list; otherwise
			// the task is disposed and false is returned.
			TaskManager tm = this.taskManager;
			if(tm != null)
			{
				tm.Tasks.Remove(this);
				return true;
			}
			this.Dispose();
			return false;
		}
			
		/// <summary>
		/// 读取任务
		/// </summary>
		public virtual bool Load(XmlElement node)
		{
			if(node.Name != XmlNodeName)
				return false;
			// Id, TaskExecuteMode, State, SaveState, RequestedState and ProgressPercentage must
			// hold valid values or parsing throws.
			this.id	= int.Parse(node.GetAttribute("Id"));
			if(this.id > maxid)
				maxid = this.id;
			this.name = node.GetAttribute("Name");
			this.taskType = node.GetAttribute("Type");
			this.taskExecuteMode = (TaskExecuteMode)Enum.Parse(typeof(TaskExecuteMode),node.GetAttribute("TaskExecuteMode"));
			this.state = (TaskState)Enum.Parse(typeof(TaskState),node.GetAttribute("State"));
			// Save writes the live state into "SaveState", so this restores the state at save
			// time; e.g. a task saved while Waiting loads as None with Waiting here, and
			// RestartResume then restarts it.
			this.savedBeforePauseState = (TaskState) Enum.Parse(typeof(TaskState), node.GetAttribute("SaveState"));
			this.requestedState	= (TaskState)Enum.Parse(typeof(TaskState),node.GetAttribute("RequestedState"));
			this.progressPercentage = int.Parse(node.GetAttribute("ProgressPercentage"));
            this.saveStateText = node.GetAttribute("StateText");
			// False for a Finished task, telling the caller it need not keep it.
			return this.State != TaskState.Finished;	// 对于已完成的任务，可以不加载.
		}

        /// <summary>
        /// 保存任务
        /// </summary>
        public virtual bool Save(XmlElement node)
        {
            if (node.Name != XmlNodeName)
                return false;

            // 保存完整显示类名，便于反射加载类
            node.SetAttribute(ClassAttrName, this.GetType().FullName);
					
            node.SetAttribute("Id", this.id.ToString());
            node.SetAttribute("Name", this.name);
            node.SetAttribute("Type", this.taskType);
            node.SetAttribute("TaskExecuteMode", this.taskExecuteMode.ToString());
            TaskState		newState = this.state;
            node.SetAttribute("SaveState", newState.ToString());
            // The computed text is stored, so a reloaded task keeps showing it until Start clears
            // it.
            node.SetAttribute("StateText", this.StateText);
            // States that need a live worker are not persisted: Waiting is saved as None, and
            // Running or Paused as Stopped.
            switch (newState)
            {
                case TaskState.Waiting:
                    newState = TaskState.None;
                    break;
                case TaskState.Running:
                case TaskState.Paused:
                    newState = TaskState.Stopped;
                    break;
            }
            
			node.SetAttribute("State", newState.ToString());
            node.SetAttribute("RequestedState", requestedState.ToString());
            node.SetAttribute("ProgressPercentage", this.progressPercentage.ToString());
            this.saved = true;
            return true;
        }

        /// <summary>
        /// 设置请求状态
        /// </summary>
        /// <param name="newState"></param>
        private void SetRequestState(TaskState newState)
        {
            // When the task is not Running or Paused, the requested state becomes the State at
            // once. When it is, Running, Paused and Waiting still switch at once, but Stopped
            // stays only a request until DoCompleted; e.g. Stop on a Running task leaves State
            // Running with requestedState Stopped.
            this.requestedState	= newState;
            if(!this.IsRunningOrPaused)
                this.State = newState;
            else
            {
                if(newState == TaskState.Running)
                {
                    this.State = newState;
                }
                else if(newState == TaskState.Paused)
                {
                    this.State = newState;
                }
                else if(newState == TaskState.Waiting)
                {
                    this.State = newState; // 立刻切换，因为小型任务一会就执行完毕，
                    // 设置标志为请求则因为需要调度而没有办法后续设置
                }
            }		
        }
        
        /// <summary>
        /// 等待任务执行完毕，只可以在非UI线程当中进行！
        /// </summary>
        public bool WaitDone()
        {
            return WaitDone(Timeout.Infinite);
        }
        
        public virtual bool WaitDone(int millisecondsTimeout)
        {
            // Blocks until Complete signals or the timeout passes; returns true only for Finished,
            // so a timeout and a Stopped, Failed or Cancelled end all give false.
            if (!this.isCompleted)
            {
                WaitHandle handle = this.AsyncWaitHandle;
                handle.WaitOne(millisecondsTimeout, false);
            }
            return (this.state == TaskState.Finished);
        }

	}


	
	/// <summary>
	/// 多步骤任务类,该类将任务执行分成多个阶段,以便于处理复杂情况.
	/// </summary>
	/// <typeparam name="TaskType">派生类的名字</typeparam>
	/// <typeparam name="TaskStepType">多步骤类型</typeparam>
	public abstract class MultiStepTaskItem<TaskType,TaskStepType> : TaskItem
        where TaskType : MultiStepTaskItem<TaskType,TaskStepType>
	{
		/// <summary>
		/// 任务步骤
		/// </summary>
		protected TaskStepType	taskStep;
		/// <summary>
		/// False after each step change until the first progress report in the new step.
		/// </summary>
		private bool			newStepProgressChanged;
		
		///<summary>
		/// 构造
		///</summary> 
		/// <param name="name">任务名称</param>
		/// <param name="taskType">任务类型</param>
		public MultiStepTaskItem(string name,string taskType):
			base(name,taskType)
		{}
		
		/// <summary>
		/// 构造
		/// </summary>
		public MultiStepTaskItem(XmlElement node):
			base(node)
		{}
		
		/// <summary>
		/// 获取或设置任务步骤
		/// </summary>
		public TaskStepType TaskStep
		{
			get
			{
				return taskStep;
			} 
			protected set
			{
				// Equals is called on the new value, so a null step would throw for a reference
				// type. The cast to TaskType works because of the class constraint. The flag is
				// cleared after OnStepChanged, which therefore runs with the previous step's flag.
				if(!value.Equals(taskStep))
				{
                    TaskStepType old = taskStep;
					this.taskStep = value;
                    this.OnStepChanged(new TaskStepChangedEventArgs<TaskType, TaskStepType>((TaskType)(object)this, old, value));
					this.newStepProgressChanged = false;
				}
			}
		}
		
	
		
		/// <summary>
		/// 获取状态文本描述
		/// </summary>
		public override string StateText
		{
			get
			{
				// Restored text still wins; while Running or Failed the current step name is shown
				// instead of the state name.
				if(!string.IsNullOrEmpty(this.saveStateText))
				{
					return base.StateText;
				}
			    switch (this.State)
			    {
			        case TaskState.Failed:
			        case TaskState.Running:
			            return this.taskStep.ToString();
			    }
				return base.StateText;
			}
		}

		/// <summary>
        /// 获取当前步骤是否已报告进度
        /// </summary>
        public bool NewStepProgressChanged
		{
			get
			{
				return this.newStepProgressChanged;
			}
		}
		
		/// <summary>
		/// 任务步骤改变时发生.
		/// </summary>
		public event TaskStepChangedEventHandler<TaskType,TaskStepType> TaskStepChanged;
		
		/// <summary>
		/// 从xml节点中加载
		/// </summary>
		public override bool Load(XmlElement node)
		{
			bool b = base.Load(node);
			// Because Load runs from the base constructor, the step is set before the derived
			// constructor runs; TaskStepType must be an enum with a matching "TaskStep" value or
			// Enum.Parse throws.
			this.taskStep = (TaskStepType)Enum.Parse(typeof(TaskStepType),node.GetAttribute("TaskStep"));
			return b;
		}
		
		/// <summary>
		/// 保存到xml节点.
		/// </summary>
		public override bool Save(XmlElement node)
		{
			bool b = base.Save(node);
			node.SetAttribute("TaskStep",this.taskStep.ToString());
			return b;
		}

        /// <summary>
        /// 激发 TaskStepChanged 事件
        /// </summary>
        protected virtual void OnStepChanged(TaskStepChangedEventArgs<TaskType, TaskStepType> e)
		{
			var h = this.TaskStepChanged;
			if(h != null)
				h(this,e);
			this.OnStateTextChanged(new TaskEventArgs(this));// 再次触发状态
			
			// 再次激发进度条改变,这样处理步骤开始之前进度条显示为100%，在第一次进度改变时为0%.
			if(this.ProgressPercentage > 0)
				base.OnProgressChanged(new CancelableTaskProgressChangedEventArgs(0, null));	
		}
		
		/// <summary>
		/// 重写进度改变处理,执行自身的进度处理.
		/// </summary>
		protected override void OnProgressChanged(CancelableTaskProgressChangedEventArgs e)
		{
			if(!this.newStepProgressChanged)
			{
				// The first report of each step raises StateTextChanged again, so listeners
				// refresh the step text.
				this.newStepProgressChanged = true;
				this.OnStateTextChanged(new TaskEventArgs(this));
			}
			base.OnProgressChanged(e);
		}
	}
    
    #region Event Handlers
    
    // 任务状态改变事件参数.
    public class TaskStateChangedEventArgs : EventArgs
    {
        public TaskStateChangedEventArgs(TaskItem item, TaskState oldState, TaskState newState)
        {
            this.item = item;
            this.oldState = oldState;
            this.newState = newState;
        }
        
        public TaskItem Item
        {
            get
            {
                return item;
            }
        }
        
        public TaskState OldState
        {
            get
            {
                return oldState;
            }
        }
        
        public TaskState NewState
        {
            get
            {
                return newState;
            }
        }
        
        private TaskItem	item;
        private TaskState	oldState;
        private TaskState	newState;
    }
    
    // 任务改变事件参数.
    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(TaskItem item)
        {
            this.item = item;
        }
        
        public TaskItem TaskItem
        {
            get
            {
                return item;
            }
        }
        
        private TaskItem item;
    }
    
    // 任务完成事件参数.
    public class TaskCompletedEventArgs : EventArgs
    {
        public TaskCompletedEventArgs(TaskItem taskItem, TaskState completedState)
        {
            this.taskItem = taskItem;
            this.completedState = completedState;
        }
        
        public TaskItem TaskItem
        {
            get
            {
                return taskItem;
            }
        }

        public TaskState CompletedState
        {
            get
            {
                return completedState;
            }
        }
        
        /// <summary>
        /// 用于输出返回结构.比如获取预览文件结果.
        /// </summary>
        public object Tag
        {
            get
            {
                return tagObject;
            }
            set
            {
                tagObject = value;
            }
        }
        
        private TaskItem	taskItem;
        private object		tagObject;
        private TaskState completedState;
    }
	
	/// <summary>
	/// 带取消参数的进度改变事件参数类
	/// </summary>
	public class CancelableTaskProgressChangedEventArgs : ProgressChangedEventArgs
	{
        public CancelableTaskProgressChangedEventArgs(int progressPercentage, object userState)
            : base(progressPercentage, userState)
		{
		}
		
		/// <summary>
		/// Set by TaskItem.OnProgressChanged when a cancel has been requested; OnWork is expected
		/// to check it and stop.
		/// </summary>
		public bool Cancel
        {
            get
            {
                return cancel;
            }
            set
            {
                cancel	= value;
            }
        }
		
		/// <summary>
		/// Set by TaskItem.OnProgressChanged when a pause has been requested.
		/// </summary>
		public bool Pause
        {
            get
            {
                return pause;
            }
            set
            {
                pause	= value;
            }
        }

        bool cancel;
        bool pause;
	}
    
    
    /// <summary>
    /// 任务步骤改变事件参数.
    /// </summary>
    public class TaskStepChangedEventArgs<TaskType,TaskStepType> : EventArgs
        where TaskType:TaskItem
    {
        public TaskStepChangedEventArgs(TaskType taskItem,TaskStepType oldState, TaskStepType newStep)
        {
			TaskItem	= taskItem;
            OldStep = oldState;
            NewStep = newStep;
        }
        /// <summary>
        /// The task that changed step, typed as the derived task class.
        /// </summary>
        public TaskType TaskItem { get; private set; }
        public TaskStepType OldStep { get; private set; }
        public TaskStepType NewStep { get; private set; }
    }
    #endregion
}
