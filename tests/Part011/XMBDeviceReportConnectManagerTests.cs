using System;
using System.Collections.Generic;
using System.IO;
using BaseConnection;
using Xunit;

namespace Tests.Part011
{
    // Its finalizer saves the file again, so the folder is left in place for it.
    public class XMBDeviceReportConnectManagerTests
    {
        [Fact]
        public void ADevicesSecondFailedConnectIsReportedFromANewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "part011-" + Guid.NewGuid().ToString("N"), "DiagReport");
            XMBDeviceReportConnectManager manager = XMBDeviceReportConnectManager.CreateOrGetInstance(dir, new Version(1, 2, 3, 4));
            List<XMBDeviceReprortInfoEventArgs> reports = new List<XMBDeviceReprortInfoEventArgs>();
            manager.LocalConnectEvent += (sender, e) => reports.Add(e);

            manager.BeginConnectDevice("PSN-1", "Android");
            Assert.False(manager.EndConnectDevice(false, "PSN-1", TimeSpan.Zero));
            Assert.Empty(reports);

            Assert.True(manager.EndConnectDevice(false, "PSN-1", TimeSpan.Zero));
            XMBDeviceReprortInfoEventArgs report = Assert.Single(reports);
            Assert.False(report.Success);
            Assert.Equal(2, report.Info.TotalConnectCount);
            Assert.Equal(2, report.Info.TryFailCount);
        }
    }
}
