/*
 * Runs device work as asynchronous tasks and reads metadata out of a stream of named entries. PMJ
 * is a single task: its GD raises the starting event, runs the overridable WC step, then raises
 * the started event, and its HB raises the GC event before the base completion. QMJ starts all of
 * its child tasks at once and calls OC when every child has raised GC, while RMJ runs its children
 * one after another by index. SMJ and TMJ split a parent's 0–100 progress into equal steps. UMJ
 * pulls two named entries out of a stream, converts the first with VMJ and parses it as XML, and
 * WMJ holds shared strings and creates a temp directory on first use.
 */
using A;
using System;
using System.Collections.Generic;
using System.Threading;

namespace A
{
    /// <summary>
    /// A single task on KTK: subclasses put their work in WC and react to completion in XC. GD runs
    /// the start sequence only when PC (base RB) is false after base LF.
    /// </summary>
    public class PMJ : KTK, OMJ, System.IDisposable, IDeviceTask, INJ, LMJ, System.IAsyncResult, ZALRELIN.Device.IAsyncTaskEvents, BGK, KMJ
    {
        /// <summary>
        /// Reads and writes the private tag field, which hides the base VF; NC still returns
        /// base.VF, so the two values are independent.
        /// </summary>
        public int VF
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        public string Message
        {
            get
            {
                return base.CB;
            }
            set
            {
                base.CB = value;
            }
        }

        public IHK Status
        {
            get
            {
                return base.SC;
            }
            set
            {
                base.SC = value;
            }
        }

        public bool PC
        {
            get
            {
                return base.RB;
            }
        }

        public int NC
        {
            get
            {
                return base.VF;
            }
        }

        /// <summary>
        /// The explicit LMJ and KMJ members forward to the base, so callers holding the interface
        /// see the same state as the KTK base.
        /// </summary>
        object LMJ.QC
        {
            get
            {
                return base.QC;
            }
        }

        int LMJ.RC
        {
            get
            {
                return base.RC;
            }
            set
            {
                base.RC = value;
            }
        }

        IHK LMJ.SC
        {
            get
            {
                return base.SC;
            }
            set
            {
                base.SC = value;
            }
        }

        void KMJ.JC(int percent)
        {
            base.JC(percent);
        }

        /// <summary>
        /// Lock-free add: read the current delegate list, build the combined list through ZQJ.I,
        /// and store it only if the field still holds what was read. If another thread changed the
        /// field meanwhile, CompareExchange returns the newer value and the loop retries from it.
        /// </summary>
        public event System.EventHandler GC
        {
            add
            {
                System.EventHandler eventHandler = this.completed;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.completed, ZQJ.I(System.Delegate.Combine(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            // Same retry loop as add, but with Delegate.Remove. Removing a handler that isn't in
            // the list leaves the list as it was.
            remove
            {
                System.EventHandler eventHandler = this.completed;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.completed, ZQJ.I(System.Delegate.Remove(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as GC, applied to the starting field that UC raises.
        /// </summary>
        public event System.EventHandler FD
        {
            add
            {
                System.EventHandler eventHandler = this.starting;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.starting, ZQJ.I(System.Delegate.Combine(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.starting;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.starting, ZQJ.I(System.Delegate.Remove(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, applied to the started field that VC raises.
        /// </summary>
        public event System.EventHandler ED
        {
            add
            {
                System.EventHandler eventHandler = this.started;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.started, ZQJ.I(System.Delegate.Combine(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.started;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.started, ZQJ.I(System.Delegate.Remove(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Set only by the three-argument constructor; the single-argument one leaves it null.
        /// </summary>
        protected object context;

        private int tag;

        private System.EventHandler completed;

        private System.EventHandler starting;

        private System.EventHandler started;

        /// <summary>
        /// callback and userState go to KTK; the other constructor passes a null callback.
        /// </summary>
        public PMJ(object context, object userState, ZALRELIN.Device.SyncCompletedHandler callback) : base(callback, userState)
        {
            this.context = context;
        }

        public PMJ(object userState) : base((ZALRELIN.Device.SyncCompletedHandler)null, userState)
        {
        }

        /// <summary>
        /// The order is starting event, then WC, then started event. An exception from any of them,
        /// including one from a handler, skips the remaining steps. It is written to Trace instead
        /// of being rethrown, so the caller of GD never sees it and no status is set here.
        /// </summary>
        public void GD()
        {
            base.LF();
            if (!this.PC)
            {
                try
                {
                    this.UC(System.EventArgs.Empty);
                    this.WC();
                    this.VC(System.EventArgs.Empty);
                }
                catch (System.Exception value)
                {
                    System.Diagnostics.Trace.WriteLine(XOJ.I(WOJ.I(27171), value.Message));
                    System.Diagnostics.Trace.Write(value.StackTrace);
                }
            }
        }

        /// <summary>
        /// Copies the field to a local so a concurrent unsubscribe can't null it between the check
        /// and the call; VC and TC follow the same pattern.
        /// </summary>
        protected virtual void UC(System.EventArgs e)
        {
            System.EventHandler eventHandler = this.starting;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        protected virtual void VC(System.EventArgs e)
        {
            System.EventHandler eventHandler = this.started;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// Empty here, so a plain PMJ raises starting and started with no work in between.
        /// </summary>
        protected virtual void WC()
        {
        }

        public void OC()
        {
            base.ZE();
        }

        protected virtual void XC(ZALRELIN.Device.SyncCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Raises GC first, then the XC hook, then base HB, so GC handlers run before whatever the
        /// base does with e.
        /// </summary>
        protected override void HB(ZALRELIN.Device.SyncCompletedEventArgs e)
        {
            this.TC(e);
            this.XC(e);
            base.HB(e);
        }

        protected virtual void TC(System.EventArgs e)
        {
            System.EventHandler eventHandler = this.completed;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }
    }
}

namespace A
{
    /// <summary>
    /// Parallel group: GD starts every child at once, and OC runs when the number of GC events
    /// received from children equals the number of children.
    /// </summary>
    internal class QMJ : KTK, OMJ, IDeviceTask, INJ, LMJ, System.IAsyncResult, ZALRELIN.Device.IAsyncTaskEvents, BGK, System.IDisposable, KMJ
    {
        public bool PC
        {
            get
            {
                return base.RB;
            }
        }

        /// <summary>
        /// Integer average of the children's NC values; for example, children at 50, 100 and 0 give
        /// 150 / 3 = 50. It returns 100 once base IsCompleted, and 0 with no children, which avoids
        /// dividing by zero. Each child must also be a KMJ or the cast throws.
        /// </summary>
        public int NC
        {
            get
            {
                if (base.IsCompleted)
                {
                    return 100;
                }
                int num = 0;
                using (System.Collections.Generic.List<OMJ>.Enumerator enumerator = this.tasks.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        OMJ current = enumerator.Current;
                        num += ((KMJ)current).NC;
                    }
                }
                if (this.tasks.Count > 0)
                {
                    return num / this.tasks.Count;
                }
                return 0;
            }
        }

        object LMJ.QC
        {
            get
            {
                return base.QC;
            }
        }

        int LMJ.RC
        {
            get
            {
                return base.RC;
            }
            set
            {
                base.RC = value;
            }
        }

        IHK LMJ.SC
        {
            get
            {
                return base.SC;
            }
            set
            {
                base.SC = value;
            }
        }

        void KMJ.JC(int percent)
        {
            base.JC(percent);
        }

        public event System.EventHandler GC
        {
            add
            {
                System.EventHandler eventHandler = this.completed;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.completed, ZQJ.I(System.Delegate.Combine(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.completed;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.completed, ZQJ.I(System.Delegate.Remove(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public event System.EventHandler FD
        {
            add
            {
                System.EventHandler eventHandler = this.starting;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.starting, ZQJ.I(System.Delegate.Combine(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.starting;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.starting, ZQJ.I(System.Delegate.Remove(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public event System.EventHandler ED
        {
            add
            {
                System.EventHandler eventHandler = this.started;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.started, ZQJ.I(System.Delegate.Combine(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.started;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.started, ZQJ.I(System.Delegate.Remove(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Children in the order VF added them; fill it before GD, since WC only starts what is
        /// present then.
        /// </summary>
        private System.Collections.Generic.List<OMJ> tasks;

        /// <summary>
        /// An optional callback invoked after base HB with the same arguments; the two-argument
        /// constructor passes null.
        /// </summary>
        private ZALRELIN.Device.SyncCompletedHandler finishedHandler;

        /// <summary>
        /// Counts GC events from children since the last WC, which resets it to 0.
        /// </summary>
        private int completedCount;

        private System.EventHandler completed;

        private System.EventHandler starting;

        private System.EventHandler started;

        public QMJ(ZALRELIN.Device.SyncCompletedHandler callback, object userState) : this(callback, null, userState)
        {
        }

        public QMJ(ZALRELIN.Device.SyncCompletedHandler callback, ZALRELIN.Device.SyncCompletedHandler finishedHandler, object userState) : base(callback, userState)
        {
            this.finishedHandler = finishedHandler;
            this.tasks = new System.Collections.Generic.List<OMJ>();
        }

        /// <summary>
        /// Null tasks are ignored. Duplicates are not rejected, so the same task added twice is
        /// subscribed and started twice by WC.
        /// </summary>
        public void VF(OMJ task)
        {
            if (task != null)
            {
                this.tasks.Add(task);
            }
        }

        /// <summary>
        /// Unlike PMJ.GD, this has no LF call and no PC check. Failures are traced with WriteLine
        /// for both the message and the stack trace.
        /// </summary>
        public void GD()
        {
            try
            {
                this.UC(System.EventArgs.Empty);
                this.WC();
                this.VC(System.EventArgs.Empty);
            }
            catch (System.Exception value)
            {
                System.Diagnostics.Trace.WriteLine(XOJ.I(WOJ.I(27244), value.Message));
                System.Diagnostics.Trace.WriteLine(value.StackTrace);
            }
        }

        /// <summary>
        /// Each child's GC and progress handlers are attached before its GD is called, so a child
        /// that completes synchronously inside GD is still counted. The return skips OC; only an
        /// empty list reaches OC directly and completes immediately.
        /// </summary>
        protected virtual void WC()
        {
            this.completedCount = 0;
            if (this.tasks.Count > 0)
            {
                using (System.Collections.Generic.List<OMJ>.Enumerator enumerator = this.tasks.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        OMJ current = enumerator.Current;
                        current.GC += new System.EventHandler(OnTaskCompleted);
                        ((BGK)current).EE += new System.ComponentModel.ProgressChangedEventHandler(OnTaskProgress);
                        ((INJ)current).GD();
                    }
                    return;
                }
            }
            this.OC();
        }

        /// <summary>
        /// Copies the child's CB and SC into this group, so the last child to finish decides the
        /// group's message and status. For example, with three children, OC runs on the third GC
        /// event.
        /// </summary>
        private void OnTaskCompleted(object sender, System.EventArgs e)
        {
            OMJ oMJ = ARJ.I(sender);
            this.CB = ((LMJ)oMJ).CB;
            base.SC = ((LMJ)oMJ).SC;
            this.completedCount++;
            if (this.completedCount == this.tasks.Count)
            {
                this.OC();
            }
        }

        public void OC()
        {
            base.ZE();
        }

        /// <summary>
        /// Base HB runs first, then finishedHandler if one was supplied.
        /// </summary>
        protected override void HB(ZALRELIN.Device.SyncCompletedEventArgs e)
        {
            base.HB(e);
            ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler = this.finishedHandler;
            if (syncCompletedHandler != null)
            {
                syncCompletedHandler(this, e);
            }
        }

        /// <summary>
        /// Ignores e and reports the recomputed average from NC, so every child's progress counts
        /// equally.
        /// </summary>
        private void OnTaskProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            base.JC(this.NC);
        }

        protected virtual void UC(System.EventArgs e)
        {
            System.EventHandler eventHandler = this.starting;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        protected virtual void VC(System.EventArgs e)
        {
            System.EventHandler eventHandler = this.started;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        protected virtual void TC(System.EventArgs e)
        {
            System.EventHandler eventHandler = this.completed;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }
    }
}

namespace A
{
    /// <summary>
    /// Sequential group: children run one at a time in list order. The group ends early when a
    /// child's status isn't Completed or when cancellation is seen, and otherwise ends after the
    /// last child.
    /// </summary>
    internal class RMJ : KTK, OMJ, IDeviceTask, INJ, LMJ, System.IAsyncResult, ZALRELIN.Device.IAsyncTaskEvents, BGK, System.IDisposable, KMJ
    {
        /// <summary>
        /// Indexes tasks with currentIndex, so PC and both task callbacks need a task at that
        /// index; on an empty list the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        private OMJ CurrentTask
        {
            get
            {
                return this.tasks[this.currentIndex];
            }
        }

        /// <summary>
        /// True when either this group or its current child reports PC.
        /// </summary>
        public bool PC
        {
            get
            {
                return base.RB || ((LMJ)this.CurrentTask).PC;
            }
        }

        /// <summary>
        /// 100 after completion; otherwise base.VF, which OnTaskProgress and OnTaskCompleted keep
        /// updated through base JC.
        /// </summary>
        public int NC
        {
            get
            {
                if (base.IsCompleted)
                {
                    return 100;
                }
                return base.VF;
            }
        }

        object LMJ.QC
        {
            get
            {
                return base.QC;
            }
        }

        int LMJ.RC
        {
            get
            {
                return base.RC;
            }
            set
            {
                base.RC = value;
            }
        }

        IHK LMJ.SC
        {
            get
            {
                return base.SC;
            }
            set
            {
                base.SC = value;
            }
        }

        void KMJ.JC(int percent)
        {
            base.JC(percent);
        }

        public event System.EventHandler GC
        {
            add
            {
                System.EventHandler eventHandler = this.completed;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.completed, ZQJ.I(System.Delegate.Combine(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.completed;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.completed, ZQJ.I(System.Delegate.Remove(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public event System.EventHandler FD
        {
            add
            {
                System.EventHandler eventHandler = this.starting;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.starting, ZQJ.I(System.Delegate.Combine(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.starting;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.starting, ZQJ.I(System.Delegate.Remove(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public event System.EventHandler ED
        {
            add
            {
                System.EventHandler eventHandler = this.started;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.started, ZQJ.I(System.Delegate.Combine(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.started;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = Interlocked.CompareExchange<System.EventHandler>(ref this.started, ZQJ.I(System.Delegate.Remove(eventHandler2, value)), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Used only by IB, which hands this group to it.
        /// </summary>
        private HNJ queue;

        private System.Collections.Generic.List<OMJ> tasks;

        /// <summary>
        /// The child most recently started; AB cancels it first.
        /// </summary>
        private OMJ activeTask;

        /// <summary>
        /// Index of the running child; starts at 0, and StartTask is the only place that moves it.
        /// </summary>
        private int currentIndex;

        private ZALRELIN.Device.SyncCompletedHandler finishedHandler;

        private System.EventHandler completed;

        private System.EventHandler starting;

        private System.EventHandler started;

        public RMJ(HNJ queue, ZALRELIN.Device.SyncCompletedHandler callback, object userState) : this(queue, callback, null, userState)
        {
        }

        public RMJ(HNJ queue, ZALRELIN.Device.SyncCompletedHandler callback, ZALRELIN.Device.SyncCompletedHandler finishedHandler, object userState) : base(callback, userState)
        {
            this.queue = queue;
            this.tasks = new System.Collections.Generic.List<OMJ>();
            this.finishedHandler = finishedHandler;
        }

        public void VF(OMJ task)
        {
            if (task != null)
            {
                this.tasks.Add(task);
            }
        }

        /// <summary>
        /// The next child is started from the current child's started event, not from its
        /// completion. It advances only if the child's copied status is already Completed at that
        /// moment and another child remains. If this group's RB is set, status becomes UserCanceled
        /// and the group completes.
        /// </summary>
        private void OnTaskStarted(object sender, System.EventArgs e)
        {
            OMJ task = this.CurrentTask;
            int num = this.currentIndex + 1;
            base.SC = ((LMJ)task).SC;
            if (base.RB)
            {
                base.SC = IHK.UserCanceled;
                base.ZE();
                return;
            }
            if (base.SC == IHK.Completed && num < this.tasks.Count)
            {
                this.StartTask(num);
            }
        }

        /// <summary>
        /// Reports how many children are done; for example, after the second of four, 2 * 100 / 4 =
        /// 50. It copies the child's CB and SC into the group, and a set RB turns the status into
        /// UserCanceled and completes the group.
        /// </summary>
        private void OnTaskCompleted(object sender, System.EventArgs e)
        {
            OMJ task = this.CurrentTask;
            int num = this.currentIndex + 1;
            base.JC(num * 100 / this.tasks.Count);
            this.CB = ((LMJ)task).CB;
            base.SC = ((LMJ)task).SC;
            if (base.RB)
            {
                base.SC = IHK.UserCanceled;
                base.ZE();
                return;
            }
            // A status other than Completed stops the chain early, and the last child ends the
            // group. Otherwise nothing happens here, because OnTaskStarted starts the next child.
            if (base.SC != IHK.Completed || num >= this.tasks.Count)
            {
                base.ZE();
            }
        }

        protected override void HB(ZALRELIN.Device.SyncCompletedEventArgs e)
        {
            base.HB(e);
            ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler = this.finishedHandler;
            if (syncCompletedHandler != null)
            {
                syncCompletedHandler(this, e);
            }
        }

        public void OC()
        {
            base.ZE();
        }

        /// <summary>
        /// Hands this group, as INJ, to the queue given at construction.
        /// </summary>
        public void IB()
        {
            this.queue.BB((INJ)this);
        }

        /// <summary>
        /// Subscribes to the child's GC, ED and progress events before calling its GD, so callbacks
        /// fired during GD are seen. These handlers are not detached when the group moves on.
        /// </summary>
        private void StartTask(int index)
        {
            if (this.tasks.Count > index)
            {
                this.currentIndex = index;
                OMJ oMJ = this.tasks[index];
                oMJ.GC += new System.EventHandler(OnTaskCompleted);
                oMJ.ED += new System.EventHandler(OnTaskStarted);
                this.activeTask = oMJ;
                ((BGK)this.activeTask).EE += new System.ComponentModel.ProgressChangedEventHandler(OnTaskProgress);
                ((INJ)oMJ).GD();
                // Only the first child triggers a 0% report; later children rely on OnTaskProgress
                // and OnTaskCompleted.
                if (index == 0)
                {
                    base.JC(0);
                    return;
                }
            }
            else
            {
                // An index past the end, including index 0 on an empty list, reports 100 and
                // completes the group.
                base.JC(100);
                base.ZE();
            }
        }

        /// <summary>
        /// Overall progress counts finished children as 100 each, plus the current child's share;
        /// for example, index 1 of 4 at 50% gives (100 + 50) / 4 = 37.
        /// </summary>
        private void OnTaskProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            base.JC((this.currentIndex * 100 + e.ProgressPercentage) / this.tasks.Count);
        }

        /// <summary>
        /// The order is starting event, then the first child, then started event. There is no
        /// exception handling here, so a failing child GD propagates to the caller.
        /// </summary>
        public void GD()
        {
            this.UC(System.EventArgs.Empty);
            this.StartTask(0);
            this.VC(System.EventArgs.Empty);
        }

        protected virtual void UC(System.EventArgs e)
        {
            System.EventHandler eventHandler = this.starting;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        protected virtual void VC(System.EventArgs e)
        {
            System.EventHandler eventHandler = this.started;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// Cancels the active child and every child after currentIndex, even ones not yet started,
        /// then runs base AB. Children before currentIndex are not called.
        /// </summary>
        public override void AB()
        {
            if (this.activeTask != null)
            {
                ((IDeviceTask)this.activeTask).AB();
            }
            for (int i = this.currentIndex + 1; i < this.tasks.Count; i++)
            {
                OMJ current = this.tasks[i];
                ((IDeviceTask)current).AB();
            }
            base.AB();
        }

        protected virtual void TC(System.EventArgs e)
        {
            System.EventHandler eventHandler = this.completed;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }
    }
}

namespace A
{
    /// <summary>
    /// Step-based progress reporter: it delegates status, message and PC to a parent LMJ and turns
    /// step progress into the parent's 0–100 range. It calls parent.OC at most once, either from PD
    /// after the last step or from Finish.
    /// </summary>
    internal class SMJ : LMJ, KMJ
    {
        public bool PC
        {
            get
            {
                return this.parent.PC;
            }
        }

        public int VF
        {
            get
            {
                return this.currentStep;
            }
            protected set
            {
                this.currentStep = value;
            }
        }

        public string CB
        {
            get
            {
                return this.parent.CB;
            }
            set
            {
                this.parent.CB = value;
            }
        }

        public int RC
        {
            get
            {
                return this.parent.RC;
            }
            set
            {
                this.parent.RC = value;
            }
        }

        public IHK SC
        {
            get
            {
                return this.parent.SC;
            }
            set
            {
                this.parent.SC = value;
            }
        }

        public object QC
        {
            get
            {
                return this.parent.QC;
            }
        }

        public bool FE
        {
            get
            {
                return this.finished;
            }
            protected set
            {
                this.finished = value;
            }
        }

        /// <summary>
        /// Returns 100 once finished, even when the step arithmetic stopped short; for example,
        /// three steps peak at 99.
        /// </summary>
        public int NC
        {
            get
            {
                if (this.FE)
                {
                    return 100;
                }
                return this.progress;
            }
        }

        private LMJ parent;

        private int stepCount;

        protected int currentStep;

        private bool finished;

        private int lastReported;

        private int progress;

        public SMJ(LMJ parent, int stepCount)
        {
            this.parent = parent;
            this.stepCount = stepCount;
            this.currentStep = 0;
        }

        /// <summary>
        /// Each step gets 100 / stepCount (integer) points. With stepCount 3 the share is 33, so
        /// step 1 at 50% gives 33 + 33 * 50 / 100 = 49. A stepCount of 0 throws
        /// DivideByZeroException, and above 100 the share is 0, so every call computes 0.
        /// </summary>
        public void JC(int percent)
        {
            int num = 100 / this.stepCount;
            int num2 = num * this.currentStep + num * percent / 100;
            num2 = System.Math.Min(100, num2);
            // Keeps reported progress from going backwards when a later call computes less.
            if (this.lastReported > num2)
            {
                num2 = this.lastReported;
            }
            // Only changes are forwarded; since lastReported starts at 0, a first value of 0 never
            // reaches the parent.
            if (this.lastReported != num2)
            {
                this.lastReported = num2;
                this.progress = num2;
                this.parent.JC(num2);
            }
        }

        /// <summary>
        /// Calling OC on a step reporter advances one step instead of completing the parent
        /// directly.
        /// </summary>
        public void OC()
        {
            this.PD();
        }

        /// <summary>
        /// Completes the parent regardless of the current step. The finished flag keeps a later PD
        /// from calling parent.OC again.
        /// </summary>
        public void Finish()
        {
            if (!this.finished)
            {
                this.parent.OC();
                this.finished = true;
            }
        }

        /// <summary>
        /// With stepCount 2, the first PD moves to step 1 and reports 50. The second moves to step
        /// 2, reports 100, and calls parent.OC once. Calls after that still increment currentStep
        /// and report but don't complete again.
        /// </summary>
        public virtual void PD()
        {
            this.currentStep++;
            this.JC(0);
            if (this.currentStep >= this.stepCount && !this.finished)
            {
                this.parent.OC();
                this.finished = true;
            }
        }

        /// <summary>
        /// Runs the remaining steps so completion happens inside the last PD; it does nothing if
        /// currentStep is already at or past stepCount.
        /// </summary>
        public void WF()
        {
            while (this.currentStep < this.stepCount)
            {
                this.PD();
            }
        }
    }
}

namespace A
{
    /// <summary>
    /// Variant of SMJ whose PD goes through the VF and FE properties instead of the fields. It acts
    /// on the same currentStep and finished state, and its own copies of parent and stepCount hold
    /// the same values passed to the base.
    /// </summary>
    internal class TMJ : SMJ
    {
        private LMJ parent;

        private int stepCount;

        public TMJ(LMJ parent, int stepCount) : base(parent, stepCount)
        {
            this.parent = parent;
            this.stepCount = stepCount;
        }

        public override void PD()
        {
            this.VF++;
            this.JC(0);
            if (this.VF >= this.stepCount && !this.FE)
            {
                this.parent.OC();
                this.FE = true;
            }
        }
    }
}

namespace A
{
    public class UMJ : System.IDisposable
    {
        /// <summary>
        /// Dispose(bool) disposes the stream whether it is reached from here or from Dispose().
        /// </summary>
        ~UMJ()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Returns true only when both entries were found and the first converted without an
        /// exception. The converted bytes are then parsed as XML and wrapped in TQK as info.
        /// </summary>
        public bool Load()
        {
            byte[] bytes;
            byte[] array;
            // artwork is assigned by ReadEntries even when Load ends up returning false.
            if (this.ReadEntries(out bytes, out this.artwork))
            {
                try
                {
                    VMJ.I(bytes, out array);
                }
                catch
                {
                    return false;
                }
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(array))
                {
                    System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                    // Exceptions from XmlDocument.Load are not caught here and reach the caller of
                    // Load.
                    xmlDocument.Load(memoryStream);
                    this.info = new TQK(xmlDocument);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Z, AB and BB read values from info, which only a successful Load sets.
        /// </summary>
        public string Z
        {
            get
            {
                return TQK.I(this.info, WOJ.I(27367));
            }
        }

        public string AB
        {
            get
            {
                return TQK.I(this.info, WOJ.I(27404));
            }
        }

        /// <summary>
        /// Raw bytes of the second named entry, exactly as read.
        /// </summary>
        public byte[] Artwork
        {
            get
            {
                return this.artwork;
            }
        }

        public string BB
        {
            get
            {
                return TQK.I(this.info, WOJ.I(27443));
            }
        }

        public long Size
        {
            get
            {
                return 0L;
            }
        }
        private const string InfoPlistName = "Info.plist";

        private const string ArtworkName = "iTunesArtwork";

        /// <summary>
        /// Disposed by Dispose, including a stream passed in by the caller.
        /// </summary>
        private System.IO.Stream stream;

        private long streamLength;

        private TQK info;

        private byte[] artwork;

        /// <summary>
        /// Throws ArgumentNullException when the path is null, empty or names no existing file.
        /// FileStream with only a FileMode opens the file for read and write, and it stays open
        /// until Dispose.
        /// </summary>
        public UMJ(string path)
        {
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                throw new System.ArgumentNullException(WOJ.I(27474));
            }
            this.stream = new System.IO.FileStream(path, System.IO.FileMode.Open);
            this.streamLength = this.stream.Length;
        }

        /// <summary>
        /// The stream must be readable; reading Length here throws NotSupportedException on a
        /// stream that can't seek.
        /// </summary>
        public UMJ(System.IO.Stream stream)
        {
            if (stream == null || !stream.CanRead)
            {
                throw new System.ArgumentNullException(WOJ.I(27491));
            }
            this.stream = stream;
            this.streamLength = this.stream.Length;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.stream != null)
            {
                this.stream.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Scans entries in order and copies the data of the two names it looks for into arrays. It
        /// returns true only when both were found.
        /// </summary>
        private bool ReadEntries(out byte[] infoData, out byte[] artworkData)
        {
            infoData = null;
            artworkData = null;
            ZNN zNN = new ZNN(this.stream);
            KMN kMN;
            byte[] array = PPJ.I(2048);
            while ((kMN = zNN.Z()) != null)
            {
                // This check runs after the next entry has already been fetched, so one extra
                // entry is read from ZNN once both arrays are filled.
                if (infoData != null && artworkData != null)
                {
                    break;
                }
                // Only the file name part is compared, so an entry matches whatever directory it
                // sits in. A later entry with the same name replaces the earlier data.
                string fileName = System.IO.Path.GetFileName(kMN.I);
                if (KPJ.I(fileName, WOJ.I(27319)) || KPJ.I(fileName, WOJ.I(27340)))
                {
                    System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                    while (true)
                    {
                        // Reads the current entry in chunks until Read returns 0 or less,
                        // appending each chunk to the memory stream.
                        int num = zNN.Read(array, 0, (int)QPJ.I(array));
                        if (num <= 0)
                        {
                            break;
                        }
                        memoryStream.Write(array, 0, num);
                    }
                    if (KPJ.I(fileName, WOJ.I(27319)))
                    {
                        // ToArray returns a copy holding only the data written, without unused
                        // capacity.
                        infoData = memoryStream.ToArray();
                    }
                    else
                    {
                        artworkData = memoryStream.ToArray();
                    }
                    memoryStream.Close();
                }
            }
            zNN.Close();
            // If either name never appeared, the result is false, though the out value for the one
            // that did appear is still set.
            return infoData != null && artworkData != null;
        }
    }
}

namespace A
{
    /// <summary>
    /// Converts data through VQK into either XML or binary form, chosen by XQK. Null input gives
    /// false and a null result without calling VQK.
    /// </summary>
    internal class VMJ
    {
        /// <summary>
        /// XML form; UMJ.Load uses this to turn the first entry into parseable XML.
        /// </summary>
        public static bool I(byte[] data, out byte[] result)
        {
            if (data != null)
            {
                result = VQK.I(data).I(XQK.Xml);
                return true;
            }
            result = null;
            return false;
        }

        public static bool Z(byte[] data, out byte[] result)
        {
            if (data != null)
            {
                result = VQK.I(data).I(XQK.Binary);
                return true;
            }
            result = null;
            return false;
        }

        /// <summary>
        /// Native entry points in an unmanaged library. The two conversion imports return an output
        /// buffer pointer and its length through out parameters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ElnoNo.dll", EntryPoint = "ReleaseBuf", ExactSpelling = true)]
        private static extern int ReleaseBuf(System.IntPtr buffer);

        [System.Runtime.InteropServices.DllImport("ElnoNo.dll", EntryPoint = "Plist2XML", ExactSpelling = true)]
        private static extern int Plist2XML([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] data, int length, out System.IntPtr output, out int outputLength);

        [System.Runtime.InteropServices.DllImport("ElnoNo.dll", EntryPoint = "XML2Plist", ExactSpelling = true)]
        private static extern int XML2Plist([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] data, int length, out System.IntPtr output, out int outputLength);
    }
}

namespace A
{
    /// <summary>
    /// Shared strings set once in the static constructor, which runs before the first access to any
    /// member.
    /// </summary>
    public static class WMJ
    {
        public static readonly string I;

        public static readonly string Z;

        public static readonly string AB;

        public static readonly string BB;

        public static readonly string CB;

        public static readonly string DB;

        public static readonly string EB;

        public static readonly string FB;

        public static readonly string GB;

        public static readonly string HB;

        public static readonly string IB;

        public static readonly string JB;

        public static readonly string KB;

        public static readonly string LB;

        public static readonly string MB;

        public static readonly string NB;

        public static readonly string OB;

        public static readonly string PB;

        public static readonly string QB;

        public static readonly string RB;

        public static readonly string SB;

        public static readonly string TB;

        public static readonly string UB;

        public static readonly string VB;

        public static readonly string WB;

        public static readonly string XB;

        public static readonly string YB;

        public static readonly string ZB;

        public static readonly string AC;

        public static readonly string CC;

        public static readonly string EC;

        public static readonly string FC;

        public static readonly string GC;

        public static readonly string HC;

        public static readonly string IC;

        public static readonly string JC;

        public static readonly string LC;

        static WMJ()
        {
            WMJ.I = System.IO.Path.Combine(System.IO.Path.GetTempPath(), WOJ.I(27504));
            WMJ.Z = WOJ.I(27517);
            WMJ.AB = WOJ.I(27657);
            WMJ.BB = WOJ.I(27762);
            WMJ.CB = WOJ.I(27879);
            WMJ.DB = WOJ.I(27990);
            WMJ.EB = WOJ.I(28027);
            WMJ.FB = WOJ.I(28136);
            WMJ.GB = WOJ.I(28253);
            WMJ.HB = WOJ.I(28330);
            WMJ.IB = WOJ.I(28443);
            WMJ.JB = WOJ.I(28558);
            WMJ.KB = WOJ.I(28704);
            WMJ.LB = WOJ.I(28854);
            WMJ.MB = WOJ.I(28897);
            WMJ.NB = WOJ.I(28960);
            WMJ.OB = WOJ.I(29039);
            WMJ.PB = WOJ.I(29122);
            WMJ.QB = WOJ.I(29157);
            WMJ.RB = WOJ.I(29202);
            WMJ.SB = WOJ.I(29225);
            WMJ.TB = WOJ.I(29250);
            WMJ.UB = WOJ.I(29265);
            WMJ.VB = WOJ.I(29543);
            WMJ.WB = WOJ.I(29691);
            WMJ.XB = WOJ.I(29937);
            WMJ.YB = WOJ.I(30079);
            WMJ.ZB = WOJ.I(30152);
            WMJ.AC = WOJ.I(30558);
            WMJ.CC = WOJ.I(30852);
            WMJ.EC = WOJ.I(31014);
            WMJ.FC = WOJ.I(31378);
            WMJ.GC = WOJ.I(31964);
            WMJ.HC = WOJ.I(32260);
            WMJ.IC = WOJ.I(32532);
            WMJ.JC = WOJ.I(32678);
            WMJ.LC = WOJ.I(32777);
            // The directory is created on first use of WMJ. If creation throws, the type fails to
            // initialize and each later access throws TypeInitializationException.
            bool flag = !System.IO.Directory.Exists(WMJ.I);
            if (flag)
            {
                System.IO.Directory.CreateDirectory(WMJ.I);
            }
        }
    }
}
