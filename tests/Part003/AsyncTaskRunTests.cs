using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZALRELIN.Device;

namespace Tests.Part003
{
    public class AsyncTaskRunTests
    {
        [Fact]
        public void BackgroundTaskCompletesAndCallsBackWithItsUserState()
        {
            SyncCompletedEventArgs seen = null;
            var done = new ManualResetEvent(false);
            var task = new AsyncTask((t, state) => (int)state == 7, 7,
                (s, e) => { seen = e; done.Set(); }, "mine");

            Assert.True(task.Start());
            Assert.True(task.WaitDone(5000));
            Assert.True(done.WaitOne(5000));
            Assert.True(seen.IsSuccessCompleted);
            Assert.Same(task, seen.Task);
            Assert.Equal("mine", seen.UserState);
        }

        [Fact]
        public void CancelThroughTheObfuscatedHandleEndsARunningTaskAsCancelled()
        {
            var started = new ManualResetEvent(false);
            var task = new AsyncTask((t, state) =>
            {
                started.Set();
                while (!t.IsCancelled) Thread.Sleep(5);
                return false;
            }, null);
            A.IDeviceTask handle = task;

            task.Start();
            Assert.True(started.WaitOne(5000));
            handle.AB();
            Assert.True(task.AsyncWaitHandle.WaitOne(5000));
            Assert.False(handle.BE(5000));
            Assert.True(handle.RB);
            Assert.False(task.IsSuccessCompleted);
            Assert.Equal(SyncResult.Cancelled, task.SyncResult);
        }

        class CountingTask : A.ITK
        {
            public int Runs;
            public SyncResult Seen = SyncResult.Unknown;

            protected override bool I(object state)
            {
                Runs++;
                return true;
            }

            protected override void HB(SyncCompletedEventArgs e)
            {
                Seen = e.Result;
                base.HB(e);
            }
        }

        [Fact]
        public void ObfuscatedTaskRunsItsWorkOverrideAndCompletionHook()
        {
            var task = new CountingTask();

            Assert.True(task.IB(true));
            Assert.Equal(1, task.Runs);
            Assert.Equal(SyncResult.Success, task.Seen);
        }

        [Fact]
        public void StartInThreadRunsTheWorkOffThePool()
        {
            bool? onPool = null;
            var task = new AsyncTask((t, state) => { onPool = Thread.CurrentThread.IsThreadPoolThread; return true; }, null);

            Assert.True(task.StartInThread());
            Assert.True(task.WaitDone(5000));
            Assert.False(onPool);
        }

        [Fact]
        public void TaskStartedThroughItsControlGivesItsResultOrNullOnFailure()
        {
            IAsyncTaskControl made = new AsyncTask((t, state) => { t.Result = "info"; return true; }, null);
            IAsyncTaskControl failing = new AsyncTask((t, state) => false, null);

            Assert.True(made.Start());
            Assert.Equal("info", made.WaitResultValue());
            failing.Start();
            Assert.Null(failing.WaitResultValue());
        }

        [Fact]
        public void NewTaskHandsItsArgumentsToTheWorkWhenStarted()
        {
            string seen = null;
            var task = AsyncTask.NewTask<string, int>("join", (t, text, count) =>
            {
                seen = text + count;
                return true;
            }, "a", 2, null, null);

            Assert.Null(seen);
            Assert.True(task.Start(true));
            Assert.Equal("a2", seen);
        }

        [Fact]
        public void WeightedStepsAnnounceThemselvesAndFillTheirShareOfProgress()
        {
            var steps = new List<object>();
            var seen = new List<int>();
            var task = new AsyncTask((t, state) =>
            {
                t.OnStepChanged(0.1);
                var child = new AsyncTask((c, s) => { c.OnProgress(50); return true; }, null);
                return t.ExecuteTask(child, "Download", TaskStep.DownloadDriver, 0.8);
            }, null);
            task.StepChanged += (s, e) => steps.Add(e.Value);
            task.ProgressChanged += (s, e) => seen.Add(e.ProgressPercentage);

            Assert.True(task.Start(true));
            Assert.Equal(new object[] { TaskStep.DownloadDriver }, steps);
            Assert.Equal(new[] { 0, 10, 50, 90, 100 }, seen);
        }

        [Fact]
        public void AStepHandlerThatCancelsStopsTheTask()
        {
            bool childRan = false;
            var task = new AsyncTask((t, state) =>
                t.ExecuteTask(new AsyncTask((c, s) => childRan = true, null), "NeedUnlock", TaskStep.NeedUnlock, 0.5), null);
            task.StepChanged += (s, e) => e.Cancel = true;

            Assert.False(task.Start(true));
            Assert.False(childRan);
            Assert.True(task.IsCancelled);
        }

        [Fact]
        public void WorkThatThrowsFailsWithTheExceptionMessage()
        {
            var task = new AsyncTask((t, state) => { throw new InvalidOperationException("no device"); }, null);

            Assert.False(task.Start(true));
            Assert.Equal(SyncResult.Failed, task.SyncResult);
            Assert.Equal("no device", task.ErrorText);
        }

        [Fact]
        public void BatchFailsWhenOneTaskFailsButStillRunsTheLaterOnes()
        {
            bool lastRan = false;
            var batch = new MultiAsyncTask(null, null);
            batch.Add(new AsyncTask((t, s) => false, null));
            batch.Add(new AsyncTask((t, s) => { lastRan = true; return true; }, null));

            Assert.False(batch.Start(true));
            Assert.True(lastRan);
        }
    }
}
