using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Configuration;
using ZALRELIN.Device.BlackBerry.Archive;
using ZALRELIN.Device.BlackBerryBackupDevice.Archive;

namespace Tests.Part014
{
    /// <summary>
    /// A BlackBerry 7 desktop backup as the reader takes it off Windows: a zip holding the summary
    /// BlackBerry_Backup.xml and Databases/Databases.ipd (the IPD header, the database names, then
    /// records of length-type-value fields).
    /// </summary>
    static class Bbb
    {
        public static byte[] Field(byte type, byte[] data)
        {
            var b = new List<byte>(BitConverter.GetBytes((short)data.Length)) { type };
            b.AddRange(data);
            return b.ToArray();
        }

        public static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }

        static byte[] Record(short database, params byte[][] fields)
        {
            var body = new List<byte> { 0 };                     // version, handle, unique id
            body.AddRange(BitConverter.GetBytes((short)1));
            body.AddRange(BitConverter.GetBytes(7));
            foreach (var f in fields)
                body.AddRange(f);
            var r = new List<byte>(BitConverter.GetBytes(database));
            r.AddRange(BitConverter.GetBytes(body.Count));
            r.AddRange(body);
            return r.ToArray();
        }

        /// <summary>The fourth field (type 10) holds the contact's own fields: 32 name, 8 mobile.</summary>
        public static byte[] Contact(short database, string name, string mobile)
        {
            var own = Field(32, Text(name)).Concat(Field(8, Text(mobile))).ToArray();
            return Record(database, Field(1, new byte[1]), Field(2, new byte[1]), Field(3, new byte[1]), Field(10, own));
        }

        /// <summary>A contact with the own fields given.</summary>
        public static byte[] Contact(short database, params byte[][] own)
        {
            return Record(database, Field(1, new byte[1]), Field(2, new byte[1]), Field(3, new byte[1]), Field(10, own.SelectMany(f => f).ToArray()));
        }

        /// <summary>A leading block of flags (byte 0: incoming), then number, session and text.</summary>
        public static byte[] Sms(short database, string number, long session, string text, bool incoming, params byte[][] more)
        {
            var head = new byte[40];
            head[0] = (byte)(incoming ? 1 : 0);
            return Record(database, new[] { Field(0x0b, head), Field(0x02, Text(number)), Field(0x11, BitConverter.GetBytes(session)), Field(0x04, Text(text)) }.Concat(more).ToArray());
        }

        public static byte[] Call(short database, string number, byte status)
        {
            return Record(database, Field(0x02, new[] { status }), Field(0x03, BitConverter.GetBytes(30)), Field(0x0c, Text(number)));
        }

        public static string Write(string dir, bool encrypted, string[] databases, params byte[][] records)
        {
            var ipd = new List<byte>(Encoding.ASCII.GetBytes("Inter@ctive Pager Backup/Restore File\n")) { 2, 0, (byte)databases.Length, 0 };
            foreach (var d in databases)
            {
                ipd.AddRange(BitConverter.GetBytes((short)(d.Length + 1)));
                ipd.AddRange(Encoding.ASCII.GetBytes(d + "\0"));
            }
            foreach (var r in records)
                ipd.AddRange(r);
            string xml = "<BlackBerry_Backup><Version>3.0</Version><Databases>"
                + string.Concat(databases.Select(d => "<Database count=\"1\">" + d + "</Database>")) + "</Databases>"
                + (encrypted ? "<Encryption><Salt>5a17</Salt></Encryption>" : "") + "</BlackBerry_Backup>";
            string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".bbb");
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (var e in new Dictionary<string, byte[]> { { "BlackBerry_Backup.xml", Text(xml) }, { "Databases/Databases.ipd", ipd.ToArray() } })
                {
                    zip.PutNextEntry(new ZipEntry(e.Key));
                    zip.Write(e.Value, 0, e.Value.Length);
                    zip.CloseEntry();
                }
            }
            return path;
        }
    }

    public class BlackBerry7BackupTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "part014-" + Guid.NewGuid().ToString("N"));
        static readonly string[] Databases = { "Address Book - All", "SMS Messages", "Phone Call Logs" };

        public BlackBerry7BackupTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        static void Load(object list)
        {
            Assert.True(((IMobileReadSync)list).Load(null, null).WaitDone());
        }

        [Fact]
        public void ContactsMessagesAndCallsAreReadFromABackup()
        {
            var file = new BackupFileInfo(Bbb.Write(dir, false, Databases,
                Bbb.Contact(0, "Ann", "555"),
                Bbb.Sms(1, "555", 7, "hi", true), Bbb.Sms(1, "555", 7, "yes", false), Bbb.Sms(1, "777", 9, "later", true),
                Bbb.Call(2, "555", 1)));
            IMobileDevice device = file.Device;
            Assert.False(file.IsEncryption);
            Assert.True(device.Connect());
            Assert.True(device.IsOnline);
            Assert.Equal(Path.GetFileNameWithoutExtension(file.FilePath), device.DeviceInfo.DisplayName);

            IContactList contacts = device.ContactManager.Contacts;
            Load(contacts);
            Assert.Equal("Ann", contacts.Single().GivenName);
            Assert.NotNull(contacts.FindByNumber("555"));

            // The two messages of session 7 make one thread, the message of session 9 another.
            ISmsThreadList threads = device.SmsManager.Threads;
            Assert.True(threads.Load(null, null).WaitDone());
            Assert.Equal(new[] { 2, 1 }, threads.Select(t => t.Items.Count).ToArray());
            Assert.Equal(2, threads.Select(t => t.Id).Distinct().Count());
            Assert.Equal("777", threads.Last().Numbers.Single());

            ICallItemList calls = device.CallManager.CallLog;
            Load(calls);
            Assert.Equal(CallType.Outgoing, calls.Single().CallType);
        }

        /// <summary>The contact manager of a backup whose one contact is in the group Friends, loaded.</summary>
        private IContactManager LoadedContactsInAGroup()
        {
            var file = new BackupFileInfo(Bbb.Write(dir, false, Databases,
                Bbb.Contact(0, Bbb.Field(32, Bbb.Text("Ann")), Bbb.Field(0x3b, Bbb.Text("Friends")))));
            IContactManager manager = file.Device.ContactManager;
            Assert.True(manager.Load(null, null).WaitDone());
            return manager;
        }

        [Fact]
        public void ANewGroupGetsAnIdAboveTheGroupsOfTheLoadedContacts()
        {
            IContactManager manager = LoadedContactsInAGroup();
            IContactGroup added = manager.Groups.Add("New");
            Assert.Same(added, manager.Groups.Find(added.Id));
        }

        [Fact]
        public void LoadingTheContactsAgainKeepsEachGroupOnce()
        {
            IContactManager manager = LoadedContactsInAGroup();
            Assert.True(manager.Load(null, null).WaitDone());
            Assert.Equal("Friends", manager.Groups.Single().Name);
        }

        [Fact]
        public void TheBackupsOfTheFolderTheUserGaveAreListed()
        {
            string backup = Bbb.Write(dir, false, Databases);
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "not a backup");
            string old = BaseConfig.Instance.Backup.BlackBerryBackupPath;
            BaseConfig.Instance.Backup.BlackBerryBackupPath = dir;
            try
            {
                Assert.Equal(new[] { backup }, BBBakcupManager.GetFiles().Select(f => f.FilePath).ToArray());
            }
            finally
            {
                BaseConfig.Instance.Backup.BlackBerryBackupPath = old;
            }
        }

        [Fact]
        public void ANewThreadGetsAnIdAboveTheLoadedThreads()
        {
            var file = new BackupFileInfo(Bbb.Write(dir, false, Databases,
                Bbb.Sms(1, "555", 7, "hi", true), Bbb.Sms(1, "777", 9, "later", true)));
            ISmsThreadList threads = file.Device.SmsManager.Threads;
            Assert.True(threads.Load(null, null).WaitDone());
            ISmsThread added = threads.Add(0, new[] { "999" }, DateTime.Now);
            Assert.Same(added, threads.Find(added.Id));
        }

        [Fact]
        public void ABackupWhoseDeviceWasNeverOpenedIsDeleted()
        {
            string path = Bbb.Write(dir, false, Databases);
            new BackupFileInfo(path).Delete();
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void AnEncryptedBackupIsReportedAndGivesNoData()
        {
            var file = new BackupFileInfo(Bbb.Write(dir, true, Databases, Bbb.Contact(0, "Ann", "555")));
            IContactList contacts = file.Device.ContactManager.Contacts;
            Assert.True(file.IsEncryption);
            Load(contacts);
            Assert.Equal(0, contacts.Count);
        }

        [Fact]
        public void AContactWhoseParseFailsIsLeftOutAndTheOthersLoad()
        {
            // Bob's company (0xa1) is empty, so it lacks the byte that tells its encoding.
            var file = new BackupFileInfo(Bbb.Write(dir, false, Databases,
                Bbb.Contact(0, "Ann", "555"),
                Bbb.Contact(0, Bbb.Field(32, Bbb.Text("Bob")), Bbb.Field(0xa1, new byte[0]), Bbb.Field(8, Bbb.Text("666"))),
                Bbb.Contact(0, "Cid", "777")));
            IContactList contacts = file.Device.ContactManager.Contacts;
            Load(contacts);
            Assert.Equal(new[] { "Ann", "Cid" }, contacts.Select(c => c.GivenName).ToArray());
        }

        [Fact]
        public void CallStatesOfTheCallLogDatabase()
        {
            var file = new BackupFileInfo(Bbb.Write(dir, false, Databases,
                Bbb.Call(2, "1", 0), Bbb.Call(2, "2", 2), Bbb.Call(2, "3", 3)));
            ICallItemList calls = file.Device.CallManager.CallLog;
            Load(calls);
            Assert.Equal(new[] { CallType.Missed, CallType.Outgoing, CallType.Receiver }, calls.Select(c => c.CallType).ToArray());
        }

        [Fact]
        public void AMessageWhoseLastFieldIsEmptyKeepsItsOneNumber()
        {
            var file = new BackupFileInfo(Bbb.Write(dir, false, Databases,
                Bbb.Sms(1, "888", 11, "x", true, Bbb.Field(0x05, new byte[0]))));
            ISmsThreadList threads = file.Device.SmsManager.Threads;
            Assert.True(threads.Load(null, null).WaitDone());
            ISmsThread thread = threads.Single();
            Assert.Equal(new[] { "888" }, thread.Numbers);
            Assert.Equal(1, thread.Items.Count);
        }
    }
}
