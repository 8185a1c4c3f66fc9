/*
 * Wraps one backup file as a restore-list entry, with a display name chosen by backup type and a
 * display time string taken from the backup's creation time. The constructor sets the name, stores
 * the file and its device, connects the device, and only then formats the time. GetTimeString
 * reads the creation time from the stored file field, so that assignment must come first.
 */
using System;
using System.IO;
using System.Drawing;
using System.Globalization;
using ZALRELIN.Device;
using MonoMac.AppKit;

namespace MobileTrans
{
    public class RestoreListItem : IListItem
    {
        private ZALRELIN.Device.IMobileDevice device;
        private ZALRELIN.Device.IBackupFileInfo backupFileInfo;
		public string backupName;
		public string backupTime;
        private Color defaultColor = Color.FromArgb(0x77, 0x77, 0x77);

        public RestoreListItem() { }
        /// <summary>
        /// The display name depends on the backup type; for a type the switch does not list,
        /// backupName stays null.
        /// </summary>
        public RestoreListItem(ZALRELIN.Device.IBackupFileInfo file, BackupFileType fileType)
            : this()
        {
            switch (fileType)
            {
                case BackupFileType.SyroMex:
                    // Takes everything before the last underscore minus nine more characters; a
                    // name with an underscore closer than nine characters to its start falls
                    // back to the file name without its extension.
                    backupName = (file.Name.Contains("_") && file.Name.LastIndexOf('_') >= 9 ? file.Name.Substring(0, file.Name.LastIndexOf('_') - 9) : Path.GetFileNameWithoutExtension(file.Name)); 
                    break;
                case BackupFileType.BlackBerry:
                    backupName = Path.GetFileNameWithoutExtension(file.Name);
                    break;
                case BackupFileType.iTunesBackup:
                    backupName = file.Name;
                    break;
            }
            // Must be assigned before GetTimeString runs, because that method reads the creation
            // time from this field.
            this.backupFileInfo = file;
            this.device = file.Device;
            bool isConnected = this.device.Connect();
			backupTime = GetTimeString(file.FilePath);
        }
        public IMobileDevice Device
        {
            get { return this.device; }
        }

        public IBackupFileInfo BackupFileInfo
        {
            get { return this.backupFileInfo; }
        }

        /// <summary>
        /// Returns the culture's long time for a backup made today, the day count as a string for
        /// one from the last 30 days, and the short date otherwise. Example: a backup made
        /// yesterday at 23:00 and read at 09:00 has a different date, but the difference is 10
        /// hours, so Days is 0; it is raised to 1, giving "1".
        /// </summary>
        private string GetTimeString(string path)
        {
            string ret = string.Empty;
            CultureInfo CI = CultureInfo.CurrentCulture;
            DateTime dt = backupFileInfo.CreationTime;
            if (dt.Date == DateTime.Now.Date)
            {
                ret = dt.ToString(CI.DateTimeFormat.LongTimePattern);
            }
            else
            {
                int days = (DateTime.Now - dt).Days;
                if (days <= 30)
                {
                    if (days == 0)
                    {
                        days = 1;
                    }
                    if (days > 0)
                    {
                        ret = days.ToString();
                    }
                    else
                    {
                        // Reached only when the creation time lies at least a full day after now,
                        // because TimeSpan.Days truncates toward zero.
                        ret = dt.ToString(CI.DateTimeFormat.ShortDatePattern);
                    }
                }
                else
                {
                    ret = dt.ToString(CI.DateTimeFormat.ShortDatePattern);
                }

            }
            return ret;
        }
    }
}
