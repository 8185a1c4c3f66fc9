using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Connection;

namespace Tests.Part011
{
    public class DeviceConnectionTests
    {
        // A connection whose whole connect is the test's work.
        private class TestConnection : VirtualDeviceConnection
        {
            public Func<IAsyncTaskExecution, bool> Work;

            public TestConnection()
                : base(new DeviceBaseInfo("usb-1", "PSN-1", string.Empty, "Maker", string.Empty, "Model", MobilePlatformID.Backup, string.Empty, string.Empty, false), DeviceConnectionMode.Backup)
            {
            }

            public override DeviceConnectPrepareStatus ConnectPrepareCheck()
            {
                return DeviceConnectPrepareStatus.Able;
            }

            protected override bool DoConnect(IAsyncTaskExecution parentTask, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options)
            {
                return Work(parentTask);
            }

            public void RaiseConnected()
            {
                OnConnected(EventArgs.Empty);
            }
        }

        // A device info that notes how its last release was asked for.
        private class ReleasedInfo : DeviceBaseInfo
        {
            public static bool? Disposing;

            public ReleasedInfo()
                : base("usb-2", "PSN-2", string.Empty, "Maker", string.Empty, "Model", MobilePlatformID.Backup, string.Empty, string.Empty, false)
            {
            }

            protected override void Dispose(bool disposing)
            {
                Disposing = disposing;
            }
        }

        private static IAsyncTask Connect(TestConnection connection, SyncCompletedHandler completed = null)
        {
            return connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, completed, null);
        }

        [Fact]
        public void ConnectRunsTheWorkReportsItsStepsAndEnds()
        {
            TestConnection connection = new TestConnection();
            connection.Work = task =>
            {
                task.OnStepChanging("Finished", ConnectionStep.DevicePrepared);
                connection.Status = DeviceConnectionStatus.Connected;
                return true;
            };
            List<ConnectionStep> steps = new List<ConnectionStep>();
            connection.ConnectStepChanged += (sender, e) => steps.Add(e.Step);
            bool? success = null;

            IAsyncTask task = Connect(connection, (sender, e) => success = e.Result == SyncResult.Success);

            Assert.True(task.WaitDone(5000));
            SpinWait.SpinUntil(() => success.HasValue && steps.Count == 2, 5000);
            Assert.True(success);
            Assert.True(connection.IsOnline);
            // The work's step, then the end of the connect (-1).
            Assert.Equal(new[] { (int)ConnectionStep.DevicePrepared, -1 }, steps.ConvertAll(step => (int)step));
        }

        [Fact]
        public void ADeviceInfoNeverDisposedIsFinalizedWithoutReleasingManagedObjects()
        {
            Thread thread = new Thread(() => new ReleasedInfo());
            thread.Start();
            thread.Join();

            Assert.True(SpinWait.SpinUntil(() =>
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return ReleasedInfo.Disposing.HasValue;
            }, 5000));
            Assert.False(ReleasedInfo.Disposing);
        }

        [Fact]
        public void DeviceInfosWithoutAnIdCountAsOneInAHashSet()
        {
            HashSet<DeviceBaseInfo> infos = new HashSet<DeviceBaseInfo>();
            for (int i = 0; i < 2; i++)
            {
                infos.Add(new DeviceBaseInfo(string.Empty, "PSN", string.Empty, "Maker", string.Empty, "Model", MobilePlatformID.Backup, string.Empty, string.Empty, false));
            }

            Assert.Single(infos);
        }

        [Fact]
        public void ConnectAskedAgainWhileRunningGivesTheSameTaskAndAnEndedOneANewTask()
        {
            ManualResetEvent release = new ManualResetEvent(false);
            TestConnection connection = new TestConnection();
            connection.Work = task => release.WaitOne(5000);

            IAsyncTask first = Connect(connection);
            Assert.Same(first, Connect(connection));

            release.Set();
            Assert.True(first.WaitDone(5000));
            SpinWait.SpinUntil(() => !ReferenceEquals(first, Connect(connection)), 5000);
            Assert.NotSame(first, Connect(connection));
        }

        [Fact]
        public void ConnectEndingWhileConnectingFallsBackToDisconnected()
        {
            TestConnection connection = new TestConnection();
            connection.Work = task =>
            {
                connection.Status = DeviceConnectionStatus.Connecting;
                return false;
            };

            IAsyncTask task = Connect(connection);

            Assert.False(task.WaitDone(5000));
            Assert.True(SpinWait.SpinUntil(() => connection.Status == DeviceConnectionStatus.Disconnected, 5000));
        }

        [Fact]
        public void StepHandlerThatCancelsStopsTheConnect()
        {
            TestConnection connection = new TestConnection();
            bool reachedAfterStep = false;
            connection.Work = task =>
            {
                if (!task.OnStepChanging("Auth", ConnectionStep.ReadyGetAuthenticationRequest))
                {
                    return false;
                }
                reachedAfterStep = true;
                return true;
            };
            connection.ConnectStepChanged += (sender, e) => e.Cancel = e.Step == ConnectionStep.ReadyGetAuthenticationRequest;

            IAsyncTask task = Connect(connection);

            Assert.False(task.WaitDone(5000));
            Assert.False(reachedAfterStep);
            Assert.True(((BaseAsyncTask)task).IsCancelled);
        }

        [Fact]
        public void ConnectedHeldWhilePreventingIsRaisedOnceAtTheEnd()
        {
            TestConnection connection = new TestConnection();
            int connected = 0;
            connection.Connected += (sender, e) => connected++;
            connection.Work = task =>
            {
                connection.Status = DeviceConnectionStatus.Connected;
                connection.RaiseConnected();
                return true;
            };

            connection.BeginPreventEvents(PreventingEvents.Connected);
            connection.BeginPreventEvents(PreventingEvents.Connected);
            Assert.True(Connect(connection).WaitDone(5000));
            Assert.Equal(0, connected);

            Assert.False(connection.EndPreventEvents());
            Assert.Equal(0, connected);
            Assert.True(connection.EndPreventEvents());
            Assert.Equal(1, connected);
        }
    }
}
