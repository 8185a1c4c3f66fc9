using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZALRELIN.Common.DataCollect.DriverConnect;

namespace Tests.Part011
{
    // ConnectDuplicateReport keeps its settings in statics, so its tests run one after another.
    [Collection("Part011.ConnectDuplicateReport")]
    // Its finalizer saves the file again, so the folders are left in place for it.
    public class ConnectDuplicateReportTests
    {
        private static readonly TimeSpan Hour = TimeSpan.FromHours(1);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part011-" + Guid.NewGuid().ToString("N"));
        private readonly List<DuplicateCommitEventArgs> commits = new List<DuplicateCommitEventArgs>();

        public ConnectDuplicateReportTests() { Directory.CreateDirectory(dir); }

        private ConnectDuplicateReport Create()
        {
            ConnectDuplicateReport report = ConnectDuplicateReport.CreateConfig(dir, new Version(1, 2, 3));
            report.DuplicateCommitHandler += (sender, e) => commits.Add(e);
            return report;
        }

        [Fact]
        public void FirstOutcomeOfADeviceIsReportedAtProgramEnd()
        {
            ConnectDuplicateReport report = Create();

            Assert.False(report.CheckCommitCollectIf(false, "PSN-1", Hour));
            Assert.Empty(commits);

            Assert.True(report.UpdateOnProgramEnd());
            DuplicateCommitEventArgs commit = Assert.Single(commits);
            Assert.False(commit.Success);
            Assert.Equal("PSN-1", commit.Info.PSN);
            Assert.Equal(1, commit.Info.TotalConnectCount);
            Assert.Equal(1, commit.Info.TryFailCount);
        }

        [Fact]
        public void RepeatsInsideTheIntervalAreCountedNotReported()
        {
            ConnectDuplicateReport report = Create();
            report.CheckCommitCollectIf(false, "PSN-2", Hour);

            Assert.False(report.CheckCommitCollectIf(false, "PSN-2", Hour));
            Assert.Empty(commits);

            Assert.True(report.CheckCommitCollectIf(false, "PSN-2", TimeSpan.Zero));
            DuplicateCommitEventArgs commit = Assert.Single(commits);
            Assert.Equal(3, commit.Info.TryFailCount);
            Assert.Equal(3, commit.Info.TotalConnectCount);
            Assert.False(report.UpdateOnProgramEnd());
        }

        [Fact]
        public void AReportedSuccessClearsTheFailCount()
        {
            ConnectDuplicateReport report = Create();
            report.CheckCommitCollectIf(false, "PSN-3", Hour);
            report.CheckCommitCollectIf(true, "PSN-3", TimeSpan.Zero);

            Assert.True(report.CheckCommitCollectIf(true, "PSN-3", TimeSpan.Zero));
            Assert.Equal(1, Assert.Single(commits).Info.TryFailCount);

            Assert.True(report.UpdateOnProgramEnd());
            Assert.False(commits[1].Success);
            Assert.Equal(0, commits[1].Info.TryFailCount);
        }

        [Fact]
        public void AnUnreadableFileIsStartedAgain()
        {
            File.WriteAllText(Path.Combine(dir, ConnectDuplicateReport.ConfigFileName), "not xml");
            ConnectDuplicateReport report = Create();

            Assert.False(report.CheckCommitCollectIf(false, "PSN-4", Hour));
            Assert.Contains("PSN-4", File.ReadAllText(report.FilePath));
        }

        [Fact]
        public void AFourPartVersionInANewFolderLetsTheNextOutcomeBeReported()
        {
            ConnectDuplicateReport report = ConnectDuplicateReport.CreateConfig(Path.Combine(dir, "MobileGo"), new Version(1, 2, 3, 4));
            report.DuplicateCommitHandler += (sender, e) => commits.Add(e);
            report.CheckCommitCollectIf(false, "PSN-5", Hour);

            Assert.True(report.CheckCommitCollectIf(false, "PSN-5", TimeSpan.Zero));
            Assert.Equal(2, Assert.Single(commits).Info.TryFailCount);
        }

        [Fact]
        public void AnOutcomeWithoutADeviceIsIgnored()
        {
            ConnectDuplicateReport report = Create();

            Assert.False(report.CheckCommitCollectIf(false, string.Empty, TimeSpan.Zero));
            Assert.False(report.UpdateOnProgramEnd());
        }
    }
}
