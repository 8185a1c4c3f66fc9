/*
 * Writes a binary list of backup records for a device to a target stream. Each record holds
 * length-prefixed domain and path strings, a blob passed as hash, fixed numeric fields with a
 * running inode, three times, a size, and a protection byte. It ends with a property count, and
 * that many name/value pairs follow it. WriteEntries emits records in a fixed order: three
 * directory records, file entries gathered from the device, directory names listed from the
 * device, then one record per photo asset read through CameraDBLoadTask and CameraDB. The writer
 * and lastInode fields are shared by all records of one run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZALRELIN.Device.IOS.Protocols;
namespace A
{
    internal partial class MbdbFileBuildTask : ITK
    {
        private XYE device;
        private IJL target;
        private BinaryWriter writer;
        /// <summary>
        /// Raised before each record is written, so the first record gets inode 1 and every record
        /// in a run gets a distinct value.
        /// </summary>
        private uint lastInode;
        private bool option;
        private const string CameraRollDomain = "CameraRollDomain";
        public MbdbFileBuildTask(XYE device, IJL target, bool option)
        {
            this.device = device;
            this.target = target;
            this.option = option;
        }
        /// <summary>
        /// Returns a TAF instead when the target's BE equals XDF.I(16574), ignoring case.
        /// </summary>
        public static ITK VF(XYE device, IJL target, bool option)
        {
            if (string.Equals(((LJL)target).BE, XDF.I(16574), StringComparison.OrdinalIgnoreCase))
            {
                return new TAF(device, target, option);
            }
            return new MbdbFileBuildTask(device, target, option);
        }
        /// <summary>
        /// On any exception it logs, calls the target's GF and rethrows, so the method either
        /// returns true or throws.
        /// </summary>
        protected override bool I(object state)
        {
            bool result = false;
            VPK.I(XDF.I(24228), UPK.DEBUG);
            try
            {
                using (Stream stream = ((IDataTarget)target).FF(FileOptions.SequentialScan))
                {
                    // Every Write helper goes through this field, so it is set before any record
                    // is written; the stream closes when the using block ends.
                    writer = new BinaryWriter(stream);
                    this.VF();
                }
                VPK.I(XDF.I(24261), UPK.DEBUG);
                result = true;
            }
            catch (Exception ex)
            {
                VPK.I(XDF.I(24302), ex);
                ((MJL)target).GF();
                throw;
            }
            return result;
        }
        /// <summary>
        /// Whenever base.RB is found set, the method returns at once and leaves the records already
        /// written in the stream.
        /// </summary>
        private void WriteEntries()
        {
            WriteDirectory(XDF.I(19045), string.Empty, NAF.Default, 16841);
            WriteDirectory(XDF.I(19045), XDF.I(24339), NAF.Default, 16872);
            WriteDirectory(XDF.I(19045), XDF.I(24350), NAF.Default, 16872);
            if (base.RB)
            {
                return;
            }
            IList<PJL> entries = GetEntries();
            PJL entry;
            IEnumerator<PJL> entryEnumerator = entries.GetEnumerator();
            try
            {
                while (entryEnumerator.MoveNext())
                {
                    entry = entryEnumerator.Current;
                    if (base.RB)
                    {
                        return;
                    }
                    // Entries with a null or empty SG get no record, since SG forms the record
                    // path.
                    if (!string.IsNullOrEmpty(entry.SG))
                    {
                        WriteEntry(XDF.I(19045), XDF.I(24339), entry, 0);
                    }
                }
            }
            finally
            {
                if (entryEnumerator != null)
                {
                    entryEnumerator.Dispose();
                }
            }
            if (base.RB)
            {
                return;
            }
            IList<string> directories = GetDirectories();
            string directory;
            IEnumerator<string> directoryEnumerator = directories.GetEnumerator();
            try
            {
                while (directoryEnumerator.MoveNext())
                {
                    directory = directoryEnumerator.Current;
                    if (base.RB)
                    {
                        return;
                    }
                    WriteDirectory(XDF.I(19045), RPK.AB(XDF.I(24339), directory), NAF.Default, 16877);
                }
            }
            finally
            {
                if (directoryEnumerator != null)
                {
                    directoryEnumerator.Dispose();
                }
            }
            // Failures while reading the database or writing its entries are logged and rethrown,
            // so the build fails and the file is removed.
            try
            {
                string libraryId = string.Empty;
                // Starts from AIF.I and is replaced only when the load task succeeds and the file
                // exists; libraryId stays empty otherwise.
                IList<CameraDB.PhotoInfo> assets = AIF.I;
                // From 8.3 on, WriteAsset takes file times from the device listing rather than
                // from the database.
                bool useDeviceTimes = device.I.I.CompareTo(new Version(8, 3)) >= 0;
                lock (device.I(AMDeviceResKey.Photo))
                {
                    lock (device.I(AMDeviceResKey.Photo))
                    {
                        // Built with forceCopy true, so running it never reuses an existing local
                        // copy; Database is read only when base.UE returns true.
                        CameraDBLoadTask photoDatabase = new CameraDBLoadTask(device, true, null, JFF.I);
                        if (base.UE(photoDatabase))
                        {
                            // Disposed when done. Database throws NotSupportedException below
                            // major 5, which the catch below logs and rethrows.
                            using (CameraDB db = photoDatabase.Database)
                            {
                                if (db.Exists)
                                {
                                    libraryId = db.I();
                                    assets = db.wq();
                                }
                            }
                        }
                    }
                }
                if (assets != null)
                {
                    CameraDB.PhotoInfo asset;
                    IEnumerator<CameraDB.PhotoInfo> assetEnumerator = assets.GetEnumerator();
                    try
                    {
                        while (assetEnumerator.MoveNext())
                        {
                            asset = assetEnumerator.Current;
                            if (base.RB)
                            {
                                return;
                            }
                            WriteAsset(XDF.I(19045), XDF.I(24339), asset, libraryId, useDeviceTimes);
                        }
                    }
                    finally
                    {
                        if (assetEnumerator != null)
                        {
                            assetEnumerator.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VPK.Z(XDF.I(24371), ex);
                throw;
            }
            if (base.RB)
            {
                return;
            }
        }
        /// <summary>
        /// Times start from the asset's stored created and modified values, with access time set to
        /// the value AGF.I prepares. When useDeviceTimes is set and the device returns info for the
        /// path with FJ set, all three times come from that info instead.
        /// </summary>
        private void WriteAsset(string domain, string root, CameraDB.PhotoInfo asset, string libraryId, bool useDeviceTimes)
        {
            string path = RPK.AB(asset.directory, asset.filename);
            DateTime accessed, empty = default(DateTime);
            AGF.I(ref empty);
            accessed = empty;
            DateTime modified = asset.Z;
            DateTime created = asset.I;
            PJL entry;
            if (useDeviceTimes)
            {
                AFCFileInfo info = device.I.vi(path);
                entry = info;
                if (info != null)
                {
                    if (((JJL)entry).FJ)
                    {
                        accessed = ((OJL)entry).JZ;
                        modified = ((OJL)entry).IZ;
                        created = ((OJL)entry).HZ;
                    }
                }
            }
            // The count written in the record must match the properties that follow: seven always,
            // plus one each for a positive trashed value and for location data. Example: trashed 1
            // with location data gives 9.
            int propertyCount = 7;
            if (asset.trashed > 0)
            {
                ++propertyCount;
            }
            if (asset.locationdata != null)
            {
                ++propertyCount;
            }
            WriteRecord(domain, RPK.AB(root, path), accessed, modified, created, (ulong)asset.filesize, 33188, NAF.UntilFirstUnlock, propertyCount, FEF.I);
            WriteProperty(XDF.I(24436), (ushort)asset.assetype);
            WriteProperty(XDF.I(24491), (ushort)0);
            WriteProperty(XDF.I(24556), COK.Z(CameraDB.I(asset.uid)));
            // The cast to object routes libraryId through the object overload as UTF-8; a null
            // originfilename likewise ends up as FEF.I, not the null-length marker.
            WriteProperty(XDF.I(24601), (object)libraryId);
            WriteProperty(XDF.I(24664), (object)asset.originfilename);
            WriteProperty(XDF.I(24733), PropertyListHelper.Z(new VQK((object)asset.AB)));
            WriteProperty(XDF.I(24788), PropertyListHelper.Z(new VQK((object)asset.I)));
            if (asset.trashed > 0)
            {
                WriteProperty(XDF.I(24861), (ushort)asset.trashed);
            }
            if (asset.locationdata != null)
            {
                // A byte array binds to the byte[] overload and is written as a blob, cut off
                // after 65534 bytes.
                WriteProperty(XDF.I(24912), asset.locationdata);
            }
        }
        /// <summary>
        /// Adds each entry's SG as it is, null or empty included.
        /// </summary>
        private void AddNames(IList<string> names, ICollection<PJL> entries)
        {
            PJL entry;
            IEnumerator<PJL> enumerator = entries.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    entry = enumerator.Current;
                    names.Add(entry.SG);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }
        private IList<string> GetDirectories()
        {
            List<string> names = new List<string>();
            ICollection<PJL> entries = device.I.DB((KGK)this, XDF.I(24977), QYE.AB, false);
            AddNames(names, entries);
            return names;
        }
        /// <summary>
        /// Gathers two root entries, each followed by its listing, then two more listings. A null
        /// root is not added, and a set base.RB after any call returns what has been gathered so
        /// far.
        /// </summary>
        private IList<PJL> GetEntries()
        {
            List<PJL> entries = new List<PJL>();
            FYE root = device.I.vj(XDF.I(24986));
            if (root != null)
            {
                entries.Add(root);
            }
            if (base.RB)
            {
                return entries;
            }
            ICollection<PJL> found = device.I.DB((KGK)this, XDF.I(24986), QYE.Z | QYE.AB, XDF.I(25005), true);
            entries.AddRange(found);
            if (base.RB)
            {
                return entries;
            }
            root = device.I.vj(XDF.I(25014));
            if (root != null)
            {
                entries.Add(root);
            }
            if (base.RB)
            {
                return entries;
            }
            found = device.I.DB((KGK)this, XDF.I(25014), QYE.Z | QYE.AB, true);
            entries.AddRange(found);
            if (base.RB)
            {
                return entries;
            }
            found = device.I.DB((KGK)this, XDF.I(25047), QYE.Z | QYE.AB, true);
            entries.AddRange(found);
            if (base.RB)
            {
                return entries;
            }
            found = device.I.DB((KGK)this, XDF.I(25068), QYE.Z | QYE.AB, true);
            entries.AddRange(found);
            return entries;
        }
        /// <summary>
        /// Directory records have size 0 and use the current local time for all three times.
        /// </summary>
        private void WriteDirectory(string domain, string path, NAF protection, int mode)
        {
            DateTime now = DateTime.Now;
            WriteRecord(domain, path, now, now, now, 0UL, mode, protection, 0, FEF.I);
        }
        /// <summary>
        /// Only directory and file entries produce a record. Files get their size from CNK.I and
        /// NoProtection; directories get size 0 and Default.
        /// </summary>
        private void WriteEntry(string domain, string root, PJL entry, int propertyCount)
        {
            string path = RPK.AB(root, entry.SG);
            if (entry.KZ == NJL.Directory)
            {
                WriteRecord(domain, path, ((OJL)entry).JZ, ((OJL)entry).IZ, ((OJL)entry).HZ, 0UL, 16877, NAF.Default, propertyCount, FEF.I);
            }
            else if (entry.KZ == NJL.File)
            {
                WriteRecord(domain, path, ((OJL)entry).JZ, ((OJL)entry).IZ, ((OJL)entry).HZ, (ulong)CNK.I(entry), 33188, NAF.NoProtection, propertyCount, FEF.I);
            }
        }
        /// <summary>
        /// Fields are written back to back with no separators, so their order and widths define the
        /// record.
        /// </summary>
        private void WriteRecord(string domain, string path, DateTime accessed, DateTime modified, DateTime created, ulong size, int mode, NAF protection, int propertyCount, byte[] hash = null)
        {
            Write(domain);
            Write(path);
            Write(YHF.I);
            WriteBlob(hash);
            uint inode = (lastInode = lastInode + 1);
            Write(YHF.I);
            Write(ONK.I((ushort)mode));
            Write(ONK.Z(0u));
            Write(ONK.Z(inode));
            Write(ONK.Z(501u));
            Write(ONK.Z(501u));
            DateTime accessTime = accessed;
            DateTime empty = default(DateTime);
            AGF.I(ref empty);
            // When ZHF.I returns true for the access time and the AGF.I-prepared value, the
            // modified time is written as the access time.
            if (ZHF.I(accessTime, empty))
            {
                accessed = modified;
            }
            // Written in the order modified, accessed, created, which differs from the parameter
            // order.
            Write(ONK.Z((uint)YNK.FB(modified)));
            Write(ONK.Z((uint)YNK.FB(accessed)));
            Write(ONK.Z((uint)YNK.FB(created)));
            Write(ONK.Z(size));
            Write((byte)protection);
            Write((byte)propertyCount);
        }
        /// <summary>
        /// Stops at the first property reached after base.RB is set; a null array writes nothing.
        /// </summary>
        private void WriteProperties(MAF.LAF[] properties)
        {
            if (properties != null)
            {
                MAF.LAF property;
                MAF.LAF[] items = properties;
                for (int index = 0; index < items.Length; index++)
                {
                    property = items[index];
                    if (base.RB)
                    {
                        return;
                    }
                    WriteProperty(property.I, property.jx);
                }
            }
        }
        /// <summary>
        /// A bool is written as a single byte. Each supported type sets data once, and FEF.I is
        /// used when no type matches.
        /// </summary>
        private void WriteProperty(string name, object value)
        {
            byte[] data;
            // Each check matches the exact boxed type, so a boxed ushort never takes the short
            // branch, and types such as long, byte or double fall to FEF.I.
            if (value as bool? != null)
            {
                byte[] single = new byte[1];
                single[0] = (byte)((bool)value ? 1 : 0);
                data = single;
            }
            else if (value as short? != null)
            {
                data = JPK.I((short)value);
            }
            else if (value as int? != null)
            {
                data = JPK.I((int)value);
            }
            else if (value as ushort? != null)
            {
                data = JPK.I((ushort)value);
            }
            else if (value as uint? != null)
            {
                data = JPK.Z((uint)value);
            }
            else if (value as string != null)
            {
                data = Encoding.UTF8.GetBytes((string)value);
            }
            else if (value as Guid? != null)
            {
                data = COK.Z((Guid)value);
            }
            else
            {
                data = FEF.I;
            }
            WriteProperty(name, data);
        }
        /// <summary>
        /// With a null name, neither name nor value is written.
        /// </summary>
        private void WriteProperty(string name, byte[] value)
        {
            if (name != null)
            {
                Write(name);
                WriteBlob(value);
            }
        }
        private void Write(byte[] data)
        {
            writer.Write(data);
        }
        private void Write(byte value)
        {
            writer.Write(value);
        }
        /// <summary>
        /// A blob is a two-byte length from ONK.I followed by the bytes; lengths are capped at
        /// 65534 so 65535 can mark null. Example: 70000 bytes writes length 65534 and only the
        /// first 65534 bytes.
        /// </summary>
        private void WriteBlob(byte[] data)
        {
            if (data != null)
            {
                int length = Math.Min(65534, data.Length);
                writer.Write(ONK.I((ushort)length));
                writer.Write(data, 0, length);
            }
            else
            {
                writer.Write(ONK.I((ushort)65535));
            }
        }
        /// <summary>
        /// Uses the blob layout on the UTF-8 bytes, so the cap counts bytes, not characters; null
        /// writes only the 65535 marker.
        /// </summary>
        private void Write(string text)
        {
            if (text != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                int length = Math.Min(65534, data.Length);
                writer.Write(ONK.I((ushort)length));
                writer.Write(data, 0, length);
            }
            else
            {
                writer.Write(ONK.I((ushort)65535));
            }
        }
    }
}
