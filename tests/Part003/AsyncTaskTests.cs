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
    }
}
