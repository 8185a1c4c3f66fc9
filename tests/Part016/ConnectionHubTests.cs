using System;
using System.Collections.Generic;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.Management;

namespace Tests.Part016
{
    // The hub is static: its tests run one after another in this class, and with part 008's adb
    // tests, as the hub's wireless scan runs adb too.
    [Collection("adb")]
    public class ConnectionHubTests
    {
        private class TestConnection : VirtualDeviceConnection
        {
            public TestConnection(string id, DeviceConnectionMode mode)
                : base(new DeviceBaseInfo(id, "PSN-" + id, string.Empty, "Maker", string.Empty, "Model", MobilePlatformID.Symbian, string.Empty, string.Empty, false), mode)
            {
            }

            public override DeviceConnectPrepareStatus ConnectPrepareCheck()
            {
                return DeviceConnectPrepareStatus.Able;
            }

            protected override bool DoConnect(IAsyncTaskExecution parentTask, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options)
            {
                return true;
            }
        }

        // A device a wireless scan finds.
        private class Found : IWirelessConnectionInfo
        {
            public TestConnection Connection = new TestConnection("wifi-1", DeviceConnectionMode.WiFi);

            public MobilePlatformID OSPlatform
            {
                get { return MobilePlatformID.Symbian; }
            }

            public bool IsEqual(IDeviceConnection connection)
            {
                return connection == Connection;
            }

            public IDeviceConnection CreateConnection()
            {
                return Connection;
            }
        }

        [Fact]
        public void AConnectionAScanFindsIsInsertedAndRemovedOnceTheScanNoLongerFindsIt()
        {
            Found found = new Found();
            List<IWirelessConnectionInfo> nearby = new List<IWirelessConnectionInfo> { found };
            WirelessConnectionScanHandler scan = (task, list) => list.AddRange(nearby);
            IDeviceConnection inserted = null, removed = null;
            DeviceConnectionChangedEventHandler onInserted = c => inserted = c;
            DeviceConnectionChangedEventHandler onRemoved = c => removed = c;
            ConnectionFilter.WirelessConnectionScan += scan;
            ConnectionHub.ConnectionInserted += onInserted;
            ConnectionHub.ConnectionRemoved += onRemoved;
            try
            {
                Assert.True(ConnectionHub.WirelessScan(null, null).WaitDone(5000));
                Assert.Same(found.Connection, inserted);
                Assert.Contains(found.Connection, ConnectionHub.Devices.ToArray());

                nearby.Clear();
                Assert.True(ConnectionHub.WirelessScan(null, null).WaitDone(5000));
                Assert.Same(found.Connection, removed);
                Assert.DoesNotContain(found.Connection, ConnectionHub.Devices.ToArray());
                Assert.True(found.Connection.IsLosted);
            }
            finally
            {
                ConnectionFilter.WirelessConnectionScan -= scan;
                ConnectionHub.ConnectionInserted -= onInserted;
                ConnectionHub.ConnectionRemoved -= onRemoved;
            }
        }

        // The USB devices are those the program's USB watcher reported: with none, a scan ends
        // and adds no USB connection (off macOS it asks no IOKit watcher).
        [Fact]
        public void AUSBScanOffMacOSEndsWithoutUSBConnections()
        {
            IAsyncTask scan = ConnectionHub.Scan(null, null);
            scan.WaitDone(5000);
            Assert.True(scan.IsCompleted);
            Assert.DoesNotContain(ConnectionHub.Devices.ToArray(), c => c.Mode == DeviceConnectionMode.USB);
        }

        // Closing all ends the hub for good, so it runs in an application domain of its own.
        [Fact]
        public void CloseAllDisposesEveryConnectionAndLaterScansAddNone()
        {
            AppDomain domain = AppDomain.CreateDomain("hub", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(CloseAll);
                Assert.Equal("disposed wifi-1, closed, 0 left", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void CloseAll()
        {
            Found found = new Found();
            string log = string.Empty;
            ConnectionFilter.WirelessConnectionScan += (task, list) => list.Add(found);
            ConnectionHub.ConnectionDisposed += c => log += "disposed " + c.DeviceInfo.Id + ", ";
            ConnectionHub.WirelessScan(null, null).WaitDone(5000);
            ConnectionHub.CloseAllConnection(false);
            ConnectionHub.WirelessScan(null, null).WaitDone(5000);
            AppDomain.CurrentDomain.SetData("result", log + (ConnectionHub.IsClosedAll ? "closed, " : string.Empty) + ConnectionHub.Devices.Count + " left");
        }

        [Fact]
        public void TheListFindsAConnectionByIdInAnyCaseAndByItsMode()
        {
            DeviceConnectionList list = new DeviceConnectionList(false);
            TestConnection wifi = new TestConnection("Phone-1", DeviceConnectionMode.WiFi);
            list.Add(wifi);

            Assert.Same(wifi, list.Find("PHONE-1", DeviceConnectionMode.WiFi));
            Assert.Null(list.Find("phone-1", DeviceConnectionMode.USB));
            Assert.True(list.Contains("phone-1", DeviceConnectionMode.WiFi));
            Assert.True(list.Remove(wifi));
            Assert.False(list.Contains("phone-1", DeviceConnectionMode.WiFi));
        }
    }
}
