using System;
using System.Collections.Generic;
using System.Threading;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// A task that a media connection can run.
    /// </summary>
    internal interface ISchedulableAsyncTask
    {
        bool Start(bool synchronous);
    }

    /// <summary>
    /// A queue on one of the device's media connections. Its tasks run one after another on a pool
    /// thread, in the order they were added. Tasks added with a delayed commit run inside one
    /// database bracket: the media database is suspended before the first of them and written back
    /// (PerformSync) once, after the last queued task has run.
    /// </summary>
    internal class Transaction : IAsyncTaskScheduler
    {
        private readonly Queue<KeyValuePair<ISchedulableAsyncTask, bool>> queue = new Queue<KeyValuePair<ISchedulableAsyncTask, bool>>();
        private readonly Func<IMediaDB> mediaDB;
        private bool running;
        private bool suspended;

        /// <summary>
        /// mediaDB gives the database that delayed commits suspend and write back; null for a
        /// read connection.
        /// </summary>
        public Transaction(Func<IMediaDB> mediaDB)
        {
            this.mediaDB = mediaDB;
        }

        void IAsyncTaskScheduler.Add(AsyncTask task)
        {
            Enqueue(task as ISchedulableAsyncTask ?? new TaskRunner(task), false);
        }

        public void Add(ISchedulableAsyncTask task)
        {
            Enqueue(task, false);
        }

        void IAsyncTaskScheduler.Start(AsyncTask task)
        {
            ((IAsyncTaskScheduler)this).Add(task);
        }

        public void AddTaskDelayCommit(AsyncTask task)
        {
            Enqueue(task as ISchedulableAsyncTask ?? new TaskRunner(task), mediaDB != null);
        }

        /// <summary>
        /// Cancels the tasks that have not started yet.
        /// </summary>
        public void Clear()
        {
            KeyValuePair<ISchedulableAsyncTask, bool>[] pending;
            lock (queue)
            {
                pending = queue.ToArray();
                queue.Clear();
            }
            foreach (KeyValuePair<ISchedulableAsyncTask, bool> item in pending)
            {
                IAsyncTask task = item.Key as IAsyncTask;
                if (task != null)
                    task.Cancel();
            }
        }

        private void Enqueue(ISchedulableAsyncTask task, bool delayCommit)
        {
            if (task == null)
                return;
            lock (queue)
            {
                queue.Enqueue(new KeyValuePair<ISchedulableAsyncTask, bool>(task, delayCommit));
                if (running)
                    return;
                running = true;
            }
            ThreadPool.QueueUserWorkItem(Run);
        }

        private void Run(object state)
        {
            while (true)
            {
                KeyValuePair<ISchedulableAsyncTask, bool> item;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        running = false;
                        break;
                    }
                    item = queue.Dequeue();
                }
                if (item.Value && !suspended)
                {
                    mediaDB().SuspendSync();
                    suspended = true;
                }
                item.Key.Start(true);
            }
            if (suspended)
            {
                suspended = false;
                mediaDB().PerformSync();
            }
        }

        /// <summary>
        /// Runs a plain task through the ISchedulableAsyncTask contract.
        /// </summary>
        private class TaskRunner : ISchedulableAsyncTask
        {
            private readonly AsyncTask task;

            public TaskRunner(AsyncTask task)
            {
                this.task = task;
            }

            public bool Start(bool synchronous)
            {
                return task.Start(synchronous);
            }
        }
    }
}
