/*
 * Keeps TaskManager's task list behind a ReaderWriterLock and reports each addition and removal to
 * the manager. Reads take the shared read lock and changes take the exclusive write lock, through
 * BeginRead/EndRead and BeginWrite/EndWrite. Callers may also hold these locks around several
 * calls, because ReaderWriterLock lets the thread that owns the write lock take it again and take
 * read locks. Add, Insert, Remove and RemoveAt host or unhost the item and then call
 * InvokeTaskAdded or InvokeTaskRemoved after releasing their own write lock; Clear notifies while
 * it still holds the lock. Move changes order without any notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace MobileTrans
{
    /// <summary>
    /// 任务集合类，与Task Manager 一起使用。
    /// </summary>
    public class TaskCollection : IList
    {

        /// <summary>
        /// Owner passed to each item's HostIt and notified of list changes; when it is null, Add,
        /// Insert, Remove and RemoveAt raise no events.
        /// </summary>
        TaskManager taskManager;
        /// <summary>
        /// Untyped backing list; every element must be a TaskItem because the typed members cast on
        /// read.
        /// </summary>
        ArrayList items;
        /// <summary>
        /// Shared by every locking member; a thread holding only the read lock must not call the
        /// write methods, since ReaderWriterLock deadlocks a reader that requests the writer lock.
        /// </summary>
        ReaderWriterLock locker;

        public TaskCollection(TaskManager taskManager)
        {
            locker = new ReaderWriterLock();
            items = new ArrayList();
            this.taskManager = taskManager;
        }

        #region ICollection, IList 和 IEnumerable 接口成员

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// The setter casts, so a non-TaskItem value throws InvalidCastException before the list
        /// changes.
        /// </summary>
        Object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (TaskItem)value; }
        }

        /// <summary>
        /// Reports the backing ArrayList's flag, which is false for a list made with new
        /// ArrayList(); the real guarding comes from locker, not SyncRoot.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return items.IsSynchronized; }
        }

        /// <summary>
        /// 获取指定位置的任务项
        /// </summary>
        /// <param name="index">指定的位置</param>
        /// <returns>返回指定位置的任务项</returns>
        public TaskItem this[int index]
        {
            // Neither accessor takes the lock, so callers wrap it in BeginRead or BeginWrite as
            // ClearFinishedTask does; the setter also skips HostIt and raises no event.
            get { return (TaskItem)items[index]; }
            set { items[index] = value; }
        }

        /// <summary>
        /// 返回任务项的数量
        /// </summary>
        public int Count
        {
            get {
                // The value can be stale once the read lock is released unless the caller already
                // holds a lock around its use.
                BeginRead();
                try {
                    return items.Count;
                } finally {
                    EndRead();
                }
            }
        }

        /// <summary>
        /// 获取一个对象，该对象用于同步对此 ArrayList 的访问。
        /// </summary>
        public Object SyncRoot
        {
            get { return items.SyncRoot; }
        }

        #endregion

        #region 集合线程锁方法

        /// <summary>
        /// 进入读状态
        /// </summary>
        public void BeginRead()
        {
            // A timeout of -1 waits without limit; many threads may hold the read lock at once,
            // and the thread owning the write lock may take it too.
            locker.AcquireReaderLock(-1);
        }

        /// <summary>
        /// 结束读状态
        /// </summary>
        public void EndRead()
        {
            locker.ReleaseReaderLock();
        }

        /// <summary>
        /// 进入写状态
        /// </summary>
        public void BeginWrite()
        {
            // Re-entrant for the owning thread: RemoveById and LoadFromXml hold it while calling
            // methods that acquire it again, and each acquire needs its own EndWrite.
            locker.AcquireWriterLock(-1);
        }

        /// <summary>
        /// 结束写状态
        /// </summary>
        public void EndWrite()
        {
            locker.ReleaseWriterLock();
        }

        #endregion 集合线程锁方法

        #region 与集合有关的方法

        /// <summary>
        /// 任务集合中的每个任务执行一个Action
        /// </summary>
        /// <param name="action">Action项</param>
        public void Foreach(Action<TaskItem> action)
        {
            // The action runs while the read lock is held, so writers on other threads wait for
            // the whole loop, and the action must not add or remove items on this thread.
            BeginRead();
            try {
                foreach (TaskItem item in items) {
                    action(item);
                }
            } finally {
                EndRead();
            }
        }

        /// <summary>
        /// 任务集合中的每个任务执行一个Action
        /// </summary>
        /// <param name="condition">执行条件</param>
        /// <param name="action">任务接口，用于具体操作任务</param>
        public void Foreach(Predicate<TaskItem> condition, Action<TaskItem> action)
        {
            BeginRead();
            try {
                foreach (TaskItem item in items) {
                    if (condition(item)) {
                        action(item);
                    }
                }
            } finally {
                EndRead();
            }
        }

        /// <summary>
        /// 判断任务集合中，任务项是否存在
        /// </summary>
        /// <param name="condition">判断条件接口</param>
        /// <returns>是否存在</returns>
        public bool Exists(Predicate<TaskItem> condition)
        {
            // Gives false when nothing matches; the first match stops the search.
            return (Find(condition) != null);
            
        }

        /// <summary>
        /// 在任务集合中，寻找第一个符合条件的项
        /// </summary>
        /// <param name="condition">符合条件的接口</param>
        /// <returns>返回找到的任务项，没有符合时返回null</returns>
        public TaskItem Find(Predicate<TaskItem> condition)
        {
            BeginRead();
            try {
                // Returning from inside the loop still runs the finally, so the read lock is
                // released on both the match and no-match paths.
                foreach(TaskItem item in items) {
                    if (condition(item)) {
                        return item;
                    }
                }
            } finally {
                EndRead();
            }
            return null;
        }

        /// <summary>
        /// 判断集合中，是否包含符合条件的任务项
        /// </summary>
        /// <param name="condition">符合条件的接口</param>
        /// <returns>返回true或false</returns>
        public bool Contains(Predicate<TaskItem> condition)
        {
            BeginRead();
            try {
                foreach (TaskItem item in items) {
                    if (condition(item)) {
                        return true;
                    }
                }
            } finally {
                EndRead();
            }
            return false;
        }

        /// <summary>
        /// 计算集合中的任务项，是某个类型的数量
        /// </summary>
        /// <typeparam name="TaskType">类型泛型</typeparam>
        /// <returns>返回整数，说明符合某个类型的数量</returns>
        public int CountThat<TaskType>() where TaskType:TaskItem
        {
            // The test uses is, so items whose runtime type derives from TaskType are counted as
            // well.
            return CountThat(item => item is TaskType);
        }

        /// <summary>
        /// 计算集合中的任务项，是否符合条件的数量
        /// </summary>
        /// <param name="condition">符合条件的接口</param>
        /// <returns>返回允许的项数量</returns>
        public int CountThat(Predicate<TaskItem> condition)
        {
            int n = 0;
            BeginRead();
            try {
                // Iterates a snapshot array taken under the read lock rather than the live list.
                object[] list = items.ToArray();
                foreach (TaskItem item in list) {
                    if (condition(item)) n++;
                }
            } finally {
                EndRead();
            }
            return n;
        }

        /// <summary>
        /// 计算集合中，某个类型符合条件的任务项数量
        /// </summary>
        /// <param name="condition">符合条件的接口</param>
        /// <returns>返回计数的数量</returns>
        public int ActiveTaskCountThat(Predicate<TaskItem> condition)
        {
            // IsWorking is tested first, so the condition runs only for working items; with three
            // items of which two are working and one of those matches, the result is 1.
            return CountThat(item => item.IsWorking && condition(item));
        }

        /// <summary>
        /// 返回某个类型的任务项数量
        /// </summary>
        /// <typeparam name="TaskType">任务类型泛型</typeparam>
        /// <returns>返回集合中，某个类型的任务项数量</returns>
        public int ActiveTaskCountThat<TaskType>() where TaskType : TaskItem
        {
            return ActiveTaskCountThat(item => item is TaskType);
        }

        #endregion

        #region 添加任务方法

        /// <summary>
        /// 添加一组任务项
        /// </summary>
        /// <param name="values">任务项数组</param>
        public void AddRange(TaskItem[] values)
        {
            // Each item goes through Add on its own, so the batch is not atomic: every item takes
            // and releases the write lock and raises its own TaskAdded, and an exception partway
            // leaves the earlier items added.
            foreach (TaskItem value in values) {
                Add(value);
            }
        }

        /// <summary>
        /// 添加一个任务项
        /// </summary>
        /// <param name="value">任务项</param>
        /// <returns>返回添加后，该任务项在集合中的索引值</returns>
        public int Add(TaskItem value)
        {
            // Stays -1 only if ArrayList.Add throws, in which case the exception propagates and no
            // event is raised.
            int index = -1;
            BeginWrite();
            try {
                index = items.Add(value);
                // Hosting happens inside the write lock, so no reader can reach the item before it
                // has been given its manager.
                value.HostIt(taskManager);
            } finally {
                EndWrite();
            }

            // Raised after EndWrite, so handlers, including the Save that OnTaskAdded may run,
            // start without this call's write lock; if the caller itself holds the write lock, as
            // LoadFromXml does, they still run under it.
            if (taskManager != null) {
                taskManager.InvokeTaskAdded(new TaskListEventArgs(
                    value, TaskListChangeType.Add, index));
            }
            return index;
        }

        #endregion

        #region 集合包含项判断方法

        /// <summary>
        /// 判断集合中是否包项目
        /// </summary>
        /// <param name="value">任务项</param>
        /// <returns>true或false类型</returns>
        public bool Contains(TaskItem value)
        {
            return items.Contains(value);
        }

        /// <summary>
        /// 获取项目在任务集合中的索引值
        /// </summary>
        /// <param name="value">任务项</param>
        /// <returns>返回整数值</returns>
        public int IndexOf(TaskItem value)
        {
            return items.IndexOf(value);
        }

        /// <summary>
        /// Linear scan from index 0 that returns the first item whose Id matches, or -1; the owning
        /// thread can take this read lock even while it holds the write lock.
        /// </summary>
        public int IndexOfId(int id)
        {
            BeginRead();
            try {
                for (int i = 0; i < items.Count; i++) {
                    TaskItem item = (TaskItem)items[i];
                    if (item.Id == id) {
                        return i;
                    }
                }
            } finally {
                EndRead();
            }
            return -1;
        }


        /// <summary>
        /// 根据ID移除一个任务项
        /// </summary>
        /// <param name="id">任务Id</param>
        /// <returns>返回移出任务项的索引，没有时放回-1</returns>
        public int RemoveById(int id)
        {
            // The write lock spans both the lookup and the removal, so the index found cannot
            // shift before RemoveAt uses it; IndexOfId and RemoveAt lock again on the same thread.
            // The returned value is the position the item had before removal.
            BeginWrite();
            try {
                int index = IndexOfId(id);
                if (index >= 0) {
                    RemoveAt(index);
                }
                return index;
            } finally {
                EndWrite();
            }
        }

        #endregion

        #region 任务集合其他方法

        /// <summary>
        /// 在指定位置插入一个任务项
        /// </summary>
        /// <param name="index">指定位置</param>
        /// <param name="value">任务项</param>
        public void Insert(int index, TaskItem value)
        {
            BeginWrite();
            try {
                items.Insert(index, value);
                value.HostIt( taskManager );
            } finally {
                EndWrite();
            }

            // The event carries the requested index, which is where Insert placed the item.
            if (taskManager != null) {
                taskManager.InvokeTaskAdded(new TaskListEventArgs(
                    value, TaskListChangeType.Add, index));
            }
        }

        /// <summary>
        /// 移动任务项
        /// </summary>
        /// <param name="fromIndex">要移动的索引位置</param>
        /// <param name="toIndex">要移至的索引值</param>
        public void Move(int fromIndex, int toIndex)
        {
            // Equal indices do nothing; Move never hosts, unhosts or raises TaskAdded or
            // TaskRemoved.
            if (fromIndex == toIndex) return;
            BeginWrite();
            try {
                TaskItem item = (TaskItem)items[fromIndex];
                items.RemoveAt(fromIndex);
                // After the removal later positions shift down by one, so toIndex names the slot
                // before the item originally there: with [A,B,C,D], Move(0,3) removes A to get
                // [B,C,D], lowers toIndex to 2 and yields [B,C,A,D], while Move(3,1) yields
                // [A,D,B,C].
                if (fromIndex < toIndex) toIndex--;
                items.Insert(toIndex, item);
            } finally {
                EndWrite();
            }
        }

        /// <summary>
        /// 移除某个任务项
        /// </summary>
        /// <param name="item">要移除的任务项</param>
        /// <param name="index">要移除的索引</param>
        /// <param name="notify">是否通知任务已被移除</param>
        private void RemoveIt(TaskItem item, int index, bool notify)
        {
            // Callers must already hold the write lock; a null item or a negative index, such as
            // IndexOf's -1 for an absent item, leaves the list untouched.
            if (item != null && index >= 0) {
                TaskManager mgr = taskManager;

                items.RemoveAt(index);
                // The item is unhosted only after it has left the list.
                item.UnHostIt();

                if (notify && mgr != null) {
                    mgr.InvokeTaskRemoved(new TaskListEventArgs(
                        item, TaskListChangeType.Remove, index));
                }
            }
        }


        /// <summary>
        /// 从任务集合中移除任务项
        /// </summary>
        /// <param name="value">任务项</param>
        public void Remove(TaskItem value)
        {
            TaskManager mgr = taskManager;
            int index = -1;
            // Lookup and removal share one write lock so another thread cannot shift the item's
            // position between them; the notification follows outside the lock.
            BeginWrite();
            try {
                index = IndexOf(value);
                RemoveIt(value, index, false);
            } finally {
                EndWrite();
            }

            if (mgr != null) {
                mgr.InvokeTaskRemoved(new TaskListEventArgs(
                    value, TaskListChangeType.Remove, index));
            }
        }


        /// <summary>
        /// 清除任务集合
        /// </summary>
        public void Clear()
        {
            BeginWrite();
            try{
                // Walks from the end so each RemoveAt(i) only shifts elements already visited;
                // with three items the indices removed are 2, 1, 0, and each event reports that
                // index.
                for (int i = items.Count - 1; i >= 0; i-- ) {
                    TaskItem item = (TaskItem)items[i];
                    // notify is true here, so each TaskRemoved handler, and the DoSchedule and
                    // Save that TaskManager runs for it, executes while Clear still holds the
                    // write lock.
                    RemoveIt( item, i, true );
                }
            } finally {
                EndWrite();
            }
        }

        /// <summary>
        /// 移除指定索引位置的任务项
        /// </summary>
        /// <param name="index">指定的索引位置</param>
        public void RemoveAt(int index)
        {
            TaskItem item = null;
            BeginWrite();
            try {
                // An out-of-range index throws from the ArrayList before anything is removed, and
                // the exception skips the notification below.
                item = (TaskItem)items[index];
                RemoveIt( item, index, false );
            } finally {
                EndWrite();
            }

            // Raised after the write lock is released, reporting the index the item occupied.
            if (taskManager != null) {
                taskManager.InvokeTaskRemoved(new TaskListEventArgs(
                    item, TaskListChangeType.Remove, index));
            }
        }

        /// <summary>
        /// The explicit IList members cast to TaskItem, so adding, inserting or removing any other
        /// type throws InvalidCastException; Contains and IndexOf accept any object and go straight
        /// to the ArrayList without locking.
        /// </summary>
        int IList.Add(object value)
        {
            return Add((TaskItem)value);
        }

        bool IList.Contains(object value)
        {
            return items.Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return items.IndexOf(value);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (TaskItem)value);
        }

        void IList.Remove(object value)
        {
            Remove((TaskItem)value);
        }


        /// <summary>
        /// 拷贝任务集合到数组中
        /// </summary>
        /// <param name="array">目标数组</param>
        /// <param name="index">目标数组的起始索引</param>
        public void CopyTo(Array array, int index)
        {
            BeginRead();
            try {
                items.CopyTo(array, index);
            } finally {
                EndRead();
            }
        }

        /// <summary>
        /// 拷贝当前任务集合中的任务，生成任务项数组
        /// </summary>
        /// <returns>返回任务项的数组</returns>
        public TaskItem[] CopyTo()
        {
            BeginRead();
            try {
                // The array is sized from Count inside the same read lock, so it matches the
                // contents exactly; it is a snapshot that later changes do not affect.
                TaskItem[] list = new TaskItem[items.Count];
                items.CopyTo(list);
                return list;
            } finally {
                EndRead();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            BeginRead();
            try {
                // The read lock is released as soon as the enumerator is returned, so iteration
                // itself is unguarded; SaveToXml therefore holds BeginRead around its whole
                // foreach, and ArrayList's enumerator throws InvalidOperationException if the list
                // changes while it runs.
                return items.GetEnumerator();
            } finally {
                EndRead();
            }
        }


        #endregion

    }
}
