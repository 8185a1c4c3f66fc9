/*
 * Abstract base for a device connection. Its connect, request, reset, disconnect, initialize,
 * release and discovery work each runs as an AsyncTask built by an overridable Create*Task factory
 * and started by the matching Begin* method. A connect first runs a request sub-task. It then runs
 * a TryConnect sub-task, and the Connecting handlers of that sub-task set the resulting
 * ConnectionState. The class shares state across calls: mState, a nesting update counter with
 * suspended-event flags and stored Connected/Disconnected args, a busy counter with a
 * release-pending flag, and references to the current connect and request tasks.
 * BeginUpdate/EndUpdate and BeginBusy/EndBusy must be called in balanced pairs, because only the
 * outermost pair raises or flushes events.
 */
namespace BaseConnection
{
   using System;
   using System.ComponentModel.Design;
   using System.Net;
   using System.Threading;
   using ZALRELIN.Device;

   public abstract class Connection : Task, IConnection, IConnectionHook, IDisposable, IServiceProvider, IServiceContainer, IConnectionService, IConnectionHookService, IDependencyService {
      /// <summary>
      /// Sentinel step value, cast to ConnectionStep, that is raised when a request or connect task
      /// completes. IsFinalStep treats it as a final step, so listeners can close out the step
      /// sequence.
      /// </summary>
      private const int NoStep = -1;

      private Device mDevice;
      private ConnectionKind mKind;
      private ConnectionError mError;
      /// <summary>
      /// Nesting depth of BeginUpdate calls. Only the transitions 0→1 and 1→0 reset the suspended
      /// flags, capture the state and raise UpdateStateChanged.
      /// </summary>
      private int mUpdateCount;
      /// <summary>
      /// Nesting depth of BeginBusy calls. While it is above zero, CanRelease refuses every
      /// release.
      /// </summary>
      private int mBusyCount;
      /// <summary>
      /// Set when a release is refused because the connection is busy. The outermost EndBusy
      /// reports it by returning true, then clears it.
      /// </summary>
      private bool mReleasePending;
      /// <summary>
      /// Reentrancy guard so a Disconnected handler that causes another disconnect does not raise
      /// Disconnected recursively.
      /// </summary>
      private bool mRaisingDisconnected;
      private bool mDisposed;
      /// <summary>
      /// The single in-flight connect task. BeginConnect joins it instead of starting a second one,
      /// and CompleteConnect clears it.
      /// </summary>
      private AsyncTaskBase mConnectTask;
      /// <summary>
      /// Set by CreateRequestTask and cleared by RunRequest after ProcessRequest returns.
      /// CancelTasks uses it to reach a running request.
      /// </summary>
      private AsyncTaskBase mRequestTask;
      private bool mInitialized;
      private DateTime mDateInitialized;
      private ConnectionStepEventHandler mStepChangingHandler;
      /// <summary>
      /// Union of the flags from all nested BeginUpdate calls. Events whose bit is set are
      /// suppressed or stored until the outermost EndUpdate.
      /// </summary>
      private StateChangeChanges mSuspendedEvents;
      /// <summary>
      /// State captured by the outermost BeginUpdate. EndUpdate compares it with the current state
      /// to decide whether a stored Connected or Disconnected event really reflects a transition.
      /// </summary>
      private ConnectionState mStateBeforeUpdate;
      /// <summary>
      /// Last Disconnected args stored while Disconnected was suppressed. Later calls overwrite
      /// earlier ones, so at most one event is replayed.
      /// </summary>
      private EventArgs mPendingDisconnectedArgs;
      private EventArgs mPendingConnectedArgs;
      private ConnectionTaskEventHandler mTaskStartedHandler;
      private ConnectionTaskEventHandler mTaskFinishedHandler;
      private EventHandler mConnectedHandler;
      private EventHandler mDisconnectedHandler;
      private ReleaseRequestedEventHandler mReleaseRequestedHandler;
      private ConnectingEventHandler mConnectingHandler;
      private EventHandler mUpdateStateChangedHandler;
      private EventHandler mBusyStateChangedHandler;
      private EventHandler mUninitializedHandler;
      private EventHandler mInitializedHandler;
      private EventHandler mDisposedHandler;
      private EventHandler mClosedHandler;

      /// <summary>
      /// Subclasses build the connect task here. BeginConnect passes a callback that already
      /// includes CompleteConnect. CreateDefaultConnectTask offers a ready-made implementation
      /// based on DoConnect.
      /// </summary>
      public abstract AsyncTask CreateConnectTask(ConnectMode mode, IntPtr windowHandle, ConnectOptions options, SyncCompletedHandler callback, object state);
      public abstract ConnectionInfo GetConnectionInfo();

      /// <summary>
      /// BeginConnect hands every newly created connect task to this container through Update.
      /// </summary>
      protected readonly IThreadSafeContainer mTaskContainer = new ThreadSafeContainer();
      private ConnectionState mState = ConnectionState.Disconnected;

      #region Constructors / Destructors
      public Connection(Device device, ConnectionKind kind) {
         mDevice = device;
         mKind = kind;
      }
      /// <summary>
      /// The finalizer also goes through Dispose(false). That overload does not check disposing, so
      /// task cancellation and device disposal run on this path too.
      /// </summary>
      ~Connection() {
         Dispose(false);
      }

      /// <summary>
      /// CancelTasks and base.Dispose run on every call. Device disposal and the Disposed event run
      /// only on the first call, which mDisposed guards.
      /// </summary>
      protected override void Dispose(bool disposing) {
         CancelTasks();
         base.Dispose(disposing);
         if (!mDisposed) {
            mDisposed = true;
            IDisposable deviceConnection = mDevice;
            if (deviceConnection != null) {
               deviceConnection.Dispose();
            }
            OnDisposed(EventArgs.Empty);
         }
      }
      #endregion

      /// <summary>
      /// The service is registered under the static type argument, not its runtime type. For
      /// example, AddService&lt;IFoo&gt;(impl) is found by GetService&lt;IFoo&gt;() but not by a
      /// lookup under impl's concrete type.
      /// </summary>
      public void AddService<TService>(TService service) {
         base.AddService(typeof(TService), (object)service);
      }

      /// <summary>
      /// Looks up by typeof(TService), so the type argument must match the one used at
      /// registration. The cast through object lets the generic result be converted from the
      /// non-generic lookup.
      /// </summary>
      public TService GetService<TService>() {
         return (TService)(object)base.GetService(typeof(TService));
      }

      /// <summary>
      /// Records the new task in mRequestTask so CancelTasks can cancel it while it runs.
      /// </summary>
      public virtual AsyncTask CreateRequestTask(ConnectRequest request, ConnectOptions options, SyncCompletedHandler callback, object state) {
         AsyncTask asyncTask = AsyncTask.Create<ConnectRequest, ConnectOptions>(string.Empty, new AsyncTaskFunction<ConnectRequest, ConnectOptions>(RunRequest), request, options, callback, state);
         mRequestTask = asyncTask;
         return asyncTask;
      }
      /// <summary>
      /// The reset, disconnect and release factories wrap a state-taking function. The release
      /// factory boxes its mode into the state argument, and the private DoRelease overload unboxes
      /// it.
      /// </summary>
      public virtual AsyncTask CreateResetTask(SyncCompletedHandler callback, object state) {
         return new AsyncTask(new AsyncTaskStateFunction(DoReset), null, callback, state);
      }
      public virtual AsyncTask CreateDefaultConnectTask(ConnectMode mode, IntPtr windowHandle, ConnectOptions options, SyncCompletedHandler callback, object state) {
         return AsyncTask.Create<ConnectMode, IntPtr, ConnectOptions>(string.Empty, new AsyncTaskFunction<ConnectMode, IntPtr, ConnectOptions>(DoConnect), mode, windowHandle, options, callback, state);
      }
      public virtual AsyncTask CreateDisconnectTask(SyncCompletedHandler callback, object state) {
         return new AsyncTask(new AsyncTaskStateFunction(DoDisconnect), null, callback, state);
      }
      public virtual AsyncTask CreateInitializeTask(InitializeOptions options, SyncCompletedHandler callback, object state) {
         return AsyncTask.Create<InitializeOptions>(string.Empty, new AsyncTaskFunction<InitializeOptions>(DoInitialize), options, callback, state);
      }
      public virtual AsyncTask CreateReleaseTask(ReleaseMode mode, SyncCompletedHandler callback, object state) {
         return new AsyncTask(new AsyncTaskStateFunction(DoRelease), mode, callback, state);
      }

      /// <summary>
      /// Default body fails every request. Unless a subclass overrides this, DoConnect returns
      /// false in every mode because its first sub-task fails.
      /// </summary>
      protected virtual bool ProcessRequest(ITaskContext task, ConnectRequest request, ConnectOptions options) {
         return false;
      }
      /// <summary>
      /// Default reset reports failure. Subclasses that support reset must override this.
      /// </summary>
      protected virtual bool DoReset(ITaskContext task, object state) {
         return false;
      }
      /// <summary>
      /// Maps the mode to a request, and any mode other than Basic, Limited or Full falls back to
      /// the Limited request. The request sub-task runs first. Basic stops there and leaves the
      /// state unchanged. Limited runs TryConnect, ignores its result and forces the state to
      /// Limited. Full succeeds only when TryConnect reports Connected. A mode that is none of the
      /// three returns false after the request.
      /// </summary>
      protected virtual bool DoConnect(ITaskContext task, ConnectMode mode, IntPtr windowHandle, ConnectOptions options) {
         ConnectRequest request = ConnectRequest.Limited;
         switch (mode) {
            case ConnectMode.Basic:
               request = ConnectRequest.Basic;
               break;
            case ConnectMode.Limited:
               request = ConnectRequest.Limited;
               break;
            case ConnectMode.Full:
               request = ConnectRequest.Full;
               break;
         }
         AsyncTask requestTask = CreateRequestTask(request, options, null, null);
         if (task.RunSubTask(requestTask, string.Empty, 0, 0.2)) {
            AsyncTask connectTask;
            switch (mode) {
               case ConnectMode.Basic:
                  return true;
               case ConnectMode.Limited:
                  connectTask = AsyncTask.Create<ConnectMode>(string.Empty, new AsyncTaskFunction<ConnectMode>(TryConnect), mode, null, null);
                  task.RunSubTask(connectTask);
                  // Assigned after the sub-task, so it overrides whatever state the Connecting
                  // handlers set inside TryConnect.
                  ConnectionState = ConnectionState.Limited;
                  return true;
               case ConnectMode.Full:
                  connectTask = AsyncTask.Create<ConnectMode>(string.Empty, new AsyncTaskFunction<ConnectMode>(TryConnect), mode, null, null);
                  // On failure the state stays whatever TryConnect assigned from its handlers, and
                  // the method returns false.
                  if (task.RunSubTask(connectTask, string.Empty, 0, 0.8)) {
                     ConnectionState = ConnectionState.Connected;
                     return true;
                  }
                  break;
            }
         }
         return false;
      }
      /// <summary>
      /// The previous state is read before it is overwritten, so Disconnected fires only when
      /// leaving Connected. For example, going from Limited to Disconnected raises nothing.
      /// </summary>
      protected virtual bool DoDisconnect(ITaskContext task, object state) {
         ConnectionState previousState = ConnectionState;
         ConnectionState = ConnectionState.Disconnected;
         if (previousState == ConnectionState.Connected) {
            OnDisconnected(EventArgs.Empty);
         }

         return true;
      }
      /// <summary>
      /// Ignores the options and always succeeds. Initialize sets the state to Ready and raises
      /// Initialized.
      /// </summary>
      protected virtual bool DoInitialize(ITaskContext task, InitializeOptions options) {
         Initialize();
         return true;
      }
      /// <summary>
      /// Refuses while any BeginBusy is outstanding and remembers the refusal. The outermost
      /// EndBusy then returns true so the caller knows a release was asked for in the meantime.
      /// </summary>
      protected bool CanRelease(ReleaseMode mode) {
         bool result = !IsBusy;
         if (!result) {
            mReleasePending = true;
         }

         return result;
      }
      /// <summary>
      /// The &amp;&amp; short-circuits, so ReleaseRequested handlers are consulted only when the
      /// connection is not busy. Any handler setting Cancel vetoes the release.
      /// </summary>
      protected virtual bool DoRelease(ITaskContext task, ReleaseMode mode) {
         return CanRelease(mode) && OnReleaseRequested(mode);
      }

      /// <summary>
      /// Only one connect task exists at a time. A second caller's callback is attached to the
      /// running task, and that caller's mode, handle and options are not used.
      /// </summary>
      public AsyncTaskBase BeginConnect(ConnectMode mode, IntPtr windowHandle, ConnectOptions options, SyncCompletedHandler callback, object state) {
         AsyncTask asyncTask = mConnectTask as AsyncTask;
         if (asyncTask != null) {
            ((IAsyncTaskHandlers)asyncTask).AddCallback(callback, state);
            return asyncTask;
         }
         // Delegate += appends, so CompleteConnect runs after the caller's callback. With a null
         // callback it becomes the only handler.
         callback += CompleteConnect;
         asyncTask = CreateConnectTask(mode, windowHandle, options, callback, state);
         ((IAsyncTaskHandlers)asyncTask).StepChanged += OnTaskStepChanged;
         mConnectTask = asyncTask;
         mTaskContainer.Update(asyncTask);
         asyncTask.WaitIfNeeded();
         return asyncTask;
      }
      /// <summary>
      /// CompleteRequest is combined first, so the final NoStep notification reaches listeners
      /// before the caller's own callback runs. Request tasks are not put into mTaskContainer.
      /// </summary>
      public AsyncTaskBase BeginRequest(ConnectRequest request, ConnectOptions options, SyncCompletedHandler callback, object state) {
         AsyncTask asyncTask = CreateRequestTask(request, options, (SyncCompletedHandler)Delegate.Combine(new SyncCompletedHandler(CompleteRequest), callback), state);
         ((IAsyncTaskHandlers)asyncTask).StepChanged += OnTaskStepChanged;
         asyncTask.WaitIfNeeded();
         return asyncTask;
      }
      public AsyncTaskBase BeginReset(SyncCompletedHandler callback, object state) {
         AsyncTask asyncTask = CreateResetTask(callback, state);
         asyncTask.WaitIfNeeded();
         return asyncTask;
      }
      public AsyncTaskBase BeginDisconnect(SyncCompletedHandler callback, object state) {
         AsyncTask asyncTask = CreateDisconnectTask(callback, state);
         asyncTask.WaitIfNeeded();
         return asyncTask;
      }
      public AsyncTaskBase BeginInitialize(InitializeOptions options, SyncCompletedHandler callback, object state) {
         AsyncTask asyncTask = CreateInitializeTask(options, callback, state);
         asyncTask.WaitIfNeeded();
         return asyncTask;
      }
      public AsyncTaskBase BeginRelease(ReleaseMode mode, SyncCompletedHandler callback, object state) {
         AsyncTask asyncTask = CreateReleaseTask(mode, callback, state);
         asyncTask.WaitIfNeeded();
         return asyncTask;
      }
      /// <summary>
      /// Adapter for the state-taking task signature. It unboxes the mode that CreateReleaseTask
      /// stored as the task state.
      /// </summary>
      private bool DoRelease(ITaskContext task, object state) {
         return DoRelease(task, (ReleaseMode)state);
      }
      /// <summary>
      /// Sets the task's status property to Connecting, except while Rebooting or in Recovery,
      /// where the existing status is left alone. It then delegates to ProcessRequest and clears
      /// mRequestTask once the request has finished.
      /// </summary>
      private bool RunRequest(ITaskContext task, ConnectRequest request, ConnectOptions options) {
         if (ConnectionState != ConnectionState.Rebooting && ConnectionState != ConnectionState.Recovery) {
            task.SetProperty(StringResources.Get(3507), StepStatus.Connecting);
         }
         bool result = ProcessRequest(task, request, options);
         mRequestTask = null;
         return result;
      }

      /// <summary>
      /// Discovery factories for a given endpoint or for an open search. Both bind to Discover
      /// overloads that fail unless a subclass overrides them.
      /// </summary>
      public virtual AsyncTask CreateDiscoveryTask(IPEndPoint endPoint, SyncCompletedHandler callback, object state) {
         return AsyncTask.Create<IPEndPoint>(string.Empty, new AsyncTaskFunction<IPEndPoint>(Discover), endPoint, callback, state);
      }
      public virtual AsyncTask CreateDiscoveryTask(SyncCompletedHandler callback, object state) {
         return AsyncTask.Create(string.Empty, new AsyncTaskFunction(Discover), callback, state);
      }
      protected virtual bool Discover(ITaskContext task, IPEndPoint endPoint) {
         return false;
      }
      protected virtual bool Discover(ITaskContext task) {
         return false;
      }
      public AsyncTaskBase BeginDiscovery(IPEndPoint endPoint, SyncCompletedHandler callback, object state) {
         AsyncTask asyncTask = CreateDiscoveryTask(endPoint, callback, state);
         asyncTask.WaitIfNeeded();
         return asyncTask;
      }
      public AsyncTaskBase BeginDiscovery(SyncCompletedHandler callback, object state) {
         AsyncTask asyncTask = CreateDiscoveryTask(callback, state);
         asyncTask.WaitIfNeeded();
         return asyncTask;
      }

      /// <summary>
      /// Each field is copied to a local before the null check, so a concurrent clear by
      /// CompleteConnect or RunRequest cannot null it between the check and Cancel.
      /// </summary>
      public void CancelTasks() {
         AsyncTaskBase asyncTask = mRequestTask;
         if (asyncTask != null) {
            asyncTask.Cancel();
         }
         asyncTask = mConnectTask;
         if (asyncTask != null) {
            asyncTask.Cancel();
         }
      }
      /// <summary>
      /// Only the outermost call resets the flags, captures the state and raises
      /// UpdateStateChanged. Nested calls only OR in their flags. The default excludes StepChanging
      /// and FinalStepChanging, so step notifications keep flowing unless they are requested. For
      /// example, BeginUpdate() followed by BeginUpdate(StepChanging) suppresses both sets until
      /// the count returns to 0.
      /// </summary>
      public void BeginUpdate(StateChangeChanges flags = StateChangeChanges.TaskStarted | StateChangeChanges.TaskFinished | StateChangeChanges.Connected | StateChangeChanges.Disconnected | StateChangeChanges.Uninitialized | StateChangeChanges.Initialized) {
         mUpdateCount++;
         if (mUpdateCount == 1) {
            mSuspendedEvents = 0;
            mStateBeforeUpdate = ConnectionState;
            OnUpdateStateChanged(EventArgs.Empty);
         }
         mSuspendedEvents |= flags;
      }
      /// <summary>
      /// Only the call that brings the count back to 0 does anything beyond decrementing. The
      /// return value is true when a stored Connected or Disconnected event was replayed. By then
      /// IsUpdating is already false, so the On* methods invoke handlers directly instead of
      /// storing the args again.
      /// </summary>
      public bool EndUpdate(bool raiseEvents = true) {
         bool result = false;
         mUpdateCount--;
         if (mUpdateCount == 0) {
            OnUpdateStateChanged(EventArgs.Empty);
            if (raiseEvents) {
               if (IsConnected) {
                  // Replays Connected only for a real transition. Example: at BeginUpdate the
                  // state was Ready, TryConnect then set it to Connected, and OnConnected stored
                  // its args. This EndUpdate raises the event once and returns true.
                  if (mStateBeforeUpdate != ConnectionState.Connected && (mSuspendedEvents & StateChangeChanges.Connected) == StateChangeChanges.Connected) {
                     EventArgs eventArgs = mPendingConnectedArgs;
                     if (eventArgs != null) {
                        result = true;
                        mPendingConnectedArgs = null;
                        OnConnected(eventArgs);
                     }
                  }
               } else if (mStateBeforeUpdate == ConnectionState.Connected && (mSuspendedEvents & StateChangeChanges.Disconnected) == StateChangeChanges.Disconnected) {
                  EventArgs eventArgs2 = mPendingDisconnectedArgs;
                  if (eventArgs2 != null) {
                     result = true;
                     mPendingDisconnectedArgs = null;
                     OnDisconnected(eventArgs2);
                  }
               }
               // Initialized is raised again whenever the connection is initialized at the end of
               // the outermost update, even if Initialize did not run during it.
               if (mInitialized) {
                  OnInitialized(EventArgs.Empty);
               }
            }
            // Stored Connected args are dropped even when they were not replayed (raiseEvents
            // false or the state not Connected), so a later update cannot replay stale args.
            mPendingConnectedArgs = null;
            mSuspendedEvents = 0;
         }
         return result;
      }
      /// <summary>
      /// Requires every bit in events to be suspended, not just one. Returns false whenever no
      /// update is open.
      /// </summary>
      public bool HasStateChangedEvents(StateChangeChanges events) {
         return IsUpdating && (mSuspendedEvents & events) == events;
      }
      /// <summary>
      /// BusyStateChanged fires only on the 0→1 and 1→0 transitions, so nested busy sections raise
      /// it once each way.
      /// </summary>
      public void BeginBusy() {
         mBusyCount++;
         if (mBusyCount == 1) {
            OnBusyStateChanged(EventArgs.Empty);
         }
      }
      /// <summary>
      /// Returns true only once per refused release: at the call that brings the count to 0 while a
      /// release is pending, which also clears the flag.
      /// </summary>
      public bool EndBusy() {
         bool result = false;
         mBusyCount--;
         if (mBusyCount == 0) {
            OnBusyStateChanged(EventArgs.Empty);
            if (mReleasePending) {
               result = true;
               mReleasePending = false;
            }
         }
         return result;
      }
      /// <summary>
      /// Accepts either a ConnectionStep or a boxed int value, and the unboxing cast handles both.
      /// Only Begin notifications are forwarded, and a listener's Cancel is written back into the
      /// task's step args.
      /// </summary>
      private void OnTaskStepChanged(object sender, AsyncTaskStepEventArgs e) {
         if (e.Value is ConnectionStep || e.Value is int) {
            if (e.Status == NotificationStatus.Begin) {
               ConnectionStep step = (ConnectionStep)(object)e.Value;
               e.Cancel = RaiseStepChanging(e.Task, e.Name, step, e.ValueName);
            }
         }
      }
      /// <summary>
      /// Sends the NoStep sentinel so step listeners see the request sequence end, whether it
      /// succeeded or failed.
      /// </summary>
      private void CompleteRequest(object sender, SyncCompletedEventArgs e) {
         RaiseStepChanging(e.Task, string.Empty, (ConnectionStep)NoStep, string.Empty);
      }
      /// <summary>
      /// mConnectTask is cleared first so the next BeginConnect starts a fresh task rather than
      /// joining a finished one. A state still left at Connecting falls back to Disconnected.
      /// </summary>
      private void CompleteConnect(object sender, SyncCompletedEventArgs e) {
         mConnectTask = null;
         mError = ConnectionError.None;
         if (ConnectionState == ConnectionState.Connecting) {
            ConnectionState = ConnectionState.Disconnected;
         }
         RaiseStepChanging(e.Task, string.Empty, (ConnectionStep)NoStep, string.Empty);
      }
      /// <summary>
      /// The context is cast to AsyncTaskBase to read its errors, so a context that is not an
      /// AsyncTaskBase throws InvalidCastException.
      /// </summary>
      protected void OnTaskStarted(ITaskContext task) {
         OnTaskStarted(new ConnectionTaskEventArgs(task, ConnectionState, ((AsyncTaskBase)task).Errors));
      }
      protected void OnTaskFinished(ITaskContext task) {
         OnTaskFinished(new ConnectionTaskEventArgs(task, ConnectionState, ((AsyncTaskBase)task).Errors));
      }
      /// <summary>
      /// While Connected is suppressed, the args are stored instead of raised. Only the last args
      /// survive, and EndUpdate replays them.
      /// </summary>
      protected virtual void OnConnected(EventArgs e) {
         if (!HasStateChangedEvents(StateChangeChanges.Connected)) {
            EventHandler eventHandler = mConnectedHandler;
            if (eventHandler != null) {
               eventHandler(this, e);
            }
         } else {
            mPendingConnectedArgs = e;
         }
      }
      /// <summary>
      /// The guard is reset in finally, so a throwing handler does not block later Disconnected
      /// events. While suppressed, the args are stored for EndUpdate to replay.
      /// </summary>
      protected virtual void OnDisconnected(EventArgs e) {
         if (!HasStateChangedEvents(StateChangeChanges.Disconnected)) {
            if (!mRaisingDisconnected) {
               mRaisingDisconnected = true;
               try {
                  EventHandler eventHandler = mDisconnectedHandler;
                  if (eventHandler != null) {
                     eventHandler(this, e);
                  }
               } finally {
                  mRaisingDisconnected = false;
               }
            }
         } else {
            mPendingDisconnectedArgs = e;
         }
      }
      /// <summary>
      /// Suppressed TaskStarted and TaskFinished events are dropped, not stored: EndUpdate replays
      /// only Connected, Disconnected and Initialized.
      /// </summary>
      protected virtual void OnTaskStarted(ConnectionTaskEventArgs e) {
         if (!HasStateChangedEvents(StateChangeChanges.TaskStarted)) {
            ConnectionTaskEventHandler eventHandler = mTaskStartedHandler;
            if (eventHandler != null) {
               eventHandler(this, e);
            }
         }
      }
      protected virtual void OnTaskFinished(ConnectionTaskEventArgs e) {
         if (!HasStateChangedEvents(StateChangeChanges.TaskFinished)) {
            ConnectionTaskEventHandler eventHandler = mTaskFinishedHandler;
            if (eventHandler != null) {
               eventHandler(this, e);
            }
         }
      }
      /// <summary>
      /// Returns the Cancel value set by the handlers, which OnTaskStepChanged writes back to the
      /// running task.
      /// </summary>
      private bool RaiseStepChanging(AsyncTaskBase task, string name, ConnectionStep step, string valueName) {
         ConnectionStepEventArgs eventArgs = new ConnectionStepEventArgs(task, name, step, valueName);
         OnStepChanging(eventArgs);
         return eventArgs.Cancel;
      }
      /// <summary>
      /// NoStep and the listed step values count as final. Every other value is an intermediate
      /// step, filtered by a different suppression flag.
      /// </summary>
      private bool IsFinalStep(ConnectionStep step) {
         switch ((int)step) {
            case NoStep:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 80:
            case 90:
               return true;
            default:
               return false;
         }
      }
      /// <summary>
      /// Final steps are filtered by FinalStepChanging and other steps by StepChanging. This lets
      /// an update mute intermediate progress while still delivering the final step.
      /// </summary>
      private void OnStepChanging(ConnectionStepEventArgs e) {
         bool isFinal = IsFinalStep(e.Step);
         if (!isFinal && !HasStateChangedEvents(StateChangeChanges.StepChanging) || isFinal && !HasStateChangedEvents(StateChangeChanges.FinalStepChanging)) {
            ConnectionStepEventHandler eventHandler = mStepChangingHandler;
            if (eventHandler != null) {
               eventHandler(this, e);
            }
         }
      }

      /// <summary>
      /// With no handlers Cancel stays false, so the release is allowed.
      /// </summary>
      protected virtual bool OnReleaseRequested(ReleaseMode mode) {
         ReleaseRequestedEventArgs eventArgs = new ReleaseRequestedEventArgs(mode);
         OnReleaseRequested(eventArgs);
         return !eventArgs.Cancel;
      }
      protected virtual void OnReleaseRequested(ReleaseRequestedEventArgs e) {
         ReleaseRequestedEventHandler eventHandler = mReleaseRequestedHandler;
         if (eventHandler != null) {
            eventHandler(this, e);
         }
      }
      /// <summary>
      /// Connecting handlers may rewrite the state in the args, and that value is stored whatever
      /// it is. With no handler the current state is kept, so the call succeeds only if the state
      /// was already Connected.
      /// </summary>
      protected bool TryConnect(ITaskContext task, ConnectMode mode) {
         ConnectingEventArgs connectingEventArgs = new ConnectingEventArgs(task, ConnectionState, mode);
         OnConnecting(connectingEventArgs);
         ConnectionState = connectingEventArgs.State;
         return connectingEventArgs.State == ConnectionState.Connected;
      }
      protected virtual void OnConnecting(ConnectingEventArgs e) {
         ConnectingEventHandler eventHandler = mConnectingHandler;
         if (eventHandler != null) {
            eventHandler(this, e);
         }
      }
      protected virtual void OnUpdateStateChanged(EventArgs e) {
         EventHandler eventHandler = mUpdateStateChangedHandler;
         if (eventHandler != null) {
            eventHandler(this, e);
         }
      }
      protected virtual void OnBusyStateChanged(EventArgs e) {
         EventHandler eventHandler = mBusyStateChangedHandler;
         if (eventHandler != null) {
            eventHandler(this, e);
         }
      }
      /// <summary>
      /// The state is reset before Uninitialized is raised, so handlers already see Disconnected.
      /// </summary>
      public void Uninitialize() {
         mInitialized = false;
         ConnectionState = ConnectionState.Disconnected;
         OnUninitialized(EventArgs.Empty);
      }
      /// <summary>
      /// The state becomes Ready and the local-time timestamp is taken before Initialized fires, so
      /// handlers can read both.
      /// </summary>
      public void Initialize() {
         mInitialized = true;
         ConnectionState = ConnectionState.Ready;
         mDateInitialized = DateTime.Now;
         OnInitialized(EventArgs.Empty);
      }
      protected virtual void OnUninitialized(EventArgs e) {
         if (!HasStateChangedEvents(StateChangeChanges.Uninitialized)) {
            EventHandler eventHandler = mUninitializedHandler;
            if (eventHandler != null) {
               eventHandler(this, e);
            }
         }
      }
      protected virtual void OnInitialized(EventArgs e) {
         if (!HasStateChangedEvents(StateChangeChanges.Initialized)) {
            EventHandler eventHandler = mInitializedHandler;
            if (eventHandler != null) {
               eventHandler(this, e);
            }
         }
      }
      protected virtual void OnDisposed(EventArgs e) {
         EventHandler eventHandler = mDisposedHandler;
         if (eventHandler != null) {
            eventHandler(this, e);
         }
      }
      protected virtual void OnClosed(EventArgs e) {
         EventHandler eventHandler = mClosedHandler;
         if (eventHandler != null) {
            eventHandler(this, e);
         }
      }
      IDevice IConnection.Device {
         get {
            return mDevice;
         }
      }
      public Device Device {
         get {
            return mDevice;
         }
      }
      /// <summary>
      /// True in both Limited and Connected. IsConnected below is true only for Connected.
      /// </summary>
      public bool IsOnline {
         get {
            return ConnectionState == ConnectionState.Limited || ConnectionState == ConnectionState.Connected;
         }
      }
      public bool IsConnected {
         get {
            return ConnectionState == ConnectionState.Connected;
         }
      }
      public bool IsUpdating {
         get {
            return mUpdateCount > 0;
         }
      }
      public bool IsBusy {
         get {
            return mBusyCount > 0;
         }
      }
      /// <summary>
      /// A plain assignment that raises no event. Code that changes the state raises Connected or
      /// Disconnected itself where a transition needs it.
      /// </summary>
      public ConnectionState ConnectionState {
         get {
            return mState;
         }
         set {
            mState = value;
         }
      }
      public ConnectionError ConnectionError {
         get {
            return mError;
         }
         set {
            mError = value;
         }
      }
      public ConnectionKind ConnectionKind {
         get {
            return mKind;
         }
      }
      public DateTime DateInitialized {
         get {
            return mDateInitialized;
         }
      }
      public bool IsInitialized {
         get {
            return mInitialized;
         }
      }
      #region Events
      /// <summary>
      /// Lock-free subscription: the combined delegate is swapped in only if the field still holds
      /// the value read, and the loop retries otherwise, so concurrent add and remove calls are not
      /// lost. The other CAS-based accessors below follow the same pattern.
      /// </summary>
      public event ConnectionTaskEventHandler TaskStarted {
         add {
            ConnectionTaskEventHandler num = mTaskStartedHandler;
            ConnectionTaskEventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<ConnectionTaskEventHandler>(ref mTaskStartedHandler, (ConnectionTaskEventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            ConnectionTaskEventHandler num = mTaskStartedHandler;
            ConnectionTaskEventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<ConnectionTaskEventHandler>(ref mTaskStartedHandler, (ConnectionTaskEventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      public event ConnectionTaskEventHandler TaskFinished {
         add {
            ConnectionTaskEventHandler num = mTaskFinishedHandler;
            ConnectionTaskEventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<ConnectionTaskEventHandler>(ref mTaskFinishedHandler, (ConnectionTaskEventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            ConnectionTaskEventHandler num = mTaskFinishedHandler;
            ConnectionTaskEventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<ConnectionTaskEventHandler>(ref mTaskFinishedHandler, (ConnectionTaskEventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      /// <summary>
      /// Uses plain assignment rather than the CAS loop. When a handler is added while a connect
      /// task runs, OnTaskStepChanged is removed and re-added so it stays subscribed exactly once
      /// rather than twice.
      /// </summary>
      public event ConnectionStepEventHandler StepChanging {
         add {
            mStepChangingHandler = (ConnectionStepEventHandler)Delegate.Combine(mStepChangingHandler, value);
            AsyncTaskBase connectTask = mConnectTask;
            if (value != null && connectTask != null && connectTask.Status == TaskState.Running) {
               ((IAsyncTaskEvents)connectTask).StepChanged -= OnTaskStepChanged;
               ((IAsyncTaskEvents)connectTask).StepChanged += OnTaskStepChanged;
            }
         }
         remove {
            mStepChangingHandler = (ConnectionStepEventHandler)Delegate.Remove(mStepChangingHandler, value);
         }
      }
      /// <summary>
      /// Raised directly by OnConnected, or replayed by the outermost EndUpdate when Connected was
      /// suppressed.
      /// </summary>
      public event EventHandler Connected {
         add {
            EventHandler num = mConnectedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mConnectedHandler, (EventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            EventHandler num = mConnectedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mConnectedHandler, (EventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      /// <summary>
      /// Raised when leaving Connected, either directly or replayed by EndUpdate. OnDisconnected's
      /// guard keeps it from being raised recursively.
      /// </summary>
      public event EventHandler Disconnected {
         add {
            EventHandler num = mDisconnectedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mDisconnectedHandler, (EventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            EventHandler num = mDisconnectedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mDisconnectedHandler, (EventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      /// <summary>
      /// Handlers can set Cancel to veto a release. They are consulted only when the connection is
      /// not busy.
      /// </summary>
      public event ReleaseRequestedEventHandler ReleaseRequested {
         add {
            ReleaseRequestedEventHandler num = mReleaseRequestedHandler;
            ReleaseRequestedEventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<ReleaseRequestedEventHandler>(ref mReleaseRequestedHandler, (ReleaseRequestedEventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            ReleaseRequestedEventHandler num = mReleaseRequestedHandler;
            ReleaseRequestedEventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<ReleaseRequestedEventHandler>(ref mReleaseRequestedHandler, (ReleaseRequestedEventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      /// <summary>
      /// Raised inside TryConnect. The state a handler leaves in the args becomes the connection
      /// state.
      /// </summary>
      public event ConnectingEventHandler Connecting {
         add {
            ConnectingEventHandler num = mConnectingHandler;
            ConnectingEventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<ConnectingEventHandler>(ref mConnectingHandler, (ConnectingEventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            ConnectingEventHandler num = mConnectingHandler;
            ConnectingEventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<ConnectingEventHandler>(ref mConnectingHandler, (ConnectingEventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      /// <summary>
      /// Raised when the outermost BeginUpdate opens an update and again when the matching
      /// EndUpdate closes it.
      /// </summary>
      public event EventHandler UpdateStateChanged {
         add {
            EventHandler num = mUpdateStateChangedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mUpdateStateChangedHandler, (EventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            EventHandler num = mUpdateStateChangedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mUpdateStateChangedHandler, (EventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      /// <summary>
      /// Raised when the busy count moves from 0 to 1 and back to 0.
      /// </summary>
      public event EventHandler BusyStateChanged {
         add {
            EventHandler num = mBusyStateChangedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mBusyStateChangedHandler, (EventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            EventHandler num = mBusyStateChangedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mBusyStateChangedHandler, (EventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      /// <summary>
      /// Raised by Uninitialize unless Uninitialized is suspended, in which case it is dropped
      /// rather than replayed.
      /// </summary>
      public event EventHandler Uninitialized {
         add {
            EventHandler num = mUninitializedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mUninitializedHandler, (EventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            EventHandler num = mUninitializedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mUninitializedHandler, (EventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      /// <summary>
      /// Raised by Initialize, and again by the outermost EndUpdate while the connection is
      /// initialized and events are being raised.
      /// </summary>
      public event EventHandler Initialized {
         add {
            EventHandler num = mInitializedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mInitializedHandler, (EventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            EventHandler num = mInitializedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mInitializedHandler, (EventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      /// <summary>
      /// Raised once, by the first Dispose call, after the device has been disposed.
      /// </summary>
      public event EventHandler Disposed {
         add {
            EventHandler num = mDisposedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mDisposedHandler, (EventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            EventHandler num = mDisposedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mDisposedHandler, (EventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      public event EventHandler Closed {
         add {
            EventHandler num = mClosedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mClosedHandler, (EventHandler)Delegate.Combine(num3, value), num);
            }
            while (num != num3);
         }
         remove {
            EventHandler num = mClosedHandler;
            EventHandler num3;
            do {
               num3 = num;
               num = Interlocked.CompareExchange<EventHandler>(ref mClosedHandler, (EventHandler)Delegate.Remove(num3, value), num);
            }
            while (num != num3);
         }
      }
      #endregion
   }
}
