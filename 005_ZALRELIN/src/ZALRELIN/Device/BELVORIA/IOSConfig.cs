/*
 * Holds fixed on-device file locations, a local scratch folder, and SQL and plist-fragment
 * templates for reading or editing iOS device data. Every member is a static readonly string, so
 * each value is set once when the type initializes and cannot be reassigned. The SQL and XML
 * members are composite format templates whose numbered placeholders the caller must fill. The
 * static constructor ensures the scratch folder exists before any member is first read.
 */
using System.Linq;
using System.IO;

namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// IOSConfig ,{"IOS设备配置"}
    /// </summary>
    public static class IOSConfig
    {
        #region define
        /// <summary>
        /// This is a local working folder named iPhone under the current user's temp directory, and
        /// the static constructor creates it.
        /// </summary>
        public static readonly string LocalTempPath = Path.Combine(Path.GetTempPath(), "iPhone");
        //收藏联系人
        public static readonly string StarrtedDB = @"/var/mobile/Library/Preferences/com.apple.mobilephone.speeddial.plist";
        //联系人
        public static readonly string AddressBookDB = @"/var/mobile/Library/AddressBook/AddressBook.sqlitedb";
        //联系人缩略图
        public static readonly string AddressBookImageDB = @"/var/mobile/Library/AddressBook/AddressBookImages.sqlitedb";
        //通话记录
        public static readonly string CallPath = @"/private/var/mobile/Library/CallHistory/call_history.db";

        //铃声
        public static readonly string RingTonePath = @"/Library/Ringtones";
        /// <summary>
        /// These are absolute paths on the phone's file system, not on the local machine, so they
        /// use forward slashes and are not built with Path.Combine.
        /// </summary>
        public static readonly string CalendarDB = @"/private/var/mobile/Library/Calendar/Calendar.sqlitedb";
        public static readonly string ArtworkDB = @"/private/var/mobile/Media/iTunes_Control/Artwork/ArtworkDB";
        public static readonly string SmsDB = @"/private/var/mobile/Library/SMS/sms.db";
        public static readonly string ItunesDB = @"/private/var/mobile/Media/iTunes_Control/iTunes/iTunesDB";
        public static readonly string ItunesCDB = @"/private/var/mobile/Media/iTunes_Control/iTunes/iTunesCDB";
        public static readonly string ItunesLibraryDB = @"/var/mobile/Media/iTunes_Control/iTunes/iTunes Library.itlp/Library.itdb";
        public static readonly string ItunesLocationDB = @"/var/mobile/Media/iTunes_Control/iTunes/iTunes Library.itlp/Locations.itdb";
        public static readonly string CarmePhotoFloder = @"var/mobile/Media/DCIM";
        public static readonly string PhotoFloderThumb = @"/var/mobile/Media/Photos/Thumbs";
        public static readonly string PhotoThumbDB = @"/var/mobile/Media/Photos/Photo Database";
        public static readonly string PhotoFloderDB = @"/var/mobile/Media/PhotoData/Photos.sqlite";
        public static readonly string MediaPath = @"/var/mobile/Media";
        public static readonly string PhotoDICM = @"/var/mobile/Media/DCIM";
        /// <summary>
        /// Unlike the entries above, these two are plain key names, not paths.
        /// </summary>
        public static readonly string FreeBytes = "FSFreeBytes";
        public static readonly string TotalBytes = "FSTotalBytes";
        public static readonly string SystemRingtones = "system:";//Ringtone列表中系统铃声的标识  [system:Sms Received 1]
        #endregion

        #region sql
        /// <summary>
        /// Placeholders are {0} for the new value, {1} for record_id, {2} for property and {3} for
        /// the label text. The label is matched by its text through ABMultiValueLabel, not by
        /// rowid.
        /// </summary>
        public static readonly string updateLabeValuelSql = "update ABMultiValue set value='{0}' where record_id={1} and property={2} and label=(select rowid from ABMultiValueLabel where value='{3}')";
        public static readonly string updateLabeValuelSqlR = "update ABMultiValue set value='{0}' where record_id={1} and property={2} ";
        public static readonly string updateLabelKeySql = "update ABMultiValueLabel set value='{0}' where rowid=(select label from ABMultiValue where record_id={1} and property={2})";
        public static readonly string updateLabeSql = "update ABMultiValue set label={0} where record_id={1} and property={2}";
        public static readonly string selectSql = "select *from {0} where record_id={1}";
        /// <summary>
        /// Placeholder numbers do not follow position here. {3} is the label text and {4} is the
        /// property, so arguments go in index order: value, key, record_id, label, property.
        /// </summary>
        public static readonly string updateAddressSql = "update ABMultiValueEntry set value='{0}' where key={1} and parent_id=(select UID from ABMultiValue where record_id={2} and property={4} and label=(select rowid from ABMultiValueLabel where value='{3}'))";
        /// <summary>
        /// Here {2} is the label text and {3} is the identifier, while deleteLabelSqls below uses
        /// {2} for the identifier.
        /// </summary>
        public static readonly string deleteLabelSql = "delete from ABMultiValue where record_id={0} and property={1} and identifier={3} and label=(select rowid from ABMultiValueLabel where value='{2}')";
        public static readonly string deleteLabelSqls = "delete from ABMultiValue where record_id={0} and property={1} and identifier={2}";
        public static readonly string deleteMutilKey = "delete from ABMultiValueEntry where parent_id=(select UID from ABMultiValue where record_id={0} and identifier={2} and label=(select rowid from ABMultiValueLabel where value='{1}'))";
        public static readonly string selectMuitilSql = "select A.*,B.value as keyvalue FROM ABMultiValueEntry as A LEFT join [ABMultiValueEntryKey] as B On A.[key] = B.rowid where A.parent_id in(select UID from [ABMultiValue] where record_id={0} and property={1} and identifier={3} and label=(select rowid from ABMultiValueLabel where value='{2}'))";
        /// <summary>
        /// INSERT ... SELECT adds one row for each ABMultiValueLabel row whose value equals {4},
        /// taking that row's rowid as the label. If no label matches, nothing is inserted. {3} is
        /// the value and {5} is the identifier.
        /// </summary>
        public static readonly string insertMutil = "insert into ABMultiValue(UID,record_id,property,label,value,identifier) select {0},{1},{2},rowid,'{3}',{5} from ABMultiValueLabel where value='{4}'";
        public static readonly string insertMutillabel = "insert into ABMultiValue(UID,record_id,property,label,identifier) select {0},{1},{2},rowid,{4} from ABMultiValueLabel where value='{3}'";
        public static readonly string insertMutilKey = "insert into ABMultiValueEntry(parent_id,key,value) values({0},{1},'{2}')";
        public static readonly string insertGroup = "INSERT INTO ABGroup(Name,StoreID) VALUES('{0}',0)";
        /// <summary>
        /// These are plist dictionary entries for one favourite. Property is fixed at 3, and {0} to
        /// {5} supply the database UUID, identifier, UID, label, name and value.
        /// </summary>
        public static readonly string SetStarredXml = "<key>ABDatabaseUUID</key><string>{0}</string><key>ABIdentifier</key><integer>{1}</integer><key>ABUid</key><integer>{2}</integer><key>Label</key><string>{3}</string><key>Name</key><string>{4}</string><key>Property</key><integer>3</integer><key>Value</key><string>{5}</string>";
        #endregion

        /// <summary>
        /// The explicit static constructor runs once, after the field initializers, so
        /// LocalTempPath is already set here. If creating the folder throws, every later access to
        /// the type throws TypeInitializationException.
        /// </summary>
        static IOSConfig()
        {
            if (!Directory.Exists(LocalTempPath))
            {
                Directory.CreateDirectory(LocalTempPath);
            }
        }
    }
}
