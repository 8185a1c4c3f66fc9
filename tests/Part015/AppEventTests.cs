using A;
using Xunit;
using ZALRELIN.Device;

namespace Tests.Part015
{
    public class AppEventTests
    {
        [Fact]
        public void Uninstall_status_reports_anything_but_success_as_failed()
        {
            Assert.Equal(SyncResult.Success, new AppEventArgs(null, SyncResult.Success).Status);
            Assert.Equal(SyncResult.Failed, new AppEventArgs(null, SyncResult.Failed).Status);
            Assert.Equal(SyncResult.Failed, new AppEventArgs(null, SyncResult.Cancelled).Status);
            Assert.Equal(SyncResult.Failed, new AppEventArgs(null, SyncResult.Unknown).Status);
        }
    }
}
