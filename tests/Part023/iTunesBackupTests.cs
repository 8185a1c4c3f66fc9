using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using Xunit;
using ZALRELIN.Common.Data;
using ZALRELIN.Device;
using ZALRELIN.Device.iTunesBackupDevice;
using ZALRELIN.Device.iTunesBackupDevice.Serialization;
using ZALRELIN.Device.iTunesBackupDevice.SmartPhone;
using ZALRELIN.Serialization;

namespace Tests.Part023
{
    /// <summary>
    /// A small backup folder built by each test: Manifest.mbdb, the plists, and the message and
    /// address book databases under the names a backup gives them.
    /// </summary>
    public class iTunesBackupTests : IDisposable
    {
        private const string SmsKey = "3d0d7e5fb2ce288813306e4d4636395e047a3d28";
        private const string AddressBookKey = "31bb7ba8914766d4ba40d6dfb6113c8b614be442";
        private const string AddressBookImagesKey = "cd6702cea29fe89cf280a76794405adb17f9a0ee";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part023-" + Guid.NewGuid().ToString("N"));

        public iTunesBackupTests() { Directory.CreateDirectory(dir); }

        /// <summary>For a backup folder of another test's (see WriteBackup).</summary>
        internal iTunesBackupTests(string dir) { this.dir = dir; Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private static void Str(Stream s, string v)
        {
            if (v == null) { s.WriteByte(0xFF); s.WriteByte(0xFF); return; }
            byte[] b = Encoding.UTF8.GetBytes(v);
            s.WriteByte((byte)(b.Length >> 8)); s.WriteByte((byte)b.Length);
            s.Write(b, 0, b.Length);
        }

        /// <summary>
        /// An mbdb file: header, then per file domain, path, link, hash, key and 40 fixed bytes
        /// (the last one the property count); the first file carries one property.
        /// </summary>
        private string WriteManifest(byte[] header, params string[] domainPaths)
        {
            string path = Path.Combine(dir, "Manifest.mbdb");
            using (var s = File.Create(path))
            {
                s.Write(header, 0, header.Length);
                for (int i = 0; i < domainPaths.Length; i += 2)
                {
                    Str(s, domainPaths[i]); Str(s, domainPaths[i + 1]); Str(s, null); Str(s, null); Str(s, null);
                    byte[] fixedPart = new byte[40];
                    fixedPart[39] = (byte)(i == 0 ? 1 : 0);
                    s.Write(fixedPart, 0, 40);
                    if (i == 0) { Str(s, "com.apple.attr"); Str(s, "x"); }
                }
            }
            return path;
        }

        private static readonly byte[] MbdbHeader = { (byte)'m', (byte)'b', (byte)'d', (byte)'b', 5, 0 };

        [Fact]
        public void ManifestListsEachFileUnderItsBackupName()
        {
            string path = WriteManifest(MbdbHeader, "HomeDomain", "Library/SMS/sms.db",
                "HomeDomain", "Library/AddressBook/AddressBook.sqlitedb");
            List<MBFileRecord> records = new Manifest(path).ReadMBFileRecordList();
            Assert.Equal(2, records.Count);
            Assert.Equal("Library/SMS/sms.db", records[0].Path);
            Assert.Equal(SmsKey, records[0].key);
            Assert.Equal(AddressBookKey, records[1].key);
        }

        [Fact]
        public void ManifestOfAnotherFormatIsRefusedAndACutRecordEndsTheList()
        {
            string path = WriteManifest(new byte[] { (byte)'m', (byte)'b', (byte)'d', (byte)'x', 5, 0 }, "HomeDomain", "a");
            Assert.Throws<InvalidDataException>(() => new Manifest(path).ReadMBFileRecordList());

            path = WriteManifest(MbdbHeader, "HomeDomain", "a", "HomeDomain", "b");
            byte[] data = File.ReadAllBytes(path);
            Array.Resize(ref data, data.Length - 10);
            File.WriteAllBytes(path, data);
            List<MBFileRecord> records = new Manifest(path).ReadMBFileRecordList();
            Assert.Single(records);
            Assert.Equal("a", records[0].Path);
        }

        /// <summary>
        /// The message database of iOS 6 and later: one chat with a contact, an incoming read
        /// message (seconds since 2001) and a sent one with a picture.
        /// </summary>
        private string WriteSmsDB()
        {
            string path = Path.Combine(dir, SmsKey);
            using (var db = new SqliteHelper(path))
            {
                db.ExecuteNonQuery(new[] {
                    "create table chat (ROWID integer primary key, chat text, properties blob, service_name text)",
                    "create table handle (ROWID integer primary key, id text, uncanonicalized_id text, service text)",
                    "create table chat_handle_join (chat_id int, handle_id int)",
                    "create table chat_message_join (chat_id int, message_id int)",
                    "create table message (ROWID integer primary key, text text, date int, attributedBody blob, cache_has_attachments int, subject text, account text, service text, error int, is_delivered int, handle_id int, is_finished int, is_from_me int, is_sent int, is_read int)",
                    "create table attachment (ROWID integer primary key, guid text, filename text, mime_type text)",
                    "create table message_attachment_join (message_id int, attachment_id int)",
                    "insert into chat values (1, null, null, 'SMS')",
                    "insert into handle values (1, '+15550102345', '555-010-2345', 'SMS')",
                    "insert into chat_handle_join values (1, 1)",
                    "insert into chat_message_join values (1, 1)",
                    "insert into chat_message_join values (1, 2)",
                    "insert into message values (1, 'Hello', 400000000, null, 0, null, null, 'SMS', 0, 1, 1, 1, 0, 0, 1)",
                    "insert into message values (2, 'See' || char(65532), 400000060, null, 1, null, null, 'SMS', 0, 1, 1, 1, 1, 1, 0)",
                    "insert into attachment values (1, '00000000-0000-0000-0000-000000000001', '~/Library/SMS/Attachments/p.jpg', 'image/jpeg')",
                    "insert into message_attachment_join values (2, 1)",
                });
            }
            return path;
        }

        [Fact]
        public void MessagesOfABackupAreReadByThread()
        {
            var sms = new SMSDB(WriteSmsDB(), new Version(6, 1), new object(), "udid");
            SmsDBThread[] threads = sms.GetThreads();
            Assert.Single(threads);
            Assert.Equal(new[] { "555-010-2345" }, threads[0].numbers);
            Assert.Equal(2, threads[0].messageCount);
            Assert.Equal("See\uFFFC", threads[0].snippet);

            SmsDBItem[] items = sms.GetThreadItems(threads[0].id, null, threads[0].service);
            Assert.Equal(2, items.Length);
            Assert.Equal(SmsDBSendState.InBox, items[0].sendState);
            Assert.True(items[0].read);
            Assert.Equal(new DateTime(2001, 1, 1).AddSeconds(400000000).ToLocalTime(), items[0].time);
            Assert.Equal(SmsDBSendState.Sent, items[1].sendState);
            int count;
            Assert.True(sms.GetCount(out count));
            Assert.Equal(2, count);
        }

        [Fact]
        public void OneThreadIsReadByItsChatRow()
        {
            var sms = new SMSDB(WriteSmsDB(), new Version(6, 1), new object(), "udid");
            SmsDBThread thread = sms.GetThread(1, null, SmsDBServiceType.SMS);
            Assert.NotNull(thread);
            Assert.Equal(2, thread.messageCount);
        }

        [Fact]
        public void OneThreadOfAnOlderLayoutIsReadByItsGroupOrHandle()
        {
            string path = Path.Combine(dir, SmsKey);
            using (var db = new SqliteHelper(path))
            {
                db.ExecuteNonQuery(new[] {
                    "create table msg_group (ROWID integer primary key)",
                    "create table group_member (group_id int, address text)",
                    "create table madrid_chat (chat_identifier text, room_name text, participants blob, properties blob)",
                    "create table message (ROWID integer primary key, text text, date int, flags int, group_id int, madrid_handle text, madrid_roomname text, madrid_flags int)",
                    "insert into msg_group values (1)",
                    "insert into madrid_chat values ('ann@example.com', null, null, null)",
                    "insert into message values (1, 'Hello', 400000000, 2, 1, null, null, 0)",
                    "insert into message values (2, 'Hi', 400000060, 0, 0, 'ann@example.com', null, 12289)",
                });
            }
            var sms = new SMSDB(path, new Version(5, 1), new object(), "udid");
            Assert.Equal(1, sms.GetThread(1, null, SmsDBServiceType.SMS).messageCount);
            SmsDBThread thread = sms.GetThread(-1, "ann@example.com", SmsDBServiceType.IMeassage);
            Assert.Equal("Hi", thread.snippet);
        }

        [Fact]
        public void PicturePlaceholderTakesTheAttachmentFileOfTheBackup()
        {
            var sms = new SMSDB(WriteSmsDB(), new Version(6, 1), new object(), "udid");
            SmsDBItem item = sms.GetThreadItems(1, null, SmsDBServiceType.SMS)[1];
            Assert.Equal(2, item.attachments.Length);
            Assert.Equal(AttachmentDBItemType.Text, item.attachments[0].type);
            Assert.Equal("See", item.attachments[0].value);
            AttachmentDBItem picture = item.attachments[1];
            Assert.Equal(AttachmentDBItemType.GUID, picture.type);
            Assert.Equal("/var/mobile/Library/SMS/Attachments/p.jpg", picture.location);
            Assert.Equal("p.jpg", picture.filename);

            // The picture is the backup file named by the hash of its media domain path.
            Assert.Null(sms.GetAttachmentStream(picture));
            string name = ZALRELIN.Device.iTunesBackupDevice.Utility.IOSUtils.GetFileSHA1("MediaDomain-Library/SMS/Attachments/p.jpg");
            File.WriteAllBytes(Path.Combine(dir, name), new byte[] { 1, 2, 3 });
            using (Stream s = sms.GetAttachmentStream(picture))
            {
                Assert.Equal(3, s.Length);
            }
        }

        [Fact]
        public void AttachmentMadeByHandIsReadFromThePathItIsGiven()
        {
            string file = Path.Combine(dir, "p.jpg");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            var attachment = new ZALRELIN.Device.iTunesBackupDevice.Attachment(null, "p", "p.jpg", null, MediaType.Unknown);
            Assert.Equal(0, attachment.Size);
            attachment.Path = file;
            Assert.Equal(file, attachment.Path);
            Assert.Equal(3, attachment.Size);
        }

        [Fact]
        public void TaskWhoseWorkThrowsCompletesAsFailed()
        {
            SyncCompletedEventArgs done = null;
            var task = new AsyncExecuteTask(null, null, (sender, e) => done = e);
            task.Executing += (sender, e) => { throw new InvalidOperationException("no database"); };
            task.Execute();
            Assert.True(task.IsCompleted);
            Assert.False(task.WaitDone());
            Assert.Equal(SyncResult.Failed, done.Result);
            Assert.Equal("no database", done.ErrorText);
        }

        [Fact]
        public void BackupFileCopyThatFailsToWriteCompletesAsAnError()
        {
            string file = Path.Combine(dir, "p.jpg");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            SyncCompletedEventArgs done = null;
            var task = new ReadStreamFileAsyncTask(file, new MemoryStream(new byte[3], false), (sender, e) => done = e, null, null);
            task.Execute();
            Assert.False(task.WaitDone());
            Assert.Equal(SyncResult.SyncError, done.Result);
            Assert.Equal("Read Stream or Write Error", done.ErrorText);
        }

        [Fact]
        public void AlbumMadeByTitleIsMarkedAdded()
        {
            var folder = new PhotoFolder("Trip", MediaFolderCategory.General, MediaAttributes.Readable);
            Assert.Equal(MediaAttributes.Readable | MediaAttributes.Added, folder.Attributes);
        }

        [Fact]
        public void MessageTimesAndAddressesFollowTheirRules()
        {
            Assert.Equal(DateTime.MinValue, SMSDB.GetEmailDateTime(0, OriginType.SMS));
            // Past ten digits a time is taken as milliseconds.
            Assert.Equal(SMSDB.GetEmailDateTime(1300000000, OriginType.SMS), SMSDB.GetEmailDateTime(1300000000000, OriginType.SMS));
            Assert.True(SMSDB.CompareEmailOrNumber("Ann@Example.com", "ann@example.com"));
            Assert.False(SMSDB.CompareEmailOrNumber("ann@example.com", "5550102345"));
            Assert.True(SMSDB.CompareEmailOrNumber("+1 (555) 010-2345", "5550102345"));
            Assert.False(SMSDB.CompareEmailOrNumber("5550102345", "5550102346"));
        }

        /// <summary>
        /// The address book: the phone's own store, one contact with a mobile number in a group;
        /// its picture database holds no picture.
        /// </summary>
        private void WriteAddressBook()
        {
            using (var db = new SqliteHelper(Path.Combine(dir, AddressBookKey)))
            {
                db.ExecuteNonQuery(new[] {
                    "create table ABStore (ROWID integer primary key, Name text, ExternalIdentifier text, Type int, ConstraintsPath text, ExternalModificationTag text, ExternalSyncTag text)",
                    "create table ABPerson (ROWID integer primary key, First text, Last text, Middle text, FirstPhonetic text, MiddlePhonetic text, LastPhonetic text, Organization text, Department text, Note text, Kind int, Birthday text, JobTitle text, Nickname text, Prefix text, Suffix text, FirstSort text, LastSort text, CreationDate int, ModificationDate int, ExternalIdentifier text, StoreID int, DisplayName text, ExternalModificationTag text, ExternalUUID text, FirstSortSection text, LastSortSection text, FirstSortLanguageIndex int, LastSortLanguageIndex int, PersonLink int, ImageURI text, IsPreferredName int)",
                    "create table ABGroup (ROWID integer primary key, Name text, ExternalIdentifier text, StoreID int, ExternalUUID text, ExternalModificationTag text)",
                    "create table ABGroupMembers (UID integer primary key, group_id int, member_type int, member_id int)",
                    "create table ABMultiValue (UID integer primary key, record_id int, property int, identifier int, label int, value text)",
                    "create table ABMultiValueLabel (value text)",
                    "create table ABMultiValueEntry (parent_id int, key int, value text)",
                    "create table ABMultiValueEntryKey (value text)",
                    "insert into ABStore values (1, null, null, 0, null, null, null)",
                    "insert into ABPerson (ROWID, First, Last, Note, CreationDate, StoreID) values (1, 'Ann', 'Lee', 'met at work', 400000000, 1)",
                    "insert into ABGroup values (1, 'Friends', null, 1, null, null)",
                    "insert into ABGroupMembers values (1, 1, 0, 1)",
                    "insert into ABMultiValueLabel values ('_$!<Mobile>!$_')",
                    "insert into ABMultiValue values (1, 1, 3, 0, 1, '555-010-2345')",
                });
            }
            using (var db = new SqliteHelper(Path.Combine(dir, AddressBookImagesKey)))
            {
                db.ExecuteNonQuery(new[] {
                    "create table ABThumbnailImage (record_id int, data blob)",
                    "create table ABFullSizeImage (record_id int, data blob)",
                });
            }
        }

        private void WritePlist(string name, NSDictionary dict)
        {
            dict.Save(Path.Combine(dir, name), NSPropertyListFormat.Binary);
        }

        internal void WriteBackup()
        {
            WritePlist("Info.plist", new NSDictionary { { "Display Name", "Ann's iPhone" }, { "IMEI", "01 234567 890123 4" }, { "iTunes Version", "12.0" } });
            WritePlist("Status.plist", new NSDictionary { { "Date", new DateTime(2014, 5, 1, 8, 0, 0, DateTimeKind.Utc) }, { "UUID", "udid" }, { "Is Full-Backup", true } });
            WritePlist("Manifest.plist", new NSDictionary { { "IsEncrypted", false }, { "Lockdown", new NSDictionary { { "ProductType", "iPhone6,1" }, { "ProductVersion", "7.1" }, { "DeviceName", "Ann's phone" } } } });
            WriteManifest(MbdbHeader, "HomeDomain", "Library/SMS/sms.db", "HomeDomain", "Library/AddressBook/AddressBook.sqlitedb");
            WriteSmsDB();
            WriteAddressBook();
        }

        [Fact]
        public void BackupFolderIsReadAsADeviceWithItsContactsAndMessages()
        {
            WriteBackup();
            var info = new BackupDiretoryInfo(dir);
            Assert.True(info.ParseBackupInfo());
            Assert.Equal("Ann's iPhone", info.Name);
            Assert.False(info.IsEncryption);
            Assert.Equal(new DateTime(2014, 5, 1, 8, 0, 0, DateTimeKind.Utc), info.CreationTime.ToUniversalTime());
            Assert.Equal(2, info.BackupFileRecordList.Count);

            IMobileDevice device = info.Device;
            Assert.True(device.Connect());
            Assert.Equal(DeviceCapacitabilities.Contact | DeviceCapacitabilities.Sms,
                device.Capacitabilities & (DeviceCapacitabilities.Contact | DeviceCapacitabilities.Sms));

            Assert.True(((IMobileReadSync)device.ContactManager).Load(null, null).WaitDone());
            IContactList contacts = device.ContactManager.Contacts;
            Assert.Equal(1, contacts.Count);
            IContact ann = contacts[0];
            Assert.Equal("Ann", ann.GivenName);
            Assert.Equal("Lee", ann.FamilyName);
            Assert.Equal("555-010-2345", ann.PhoneNumbers[0].Value);
            Assert.Equal(1, ann.Groups.Count);
            Assert.Equal("Friends", device.ContactManager.Groups[0].Name);
            Assert.True(device.ContactManager.Accounts[0].CanAdd);

            ISmsThreadList threads = device.SmsManager.Threads;
            Assert.True(((IMobileReadSync)threads).Load(null, null).WaitDone());
            Assert.Equal(1, threads.Count);
            Assert.Equal(2, threads[0].Items.Count);
        }

        /// <summary>The one contact of the written backup, loaded through its device.</summary>
        private IContact LoadedContact()
        {
            WriteBackup();
            var info = new BackupDiretoryInfo(dir);
            Assert.True(info.ParseBackupInfo());
            IMobileDevice device = info.Device;
            Assert.True(device.Connect());
            Assert.True(((IMobileReadSync)device.ContactManager).Load(null, null).WaitDone());
            return device.ContactManager.Contacts[0];
        }

        [Fact]
        public void NumberOrEmailChangedOnALoadedContactMarksItModifiedOnce()
        {
            IContact ann = LoadedContact();
            IDataItem item = (IDataItem)ann;
            Assert.Equal(DataItemState.Unchanged, item.ItemState);

            ((IDataItem)ann.PhoneNumbers[0]).SetModified();
            Assert.Equal(DataItemState.Modified, item.ItemState);

            item.AcceptChanges();
            ann.Emails.Add("Home", "ann@example.com");
            Assert.Equal(DataItemState.Modified, item.ItemState);
            // A further edit leaves the contact modified.
            ann.PhoneNumbers.Add("Work", "555-010-2346");
            Assert.Equal(DataItemState.Modified, item.ItemState);
        }

        [Fact]
        public void CloneOfALoadedContactKeepsItsRelatedContactsAndSocialMedias()
        {
            var ann = (Contact)LoadedContact();
            ann.RelatedContacts.Add("Sister", "Beth Lee");
            ann.SocialMedias.Add("Twitter", "annlee");

            var copy = (Contact)ann.Clone();
            Assert.Equal("Beth Lee", copy.RelatedContacts[0].Value);
            Assert.Equal("annlee", copy.SocialMedias[0].Value);
        }

        [Fact]
        public void CloneOfALoadedContactKeepsItsAccount()
        {
            var ann = (Contact)LoadedContact();
            var copy = (Contact)ann.Clone();
            Assert.Equal(1, copy.AccountId);
            Assert.NotNull(copy.AccountType);
            Assert.Equal(ann.AccountType, copy.AccountType);
        }

        [Fact]
        public void DeletingABackupWhoseDeviceWasNeverOpenedRemovesItsFolder()
        {
            string backup = Path.Combine(dir, "b");
            Directory.CreateDirectory(backup);
            new BackupDiretoryInfo(backup).Delete();
            Assert.False(Directory.Exists(backup));
        }

        [Fact]
        public void CallsOfTheIOS8CallDatabaseKeepTheirDirection()
        {
            WriteBackup();
            using (var db = new SqliteHelper(Path.Combine(dir, "5a4935c78a5255723f707230a451d79c540d2741")))
            {
                db.ExecuteNonQuery(new[] {
                    "create table ZCALLRECORD (Z_PK integer primary key, ZCALLTYPE int, ZORIGINATED int, ZDATE timestamp, ZDURATION float, ZADDRESS text)",
                    "insert into ZCALLRECORD values (1, 1, 1, 400000000, 60, '555-010-2345')",
                    "insert into ZCALLRECORD values (2, 1, 0, 400000100, 30, '555-010-2346')",
                });
            }
            var info = new BackupDiretoryInfo(dir);
            Assert.True(info.ParseBackupInfo());
            IMobileDevice device = info.Device;
            Assert.True(device.Connect());
            ICallItemList calls = device.CallManager.CallLog;
            Assert.True(((IMobileReadSync)calls).Load(null, null).WaitDone());
            Assert.Equal(2, calls.Count);
            Assert.Equal(CallType.CALLOUT_CONNECTED, calls[0].CallType);
            Assert.Equal(CallType.CALLIN_ACCEPTED, calls[1].CallType);
        }

        [Fact]
        public void BackupWithoutDisplayNameIsNamedAfterTheDeviceEncryptionIsReadAndOneWithoutManifestIsNotListed()
        {
            WriteBackup();
            WritePlist("Info.plist", new NSDictionary { { "IMEI", "1" } });
            var info = new BackupDiretoryInfo(dir);
            Assert.True(info.ParseBackupInfo());
            Assert.Equal("Ann's phone", info.Name);

            // An encrypted backup says so (the program then refuses it).
            WritePlist("Manifest.plist", new NSDictionary { { "IsEncrypted", true } });
            info = new BackupDiretoryInfo(dir);
            Assert.True(info.ParseBackupInfo());
            Assert.True(info.IsEncryption);

            File.Delete(Path.Combine(dir, "Manifest.mbdb"));
            info = new BackupDiretoryInfo(dir);
            Assert.False(info.ParseBackupInfo());
            Assert.False(info.ParseBackupInfo());
        }
    }
}
