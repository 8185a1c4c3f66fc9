using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZALRELIN.Device;

namespace Tests.Part003
{
    public class SchedulerTests
    {
        [Fact]
        public void RunsTasksOneAtATimeInTheOrderAdded()
        {
            var order = new List<int>();
            int running = 0, overlap = 0;
            var scheduler = new SingleAsyncTaskScheduler();
            var tasks = new List<AsyncTask>();
            for (int i = 0; i < 3; i++)
            {
                tasks.Add(new AsyncTask((t, state) =>
                {
                    if (Interlocked.Increment(ref running) > 1) overlap++;
                    Thread.Sleep(20);
                    lock (order) order.Add((int)state);
                    Interlocked.Decrement(ref running);
                    return true;
                }, i));
            }
            tasks.ForEach(scheduler.Add);

            Assert.True(tasks[2].AsyncWaitHandle.WaitOne(5000));
            Assert.Equal(new[] { 0, 1, 2 }, order);
            Assert.Equal(0, overlap);
        }

        [Fact]
        public void ClearCancelsTheTasksNotStartedYet()
        {
            var gate = new ManualResetEvent(false);
            bool secondRan = false;
            var scheduler = new SingleAsyncTaskScheduler();
            var first = new AsyncTask((t, s) => gate.WaitOne(5000), null);
            var second = new AsyncTask((t, s) => secondRan = true, null);
            scheduler.Add(first);
            scheduler.Start(second);

            scheduler.Clear();
            gate.Set();

            Assert.True(first.AsyncWaitHandle.WaitOne(5000));
            Assert.True(second.AsyncWaitHandle.WaitOne(5000));
            Assert.True(second.IsCancelled);
            Assert.False(secondRan);
        }

        [Fact]
        public void StartOfAQueuedTaskNeitherBlocksNorRunsItTwice()
        {
            var gate = new ManualResetEvent(false);
            int runs = 0;
            var scheduler = new SingleAsyncTaskScheduler();
            var first = new AsyncTask((t, s) => gate.WaitOne(5000), null);
            var second = new AsyncTask((t, s) => { Interlocked.Increment(ref runs); return true; }, null);
            scheduler.Add(first);
            scheduler.Add(second);

            Assert.True(second.Start());
            Assert.False(second.IsStarted);
            gate.Set();
            Assert.True(second.AsyncWaitHandle.WaitOne(5000));
            Assert.True(second.Start());
            Assert.Equal(1, runs);
        }

        [Fact]
        public void AParentExecutingAQueuedTaskWaitsForItsTurn()
        {
            var gate = new ManualResetEvent(false);
            bool childRanBeforeGate = false;
            var scheduler = new SingleAsyncTaskScheduler();
            var first = new AsyncTask((t, s) => gate.WaitOne(5000), null);
            var child = new AsyncTask((t, s) => { childRanBeforeGate = !gate.WaitOne(0); return true; }, null);
            var parent = new AsyncTask((t, s) => t.ExecuteTask(child, 0.5), null);
            scheduler.Add(first);
            scheduler.Add(child);

            parent.Start();
            Thread.Sleep(50);
            gate.Set();
            Assert.True(parent.WaitDone(5000));
            Assert.True(parent.IsSuccessCompleted);
            Assert.False(childRanBeforeGate);
        }
    }
}
