/*
 * Base class for a device connection that runs each operation (connect, wait-ready, retry auth,
 * disconnect, eject, shutdown, TCP listen) as an AsyncTask. An overridable Get...Task method
 * builds each task and a public method of the same name starts it. The default workers mostly
 * return false. DoConnection chains a wait-ready subtask and a final-connection subtask and
 * updates Status as it goes. Nested BeginPreventEvents/EndPreventEvents calls suppress events,
 * keep the last suppressed Connected/Disconnected arguments and replay them at the outermost end;
 * reboot prevention has its own counter. Step changes of connect and wait-ready tasks are
 * forwarded to ConnectStepChanged subscribers, with critical steps filtered by a separate flag.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Net;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Connection
{
	public abstract class DeviceConnection : MarshalByRefServiceContainer, IDeviceConnection, IConnectionPlugManager
	{
		#region Fields

		/// <summary>
		/// BeginConnect adds every new connect task to this scheduler before starting it.
		/// </summary>
		protected readonly IAsyncTaskScheduler ConnectionScheduler = new SingleAsyncTaskScheduler();

		DeviceBaseInfo baseInfo;

		DeviceConnectionMode mode;

		/// <summary>
		/// Volatile, so a read from any thread sees the last write; the Status setter writes it
		/// directly and raises no event.
		/// </summary>
		volatile DeviceConnectionStatus status = DeviceConnectionStatus.Disconnected;
		DeviceConnectionTipStatus tipStatus;
		/// <summary>
		/// Nesting depth of BeginPreventEvents; events are suppressed while it is above zero.
		/// </summary>
		int preventingCount;
		int preventingRebootCount;
		/// <summary>
		/// Set when a shutdown check happens while reboot prevention is active; the outermost
		/// EndPreventReboot reports it and clears it.
		/// </summary>
		bool hasPreventedReboot;

		/// <summary>
		/// Re-entry guard so a DisConnected handler that triggers another disconnect does not raise
		/// the event recursively.
		/// </summary>
		bool disconnecting;
		bool isDisposed;
		/// <summary>
		/// connectTask stays non-null while a BeginConnect task is pending and is cleared in
		/// OnConnectCompleted; waitReadyTask is set by GetWaitReadyTask and cleared by
		/// WaitReadyWorker; CancelConnect cancels both.
		/// </summary>
		IAsyncTask connectTask, waitReadyTask;

		/// <summary>
		/// Set by OnLosted, cleared by OnPlugged; EndPreventEvents replays Losted while it is still
		/// set.
		/// </summary>
		bool isLosted;
		DateTime lostTime;

		ConnectionStepChangedEventHandler connectStepChanged;
		/// <summary>
		/// Event flags OR-ed together across nested BeginPreventEvents calls.
		/// </summary>
		PreventingEvents preventingEvents;
		/// <summary>
		/// Status captured at the outermost BeginPreventEvents, compared with the current state
		/// when events are replayed.
		/// </summary>
		DeviceConnectionStatus preventingStatus;
		/// <summary>
		/// Last suppressed event arguments; a later suppressed event overwrites the earlier one.
		/// </summary>
		EventArgs preventedDisArgs;
		EventArgs preventedConnArgs;
		#endregion
		#region Constructors

		public DeviceConnection(DeviceBaseInfo baseInfo, DeviceConnectionMode connectionMode)
		{
			this.baseInfo = baseInfo;

			this.mode = connectionMode;
		}

		~DeviceConnection()
		{
			// Finalizer path passes false, so only the code in this class and the base container's
			// false branch run.
			Dispose(false);
		}

		protected override void Dispose(bool disposing)
		{
			// CancelConnect runs on every call, even a repeated one; the isDisposed check below
			// makes disposing baseInfo and raising Disposed happen once.
			CancelConnect();

			base.Dispose(disposing);

			if (!isDisposed) {
				isDisposed = true;

				if (baseInfo != null)
					((IDisposable)baseInfo).Dispose();

				OnDisposed(EventArgs.Empty);
			}
		}
		#endregion

		/// <summary>
		/// The completed delegate it receives already ends with OnConnectCompleted, which clears
		/// connectTask; the task must invoke it, or later BeginConnect calls keep returning this
		/// task.
		/// </summary>
		public abstract AsyncTask GetBeginConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState);

		public abstract DeviceConnectPrepareStatus ConnectPrepareCheck();

		public void AddService<T>(T service)
		{
			AddService(typeof(T), service);
		}

		public T GetService<T>()
		{
			// Plain cast of the container lookup to T.
			return (T)GetService(typeof(T));
		}

		public virtual AsyncTask GetWaitReadyTask(WaitReadyState expectState, ConnectionOptions options, SyncCompletedHandler completed, object userState)
		{
			// Stored in waitReadyTask so CancelConnect can reach it; each call overwrites the
			// previous reference.
			var task = AsyncTask.NewTask(string.Empty, WaitReadyWorker, expectState, options, completed, userState);
			this.waitReadyTask = task;
			return task;
		}

		public virtual AsyncTask GetRetryAuthTask(SyncCompletedHandler completed, object userState)
		{
			return new AsyncTask(DoRetryAuth, null, completed, userState);
		}
		
		public virtual AsyncTask GetConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask(string.Empty, DoConnection, toStatus, wndOwner, options, completed, userState);
		}

		public virtual AsyncTask GetDisConnectTask(SyncCompletedHandler completed, object userState)
		{
			return new AsyncTask(DoDisConnect, null, completed, userState);
		}

		
		public virtual AsyncTask GetEjectTask(EjectDeviceOptions options, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask(string.Empty, DoEject, options, completed, userState);
		}

		public virtual AsyncTask GetShutdownTask(DeviceShutdownKind kind, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask(string.Empty, DoShutdown, kind, completed, userState);
		}

		protected virtual bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
		{
			// With no override, wait-ready fails, and so DoConnection returns false.
			return false;
		}

		protected virtual bool DoRetryAuth(IAsyncTaskExecution task, object userState)
		{			
			return false;
		}

		protected virtual bool DoConnection(IAsyncTaskExecution task, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options)
		{
			// Maps the target to a wait state: Ready→VSStudio, Connected→Online,
			// FullyConnected→FullyConnected; any other value keeps Online.
			WaitReadyState state = WaitReadyState.Online;

			switch (toStatus) {
				case DeviceConnectionToStatus.Ready:
					state = WaitReadyState.VSStudio;
					break;
				case DeviceConnectionToStatus.Connected:
					state = WaitReadyState.Online;
					break;
				case DeviceConnectionToStatus.FullyConnected:
					state = WaitReadyState.FullyConnected;
					break;
			}

			var task2 = GetWaitReadyTask(state, options, null, null);
			// The wait-ready subtask must succeed before any final-connection step runs.
			if (task.ExecuteTask(task2, string.Empty, 0, 0.2)) {
				// Example: toStatus Connected waits for Online, then runs OnFinalConnection and
				// sets Status to Ready whatever OnFinalConnection wrote, returning true.
				switch (toStatus) {
					case DeviceConnectionToStatus.Ready:
						// Ready returns true without touching Status.
						return true;
					case DeviceConnectionToStatus.Connected:
						{
							var newTask = AsyncTask.NewTask(string.Empty, OnFinalConnection, toStatus, null, null);
							task.ExecuteTask(newTask);

							Status = DeviceConnectionStatus.Ready;
							return true;
						}
					case DeviceConnectionToStatus.FullyConnected:
						{
							var newTask = AsyncTask.NewTask(string.Empty, OnFinalConnection, toStatus, null, null);
							// FullyConnected sets Connected only when the final connection reports
							// Connected; otherwise control falls through to false.
							if (task.ExecuteTask(newTask, string.Empty, 0, 0.8)) {
								Status = DeviceConnectionStatus.Connected;
								return true;
							}
							break;
						}
				}
			}

			return false;
		}
		
		protected virtual bool DoDisConnect(IAsyncTaskExecution task, object userState)
		{
			// DisConnected fires only for a Connected→Disconnected change; from Ready or
			// Connecting the status changes silently.
			var oldStatus = this.Status;
			this.Status = DeviceConnectionStatus.Disconnected;

			if (oldStatus == DeviceConnectionStatus.Connected)
				OnDisConnected(EventArgs.Empty);

			return true;
		}

		protected virtual bool DoEject(IAsyncTaskExecution task, EjectDeviceOptions options)
		{
			// Default eject just marks the device lost (Status Unplugged, Losted raised) and
			// succeeds.
			OnLosted();
			return true;
		}

		/// <summary>
		/// Returns false and records hasPreventedReboot while a reboot prevention is open; kind is
		/// not consulted.
		/// </summary>
		protected bool CheckAndRecordRebootNotPreventing(DeviceShutdownKind kind)
		{
			var isOk = !IsPreventingReboot;
			if (!isOk)
				hasPreventedReboot = true;
			return isOk;
		}

		protected virtual bool DoShutdown(IAsyncTaskExecution task, DeviceShutdownKind kind)
		{
			// Default shutdown only records a prevented reboot and reports failure.
			CheckAndRecordRebootNotPreventing(kind);
			return false;
		}

		/// <summary>
		/// When a connect is already pending, the caller joins it: completed is removed then
		/// re-added so it is never attached twice. The new toStatus, wndOwner and options are
		/// ignored in that case.
		/// </summary>
		public IAsyncTask BeginConnect(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
		{
			var task = this.connectTask as AsyncTask;
			if (task != null) {
				task.RemoveCompleteEvent(completed);
				task.AddCompleteEvent(completed, userState);
				return task;
			}

			// Appends OnConnectCompleted after the caller's handler; a null completed becomes just
			// OnConnectCompleted.
			completed += OnConnectCompleted;

			task = GetBeginConnectTask(toStatus, wndOwner, options, completed, userState);
			task.StepChanged += OnConnectTaskStepChanged;

			// Stored before Start so a concurrent BeginConnect or CancelConnect can see the task.
			this.connectTask = task;
			this.ConnectionScheduler.Add(task);

			task.Start();
			
			return task;
		}

		public IAsyncTask WaitReady(WaitReadyState expectState, ConnectionOptions options, SyncCompletedHandler completed, object userState)
		{
			// OnWaitReadyCompleted is placed first so the end-of-steps marker is sent before the
			// caller's handler runs; this task is not added to ConnectionScheduler.
			var task = GetWaitReadyTask(expectState, options, (SyncCompletedHandler)OnWaitReadyCompleted + completed, userState);
			task.StepChanged += OnConnectTaskStepChanged;
			task.Start();

			return task;
		}

		public IAsyncTask RetryAuth(SyncCompletedHandler completed, object userState)
		{
			var task = GetRetryAuthTask(completed, userState);
			task.Start();
			return task;
		}
		
		public IAsyncTask DisConnect(SyncCompletedHandler completed, object userState)
		{
			var task = GetDisConnectTask(completed, userState);
			task.Start();
			return task;
		}

		public IAsyncTask Eject(EjectDeviceOptions options, SyncCompletedHandler completed, object userState)
		{
			var task = GetEjectTask(options, completed, userState);
			task.Start();
			return task;
		}

		public IAsyncTask Shutdown(DeviceShutdownKind kind, SyncCompletedHandler completed, object userState)
		{
			var task = GetShutdownTask(kind, completed, userState);
			task.Start();
			return task;
		}

		bool DoShutdown(IAsyncTaskExecution task, object userState)
		{
			return DoShutdown(task, (DeviceShutdownKind)userState);
		}

		private bool WaitReadyWorker(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
		{
			if (this.Status != DeviceConnectionStatus.Ready || this.Status != DeviceConnectionStatus.Disconnecting) {
					// Announces the WaitReady step, which subscribers receive through
					// OnConnectTaskStepChanged.
					task.OnStepChanging("WaitReady", TaskStep.WaitReady);
			}

			var result = DoWaitReady(task, expectState, options);
			// Clears the reference after the wait ends so CancelConnect does not cancel a finished
			// task.
			this.waitReadyTask = null;
			return result;
		}

		public virtual AsyncTask GetStartTcpListenTask(IPEndPoint host, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask(string.Empty, DoStartTcpListen, host, completed, userState);
		}

		public virtual AsyncTask GetStopTcpListenTask(SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask(string.Empty, DoStopTcpListen, completed, userState);
		}

		protected virtual bool DoStartTcpListen(IAsyncTaskExecution task, IPEndPoint host)
		{
			// Default TCP listen start and stop report failure until overridden.
			return false;
		}

		protected virtual bool DoStopTcpListen(IAsyncTaskExecution task)
		{
			return false;
		}

		public IAsyncTask StartTcpListen(IPEndPoint host, SyncCompletedHandler completed, object userState)
		{
			var task = GetStartTcpListenTask(host, completed, userState);
			task.Start();
			return task;
		}

		public IAsyncTask StopTcpListen(SyncCompletedHandler completed, object userState)
		{
			var task = GetStopTcpListenTask(completed, userState);
			task.Start();
			return task;
		}

		public void CancelConnect()
		{
			// Each field is read once into a local, so a clear by another thread between the null
			// check and Cancel cannot cause a null call.
			var baseTask = this.waitReadyTask;
			if (baseTask != null)
				baseTask.Cancel();

			baseTask = this.connectTask;
			if (baseTask != null)
				baseTask.Cancel();
		}

		public void BeginPreventEvents(PreventingEvents preventingEvents = PreventingEvents.All)
		{
			preventingCount++;

			// Only the outermost call resets the flags, snapshots Status and raises
			// PreventingEventsChanged.
			if (preventingCount == 1) {
				this.preventingEvents = PreventingEvents.None;
				preventingStatus = this.Status;
				OnPreventingEventsChanged(EventArgs.Empty);
			}

			// Example: Begin(Connected) then Begin(Losted) leaves count 2 and flags
			// Connected|Losted.
			this.preventingEvents |= preventingEvents;
		}

		public bool EndPreventEvents(bool reRaiseEvents = true)
		{
			var retval = false;

			preventingCount--;

			// Replay happens only at depth zero, so OnConnected/OnDisConnected below are no longer
			// suppressed. A call without a matching Begin drives the count below zero and replays
			// nothing.
			if (preventingCount == 0) {
				OnPreventingEventsChanged(EventArgs.Empty);

				if (reRaiseEvents) {
					if (IsOnline) {
						// A Connected event is replayed only if the device became Connected during
						// prevention, Connected was among the flags and arguments were recorded.
						if (preventingStatus != DeviceConnectionStatus.Connected
							&& (preventingEvents & PreventingEvents.Connected) == PreventingEvents.Connected) {
							var e = this.preventedConnArgs;
							if (e != null) {
								retval = true;

								this.preventedConnArgs = null;
								OnConnected(e);
							}
						}
					}
					else {
						// Mirror case: the device was Connected at Begin, is not now, and a
						// Disconnected event was recorded.
						if (preventingStatus == DeviceConnectionStatus.Connected
							&& (preventingEvents & PreventingEvents.Disconnected) == PreventingEvents.Disconnected) {
							var e = this.preventedDisArgs;
							if (e != null) {
								retval = true;

								this.preventedDisArgs = null;
								OnDisConnected(e);
							}
						}
					}

					// Losted is re-raised whenever the device is still lost, even if no Losted
					// event was suppressed.
					if (isLosted) {
						OnLosted(EventArgs.Empty);
					}
				}

				this.preventedConnArgs = null;
				preventingEvents = PreventingEvents.None;
			}

			// True only when a Connected or Disconnected event was replayed.
			return retval;
		}

		public bool CheckIsPreventingEvents(PreventingEvents preventingEvents)
		{
			// All requested bits must be set: flags Connected with a query of
			// Connected|Disconnected gives false.
			return IsPreventingEvents && ((this.preventingEvents & preventingEvents) == preventingEvents);
		}

		public void BeginPreventReboot()
		{
			preventingRebootCount++;

			// PreventingRebootChanged fires only on the first Begin and the last End.
			if (preventingRebootCount == 1) {
				OnPreventingRebootChanged(EventArgs.Empty);
			}
		}

		public bool EndPreventReboot()
		{
			var retval = false;

			preventingRebootCount--;

			// Returns true when a shutdown was blocked during the prevention, so the caller can
			// retry it.
			if (preventingRebootCount == 0) {
				OnPreventingRebootChanged(EventArgs.Empty);
				if (hasPreventedReboot) {
					retval = true;
					hasPreventedReboot = false;
				}
			}

			return retval;
		}
		
		private void OnConnectTaskStepChanged(object sender, IAsyncTaskStepEventArgs e)
		{
			// Other step value types are ignored; only successful steps reach subscribers, and
			// their Cancel is copied back to the task's step arguments.
			if (!(e.Value is TaskStep || e.Value is ConnectionStep)) {
				return;
			}

			if (e.Status == TaskCompletedStatus.Success) {
				e.Cancel = OnConnectStepChanged(e.Task, e.Name, (ConnectionStep)e.Value, e.ValueName);
			}
		}

		void OnWaitReadyCompleted(object sender, SyncCompletedEventArgs e)
		{
			// ConnectionStep value -1 marks the end of the steps; IsCriticalConnectStep treats it
			// as critical.
			OnConnectStepChanged(e.Task, string.Empty, (ConnectionStep)(-1), string.Empty);
		}

		void OnConnectCompleted(object sender, SyncCompletedEventArgs e)
		{
			// Clearing connectTask lets the next BeginConnect create a fresh task; a status still
			// Connecting falls back to Disconnected.
			this.connectTask = null;
			tipStatus = DeviceConnectionTipStatus.Default;
			if (this.Status == DeviceConnectionStatus.Connecting)
				this.Status = DeviceConnectionStatus.Disconnected;

			OnConnectStepChanged(e.Task, string.Empty, (ConnectionStep)(-1), string.Empty);
		}


		protected void OnBeginConnected(IAsyncTaskExecution task)
		{
			OnBeginConnected(new DeviceConnectingEventArgs(task, Status, task.IsCancelled));
		}

		protected void OnEndConnected(IAsyncTaskExecution task)
		{
			OnEndConnected(new DeviceConnectingEventArgs(task, Status, task.IsCancelled));
		}

		protected virtual void OnConnected(EventArgs e)
		{
			if (!CheckIsPreventingEvents(PreventingEvents.Connected)) {
				if (Connected != null)
					Connected(this, e);
			}
			else {
				// Suppressed, so the arguments are kept for EndPreventEvents to replay.
				preventedConnArgs = e;
			}
		}

		protected virtual void OnDisConnected(EventArgs e)
		{
			if (!CheckIsPreventingEvents(PreventingEvents.Disconnected)) {
				if (!disconnecting) {
					disconnecting = true;

					try {
						if (DisConnected != null)
							DisConnected(this, e);
					}
					finally {
						// finally resets the guard even if a handler throws.
						disconnecting = false;
					}
				}
			}
			else {
				preventedDisArgs = e;
			}
		}

		protected virtual void OnBeginConnected(DeviceConnectingEventArgs e)
		{
			// Suppressed BeginConnected/EndConnected events are dropped, not replayed.
			if (!CheckIsPreventingEvents(PreventingEvents.BeginConnected)) {
				if (BeginConnected != null)
					BeginConnected(this, e);
			}
		}

		protected virtual void OnEndConnected(DeviceConnectingEventArgs e)
		{
			if (!CheckIsPreventingEvents(PreventingEvents.EndConnected)) {
				if (EndConnected != null)
					EndConnected(this, e);
			}
		}

		private bool OnConnectStepChanged(IAsyncTask task, string name, ConnectionStep step, string valueName)
		{
			var e = new ConnectionStepChangedEventArgs(task, name, step, valueName);
			OnConnectStepChanged(e);
			return e.Cancel;
		}

		private bool IsCriticalConnectStep(ConnectionStep step)
		{
			// Steps that pass only when ConnectStepCritical is not suppressed, including the -1
			// end marker.
			return step == ConnectionStep.WaitReady ||
				step == ConnectionStep.DeviceReady ||
				step == ConnectionStep.InitializingDevice ||
				step == ConnectionStep.DevicePrepared ||
				step == ConnectionStep.DebugEngineServerConnecting ||
				step == ConnectionStep.DebugEngineServerConnected ||
				(int)step == -1 || step == ConnectionStep.StopShutdownServer || step == ConnectionStep.StopDebugEngineServer;
		}

		private void OnConnectStepChanged(ConnectionStepChangedEventArgs e)
		{
			var isCritical = IsCriticalConnectStep(e.Step);
			// Non-critical steps need ConnectStep unsuppressed and critical steps need
			// ConnectStepCritical unsuppressed, so suppressing ConnectStep alone still lets
			// critical steps through.
			if ((!isCritical && !CheckIsPreventingEvents(PreventingEvents.ConnectStep)) ||
				(isCritical && !CheckIsPreventingEvents(PreventingEvents.ConnectStepCritical))) {
				if (connectStepChanged != null)
					connectStepChanged(this, e);
			}
		}

		protected virtual bool OnShutdowning(DeviceShutdownKind kind)
		{
			var e = new DeviceShutdowningEventArgs(kind);
			OnShutdowning(e);
			// True when no handler cancelled the shutdown.
			return !e.Cancel;
		}

		protected virtual void OnShutdowning(DeviceShutdowningEventArgs e)
		{
			if (Shutdowning != null)
				Shutdowning(this, e);
		}


		protected bool OnFinalConnection(IAsyncTaskExecution task, DeviceConnectionToStatus toStatus)
		{
			var e = new DeviceConnectionEventArgs(task, Status, toStatus);
			OnFinalConnection(e);
			// Handlers may rewrite e.Status; it becomes the connection's Status, and success means
			// Connected.
			Status = e.Status;

			return e.Status == DeviceConnectionStatus.Connected;
		}

		protected virtual void OnFinalConnection(DeviceConnectionEventArgs e)
		{
			if (FinalConnection != null)
				FinalConnection(this, e);
		}

		protected virtual void OnPreventingEventsChanged(EventArgs e)
		{
			if (PreventingEventsChanged != null)
				PreventingEventsChanged(this, e);
		}

		protected virtual void OnPreventingRebootChanged(EventArgs e)
		{
			if (PreventingRebootChanged != null)
				PreventingRebootChanged(this, e);
		}

		public void OnPlugged()
		{
			isLosted = false;
			// The lost flag is cleared and Status reset before Plugged is raised, so handlers see
			// the new state.
			Status = DeviceConnectionStatus.Disconnected;
			OnPlugged(EventArgs.Empty);
		}

		public void OnLosted()
		{
			isLosted = true;
			Status = DeviceConnectionStatus.Unplugged;
			// Local time of the loss, exposed through LostTime.
			lostTime = DateTime.Now;
			OnLosted(EventArgs.Empty);
		}

		protected virtual void OnPlugged(EventArgs e)
		{
			if (!CheckIsPreventingEvents(PreventingEvents.Plugged)) {
				if (Plugged != null)
					Plugged(this, e);
			}
		}

		protected virtual void OnLosted(EventArgs e)
		{
			if (!CheckIsPreventingEvents(PreventingEvents.Losted)) {
				if (Losted != null)
					Losted(this, e);
			}
		}


		protected virtual void OnDisposed(EventArgs e)
		{
			if (Disposed != null)
				Disposed(this, e);
		}

		protected virtual void OnTcpListenChanged(EventArgs e)
		{
			if (TcpListenChanged != null)
				TcpListenChanged(this, e);
		}

		#region IDeviceConnection 成员

		IDeviceBaseInfo IDeviceConnection.DeviceInfo
		{
			get
			{
				return baseInfo;
			}
		}

		/// <summary>
		/// 获取 负责此Connection的 baseinfo
		/// </summary>
		public DeviceBaseInfo DeviceInfo
		{
			get { return baseInfo; }
		}

		public bool IsReady
		{
			// Ready and Connected both count as ready; only Connected counts as online.
			get { return status == DeviceConnectionStatus.Ready || status == DeviceConnectionStatus.Connected; }
		}

		public bool IsOnline
		{
			get { return status == DeviceConnectionStatus.Connected; }
		}

		public bool IsPreventingEvents
		{
			get { return preventingCount > 0; }
		}

		public bool IsPreventingReboot
		{
			get { return preventingRebootCount > 0; }
		}

		public DeviceConnectionStatus Status
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}

		public DeviceConnectionTipStatus TipStatus
		{
			get
			{
				return tipStatus;
			}
			set
			{
				tipStatus = value;
			}
		}

		public DeviceConnectionMode Mode
		{
			get
			{
				return mode;
			}
		}

		public DateTime LostTime
		{
			get
			{
				return lostTime;
			}
		}

		public bool IsLosted
		{
			get
			{
				return isLosted;
			}
		}

		public event DeviceConnectingEventHandler BeginConnected;
		public event DeviceConnectingEventHandler EndConnected;
		public event ConnectionStepChangedEventHandler ConnectStepChanged
		{
			add
			{
				connectStepChanged += value;
				// A subscriber added while a connect task is running needs the forwarding hooked
				// on that task; remove-then-add keeps it to one subscription.
				var task2 = this.connectTask as AsyncTask;
				if (value != null && task2 != null && task2.State == AsyncTaskState.Running) {
					task2.StepChanged -= OnConnectTaskStepChanged;
					task2.StepChanged += OnConnectTaskStepChanged;
				}
			}
			remove
			{
				connectStepChanged -= value;
			}
		}
		public event EventHandler Connected;
		public event EventHandler DisConnected;
		public event DeviceShutdowningEventHandler Shutdowning;
		public event DeviceConnectionEventHandler FinalConnection;

		public event EventHandler PreventingEventsChanged;
		public event EventHandler PreventingRebootChanged;
		public event EventHandler Plugged;
		public event EventHandler Losted;
		public event EventHandler Disposed;
		public event EventHandler TcpListenChanged;
		#endregion
	}
}
