using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;
using ZALRELIN.Device.MTP;

namespace Tests.Part019
{
    public class MtpTests
    {
        static object CallAdapter(string name, params object[] args)
        {
            MethodInfo method = typeof(PlatformAdapter).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
            return method.Invoke(null, args);
        }

        // Opening goes through the MTP phone's stand-in (mapped by 019_A.dll.config): with no phone plugged
        // the id is not among the detected devices, and a malformed id is refused before detection.
        [Fact]
        public void CreateDevice_WithoutThatPhone_GivesNull()
        {
            Assert.Null(MtpDeviceHelper.CreateDevice("4660:22136:1:0"));
            Assert.Null(MtpDeviceHelper.CreateDevice("4660:22136:1"));
        }

        // libmtp's folder list becomes objects whose paths run from the storage: a sibling keeps
        // the parent, a child hangs under the folder just made.
        [Fact]
        public void FolderList_BuildsPathsAndParents()
        {
            var allocated = new List<IntPtr>();
            Func<uint, string, IntPtr, IntPtr, IntPtr> folder = (id, name, sibling, child) =>
            {
                var record = new LIBMTP_folder_struct { folder_id = id, pname = Marshal.StringToHGlobalAnsi(name), pSibling = sibling, pChild = child };
                IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(record));
                Marshal.StructureToPtr(record, p, false);
                allocated.Add(record.pname);
                allocated.Add(p);
                return p;
            };
            IntPtr dcim = folder(3, "DCIM", IntPtr.Zero, IntPtr.Zero);
            IntPtr music = folder(1, "Music", dcim, folder(2, "Playlist", IntPtr.Zero, IntPtr.Zero));
            var device = new MtpDevice("1:2:3:4", "1:2:3:4", "", "", "", "", "");
            var storage = new MtpStorage(device, null, "/MobilePhone", "65537");
            var args = new object[] { storage, Marshal.PtrToStructure(music, typeof(LIBMTP_folder_struct)), new List<MtpObject>() };
            try
            {
                CallAdapter("EnumMtpfolders", args);
            }
            finally
            {
                allocated.ForEach(Marshal.FreeHGlobal);
            }
            var list = (List<MtpObject>)args[2];
            Assert.Equal(new[] { "/MobilePhone/Music", "/MobilePhone/DCIM", "/MobilePhone/Music/Playlist" }, list.ConvertAll(o => o.FullPath));
            Assert.Same(storage, list[1].Parent);
            Assert.Same(list[0], list[2].Parent);
            Assert.Equal("2", list[2].ObjectID);
            Assert.Equal(MTP_File_Type.MTP_folder, list[2].FileType);
        }

        // A locked phone's storage pointer is zero: no storage is listed, and it is asked for again.
        [Fact]
        public void LockedPhone_ListsNoStorage()
        {
            var map = (Dictionary<string, LibMtpdevice>)typeof(PlatformAdapter).GetField("mOpenRawDeviceMap", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            map["8:8:8:8"] = new LibMtpdevice(new LIBMTP_mtpdevice_struct());
            IntPtr storage = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LIBMTP_devicestorage_struct)));
            try
            {
                var device = new MtpDevice("8:8:8:8", "8:8:8:8", "", "", "", "", "");
                Assert.Empty(device.StorageMtpObjects);
                Marshal.StructureToPtr(new LIBMTP_devicestorage_struct { id = 65537 }, storage, false);
                map["8:8:8:8"].mtpdevice.pStorage = storage;
                Assert.Equal("65537", device.StorageMtpObjects[0].ObjectID);
            }
            finally
            {
                map.Remove("8:8:8:8");
                Marshal.FreeHGlobal(storage);
            }
        }

        [Fact]
        public void FileTypes_ComeFromTheExtension()
        {
            Assert.Equal(LIBMTP_filetype_t.LIBMTP_FILETYPE_JPEG, CallAdapter("Find_filetypeByName", "IMG_1.JPE"));
            Assert.Equal(LIBMTP_filetype_t.LIBMTP_FILETYPE_QT, CallAdapter("Find_filetypeByName", "clip.mov"));
            Assert.Equal(LIBMTP_filetype_t.LIBMTP_FILETYPE_VCARD3, CallAdapter("Find_filetypeByName", "all.vcf"));
            Assert.Equal(LIBMTP_filetype_t.LIBMTP_FILETYPE_UNKNOWN, CallAdapter("Find_filetypeByName", "README"));
        }

        // The records are read from and written to libmtp's memory, so they must have its 64-bit
        // layout (time_t is 8 bytes there).
        [Fact]
        public void Records_HaveLibmtpsLayout()
        {
            Assert.Equal(112, Marshal.SizeOf(typeof(LIBMTP_mtpdevice_struct)));
            Assert.Equal(24, (int)Marshal.OffsetOf(typeof(LIBMTP_mtpdevice_struct), "pStorage"));
            Assert.Equal(36, (int)Marshal.OffsetOf(typeof(LIBMTP_raw_device_struct), "devnum"));
            Assert.Equal(24, (int)Marshal.OffsetOf(typeof(LIBMTP_device_entry_struct), "product_id"));
            Assert.Equal(40, (int)Marshal.OffsetOf(typeof(LIBMTP_file_struct), "filetype"));
            Assert.Equal(56, Marshal.SizeOf(typeof(LIBMTP_file_struct)));
            Assert.Equal(32, (int)Marshal.OffsetOf(typeof(LIBMTP_folder_struct), "pChild"));
            Assert.Equal(32, (int)Marshal.OffsetOf(typeof(LIBMTP_playlist_struct), "no_tracks"));
            Assert.Equal(24, (int)Marshal.OffsetOf(typeof(LIBMTP_devicestorage_struct), "FreeSpaceInBytes"));
        }

        // On a device that is not open nothing is listed, read or written, and the folder lookup
        // only sees the cache, matching the whole path.
        [Fact]
        public void DeviceNotOpen_UsesOnlyTheCache()
        {
            var device = new MtpDevice("9:9:9:9", "9:9:9:9", "", "", "", "", "");
            var file = new MtpFileObject(device, null, "/MobilePhone/a.mp3", "7", MTP_File_Type.MTP_normal);
            Assert.Empty(device.GetCacheItems());
            Assert.Null(file.readMtpFile(null));
            Assert.False(file.writeMtpFile(null, new System.IO.MemoryStream(new byte[3])));
            device.AddCacheItem(new MtpObject(device, null, "/MobilePhone/Music", "12", MTP_File_Type.MTP_folder));
            Assert.Null(device.GetMtpFolderByPath("/MobilePhone/music"));
            MtpFileObject found = device.GetMtpFolderByPath("/MobilePhone/Music");
            Assert.Equal("12", found.ObjectID);
            Assert.Equal("Music", found.Name);
        }
    }
}
