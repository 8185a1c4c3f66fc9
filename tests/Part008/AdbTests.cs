using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Connection;

namespace Tests.Part008
{
    /// <summary>
    /// adb replaced by a script that prints what the test gives it for each command.
    /// </summary>
    [Collection("adb")]
    public class AdbTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part008-" + Guid.NewGuid().ToString("N"));
        private readonly string oldPath = ZalrelinConfig.AppConfig.Drivers.ADBPath;
        private readonly bool hadConfig = File.Exists(ZalrelinConfig.AppConfig.FileName);

        public AdbTests()
        {
            Directory.CreateDirectory(dir);
            string adb = Path.Combine(dir, "adb");
            File.WriteAllText(adb, "#!/bin/sh\n[ \"$1\" = -s ] && shift 2\nf=\"" + dir + "/$(echo \"$*\" | tr ' ' _)\"\n[ -f \"$f\" ] && cat \"$f\"\nexit 0\n");
            Process.Start("chmod", "+x " + adb).WaitForExit();
            ZalrelinConfig.AppConfig.WriteValue("Drivers", "ADBPath", adb);
        }

        public void Dispose()
        {
            ZalrelinConfig.AppConfig.WriteValue("Drivers", "ADBPath", oldPath);
            if (!hadConfig)
            {
                File.Delete(ZalrelinConfig.AppConfig.FileName);
            }
            Directory.Delete(dir, true);
        }

        private void Reply(string command, string output)
        {
            File.WriteAllText(Path.Combine(dir, command.Replace(' ', '_')), output);
        }

        [Fact]
        public void DevicesAreListedWithTheirStates()
        {
            Reply("devices", "List of devices attached\nA1\tdevice\nB2\toffline\nC3\tunauthorized\n\n");
            Assert.Equal(new[] { "A1", "B2", "C3" }, AdbHelper.GetAdbDevices());
            Assert.Equal("offline", AdbHelper.GetDeviceState(null, "b2"));
            Assert.Equal(string.Empty, AdbHelper.GetDeviceState(null, "Z9"));
        }

        [Fact]
        public void OfflineAndUnauthorizedRepliesThrow()
        {
            Reply("shell getprop ro.product.model", "error: device offline\n");
            Assert.Throws<AdbDeviceOfflineException>(() => AdbHelper.Execute(null, "shell getprop ro.product.model", "A1"));
            Reply("shell pm clear org.demo", "error: device unauthorized\n");
            Assert.Throws<DeviceNeedAuthException>(() => { string s; AdbHelper.ClearAppData(null, "org.demo", "A1", out s); });
            Reply("forward tcp:7767 tcp:7767", "error: cannot bind\n");
            Assert.False(AdbHelper.Forward(null, 7767, "A1"));
        }

        // A phone still waiting for its user to allow this computer answers "device offline auth",
        // and so does the auth retry: the retry is asked for once and the caller is told the phone
        // needs authorizing (the retry's own reply must not start another retry).
        [Fact]
        public void APhoneWaitingForAuthGetsOneAuthRetry()
        {
            string calls = Path.Combine(dir, "calls");
            File.WriteAllText(Path.Combine(dir, "adb"), "#!/bin/sh\n[ \"$1\" = -s ] && shift 2\necho \"$*\" >> \"" + calls + "\"\n"
                + "[ $(grep -c . \"" + calls + "\") -le 3 ] && echo 'error: device offline auth'\nexit 0\n");
            Assert.Throws<DeviceNeedAuthException>(() => AdbHelper.Execute(null, "shell getprop ro.product.model", "A1"));
            Assert.Equal(new[] { "shell getprop ro.product.model", "retry-auth" }, File.ReadAllLines(calls));
        }

        [Fact]
        public void UninstallFailureCodeIsReadFromTheReply()
        {
            Reply("shell pm uninstall org.demo", "Failure [DELETE_FAILED_INTERNAL_ERROR]\n");
            AppUninstallTask task = new AppUninstallTask(null, "org.demo", "A1", false, null, null);
            task.Start();
            task.WaitDone(10000);
            Assert.True(task.IsCompleted);
            Assert.False(task.IsSuccess);
            Assert.Equal("delete failed internal error", task.ErrorText);
            Assert.Equal((int)AndroidAppUninstallErrorCode.Unknown, task.ErrorCode);

            Reply("shell pm uninstall org.demo", "Success\n");
            task = new AppUninstallTask(null, "org.demo", "A1", false, null, null);
            task.Start();
            Assert.True(task.WaitDone(10000));
        }

        // A phone that asks its user to allow this computer ends the connect in Auth; the wait
        // that follows lasts until adb lists it as a device, and a connect then succeeds.
        [Fact]
        public void AUSBPhoneConnectsOnceAdbListsItAsADevice()
        {
            // The info's constructors read the USB node through macOS's IOKit: made without them.
            USBDeviceBaseInfo info = (USBDeviceBaseInfo)FormatterServices.GetUninitializedObject(typeof(USBDeviceBaseInfo));
            info.PSN = "SER1";
            USBADBConnection connection = new USBADBConnection(info);
            Reply("devices", "List of devices attached\nSER1\tunauthorized\n");
            Assert.False(connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(10000));
            Assert.Equal(DeviceConnectionStatus.Auth, connection.Status);

            IAsyncTask wait = connection.WaitReady(WaitReadyState.Tip, ConnectionOptions.None, null, null);
            Assert.False(wait.WaitDone(1500));
            Reply("devices", "List of devices attached\nSER1\tdevice\n");
            Assert.True(wait.WaitDone(10000));
            Assert.True(connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(10000));
        }

        [Fact]
        public void TheWirelessScanFindsPhonesAdbListsByAddressAndAddsOneAdbConnects()
        {
            Reply("devices", "List of devices attached\n192.168.0.7:5555\tdevice\nSER1\tdevice\n");
            List<IWirelessConnectionInfo> found = new List<IWirelessConnectionInfo>();
            WirelessADBConnectionScan.Scan(null, found);
            Assert.Equal("192.168.0.7:5555", Assert.Single(found).CreateConnection().DeviceInfo.Id);

            Reply("connect 192.168.0.8", "connected to 192.168.0.8:5555\n");
            IAsyncTaskControl add = WirelessADBConnectionScan.AddConnection(MobilePlatformID.Android, "192.168.0.8", null, null, null);
            Assert.True(add.Start());
            Assert.Equal("192.168.0.8:5555", ((IWirelessConnectionInfo)add.WaitResultValue()).CreateConnection().DeviceInfo.Id);
            Reply("connect 192.168.0.9", "failed to connect to 192.168.0.9:5555\n");
            add = WirelessADBConnectionScan.AddConnection(MobilePlatformID.Android, "192.168.0.9", null, null, null);
            add.Start();
            Assert.Null(add.WaitResultValue());
        }
    }
}
