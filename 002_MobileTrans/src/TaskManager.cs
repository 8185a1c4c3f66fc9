/*
 * Keeps the single shared task list, saves it to an XML file, and routes task lifecycle
 * notifications to subscribers and to a chain of schedulers. TaskCollection and the task items
 * call the internal Invoke methods; each one raises its public event and ActiveTaskCountChanged,
 * and depending on the event asks the schedulers to act and rewrites the file. LoadFromXml must
 * run first so that Save has a file name; it rebuilds each item from its recorded class name
 * through a cached constructor that takes the XmlElement. Scheduling can be suspended, and
 * StopAllTask can mark application exit so that later events stop saving.
 */
using System;

using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Reflection;

namespace MobileTrans
{
    /// <summary>
    /// 任务管理器
    /// </summary>
    public class TaskManager
    {
        /// <summary>
        /// LoadFromXml rejects a file whose root element has any other name, compared
        /// case-sensitively.
        /// </summary>
        public const string RootNodeName = "TaskManagement";
        /// <summary>
        /// Found on load by FindChildNode, which ignores case.
        /// </summary>
        public const string TasksNodeName = "Tasks";

        /// <summary>
        /// The constructor is private, so all tasks and schedulers share this one instance.
        /// </summary>
        public static readonly TaskManager Instance = new TaskManager();

        TaskCollection tasks;

        TaskStateChangedEventHandler taskStateChanged = null;
        TaskListEventHandler taskAdded = null;
        TaskListEventHandler taskRemoved = null;
        TaskCompletedEventHandler taskCompleted = null;
        EventHandler activeTaskCountChanged = null;

        /// <summary>
        /// Maps the ClassName attribute text to the constructor that takes one XmlElement; it is
        /// filled on first use of a class during LoadFromXml and shared across loads.
        /// </summary>
        static Dictionary<string, ConstructorInfo> ItemConstructors = new Dictionary<string, ConstructorInfo>();

        List<TaskScheduler> schedulerList;
        /// <summary>
        /// Counts tasks with CountWorking set that have started and not yet completed, kept by
        /// InvokeTaskStarted and InvokeTaskCompleted.
        /// </summary>
        int workingTaskCount = 0;
        bool scheduleSuspended = false;

        /// <summary>
        /// Set only by LoadFromXml; while it is null or empty, Save writes nothing and returns
        /// false.
        /// </summary>
        string persistentFileName;

        /// <summary>
        /// True only while LoadFromXml runs, so OnTaskAdded does not rewrite the file for every
        /// item restored from it.
        /// </summary>
        bool loading = false;

        /// <summary>
        /// Once StopAllTask passes true, the add, remove and completion handlers stop saving.
        /// </summary>
        bool isAppExited = false;

        private TaskManager()
        {
            // The collection gets this manager as its owner, so its adds and removals come back
            // through InvokeTaskAdded and InvokeTaskRemoved.
            tasks = new TaskCollection( this );
            schedulerList = new List<TaskScheduler>();
        }

        public bool Loading
        {
            get { return loading; }
        }

        public int WorkingTaskCount
        {
            get { return workingTaskCount; }
        }

        public TaskCollection Tasks
        {
            get { return tasks; }
        }

        public event TaskListEventHandler TaskAdded
        {
            add { taskAdded += value; }
            remove { taskAdded -= value; }
        }

        public event TaskListEventHandler TaskRemoved
        {
            add { taskRemoved += value; }
            remove { taskRemoved -= value; }
        }

        public event TaskStateChangedEventHandler TaskStateChanged
        {
            add { taskStateChanged += value; }
            remove { taskStateChanged -= value; }
        }

        public event TaskCompletedEventHandler TaskCompleted
        {
            add { taskCompleted += value; }
            remove { taskCompleted -= value; }
        }

        public event EventHandler ActiveTaskCountChanged
        {
            add { activeTaskCountChanged += value; }
            remove { activeTaskCountChanged -= value; }
        }

        public bool Save()
        {
            // Any exception while writing is swallowed and reported as false.
            if (!string.IsNullOrEmpty(persistentFileName)) {
                try {
                    return SaveToXml( persistentFileName );
                } catch (Exception) {
                }
            }
            return false;
        }

        public bool SaveToXml(string filename)
        {
            // Items are serialized under the read lock so the list cannot change mid-save; an item
            // whose Save returns false is left out of the file.
            tasks.BeginRead();
            try {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement( RootNodeName );
                doc.AppendChild( root );
                XmlElement tasksNode = doc.CreateElement( TasksNodeName );
                root.AppendChild( tasksNode );
                foreach (TaskItem item in tasks) {
                    XmlElement node = doc.CreateElement("Task");
                    if (item.Save( node )) {
                        tasksNode.AppendChild( node );
                    }
                }
                // Read locks are shared, so several threads may reach this point together; locking
                // on the manager lets only one of them write the file at a time.
                lock (this) {
                    doc.Save( filename );
                }
            } finally {
                tasks.EndRead();
            }
            return true;
        }

        /// <summary>
        /// Returns the first direct child whose name matches ignoring case, or null; deeper
        /// descendants are not searched.
        /// </summary>
        internal static XmlNode FindChildNode(XmlElement ParentNode, string childNodeName)
        {
            foreach (XmlNode childNode in ParentNode.ChildNodes) {
                if (string.Compare( childNode.Name, childNodeName, true ) == 0) {
                    return childNode;
                }
            }
            return null;
        }

        public bool LoadFromXml(string filename)
        {
            try {
                // The file name is recorded before the existence check, so a missing file still
                // returns false but gives later Save calls a target.
                loading = true;
                this.persistentFileName = filename;
                if (File.Exists( filename )) {
                    XmlDocument doc = new XmlDocument();
                    doc.Load( filename );
                    XmlElement root = doc.DocumentElement;
                    if (root.Name != TaskManager.RootNodeName) {
                        return false;
                    }
                    XmlNode tasksNode = FindChildNode( root, TasksNodeName );
                    if (tasksNode != null) {
                        // One write lock spans the whole restore; each Tasks.Add below re-enters
                        // it on the same thread and raises TaskAdded, whose Save is skipped
                        // because loading is true.
                        tasks.BeginWrite();
                        try {
                            foreach (XmlNode node in tasksNode.ChildNodes) {
                                if (node.NodeType == XmlNodeType.Element) {
                                    XmlElement itemNode = (XmlElement)node;
                                    string classname = itemNode.GetAttribute( "ClassName" );
                                    // Non-element nodes and elements without a ClassName are
                                    // skipped silently.
                                    if (!string.IsNullOrEmpty( classname )) {
                                        ConstructorInfo constructor;
                                        if (ItemConstructors.TryGetValue( classname, out constructor )) {
                                            TaskItem item = (TaskItem)constructor.Invoke(
                                                new object[] { itemNode } );
                                            // Items restored in the Finished state are constructed
                                            // but not added.
                                            if (item.State != TaskState.Finished)
                                                Tasks.Add( item );
                                        } else {
                                            // Lookup order is Type.GetType, then the assembly that
                                            // called LoadFromXml, then the entry assembly; a class
                                            // that none of them resolves, or that lacks a public
                                            // constructor taking an XmlElement, is skipped and not
                                            // cached.
                                            Type type = Type.GetType(classname);
                                            if (type == null) {
                                                type = Assembly.GetCallingAssembly().GetType(classname);
                                            }
                                            if (type == null) {
                                                type = Assembly.GetEntryAssembly().GetType(classname);
                                            }
                                            if (type != null) {
                                                constructor = type.GetConstructor(
                                                    new Type[] { typeof( XmlElement ) } );
                                                if (constructor != null) {
                                                    // Only resolved classes are cached, so later items
                                                    // with the same ClassName skip the reflection
                                                    // lookup.
                                                    ItemConstructors.Add( classname, constructor );
                                                    TaskItem item = (TaskItem)constructor.Invoke(
                                                        new object[] { itemNode } );
                                                    if (item.State != TaskState.Finished)
                                                        Tasks.Add( item );
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        } finally {
                            Tasks.EndWrite();
                        }
                    }
                    // Also true when the file has no Tasks node.
                    return true;
                }
            } catch (XmlException) {
            } finally {
                // Reset in finally, so an exception other than XmlException still clears the flag
                // as it propagates to the caller.
                loading = false;
            }
            return false;
        }

        public void SuspendSchedule()
        {
            // While set, every DoSchedule call returns at once and the request is dropped, not
            // queued.
            scheduleSuspended = true;
        }

        public void ResumeSchedule()
        {
            ResumeSchedule(true);
        }

        public void ResumeSchedule(bool performSchedule)
        {
            // Nothing happens unless scheduling was suspended; resuming with performSchedule runs
            // one pass with no task and SchedulePolicyChange as the reason.
            if (scheduleSuspended) {
                scheduleSuspended = false;
                if (performSchedule) {
                    DoSchedule(new TaskScheduleEventArgs(null, TaskScheduleReason.SchedulePolicyChange));
                }
            }
        }

        public void AddScheduler(TaskScheduler scheduler)
        {
            // Schedulers are consulted in the order they were added.
            scheduler.Host(this);
            this.schedulerList.Add(scheduler);
        }

        public void RemoveScheduler(TaskScheduler scheduler)
        {
            scheduler.UnHost();
            this.schedulerList.Remove(scheduler);
        }

        public void DoSchedule(TaskItem taskItem, TaskScheduleReason reason)
        {
            TaskScheduleEventArgs args = new TaskScheduleEventArgs(taskItem, reason);
            DoSchedule(args);
        }

        public void DoSchedule(TaskScheduleEventArgs e)
        {
            if (scheduleSuspended) return;

            // The first scheduler that sets Handled stops the chain, so later schedulers never see
            // that request.
            foreach (TaskScheduler scheduler in schedulerList) {
                scheduler.DoSchedule(e);
                if (e.Handled) break;
            }

            // When no scheduler claims a ManualStart request, the task starts directly; this path
            // needs a non-null TaskItem, which the other reasons do not.
            if (!e.Handled) {
                if (e.Reason == TaskScheduleReason.ManualStart) {
                    e.TaskItem.DoScheduleStart();
                }
            }
        }

        public void ClearFinishedTask()
        {
            // The write lock is held for the whole pass and RemoveAt re-enters it; walking
            // backward keeps the indices not yet visited valid. Each removal raises TaskRemoved,
            // which runs the schedulers and, unless the app is exiting, saves the file once per
            // removed task.
            tasks.BeginWrite();
            try {
                for (int i = tasks.Count - 1; i >= 0; i--) {
                    TaskItem item = tasks[i];
                    if (item.State == TaskState.Finished) {
                        tasks.RemoveAt(i);
                    }
                }
            } finally {
                tasks.EndWrite();
            }
        }

        void ClearCancelledTask()
        {
            tasks.BeginWrite();
            try {
                // Same backward pass as ClearFinishedTask, selecting cancelled items instead.
                for (int i = tasks.Count - 1; i >= 0; i--) {
                    TaskItem item = tasks[i];
                    if (item.IsCancelled) {
                        tasks.RemoveAt(i);
                    }
                }
            } finally {
                tasks.EndWrite();
            }
        }

        public void RestartResumeAllTask()
        {
            // Every item restarts or resumes under Foreach's read lock first; cancelled items are
            // removed only afterwards, because removal needs the write lock, which this thread
            // cannot take while it holds the read lock.
            tasks.Foreach(item => item.RestartResume());
            ClearCancelledTask();
        }

        public void StopAllTask(bool isAppExited)
        {
            // When true, this suppresses the saves that completions and removals would otherwise
            // trigger during shutdown.
            this.isAppExited = isAppExited;
            // Scheduling is suspended only while the snapshot is copied, then resumed without
            // running a pass.
            this.SuspendSchedule();
            tasks.BeginRead();
            TaskItem[] list;
            try {
                list = tasks.CopyTo();
            } finally {
                tasks.EndRead();
                this.ResumeSchedule(false);
            }
            // Items are stopped from last to first on the snapshot, outside any lock, so events
            // raised by Stop can take the collection's locks.
            for (int i = list.Length - 1; i >= 0; i--) {
                TaskItem item = list[i];
                item.Stop();
            }
        }

        public void NotifyAllTaskStateChanged()
        {
            tasks.BeginRead();
            try {
                foreach (TaskItem item in tasks) {
                    item.NotifyStateChanged();
                }
            } finally {
                tasks.EndRead();
            }
        }


        
        
        internal void InvokeTaskAdded(TaskListEventArgs e)
        {
            OnTaskAdded(e);
        }

        internal void InvokeTaskRemoved(TaskListEventArgs e)
        {
            OnTaskRemoved(e);
        }

        internal void InvokeTaskStateChanged(TaskStateChangedEventArgs e)
        {
            OnTaskStateChanged(e);
        }

        /// <summary>
        /// Completion decrements the counter and start increments it, both only for tasks with
        /// CountWorking set.
        /// </summary>
        internal void InvokeTaskCompleted(TaskCompletedEventArgs e)
        {
            // Decremented before the handlers run, so TaskCompleted subscribers already see the
            // new WorkingTaskCount.
            if (e.TaskItem.CountWorking) {
                workingTaskCount--;
            }
            OnTaskCompleted(e);
        }

        /// <summary>
        /// Only the counter changes here; no event is raised.
        /// </summary>
        internal void InvokeTaskStarted(TaskEventArgs e)
        {
            if(e.TaskItem.CountWorking){
                workingTaskCount++;
            }
        }


        protected void OnTaskAdded(TaskListEventArgs e)
        {
            if (taskAdded != null) {
                taskAdded(this, e);
            }

            // ActiveTaskCountChanged receives the same args as the event that triggered it.
            OnActiveTaskCountChanged(e);

            // Skipped while loading, so a restore does not rewrite the file it is reading, and
            // skipped after app exit.
            if (!loading && !isAppExited) {
                Save();
            }
        }

        protected void OnTaskRemoved(TaskListEventArgs e)
        {
            if (taskRemoved != null) {
                taskRemoved(this, e);
            }

            OnActiveTaskCountChanged(e);

            // Removal is reported to the schedulers as TaskFinish for the removed item.
            DoSchedule(new TaskScheduleEventArgs(e.TaskItem, TaskScheduleReason.TaskFinish));


            // Unlike OnTaskAdded, this check ignores loading.
            if (!isAppExited) {
                Save();
            }
        }

        protected void OnTaskStateChanged(TaskStateChangedEventArgs e)
        {
            if (taskStateChanged != null) {
                taskStateChanged(this, e);
            }

            OnActiveTaskCountChanged(e);

            // State changes reach the schedulers but never trigger a save.
            DoSchedule(e.Item, TaskScheduleReason.TaskStateChange);
        }

        protected void OnTaskCompleted(TaskCompletedEventArgs e)
        {
            if (taskCompleted != null) {
                taskCompleted(this, e);
            }

            OnActiveTaskCountChanged(e);

            // Order is subscribers, then the count change, then scheduling, then saving.
            DoSchedule(e.TaskItem, TaskScheduleReason.TaskFinish);

            if (!isAppExited) {
                Save();
            }
        }

        protected void OnActiveTaskCountChanged(EventArgs e)
        {
            if (activeTaskCountChanged != null) {
                activeTaskCountChanged(this, e);
            }
        }

    }
}
