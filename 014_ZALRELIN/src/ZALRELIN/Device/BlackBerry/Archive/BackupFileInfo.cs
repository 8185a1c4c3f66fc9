/*
 * Describes one BlackBerry backup file on disk for the archive listing. Name, path, creation time
 * and size come from a FileInfo made once in the constructor, while Device opens the file as a
 * BlackBerryDevice on first use and keeps it. Delete tears that device down before removing the
 * file, and IsEncryption only has an answer once Device has been read. The BB10, id, PIN and
 * decompression members give fixed values for this kind of backup.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.BlackBerry.Archive
{
    public class BackupFileInfo : IBBBackupFileInfo
    {
        /// <summary>
        /// FileInfo keeps the file's attributes from its first read, so CreationTime and
        /// PackageSize can show earlier values if the file changes afterwards.
        /// </summary>
        FileInfo fileInfo;
        BlackBerryDevice device;

        public BackupFileInfo(string filePath)
        {
            fileInfo = new FileInfo(filePath);
        }

        public string Name
        {
            get { return fileInfo.Name; }
        }

        public string FilePath
        {
            get { return fileInfo.FullName; }
        }

        public DateTime CreationTime
        {
            get { return fileInfo.CreationTime; }
        }
        /// <summary>
        /// A device that Device has created is closed and disposed before the file is removed, so
        /// the file manager no longer holds it open; 3 is passed as the retry argument.
        /// </summary>
        public void Delete()
        {
            if (device != null)
            {
                device.DisConnect();
                device.Dispose();
                device = null;
            }
            ZALRELIN.Common.FileUtils.SafeDeleteFile(fileInfo.FullName, 3);
        }
        public IMobileDevice Device
        {
            get
            {
                if (device == null)
                {
                    // The device reads the same file path; later reads return this instance until
                    // Delete clears it.
                    device = new BlackBerryDevice(fileInfo.FullName);
                }
                return device;
            }
        }
        public bool IsEncryption
        {
            get
            {
                // Reads the field rather than Device, so it gives false instead of opening the
                // file when no device exists yet.
                return device == null ? false : device.FileManager.IsEncryption;
            }
        }
        public long PackageSize
        {
            get
            {
                return fileInfo.Length;
            }
        }


        #region IBackupFileInfo 成员


        public bool IsBB10Packet
        {
            get { return false; }
        }

        public string BlackBerryId
        {
            get { return string.Empty; }
        }

        public string DevicePin
        {
            get { return string.Empty; }
        }

        public bool Decompressed
        {
            get { return true; }
        }

        #endregion
    }
    
}
