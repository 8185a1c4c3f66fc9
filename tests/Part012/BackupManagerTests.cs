using System.Collections.Generic;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace Tests.Part012
{
    public class BackupManagerTests
    {
        private class Manager : BaseBackupManager
        {
            protected override IAsyncTask GetBackupTask(SyncCompletedHandler completed, object userState)
            {
                return new AsyncTask(completed, userState);
            }
        }

        // Two inner leaves with their own handlers and states are each told, with their own
        // state, when the outer leave's backup ends.
        [Fact]
        public void EveryInnerLeaveIsToldWhenTheBackupEnds()
        {
            var manager = new Manager();
            manager.EnterBackupMode();
            manager.EnterBackupMode();
            manager.EnterBackupMode();
            var told = new List<string>();
            manager.GetBackupTask(true, (sender, e) => told.Add("first:" + e.UserState), "a");
            manager.GetBackupTask(true, (sender, e) => told.Add("second:" + e.UserState), "b");
            Assert.Empty(told);
            var backup = (AsyncTask)manager.GetBackupTask(true, null, null);
            Assert.True(backup.Start(true));
            Assert.Equal(new[] { "first:a", "second:b" }, told.ToArray());
        }
    }
}
