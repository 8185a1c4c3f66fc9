using System;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZALRELIN.Device.BELVORIA;
using ZALRELIN.Serialization;

namespace Tests.Part005
{
    public class BelvoriaHelpersTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part005-" + Guid.NewGuid().ToString("N"));

        public BelvoriaHelpersTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private static void Plist(ZipOutputStream zip, string path, string id)
        {
            NSDictionary info = new NSDictionary();
            info["CFBundleIdentifier"] = id;
            info["CFBundleDisplayName"] = "Notes";
            info["CFBundleVersion"] = "2.1";
            zip.PutNextEntry(new ZipEntry(path));
            byte[] plist = info.GetBytes(NSPropertyListFormat.Binary);
            zip.Write(plist, 0, plist.Length);
        }

        private static MemoryStream Ipa(bool withArtwork, bool withNested = false)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipOutputStream zip = new ZipOutputStream(ms) { IsStreamOwner = false })
            {
                if (withNested)
                    Plist(zip, "Payload/Notes.app/Frameworks/Kit.framework/Info.plist", "com.example.kit");
                Plist(zip, "Payload/Notes.app/Info.plist", "com.example.notes");
                if (withNested)
                    Plist(zip, "Payload/Notes.app/PlugIns/Share.appex/Info.plist", "com.example.notes.share");
                if (withArtwork)
                {
                    zip.PutNextEntry(new ZipEntry("iTunesArtwork"));
                    zip.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, 0, 4);
                }
            }
            ms.Position = 0;
            return ms;
        }

        [Fact]
        public void IpaPackageGivesItsBundleInfoAndArtworkAndNeedsBoth()
        {
            using (IpaDecoder decoder = new IpaDecoder(Ipa(true)))
            {
                Assert.True(decoder.Decode());
                Assert.Equal("com.example.notes", decoder.PackageName);
                Assert.Equal("Notes", decoder.AppName);
                Assert.Equal("2.1", decoder.VersionName);
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, decoder.DefaultAppIcon);
            }
            using (IpaDecoder decoder = new IpaDecoder(Ipa(false)))
            {
                Assert.False(decoder.Decode());
            }
        }

        [Fact]
        public void IpaPackageNamesItsOwnAppNotANestedFrameworkOrPlugin()
        {
            using (IpaDecoder decoder = new IpaDecoder(Ipa(true, true)))
            {
                Assert.True(decoder.Decode());
                Assert.Equal("com.example.notes", decoder.PackageName);
            }
        }

        [Fact]
        public void SqliteHelpersTellDatabasesTablesAndRecords()
        {
            string db = Path.Combine(dir, "sms.db");
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + db + ";Version=3;"))
            {
                conn.Open();
                new SQLiteCommand("create table message (text text); insert into message values ('hi')", conn).ExecuteNonQuery();
                Assert.True(SQLiteHelper.ExsitTable(conn, "message"));
                Assert.False(SQLiteHelper.ExsitTable(conn, "handle"));
            }
            string text = Path.Combine(dir, "notes.txt");
            File.WriteAllText(text, "SQLite is not here");
            Assert.True(SQLiteHelper.IsSqliteFile(db));
            Assert.False(SQLiteHelper.IsSqliteFile(text));
            Assert.True(SQLiteHelper.ExsitRecodeinTable(db, "select count(*) from message"));
            Assert.False(SQLiteHelper.ExsitRecodeinTable(db, "select count(*) from message where text = 'bye'"));
        }

        [Fact]
        public void ContactSortSectionIsTheInitialLetterElse26()
        {
            SQLiteFunction.RegisterFunction(typeof(iPhoneSortSection));
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=:memory:"))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("select iPhoneSortSection('apple'), iPhoneSortSection('Zoe'), iPhoneSortSection('1st'), iPhoneSortSection(null)", conn);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(new long[] { 0, 25, 26, 26 }, new[] { reader.GetInt64(0), reader.GetInt64(1), reader.GetInt64(2), reader.GetInt64(3) });
                }
            }
        }

        [Fact]
        public void GzipFileUnpacksIntoANewFolder()
        {
            string gz = Path.Combine(dir, "data.gz");
            using (GZipStream gzip = new GZipStream(File.Create(gz), CompressionMode.Compress))
            {
                byte[] data = Encoding.UTF8.GetBytes("backup manifest");
                gzip.Write(data, 0, data.Length);
            }
            string target = Path.Combine(dir, "out", "Manifest.db");
            Assert.True(GZipHelper.UnZipFile(gz, target, null));
            Assert.Equal("backup manifest", File.ReadAllText(target));
        }

        private class Count : ICommand
        {
            public int Runs;
            public void Execute() { Runs++; }
        }

        private class Fails : ICommand
        {
            public void Execute() { throw new InvalidOperationException("device gone"); }
        }

        [Fact]
        public void SynchronizerGoesOnWithTheNextCommandsAfterOneThrows()
        {
            using (Synchronizer sync = new Synchronizer(ApartmentState.MTA, true, null))
            {
                Count run = new Count();
                sync.BeginInvoke(new Fails());
                sync.BeginInvoke(run);
                object value = sync.Invoke(new Func<int, int>(x => x * 2), new object[] { 21 });
                Assert.Equal(42, value);
                Assert.Equal(1, run.Runs);
            }
        }

        [Fact]
        public void SynchronizerRunsCommandsInTurnAndSkipsCancelledOnes()
        {
            using (Synchronizer sync = new Synchronizer(ApartmentState.MTA, true, null))
            {
                Count skipped = new Count(), run = new Count();
                sync.TaskExecuting += (s, e) => e.Cancel = e.Commmad == skipped;
                sync.BeginInvoke(skipped);
                sync.BeginInvoke(run);
                object value = sync.Invoke(new Func<int, int>(x => x * 2), new object[] { 21 });
                Assert.Equal(42, value);
                Assert.Equal(0, skipped.Runs);
                Assert.Equal(1, run.Runs);
            }
        }
    }
}
