using System.Collections.Generic;
using Xunit;
using ZALRELIN.Device;

namespace Tests.Part003
{
    public class AsyncTaskTests
    {
        [Fact]
        public void StepsReportProgressInShareOfStepCountAndEndAtHundred()
        {
            var seen = new List<int>();
            var task = new AsyncTask((t, state) =>
            {
                t.StepCount = 3;
                t.IncStep();
                t.ReportStepProgress(50);
                return true;
            }, null);
            task.ProgressChanged += (s, e) => seen.Add(e.ProgressPercentage);

            Assert.True(task.Start(true));
            Assert.True(task.IsSuccessCompleted);
            Assert.Equal(new[] { 0, 33, 50, 100 }, seen);
        }

        class CommandTask : BaseAsyncTask
        {
            public CommandTask(SyncCompletedHandler completed) : base(completed, null) { }

            public void Run(SyncResult result)
            {
                Reset();
                SyncResult = result;
                FireCompleted();
            }
        }

        [Fact]
        public void ACommandTaskResetForAnotherRunCompletesAgainWithThatRunsResult()
        {
            var seen = new List<SyncResult>();
            var task = new CommandTask((s, e) => seen.Add(e.Result));

            task.Run(SyncResult.Failed);
            task.Run(SyncResult.Success);
            Assert.Equal(new List<SyncResult> { SyncResult.Failed, SyncResult.Success }, seen);
        }

        [Fact]
        public void ACancelledTaskStaysCancelledWhenItsWorkLaterReportsSuccess()
        {
            var task = new BaseAsyncTask(null, null);
            task.Cancel();

            task.FireCompleted(true);
            Assert.Equal(SyncResult.Cancelled, task.SyncResult);
        }

        [Fact]
        public void ATaskNotToStartOnItsOwnRunsOnlyWhenItsOwnerStartsIt()
        {
            int runs = 0;
            var task = new AsyncTask((t, state) => { runs++; return true; }, null) { AutoStart = false };

            Assert.True(((IAsyncTaskControl)task).Start());
            Assert.False(task.IsStarted);
            Assert.True(task.Start(true));
            Assert.Equal(1, runs);
        }
    }
}
