using System.Collections.Generic;
using System.Threading;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Runs its tasks one at a time, in the order they were added, on one pool thread at a time;
    /// a task's own Start then neither runs it again nor waits for it. Clear cancels the tasks
    /// that have not started yet.
    /// </summary>
    public class SingleAsyncTaskScheduler : IAsyncTaskScheduler
    {
        private readonly Queue<AsyncTask> queue = new Queue<AsyncTask>();
        private bool running;

        public void Add(AsyncTask task)
        {
            if (task == null)
            {
                return;
            }
            task.queued = true;
            lock (this.queue)
            {
                this.queue.Enqueue(task);
                if (this.running)
                {
                    return;
                }
                this.running = true;
            }
            ThreadPool.QueueUserWorkItem(this.Run);
        }

        public void Start(AsyncTask task)
        {
            this.Add(task);
        }

        public void Clear()
        {
            AsyncTask[] pending;
            lock (this.queue)
            {
                pending = this.queue.ToArray();
                this.queue.Clear();
            }
            foreach (AsyncTask task in pending)
            {
                task.Cancel();
            }
        }

        private void Run(object state)
        {
            while (true)
            {
                AsyncTask task;
                lock (this.queue)
                {
                    if (this.queue.Count == 0)
                    {
                        this.running = false;
                        return;
                    }
                    task = this.queue.Dequeue();
                }
                task.RunQueued();
            }
        }
    }
}
