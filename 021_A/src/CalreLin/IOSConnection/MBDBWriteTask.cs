/*
 * Writes a collection of MBDBRecord objects as a binary mbdb manifest, or hands off to
 * ManifestDBWriteTask when the target is named Manifest.db. Step optionally sorts a copy of the
 * records, opens the target stream and calls Write before any record. It then serializes each
 * record in the field order MetaReadFromMbdb reads: three strings, the digest bytes, the link
 * target, a 40-byte little-endian block and the properties. The writer field bw is only set inside
 * Step, and a failure discards the target and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using CalreLin.Tasks;
using CalreLin.DeviceConnection;
using CalreLin.Utilities;
using CalreLin.VirtualFS;

namespace CalreLin.IOSConnection
{
    internal partial class MBDBWriteTask : BaseTask
    {
        /// <summary>
        /// Chooses by the same exact, case-insensitive name match as the BackupManifest VFSR
        /// constructor.
        /// </summary>
        public static BaseTask VFSBack(IVFS vfs, ICollection<MBDBRecord> records, bool MBDBSorted)
        {
            if (string.Equals(vfs.Name, BackupManifest.MANIFEST_DB, StringComparison.OrdinalIgnoreCase))
            {
                return new ManifestDBWriteTask(vfs, records, MBDBSorted);
            }
            return new MBDBWriteTask(vfs, records, MBDBSorted);
        }

        private IVFS vfs;
        /// <summary>
        /// Set in Step for the open stream; every write helper uses it, so they may only run during
        /// Step.
        /// </summary>
        private BinaryWriter bw;
        private ICollection<MBDBRecord> mbdbRecords;
        private bool MBDBSorted;
        /// <summary>
        /// Counter for the user ids written; it starts at 0 for each task, so the first record gets
        /// 1.
        /// </summary>
        private uint nunkvalue;

        public MBDBWriteTask(IVFS vfsrBackup, ICollection<MBDBRecord> records, bool _MBDBSorted)
        {
            this.vfs = vfsrBackup;
            this.mbdbRecords = records;
            this.MBDBSorted = _MBDBSorted;
        }

        /// <summary>
        /// A break through IsBreak stops before the next record but still returns true, leaving the
        /// records written so far. On any exception the target is discarded and the exception
        /// rethrown, so false is never returned.
        /// </summary>
        protected override bool Step(object state)
        {
            VLogger.Log(StringTable.Get(26045), LogRank.Debug);
            bool isSuccess = false;
            try
            {
                if (this.MBDBSorted)
                {
                    // Sorting a copy leaves the caller's collection in its original order; the
                    // copy replaces mbdbRecords for this task.
                    List<MBDBRecord> newRecords = new List<MBDBRecord>(this.mbdbRecords);
                    this.SortRecords(newRecords);
                    this.mbdbRecords = newRecords;
                }

                using (Stream ms = vfs.GetStream(FileOptions.SequentialScan))
                {
                    bw = new BinaryWriter(ms);
                    //写入头文件信息
                    this.Write();

                    //从列表集合中解析出文件记录并写入到Mddb
                    foreach (MBDBRecord record in this.mbdbRecords)
                    {
                        if (this.IsBreak)
                        {
                            break;
                        }
                        if (record.file_mode_type == NSFileType.Directory)
                        {
                            this.VFSBack(record);
                        }
                        else
                        {
                            VFSBackRecord(record);
                        }
                    }
                }

                VLogger.Log(StringTable.Get(26082), LogRank.Debug);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                VLogger.Log(StringTable.Get(26127), ex);
                vfs.Discard();
                throw;
            }
            return isSuccess;
        }

        private void SortRecords(List<MBDBRecord> records)
        {
            List<MBDBRecord> objList = records;
            objList.Sort(MBDBWriteTask.ReverseRecord);
        }

        /// <summary>
        /// Orders by dir_name, then by file_name, both ascending with culture-sensitive
        /// string.Compare; nulls sort first.
        /// </summary>
        private static int ReverseRecord(MBDBRecord a, MBDBRecord b)
        {
            int ret = string.Compare(a.dir_name, b.dir_name);
            if (ret == 0)
            {
                ret = string.Compare(a.file_name, b.file_name);
            }
            return ret;
        }

        private void VFSBack(MBDBRecord record)
        {
            // Directories share the file writer, so both types use the same record layout.
            VFSBackRecord(record);
        }

        private void VFSBackRecord(MBDBRecord record)
        {
            string dname = record.dir_name;
            string fname = record.file_name;
            DateTime ctime = record.date_created;
            DateTime mtime = record.date_modified;
            DateTime atime = record.timestamp;
            long length = record.length;
            string digest = record.oldfile_id;
            MBDBRecord.PropAttr[] prop_data = record.prop_data;

            WriteString(dname);
            WriteString(fname);
            WriteString(record.file_id);
            // The digest hex is decoded to bytes. If decoding throws, or no digest is set, an
            // empty array with prefix 00 00 is written, which the reader turns into an empty
            // string.
            if (!string.IsNullOrEmpty(digest))
            {
                try
                {
                    byte[] digestbytes = StringHelper.CodeToStr.Hex(digest);
                    WriteByteArray(digestbytes);
                }
                catch
                {
                    WriteByteArray(FileHelper.ConstEmpty);
                }
            }
            else
            {
                WriteByteArray(FileHelper.ConstEmpty);
            }

            // user_id is overwritten on the caller's record with the task's counter before the
            // block is written, so ids are renumbered 1, 2, 3 in write order.
            record.user_id = ++nunkvalue;

            WriteString(record.link_target);
            // This 40-byte block mirrors the offsets MetaReadFromMbdb reads: 2 bytes of mode, 4 of
            // unk1, 4 each for user, group, fingerprint and the three dates, 8 of length, then one
            // byte each for protection and property count.
            WriteBytes(CalculateValueHelper.ConvertUshortToBytesbyLittle(record.file_mode));
            WriteBytes(CalculateValueHelper.ConvertUintToBytesbyLittle((uint)record.unk1));
            WriteBytes(CalculateValueHelper.ConvertUintToBytesbyLittle(record.user_id));
            WriteBytes(CalculateValueHelper.ConvertUintToBytesbyLittle(record.group_id));
            WriteBytes(CalculateValueHelper.ConvertUintToBytesbyLittle(record.fingerprint));
            WriteBytes(CalculateValueHelper.ConvertUintToBytesbyLittle((uint)CalculateValueHelper.DateToTimestamp(mtime)));
            WriteBytes(CalculateValueHelper.ConvertUintToBytesbyLittle((uint)CalculateValueHelper.DateToTimestamp(ctime)));
            WriteBytes(CalculateValueHelper.ConvertUintToBytesbyLittle((uint)CalculateValueHelper.DateToTimestamp(atime)));
            WriteBytes(CalculateValueHelper.ConvertUlongToBytesbyLittle((ulong)length));
            WriteByte((byte)record.flag1);
            WriteByte(record.property_count);
            if (record.property_count > 0)
            {
                WriteProp(prop_data);
            }
        }

        private void WriteProp(MBDBRecord.PropAttr[] props)
        {
            // A null array writes nothing, and an entry with a null name is skipped along with its
            // data.
            if (props != null)
            {
                //一般只有1条属性
                foreach (MBDBRecord.PropAttr p in props)
                {
                    this.WriteProp(p.name, p.data);
                }
            }
        }

        private void WriteProp(string name, byte[] value)
        {
            if (name != null)
            {
                this.WriteString(name);
                WriteByteArray(value);
            }
        }

        private void WriteBytes(byte[] bytes)
        {
            bw.Write(bytes);
        }

        private void WriteByte(byte bytes)
        {
            bw.Write(bytes);
        }

        /// <summary>
        /// Lengths are capped at 0xFFFE so a long value cannot collide with the 0xFFFF null marker.
        /// Example: 70000 bytes are truncated to 65534. The prefix is written big-endian, as the
        /// reader decodes it.
        /// </summary>
        private void WriteByteArray(byte[] bytes)
        {
            if (bytes != null)
            {
                int len = Math.Min(0xFFFE, (int)DataHelper.LengthOf(bytes));
                //记录二进制长度（2-字节）
                bw.Write(new byte[] { (byte)(len >> 8), (byte)len });
                bw.Write(bytes, 0, len);
            }
            else
            {
                bw.Write(new byte[] { 0xFF, 0xFF });
            }
        }

        private void WriteString(string value)
        {
            // Uses the same framing and 0xFFFE cap as WriteByteArray on the UTF-8 bytes, and null
            // is written as FF FF. Example: "é" encodes to 2 bytes, giving 00 02 C3 A9.
            if (value != null)
            {
                byte[] buff = Encoding.UTF8.GetBytes(value);
                int len = Math.Min(0xFFFE, (int)DataHelper.LengthOf(buff));
                //记录字符串长度（2-字节）
                bw.Write(new byte[] { (byte)(len >> 8), (byte)len });
                bw.Write(buff, 0, len);
            }
            else
            {
                bw.Write(new byte[] { 0xFF, 0xFF });
            }
        }
    }
}
