/*
 * Exposes MTP phones and players to the rest of the program through libmtp. Devices are found and
 * opened by an id of the form VID:PID:address:locationId, and each opened native device struct is
 * kept in a static map under that id. Most public methods look the device up in mOpenRawDeviceMap
 * under that string and give back an empty, zero, false or null result when it is absent, so a
 * cached GetDevice must succeed first. Listing runs storage, then folders, then playlists, then
 * files, because each file is placed by looking up its parent among the items already listed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ServiceProcess;
using ZALRELIN.Common;
using LIBMTP_file_t = System.IntPtr;
using LIBMTP_album_t = System.IntPtr;
using LIBMTP_playlist_t = System.IntPtr;
using LIBMTP_track_t = System.IntPtr;
using LIBMTP_filesampledata_t = System.IntPtr;
using LIBMTP_folder_t = System.IntPtr;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;

namespace ZALRELIN.Device.MTP
{
    public static class PlatformAdapter
    {
        /// <summary>
        /// Folder that ReadFileToStream writes its downloads to; Path.GetTempPath ends with a
        /// directory separator, so file names are appended to it directly.
        /// </summary>
        public static String tempPath = Path.GetTempPath();
        /// <summary>
        /// Raw devices from the latest scan. DetectMtpDevice empties and refills it, and the
        /// private GetDevice reads it right after; both run only while the public GetDevice holds
        /// _Root.
        /// </summary>
        private static List<LIBMTP_raw_device_struct> prawdevices = new List<LIBMTP_raw_device_struct>();

        // static variable for device root 
        private static object _Root = new object();

         // open raw device hand map
        private static Dictionary<string, LibMtpdevice> mOpenRawDeviceMap = new Dictionary<string, LibMtpdevice>();
        // open device map
        private static Dictionary<String, LIBMTP_mtpdevice_struct> mOpenTmpDeviceMap = new Dictionary<String, LIBMTP_mtpdevice_struct>();

        /// <summary>
        /// Rescans the bus into prawdevices, calling LIBMTP_Init before every scan. On a detection
        /// error, or when no devices are found, the list is left empty because it was cleared
        /// first.
        /// </summary>
        private static void DetectMtpDevice()
        {
            prawdevices.Clear();
            IntPtr pdevice = IntPtr.Zero;
            Int32 numfound = 0;
            LibMtpApi.LIBMTP_Init();
            LIBMTP_error_number_t ret = LibMtpApi.LIBMTP_Detect_Raw_Devices(ref pdevice, ref numfound);
            if (ret == LIBMTP_error_number_t.LIBMTP_ERROR_NONE && numfound > 0)
            {
                // Serves as the size template for Marshal.SizeOf. Each iteration assigns it a
                // fresh value from PtrToStructure before the Add, so the list entries stay
                // separate.
                LIBMTP_raw_device_struct devEntry = new LIBMTP_raw_device_struct();
                for (int i = 0; i < numfound; i++)
                {
                    // Each raw-device entry is read at base + index * struct size from the array
                    // libmtp returned. For example, with a 16-byte struct the third entry starts
                    // at base + 32.
                    devEntry = (LIBMTP_raw_device_struct)Marshal.PtrToStructure((IntPtr)(pdevice.ToInt64() + Marshal.SizeOf(devEntry) * i), typeof(LIBMTP_raw_device_struct));
                    prawdevices.Add(devEntry);
                }
            }
        }

        /// <summary>
        /// Opens a device and reads its identity strings into the ref arguments. An empty psn opens
        /// it cached into mOpenRawDeviceMap, where the rest of this class finds it; a non-empty psn
        /// opens it uncached into mOpenTmpDeviceMap. Returns deviceId on success and null when the
        /// device is not found or will not open. When the id is already cached it returns at once,
        /// and the ref arguments keep the caller's values.
        /// </summary>
        public static object GetDevice(String deviceId, String psn, ref string Manufacturer, ref string SerialNumber, ref string Model, ref string FriendlyName, ref string FirmwareVer)
        {

            // This test runs without the lock so that an opened device returns quickly; it is
            // repeated inside the locked block because another thread may open the same id in
            // between.
            if (mOpenRawDeviceMap.ContainsKey(deviceId))
            {
                Loger.WriteLine("get in map device 000 ", LogLevel.Error);
                return deviceId;
            }


            lock (_Root)
            {
                if (mOpenRawDeviceMap.ContainsKey(deviceId))
                {
                    Loger.WriteLine("get in map device 111 ", LogLevel.Error);
                    return deviceId;
                }

                // A non-empty psn selects an uncached, temporary open; a null or empty psn keeps
                // cached mode.
                bool IsCache = true;
                if (!String.IsNullOrEmpty(psn))
                {
                    IsCache = false;
                }
                // An earlier temporary open of this id is released and dropped before the device
                // is opened again, and then the thread waits two seconds. Because _Root is held,
                // other GetDevice and FreeMtpDevice callers wait as well.
                if (mOpenTmpDeviceMap.ContainsKey(deviceId))
                {
                    LIBMTP_mtpdevice_struct tmpDevue = mOpenTmpDeviceMap[deviceId];
                    LibMtpApi.LIBMTP_Release_Device(ref tmpDevue);
                    mOpenTmpDeviceMap.Remove(deviceId);
                    System.Threading.Thread.Sleep(2 * 1000);
                }

                // A try count of 1 means one scan and one open attempt with no 500 ms waits, so a
                // device that is not ready yet fails here at once.
                IntPtr pmtpDevice = GetDevice(deviceId, 1, IsCache);
                if (pmtpDevice != IntPtr.Zero)
                {
                    LIBMTP_mtpdevice_struct mtpdevice = new LIBMTP_mtpdevice_struct();
                    // The native struct is copied into managed memory once. Every later libmtp
                    // call for this device passes this copy, or the one stored in a map, by ref.
                    mtpdevice = (LIBMTP_mtpdevice_struct)Marshal.PtrToStructure(pmtpDevice, typeof(LIBMTP_mtpdevice_struct));

                    IntPtr pSerialNumber = IntPtr.Zero;
                    // Each of the five getters returns a pointer to an ANSI string, read with
                    // PtrToStringAnsi. A null pointer leaves the matching ref argument as the
                    // caller passed it.
                    pSerialNumber = LibMtpApi.LIBMTP_Get_Serialnumber(ref mtpdevice);
                    if (IntPtr.Zero != pSerialNumber)
                    {
                        SerialNumber = Marshal.PtrToStringAnsi(pSerialNumber);
                    }

                    IntPtr pManufacturer = IntPtr.Zero;
                    pManufacturer = LibMtpApi.LIBMTP_Get_Manufacturername(ref mtpdevice);
                    if (IntPtr.Zero != pManufacturer)
                    {
                        Manufacturer = Marshal.PtrToStringAnsi(pManufacturer);
                    }

                    IntPtr pModel = IntPtr.Zero;
                    pModel = LibMtpApi.LIBMTP_Get_Modelname(ref mtpdevice);
                    if (IntPtr.Zero != pModel)
                    {
                        Model = Marshal.PtrToStringAnsi(pModel);
                    }

                    IntPtr pFriendlyName = IntPtr.Zero;
                    pFriendlyName = LibMtpApi.LIBMTP_Get_Friendlyname(ref mtpdevice);
                    if (IntPtr.Zero != pFriendlyName)
                    {
                        FriendlyName = Marshal.PtrToStringAnsi(pFriendlyName);
                    }

                    IntPtr pFirmwareVer = IntPtr.Zero;
                    pFirmwareVer = LibMtpApi.LIBMTP_Get_Deviceversion(ref mtpdevice);
                    if (IntPtr.Zero != pFirmwareVer)
                    {
                        FirmwareVer = Marshal.PtrToStringAnsi(pFirmwareVer);
                    }
                    Loger.WriteLine("LIBMTP_Open_Raw_Device_Uncached open :" + deviceId, LogLevel.Error);

                    // Only cached opens become visible to the other methods. An uncached struct
                    // stays in mOpenTmpDeviceMap until the next GetDevice for this id releases it.
                    if (IsCache)
                    {
                        mOpenRawDeviceMap[deviceId] = new LibMtpdevice(mtpdevice);
                    }
                    else
                    {
                        mOpenTmpDeviceMap[deviceId] = mtpdevice;
                    }
                    return deviceId;
                }
                Loger.WriteLine("LIBMTP_Open_Raw_Device_Uncached open fail :" + deviceId, LogLevel.Error);

            }


            return null;
        }
         
        /// <summary>
        /// Finds the raw device whose vendor id, product id and device number match the first three
        /// parts of deviceId, then opens it. It scans up to tryCount times and then tries the open
        /// up to tryCount times, pausing 500 ms between attempts but not after the last. Returns
        /// the native device pointer, or zero when the id is malformed, no device matches or every
        /// open fails.
        /// </summary>
        private static IntPtr GetDevice(String deviceId, int tryCount, bool isCache)
        {
            // VID:PID:address:locationId
            string[] strdevid = deviceId.Split(':');
            // Exactly four colon-separated parts are required, though locationId is never
            // compared. For example, "1234:5678:3:9" gives vid 1234, pid 5678 and devNum 3. The
            // parts are parsed as decimal, and a non-numeric part throws FormatException.
            if (strdevid.Length != 4)
            {
                Loger.WriteLine("GetDevice deviceId type should{VID:PID:address:locationId} error:" + deviceId, LogLevel.Warn);
                return IntPtr.Zero;
            }
            int vid = int.Parse(strdevid[0]);
            int pid = int.Parse(strdevid[1]);
            int devNum = int.Parse(strdevid[2]);

            LIBMTP_raw_device_struct mtpdevice = new LIBMTP_raw_device_struct();
            bool isfind = false;
            IntPtr pmtpdevie = IntPtr.Zero;

            int count = tryCount;
            // With tryCount 3 the scans start at about 0, 500 and 1000 ms, and the loop stops at
            // the first match.
            while (count > 0)
            {
                DetectMtpDevice();
                foreach (LIBMTP_raw_device_struct raw in prawdevices)
                {
                    // The first matching entry wins; if two entries share vendor id, product id
                    // and device number, the later ones are not considered.
                    LIBMTP_raw_device_struct tmpdev = raw;
                    if (tmpdev.device_entry.vendor_id == vid && tmpdev.device_entry.product_id == pid
                        && tmpdev.devnum == devNum)
                    {
                        mtpdevice = tmpdev;
                        isfind = true;
                        break;
                    }
                }
                if (isfind)
                {
                    break;
                }
                count--;
                if (count > 0)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }

            if (isfind)
            {
                int trycount = tryCount;
                while (trycount > 0)
                {
                    // The isCache flag from GetDevice chooses between libmtp's cached and uncached
                    // open calls.
                    if (isCache)
                    {
                        pmtpdevie = LibMtpApi.LIBMTP_Open_Raw_Device(ref mtpdevice);
                    }
                    else
                    {
                        pmtpdevie = LibMtpApi.LIBMTP_Open_Raw_Device_Uncached(ref mtpdevice);
                    }
                    if (pmtpdevie != IntPtr.Zero)
                    {
                        break;
                    }
                    trycount--;
                    if (trycount > 0)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }

            }
            else
            {
                // Logs each detected device in vid:pid:devnum form so it can be compared with the
                // id that was requested.
                Loger.WriteLine("deviceId not find:" + deviceId, LogLevel.Error);
                foreach (LIBMTP_raw_device_struct raw in prawdevices)
                {
                    LIBMTP_raw_device_struct tmpdev = raw;
                    Loger.WriteLine(string.Format("DetectMtpDevice={0}:{1}:{2}", tmpdev.device_entry.vendor_id,
                        tmpdev.device_entry.product_id, tmpdev.devnum), LogLevel.Error);
                }
            }

            return pmtpdevie;
        }

        /// <summary>
        /// Takes _Root so that removing an id does not interleave with GetDevice checking and
        /// adding the same id.
        /// </summary>
        public static void FreeMtpDevice(MtpDevice device)
        {
            Loger.WriteLine(string.Format("Free Mtp Device  on map {0}", device.DeviceID), LogLevel.Error);
            // This only removes the entry from the map (CloseDevice releases the native device),
            // and later calls for this id will open it again.
            lock (_Root)
            {
                mOpenRawDeviceMap.Remove(device.DeviceID);
            }
        }
        /// <summary>
        /// Releases the native device held for this id but leaves the entry in mOpenRawDeviceMap,
        /// so the other methods still find the id until FreeMtpDevice removes it. An id that is not
        /// in the map is ignored, and no lock is taken here.
        /// </summary>
        public static void CloseDevice(MtpDevice device)
        {
            LibMtpdevice opened;
            if (mOpenRawDeviceMap.TryGetValue(device.DeviceID, out opened))
            {
                LibMtpApi.LIBMTP_Release_Device(ref opened.mtpdevice);
            }
        }

        //***********************************************************************
        // object

        public static MtpObject GetRootMtpObject(MtpDevice device)
        {
            // Builds the root object in memory only, with no parent, the path "/", an empty
            // ObjectID and the normal type; no device call is made.
            return new MtpObject(device, null, "/", String.Empty, MTP_File_Type.MTP_normal);
        }

        /// <summary>
        /// Lists the storages of an opened device as MtpStorage objects under the given root. A
        /// device whose key is empty or not opened gives an empty list.
        /// </summary>
        public static List<MtpStorage> GetStorageMtpObjects(MtpObject rootObjct)
        {
            List<MtpStorage> retList = new List<MtpStorage>();

            String strPnp = (String)rootObjct.MTPDevice.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    // Only the first storage pointed to by pStorage is reported. Its numeric
                    // storage id becomes the ObjectID that GetAllMtpItems converts back to a uint.
                    // A locked screen leaves pStorage zero, and then no storage is listed.
                    if (IntPtr.Zero != mOpenRawDeviceMap[strPnp].mtpdevice.pStorage)
                    {
                        LIBMTP_devicestorage_struct mtpstorage = (LIBMTP_devicestorage_struct)Marshal.PtrToStructure(mOpenRawDeviceMap[strPnp].mtpdevice.pStorage, typeof(LIBMTP_devicestorage_struct));
                        // Folder paths grow from this "/MobilePhone" path. For example, a
                        // top-level folder named Music under this storage gets the path
                        // "/MobilePhone/Music" in EnumMtpfolders.
                        retList.Add(new MtpStorage(rootObjct.MTPDevice, rootObjct, "/MobilePhone", ((int)mtpstorage.id).ToString()));
                    }
                }
                else
                {
                    Trace.WriteLine("MtpDeviceInMap mOpenRawDeviceMap not find:" + strPnp);
                }
            }
            Trace.WriteLine("MtpDeviceInMap pnpObj is null ");
            return retList;
        }

        /// <summary>
        /// Walks the libmtp folder tree depth first from one node. The node becomes an MtpObject of
        /// type MTP_folder under parent_object, its sibling chain is walked with the same parent,
        /// and its child chain is walked with the new object as parent. Each folder is added before
        /// the folders under it. ObjectID is folder_id cast to int and written in decimal, so an id
        /// above int.MaxValue appears negative, and the (uint)int.Parse calls elsewhere turn it
        /// back.
        /// </summary>
        private static void EnumMtpfolders(MtpObject parent_object, LIBMTP_folder_struct folders, ref List<MtpObject> objList)
        {
            var foldersname = Marshal.PtrToStringAnsi(folders.pname);

            string parentpath = parent_object.FullPath;
            // The separator is added only when it is missing, so a parent path of "/" gives
            // "/Music" and not "//Music".
            if (!parentpath.EndsWith("/"))
            {
                parentpath += "/";
            }
            parentpath += foldersname;
            MtpObject obj = new MtpObject(parent_object.MTPDevice, parent_object, parentpath, ((int)folders.folder_id).ToString(), MTP_File_Type.MTP_folder);
            objList.Add(obj);
            IntPtr psibling = folders.pSibling;
            IntPtr pchild = folders.pChild;
            if (IntPtr.Zero != psibling)
            {
                // Siblings recurse with the same parent_object and children recurse with obj, so
                // each nesting level extends the path by one name.
                LIBMTP_folder_struct subfolder = (LIBMTP_folder_struct)Marshal.PtrToStructure(psibling, typeof(LIBMTP_folder_struct));
                EnumMtpfolders(parent_object, subfolder, ref objList);
            }
            if (IntPtr.Zero != pchild)
            {
                LIBMTP_folder_struct subfolder = (LIBMTP_folder_struct)Marshal.PtrToStructure(pchild, typeof(LIBMTP_folder_struct));
                EnumMtpfolders(obj, subfolder, ref objList);
            }
        }
        /// <summary>
        /// Scans objList for the first object whose ObjectID, parsed as int and cast to uint,
        /// equals item_id; it returns null when nothing matches. For example, the string
        /// "-2147483647" parses to -2147483647 and casts to uint 2147483649. Every ObjectID in the
        /// list must parse as int, which holds for the folders and files this class adds.
        /// </summary>
        private static MtpObject GetMtpFolderObjById(uint item_id, ref List<MtpObject> objList)
        {
            uint curItemId = 0;
            foreach (MtpObject mtpObj in objList)
            {
                curItemId = (uint)int.Parse(mtpObj.ObjectID);
                if (curItemId == item_id)
                {
                    return mtpObj;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the playlist ids of the device by walking libmtp's linked playlist list from
        /// its head. The walk stops at the end of the list or at the first entry with no name, and
        /// a device with no playlists gives an empty list.
        /// </summary>
        private static List<uint> EnumMtpPlayLists(ref LIBMTP_mtpdevice_struct libdeviceObj)
        {
            List<uint> ret = new List<uint>();
            ret.Clear();
            IntPtr pList= IntPtr.Zero;
            pList = LibMtpApi.LIBMTP_Get_Playlist_List(ref libdeviceObj);
            if (IntPtr.Zero != pList)
            {
                LIBMTP_playlist_struct playlistObj = (LIBMTP_playlist_struct)Marshal.PtrToStructure(pList, typeof(LIBMTP_playlist_struct));
                while (IntPtr.Zero != playlistObj.pname)
                {
                    ret.Add(playlistObj.playlist_id);
                    if (playlistObj.pNext != IntPtr.Zero)
                    {
                        playlistObj = (LIBMTP_playlist_struct)Marshal.PtrToStructure(playlistObj.pNext, typeof(LIBMTP_playlist_struct));
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Linear membership test, called once per listed file, so a listing costs files times
        /// playlists comparisons.
        /// </summary>
        private static bool FindisPlaylistID(List<uint> plistids,uint id)
        {
            bool ret = false;
            foreach(uint item in plistids)
            {
                if (item == id)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Walks the device's whole file list and adds each item whose parent id matches an object
        /// already in objList; items without such a parent are skipped. Items whose id is in
        /// plistids become MtpPlayList objects and all others become MtpFileObject with their size.
        /// The lookup uses objList as it grows, so folders must already be in it when this runs.
        /// </summary>
        private static void EnumMtpFiles(ref LIBMTP_mtpdevice_struct libdeviceObj, List<uint> plistids,  ref List<MtpObject> objList)
        {
            IntPtr pfileList = IntPtr.Zero;
            pfileList = LibMtpApi.LIBMTP_Get_Filelisting_With_Callback(ref libdeviceObj, null, IntPtr.Zero);
            if (IntPtr.Zero != pfileList)
            {
                LIBMTP_file_struct libfiles = (LIBMTP_file_struct)Marshal.PtrToStructure(pfileList, typeof(LIBMTP_file_struct));
                // The walk ends at an entry with no file name or after the last entry.
                while (IntPtr.Zero != libfiles.pfilename)
                {
                    var name = Marshal.PtrToStringAnsi(libfiles.pfilename);
                    MtpObject parent = GetMtpFolderObjById(libfiles.parent_id, ref objList);
                    // With no matching parent the entry is passed over and the walk moves to the
                    // next one without adding anything.
                    if (null == parent)
                    {
                        if (libfiles.pNext != IntPtr.Zero)
                        {
                            libfiles = (LIBMTP_file_struct)Marshal.PtrToStructure(libfiles.pNext, typeof(LIBMTP_file_struct));
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        // For example, the parent "/MobilePhone/Music" and the name "a.mp3" give
                        // "/MobilePhone/Music/a.mp3".
                        string fullpath = parent.FullPath;
                        if (!fullpath.EndsWith("/"))
                        {
                            fullpath += "/";
                        }
                        fullpath += name;
                        // The item id goes through an int cast so it has the same signed decimal
                        // form as the folder ObjectIDs that GetMtpFolderObjById parses.
                        // A playlist is listed as an MtpPlayList, of the type the playlist
                        // loaders look for.
                        if (FindisPlaylistID(plistids, libfiles.item_id))
                        {
                            // The playlist object is given the bare name, while the file objects
                            // below get the full path.
                            objList.Add(new MtpPlayList(parent.MTPDevice, parent, name, ((int)libfiles.item_id).ToString()));
                        }
                        else
                        {
                            MtpFileObject fileobj = new MtpFileObject(parent.MTPDevice, parent, fullpath, ((int)libfiles.item_id).ToString(), MTP_File_Type.MTP_normal);
                            // The native file size is cast from ulong to long for the object.
                            fileobj.FileSize = (long)libfiles.filesize;
                            objList.Add(fileobj);
                        }
                        if (libfiles.pNext != IntPtr.Zero)
                        {
                            libfiles = (LIBMTP_file_struct)Marshal.PtrToStructure(libfiles.pNext, typeof(LIBMTP_file_struct));
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores which object is asked for and returns every listed item of its device, exactly
        /// as GetAllMtpItems does.
        /// </summary>
        public static List<MtpObject> GetMtpChidrens(MtpObject mtp_object)
        {
            return GetAllMtpItems(mtp_object.MTPDevice);
        }

        /// <summary>
        /// Builds the full item list of an opened device as one flat list whose Parent links form
        /// the tree: the folders of its first storage object, then its files and playlists. Returns
        /// null when the device is not opened, where other methods here return an empty list.
        /// </summary>
        public  static List<MtpObject> GetAllMtpItems(MtpDevice device)
        {
            String strPnp = (String)device.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    MtpObject rootObj = device.StorageMtpObjects[0];
                    // The storage id is the ObjectID that GetStorageMtpObjects set, converted back
                    // to uint.
                    uint storageId = Convert.ToUInt32(rootObj.ObjectID);
                    List<MtpObject> objList = new List<MtpObject>();
                    IntPtr folderlist = IntPtr.Zero;
                    folderlist = LibMtpApi.LIBMTP_Get_Folder_List_For_Storage(ref mOpenRawDeviceMap[strPnp].mtpdevice, storageId);
                    if (IntPtr.Zero != folderlist)
                    {
                        LIBMTP_folder_struct folders = (LIBMTP_folder_struct)Marshal.PtrToStructure(folderlist, typeof(LIBMTP_folder_struct));
                        // When the head entry has no name the folder list stays empty, and the
                        // file walk then finds no parents and skips every file.
                        if (folders.pname != IntPtr.Zero)
                        {
                            EnumMtpfolders(rootObj, folders, ref objList);
                        }
                    }

                    // Playlist ids are gathered before the file walk because that walk needs them
                    // to tell playlists from files.
                    List<UInt32> plistidlist = EnumMtpPlayLists(ref mOpenRawDeviceMap[strPnp].mtpdevice);
                    EnumMtpFiles(ref mOpenRawDeviceMap[strPnp].mtpdevice, plistidlist, ref objList);
                    return objList;
                }
                else
                {
                    Loger.WriteLine(String.Format("GetAllMtpObjectChidrens mOpenRawDeviceMap not strPnp = {0}", strPnp), LogLevel.Info);
                }
            }
            Trace.WriteLine("GetAllMtpObjectChidrens MtpDevice ont open or null ");

            return null;
        }

        /// <summary>
        /// Always returns a new empty list without querying the device.
        /// </summary>
        public static List<MtpObject> GetMtpObjectChidrens(MtpObject mtp_object)
        {
            List<MtpObject> objList = new List<MtpObject>();
            return objList;
        }
        /// <summary>
        /// Reports through isLock whether the opened device has no storage pointer, and always
        /// returns true. When the pointer is missing it also calls LIBMTP_Get_Storage with 1 on the
        /// struct stored in the map and logs the result, so the storage can be loaded into that
        /// struct for later calls. A device that is not in the map leaves isLock false.
        /// </summary>
        public static bool IsLockScreen(MtpDevice device, ref bool isLock)
        {
            isLock = false;
            String strPnp = (String)device.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    if (IntPtr.Zero == mOpenRawDeviceMap[strPnp].mtpdevice.pStorage)
                    {
                        isLock = true;
                        int ret = LibMtpApi.LIBMTP_Get_Storage(ref mOpenRawDeviceMap[strPnp].mtpdevice, 1);
                        Loger.WriteLine(String.Format("LibMtpApi.LIBMTP_Get_Storage strPnp = {0},ret = {1}", strPnp, ret), LogLevel.Info);

                    }
                }
            }
            else
            {
                Loger.WriteLine(String.Format("MtpDevice ont open or null error strPnp = {0}", strPnp), LogLevel.Info);
                Trace.WriteLine("IsLockScreen MtpDevice ont open or null error .........");
            }
            return true;
        }
        /// <summary>
        /// Runs the same check as the overload above but returns the flag itself. The result is
        /// true only when the device is in the map with no storage pointer; an empty key or an
        /// unopened device gives false.
        /// </summary>
        public static bool IsLockScreen(MtpDevice device)
        {
            bool isLock = false;
            String strPnp = (String)device.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    if (IntPtr.Zero == mOpenRawDeviceMap[strPnp].mtpdevice.pStorage)
                    {
                        isLock = true;
                        int ret = LibMtpApi.LIBMTP_Get_Storage(ref mOpenRawDeviceMap[strPnp].mtpdevice, 1);
                        Loger.WriteLine(String.Format("LibMtpApi.LIBMTP_Get_Storage strPnp = {0},ret = {1}", strPnp, ret), LogLevel.Info);

                    }
                }
            }
            else
            {
                Loger.WriteLine(String.Format("MtpDevice ont open or null error strPnp = {0}", strPnp), LogLevel.Info);
                Trace.WriteLine("IsLockScreen MtpDevice ont open or null error .........");
            }
            return isLock;
        }

        /// <summary>
        /// Returns null without querying the device.
        /// </summary>
        public static List<string> GetObjectsKeysByName(MtpDevice device, Dictionary<string, int> namedict)
        {
            return null;
        }
        /// <summary>
        /// Returns false and deletes nothing.
        /// </summary>
        public static bool DeleteObjectsByKeys(MtpDevice device, IEnumerable<string> ids)
        {
            return false;
        }

        /// <summary>
        /// Asks the device for its serial number on every call through the stored struct. The
        /// result is an empty string when the key is empty, the device is not opened, or libmtp
        /// returns no string.
        /// </summary>
        public static string DeviceSerialNumber(MtpDevice device)
        {
            String retValue = String.Empty;
            String strPnp = (String)device.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    IntPtr retPtr = IntPtr.Zero;
                    retPtr = LibMtpApi.LIBMTP_Get_Serialnumber(ref mOpenRawDeviceMap[strPnp].mtpdevice);
                    if (IntPtr.Zero != retPtr)
                    {
                        retValue = Marshal.PtrToStringAnsi(retPtr);
                    }
                }
            }
            else
            {
                Trace.WriteLine("DeviceSerialNumber MtpDevice ont open or null error .........");
            }
            return retValue;
        }

        /// <summary>
        /// Follows the same pattern as DeviceSerialNumber, for the model name.
        /// </summary>
        public static string DeviceModel(MtpDevice device)
        {
            String retValue = String.Empty;
            String strPnp = (String)device.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    IntPtr retPtr = IntPtr.Zero;
                    retPtr = LibMtpApi.LIBMTP_Get_Modelname(ref mOpenRawDeviceMap[strPnp].mtpdevice);
                    if (IntPtr.Zero != retPtr)
                    {
                        retValue = Marshal.PtrToStringAnsi(retPtr);
                    }
                }
            }
            else
            {
                Trace.WriteLine("DeviceModel MtpDevice ont open or null error .........");
            }
            return retValue;

        }

        /// <summary>
        /// Follows the same pattern as DeviceSerialNumber, for the device version string.
        /// </summary>
        public static string DeviceFirmwareVer(MtpDevice device)
        {
            String retValue = String.Empty;
            String strPnp = (String)device.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    IntPtr retPtr = IntPtr.Zero;
                    retPtr = LibMtpApi.LIBMTP_Get_Deviceversion(ref mOpenRawDeviceMap[strPnp].mtpdevice);
                    if (IntPtr.Zero != retPtr)
                    {
                        retValue = Marshal.PtrToStringAnsi(retPtr);
                    }
                }
            }
            else
            {
                Trace.WriteLine("DeviceFirmwareVer MtpDevice ont open or null error .........");
            }
            return retValue;
        }

        /// <summary>
        /// Follows the same pattern as DeviceSerialNumber, for the manufacturer name.
        /// </summary>
        public static string DeviceManufacturer(MtpDevice device)
        {
            String retValue = String.Empty;
            String strPnp = (String)device.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    IntPtr retPtr = IntPtr.Zero;
                    retPtr = LibMtpApi.LIBMTP_Get_Manufacturername(ref mOpenRawDeviceMap[strPnp].mtpdevice);
                    if (IntPtr.Zero != retPtr)
                    {
                        retValue = Marshal.PtrToStringAnsi(retPtr);
                    }
                }
            }
            else
            {
                Trace.WriteLine("DeviceManufacturer MtpDevice ont open or null error .........");
            }
            return retValue;
        }

        /// <summary>
        /// Does nothing; the device's name is left unchanged.
        /// </summary>
        public static void SetFriendlyName(MtpDevice device, string newName)
        {
        }
        /// <summary>
        /// Follows the same pattern as DeviceSerialNumber, for the friendly name.
        /// </summary>
        public static string DeviceFriendlyName(MtpDevice device)
        {
            String retValue = String.Empty;
            String strPnp = (String)device.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    IntPtr retPtr = IntPtr.Zero;
                    retPtr = LibMtpApi.LIBMTP_Get_Friendlyname(ref mOpenRawDeviceMap[strPnp].mtpdevice);
                    if (IntPtr.Zero != retPtr)
                    {
                        retValue = Marshal.PtrToStringAnsi(retPtr);
                    }
                }
            }
            else
            {
                Trace.WriteLine("DeviceFriendlyName MtpDevice ont open or null error .........");
            }
            return retValue;
        }

        /// <summary>
        /// Returns MaxCapacity of the first storage of an opened device, or 0 otherwise.
        /// IsLockScreen runs first both to skip a device with no storage pointer, which would
        /// otherwise be marshalled from address zero, and to ask libmtp to load the storage.
        /// </summary>
        public static ulong GetStorageToTalSpace(MtpStorage storageObj)
        {
            ulong value = 0;
            if (IsLockScreen(storageObj.MTPDevice))
            {
                return value;
            }
            String strPnp = (String)storageObj.MTPDevice.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    LIBMTP_devicestorage_struct storageinfo = (LIBMTP_devicestorage_struct)Marshal.PtrToStructure(mOpenRawDeviceMap[strPnp].mtpdevice.pStorage, typeof(LIBMTP_devicestorage_struct));    value = storageinfo.MaxCapacity;
                }
            }
            else
            {
                Trace.WriteLine("GetStorageToTalSpace MtpDevice ont open or null error .........");
            }
            return value;
        }
  
        /// <summary>
        /// Follows the same flow as GetStorageToTalSpace but returns FreeSpaceInBytes of the first
        /// storage.
        /// </summary>
        public static ulong GetStorageAvaiableSpace(MtpStorage storageObj)
        {
            ulong value = 0;
            if (IsLockScreen(storageObj.MTPDevice))
            {
                return value;
            }
            String strPnp = (String)storageObj.MTPDevice.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    LIBMTP_devicestorage_struct storageinfo = (LIBMTP_devicestorage_struct)Marshal.PtrToStructure(mOpenRawDeviceMap[strPnp].mtpdevice.pStorage, typeof(LIBMTP_devicestorage_struct));    value = storageinfo.FreeSpaceInBytes;
                }
            }
            else
            {
                Trace.WriteLine("GetStorageAvaiableSpace MtpDevice ont open or null error .........");
            }
            return value;
        }

        /// <summary>
        /// Searches the device's cached items for an exact FullPath match, compared
        /// case-sensitively under the current culture. It returns a new MtpFileObject of folder
        /// type carrying the match's parent and ObjectID, whatever type the cached item has, or
        /// null when no cached path matches.
        /// </summary>
        public static MtpFileObject GetMtpFolderByPath(MtpDevice device, string fullPath)
        {
            List<MtpObject> objs = device.GetCacheItems();
            foreach (MtpObject obj in objs)
            {
                if (String.Compare(obj.FullPath, fullPath) == 0)
                {
                    return new MtpFileObject(device, obj.Parent, fullPath, obj.ObjectID, MTP_File_Type.MTP_folder);
                }
            }
             return null;
        }


        /// <summary>
        /// Creates a folder named by the last part of the path, under the cached folder given by
        /// the rest of the path. The new object is added to the device cache so that later path
        /// lookups find it.
        /// </summary>
        public static MtpFileObject CreateFolder(MtpDevice device, string fullPath)
        {
            // Path.GetDirectoryName normalises "/" to "\" on Windows; the slashes are turned back
            // so that the parent path matches the cached FullPath, which uses "/".
            string dir = Path.GetDirectoryName(fullPath).Replace('\\', '/');
            // For example, "/MobilePhone/Music/New" gives dir "/MobilePhone/Music" and foldername
            // "New".
            string foldername = Path.GetFileName(fullPath);
            MtpObject parentobj = GetMtpFolderByPath(device, dir);
            String strPnp = (String)device.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                  // The parent id is the signed decimal ObjectID cast back to uint. libmtp returns
                  // the new folder id, and 0 is taken as failure, which makes this method return
                  // null.
                  uint retid = LibMtpApi.LIBMTP_Create_Folder(ref mOpenRawDeviceMap[strPnp].mtpdevice, foldername, (uint)int.Parse(parentobj.ObjectID), 0);
                  if (retid > 0)
                  {
                      MtpFileObject retobj = new MtpFileObject(parentobj.MTPDevice, parentobj, fullPath, ((int)retid).ToString(), MTP_File_Type.MTP_folder);
                      device.AddCacheItem(retobj);
                      return retobj;
                  }
                }
            }
            else
            {
                Trace.WriteLine("GetStorageAvaiableSpace MtpDevice ont open or null error .........");
            }
            return null;
        }

        /// <summary>
        /// Returns false and deletes nothing.
        /// </summary>
        public static bool DelMtpFolder(MtpObject object_mtp)
        {
            bool ret = false;
            return ret;
        }

            
            
        /// <summary>
        /// Runs a program with its standard error redirected, reads all of that output, writes it
        /// to the console and returns it. The output is read before WaitForExit because a child
        /// that fills the error pipe would otherwise block while this thread waits for it to exit.
        /// </summary>
        private static string runCmdTool(string filename, string Arguments)
        {

            Process proc = new Process();
            proc.EnableRaisingEvents = false;
            proc.StartInfo.FileName = filename;
            proc.StartInfo.Arguments = Arguments;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.UseShellExecute = false;

            proc.Start();
            string ret = proc.StandardError.ReadToEnd();
            Console.WriteLine("Errorinfo = " + ret);
            proc.WaitForExit();
            proc.Close();
            return ret;
        }

        /// <summary>
        /// Copies a device file into a new temporary file and returns it opened as a stream. The
        /// whole file is transferred before the method returns, and the result is null when the
        /// device is not opened or the copy fails.
        /// </summary>
        public static Stream ReadFileToStream(MtpObject object_mtp, AsyncTask task)
        {
            String strPnp = (String)object_mtp.MTPDevice.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    // A GUID name keeps separate downloads apart while the original extension is
                    // kept; for example, "song.mp3" becomes the temp folder path, then a GUID,
                    // then ".mp3".
                    String name = object_mtp.Name;
                    // create local file to temp.
                    string localfilename = tempPath + Guid.NewGuid().ToString() + Path.GetExtension(name);
                    // ObjectID holds the id in signed decimal; parsing it as int and casting to
                    // uint restores the device id.
                    uint fileid = (uint)int.Parse(object_mtp.ObjectID);
                    int result = LibMtpApi.LIBMTP_Get_File_To_File(ref mOpenRawDeviceMap[strPnp].mtpdevice, fileid, localfilename, null, IntPtr.Zero);
                    A.TemporaryFileStream retStream = null;
                    // libmtp reports success as 0; any other result makes this method return null.
                    if (result == 0)
                    {
                        Trace.WriteLine("read " + object_mtp.FullPath + " success");
                        retStream = new A.TemporaryFileStream(localfilename, FileMode.Open);
                    }
                    return retStream;
                }
            }
            else
            {
                Trace.WriteLine("ReadFileToStream MtpDevice ont open or null error .........");
            }
            return null;
        }

        /// <summary>
        /// Adapts one stream to TagLib's file abstraction and hands out that stream for both
        /// reading and writing. CloseStream does nothing, so the stream stays open and is the
        /// caller's to close.
        /// </summary>
        private class MediaFile : TagLib.File.IFileAbstraction
        {
            public MediaFile(String name, Stream stream)
            {
                this.name = name;
                this.stream = stream;
            }
            String name;
            Stream stream;

            public String Name { get { return name; } }

            public Stream ReadStream { get { return stream; } }

            public Stream WriteStream { get { return stream; } }

            public void CloseStream(Stream stream)
            {
            }
        }

        /// <summary>
        /// Holds the state of one upload: the source stream, a 16 KB copy buffer, the task used for
        /// progress and cancellation, and the two callbacks that libmtp calls during
        /// LIBMTP_Send_File_From_Handler.
        /// </summary>
        private class SendFile
        {
            public SendFile(String strPnp, MtpObject object_mtp, Stream sourceStream)
            {
                this.strPnp = strPnp;
                this.object_mtp = object_mtp;
                this.sourceStream = sourceStream;
                // The delegates are kept in fields so that they stay reachable, and are not
                // garbage collected, while native code calls them during the send.
                getDataFunc = new LIBMTP_DataGetFunc(OnGetData);
                progressFunc = new LIBMTP_progressfunc_t(OnProgress);
                buffer = new byte[16384];
            }

            string strPnp;
            MtpObject object_mtp;
            Stream sourceStream;
            LIBMTP_DataGetFunc getDataFunc;
            LIBMTP_progressfunc_t progressFunc;
            byte[] buffer;
            AsyncTask task;
            /// <summary>
            /// Starts at -1 so that the first progress callback is reported even at 0 percent.
            /// </summary>
            int lastPercent = -1;
            /// <summary>
            /// Sends sourceStream as a new file, named after object_mtp, into its parent folder.
            /// Returns the new object id in signed decimal, or an empty string on failure.
            /// object_mtp.Parent must be set and its ObjectID must be numeric.
            /// </summary>
            public String Send(AsyncTask task)
            {
                this.task = task;
                String retValue = String.Empty;
                String name = object_mtp.Name;
                Trace.WriteLine("libmtp start  write local file .. " + object_mtp.Name);
                Console.WriteLine("libmtp start  write file .. " + object_mtp.Name);
                LIBMTP_file_struct mtpfileobj = new LIBMTP_file_struct();
                // The size is taken from Length, while OnGetData reads from the stream's current
                // position, so the two agree only when the stream is at position 0.
                mtpfileobj.filesize = (ulong)sourceStream.Length;
                // The name is copied into unmanaged ANSI memory for the native struct and freed
                // after the send, whether it succeeds or fails.
                mtpfileobj.pfilename = Marshal.StringToHGlobalAnsi(name);
                mtpfileobj.filetype = PlatformAdapter.Find_filetypeByName(name);
                string sparentid = object_mtp.Parent.ObjectID;
                mtpfileobj.parent_id = (uint)int.Parse(sparentid);
                mtpfileobj.storage_id = 0;
                mtpfileobj.modificationdate = 0;
                int ret = LibMtpApi.LIBMTP_Send_File_From_Handler(ref PlatformAdapter.mOpenRawDeviceMap[strPnp].mtpdevice, getDataFunc,IntPtr.Zero, ref mtpfileobj, progressFunc,IntPtr.Zero);
                if (ret != 0)
                {
                    // On failure libmtp's error stack is cleared so its errors are not left on the
                    // device struct for later calls, and then the thread waits five seconds.
                    LibMtpApi.LIBMTP_Clear_Errorstack(ref PlatformAdapter.mOpenRawDeviceMap[strPnp].mtpdevice);
                    Console.WriteLine("WriteMtpFile error." + ret.ToString()+object_mtp.Name);
                    Thread.Sleep(5000);
                }
                else
                {
                    // On success the id assigned by the device is returned and object_mtp is added
                    // to the device cache; object_mtp's own ObjectID is not changed here.
                    retValue = ((int)mtpfileobj.item_id).ToString(); 
                    object_mtp.MTPDevice.AddCacheItem(object_mtp);
                }
                Marshal.FreeHGlobal(mtpfileobj.pfilename);
                return retValue;
            }

            /// <summary>
            /// Reports whole percentages to the task only when they rise; for example, 3000 of
            /// 12000 bytes gives 25. Returns 1 once the task is cancelled and 0 otherwise, and with
            /// no task it always returns 0.
            /// </summary>
            int OnProgress(long sent, long total, IntPtr data)
            {
                int retValue = 0;
                if (task != null)
                {
                    Int32 curpec = (Int32)(sent * 100 / total);
                    if (curpec > lastPercent)
                    {
                        lastPercent = curpec;
                        ((BaseAsyncTask)task).OnProgress(curpec);
                    }
                    if (((BaseAsyncTask)task).IsCancelled)
                    {
                        retValue = 1;
                    }
                }
                return retValue;
            }

            /// <summary>
            /// Fills libmtp's buffer from the source stream with at most 16384 bytes per call, so a
            /// request for 65536 bytes reads 16384, and gotlen is 0 at the end of the stream. The
            /// bytes pass through the managed buffer into data. Returns 2 when the task is
            /// cancelled and 0 otherwise.
            /// </summary>
            Int16 OnGetData(IntPtr param, IntPtr priv, int wantlen, IntPtr data, out int gotlen)
            {
                wantlen = Math.Min(buffer.Length, wantlen);
                gotlen = sourceStream.Read(buffer, 0, wantlen);
                if (gotlen > 0)
                {
                    Marshal.Copy(buffer, 0, data, gotlen);
                }
                return (((BaseAsyncTask)task).IsCancelled) ? (short)2: (short)0;
            }
        }
        /// <summary>
        /// Uploads sourceStream as object_mtp, and objid receives the id the device gives the new
        /// file. The result is true only when an id came back; an unopened device leaves objid
        /// empty and returns false.
        /// </summary>
        public static bool WriteMtpFile(MtpObject object_mtp, AsyncTask task, Stream sourceStream, out string objid)
        {
            objid = String.Empty;
            String strPnp = (String)object_mtp.MTPDevice.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    SendFile sendFile = new SendFile(strPnp,object_mtp,sourceStream);
                    objid = sendFile.Send(task);
                }
                return (!String.IsNullOrEmpty(objid));
            }
            else
            {
                Trace.WriteLine("WriteMtpFile MtpDevice ont open or null error ........."+object_mtp.Name);
            }
            return false;
        }



        public static bool DeleteMtpFile(MtpObject object_mtp)
        {
            return false;
        }

        public static long GetMtpFileSize(MtpObject object_mtp)
        {
            return 0;
        }

        /// <summary>
        /// Reads the track ids of a playlist from the device and returns them as decimal strings.
        /// An unopened device or an unknown playlist gives an empty list.
        /// </summary>
        public static List<string> ReadPlaylistFile(MtpObject object_mtp)
        {
            List<string> retList = new List<string>();
            retList.Clear();
            String strPnp = (String)object_mtp.MTPDevice.Device;
            if (!String.IsNullOrEmpty(strPnp))
            {
                if (mOpenRawDeviceMap.ContainsKey(strPnp))
                {
                    IntPtr retobj = IntPtr.Zero;
                    retobj = LibMtpApi.LIBMTP_Get_Playlist(ref mOpenRawDeviceMap[strPnp].mtpdevice, (uint)int.Parse(object_mtp.ObjectID));
                    if (IntPtr.Zero != retobj)
                    {
                         LIBMTP_playlist_struct playobj = (LIBMTP_playlist_struct)Marshal.PtrToStructure(retobj,typeof(LIBMTP_playlist_struct));
                         int curvalue = 0;    
                         for (int i = 0; i < playobj.no_tracks; i++)
                         {
                             // The tracks are a native array of 4-byte ids read as int, so with
                             // no_tracks 3 they are read at offsets 0, 4 and 8. Ids above
                             // int.MaxValue come out negative, which matches the ObjectID form.
                             curvalue = Marshal.ReadInt32(playobj.pTracks, i * 4);
                             retList.Add(curvalue.ToString());
                         }
                    }
                }
            }
            else
            {
                Trace.WriteLine("ReadPlaylistFile MtpDevice ont open or null error .........");
            }
            return retList;
        }

        /// <summary>
        /// Makes the playlist in its parent folder (id 0, no folder, lets libmtp choose its
        /// playlist folder) under the object's name; objid is the id the device gave it, empty on
        /// failure.
        /// </summary>
        public static bool CreatePlaylistFile(MtpObject object_mtp, List<string> trackIds, out string objid)
        {
            objid = String.Empty;
            String strPnp = (String)object_mtp.MTPDevice.Device;
            if (!String.IsNullOrEmpty(strPnp) && mOpenRawDeviceMap.ContainsKey(strPnp))
            {
                LIBMTP_playlist_struct playobj = new LIBMTP_playlist_struct();
                playobj.parent_id = (object_mtp.Parent == null) ? 0 : (uint)int.Parse(object_mtp.Parent.ObjectID);
                playobj.storage_id = 0;
                // The name is copied into unmanaged ANSI memory for the native call and freed
                // right after, whatever the outcome.
                playobj.pname = Marshal.StringToHGlobalAnsi(object_mtp.Name);
                if (WritePlaylist(strPnp, ref playobj, trackIds, true))
                {
                    // The new playlist id is read from playobj after the create call, which is why
                    // playobj is passed by ref through WritePlaylist.
                    objid = ((int)playobj.playlist_id).ToString();
                }
                Marshal.FreeHGlobal(playobj.pname);
                return (!String.IsNullOrEmpty(objid));
            }
            Trace.WriteLine("CreatePlaylistFile MtpDevice ont open or null error .........");
            return false;
        }

        /// <summary>
        /// Replaces the tracks of the device's playlist, which keeps its folder, and its name unless
        /// a new one is given (the object takes it once written); a device that gives the playlist
        /// a new id in doing so leaves that id in the object.
        /// </summary>
        public static bool UpdatePlaylistFile(MtpObject object_mtp, List<string> trackIds, string name)
        {
            String strPnp = (String)object_mtp.MTPDevice.Device;
            if (!String.IsNullOrEmpty(strPnp) && mOpenRawDeviceMap.ContainsKey(strPnp))
            {
                // The playlist is read back from the device first, so the write starts from its
                // current name, folder and storage fields.
                IntPtr retobj = LibMtpApi.LIBMTP_Get_Playlist(ref mOpenRawDeviceMap[strPnp].mtpdevice, (uint)int.Parse(object_mtp.ObjectID));
                if (IntPtr.Zero != retobj)
                {
                    LIBMTP_playlist_struct playobj = (LIBMTP_playlist_struct)Marshal.PtrToStructure(retobj, typeof(LIBMTP_playlist_struct));
                    if (name != null)
                    {
                        // A new name goes into unmanaged memory that is freed below; without a new
                        // name, the name pointer read from the device is passed on unchanged.
                        playobj.pname = Marshal.StringToHGlobalAnsi(name);
                    }
                    bool updated = WritePlaylist(strPnp, ref playobj, trackIds, false);
                    // ObjectID is copied from the struct whether or not the update succeeded.
                    object_mtp.ObjectID = ((int)playobj.playlist_id).ToString();
                    if (name != null)
                    {
                        Marshal.FreeHGlobal(playobj.pname);
                        if (updated)
                        {
                            // Only the last path part is replaced: "/MobilePhone/Music/old" with
                            // the name "new" gives "/MobilePhone/Music/new".
                            object_mtp.FullPath = object_mtp.FullPath.Substring(0, object_mtp.FullPath.LastIndexOf('/') + 1) + name;
                        }
                    }
                    return updated;
                }
                return false;
            }
            Trace.WriteLine("UpdatePlaylistFile MtpDevice ont open or null error .........");
            return false;
        }

        /// <summary>
        /// The track ids go to libmtp as an array of 4-byte ids, the inverse of ReadPlaylistFile.
        /// </summary>
        private static bool WritePlaylist(String strPnp, ref LIBMTP_playlist_struct playobj, List<string> trackIds, bool create)
        {
            // no_tracks and pTracks are set here for both create and update, replacing whatever
            // track list the struct held.
            playobj.no_tracks = (uint)trackIds.Count;
            // At least 4 bytes are allocated, so an empty list still passes a valid pointer
            // alongside no_tracks 0; three ids take 12 bytes.
            playobj.pTracks = Marshal.AllocHGlobal(Math.Max(1, trackIds.Count) * 4);
            for (int i = 0; i < trackIds.Count; i++)
            {
                // Each id string is parsed as int, so the negative form of an id above
                // int.MaxValue writes back the same 32 bits.
                Marshal.WriteInt32(playobj.pTracks, i * 4, int.Parse(trackIds[i]));
            }
            int ret = create ? LibMtpApi.LIBMTP_Create_New_Playlist(ref mOpenRawDeviceMap[strPnp].mtpdevice, ref playobj)
                : LibMtpApi.LIBMTP_Update_Playlist(ref mOpenRawDeviceMap[strPnp].mtpdevice, ref playobj);
            // The array is freed right after the call and the pointer is cleared, so the struct
            // the caller keeps holds no pointer to freed memory.
            Marshal.FreeHGlobal(playobj.pTracks);
            playobj.pTracks = IntPtr.Zero;
            if (ret != 0)
            {
                LibMtpApi.LIBMTP_Clear_Errorstack(ref mOpenRawDeviceMap[strPnp].mtpdevice);
                Console.WriteLine("WritePlaylist error." + ret.ToString());
            }
            return (ret == 0);
        }


        /// <summary>
        /// Maps the extension of a file name to the libmtp file type sent with an upload. The dot
        /// is dropped and the rest is lower-cased, so "Song.MP3" gives "mp3" and the MP3 type; a
        /// name with no extension, or with one not listed, gives UNKNOWN.
        /// </summary>
        private static LIBMTP_filetype_t Find_filetypeByName(string filename)
        {
            string ext = Path.GetExtension(filename);
            if (ext.Length > 0)
            {
                // GetExtension returns the extension with its dot, or an empty string; only a
                // non-empty result has the dot removed.
                ext = ext.Substring(1);
            }
            ext = ext.ToLower();
            LIBMTP_filetype_t ret;
            if (String.Compare(ext, "wav") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_WAV;
            }
            else if (String.Compare(ext, "mp3") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_MP3;
            }
            else if (String.Compare(ext, "wma") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_WMA;
            }
            else if (String.Compare(ext, "ogg") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_OGG;
            }
            else if (String.Compare(ext, "mp4") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_MP4;
            }
            else if (String.Compare(ext, "wmv") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_WMV;
            }
            else if (String.Compare(ext, "avi") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_AVI;
            }
            else if ((String.Compare(ext, "mpeg") == 0) || (String.Compare(ext, "mpg") == 0))
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_MPEG;
            }
            else if (String.Compare(ext, "asf") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_ASF;
            }
            else if ((String.Compare(ext, "qt") == 0) || (String.Compare(ext, "mov") == 0))
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_QT;
            }
            else if ((String.Compare(ext, "jpg") == 0) || (String.Compare(ext, "jpeg") == 0) || (String.Compare(ext, "jpe") == 0))
            {
                // jpg, jpeg and jpe all map to this one type.
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_JPEG;
            }
            else if (String.Compare(ext, "jfif") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_JFIF;
            }
            else if (String.Compare(ext, "tif") == 0 || String.Compare(ext, "tiff") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_TIFF;
            }
            else if (String.Compare(ext, "bmp") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_BMP;
            }
            else if (String.Compare(ext, "gif") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_GIF;
            }
            else if (String.Compare(ext, "pic") == 0 || String.Compare(ext, "pict") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_PICT;
            }
            else if (String.Compare(ext, "png") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_PNG;
            }
            else if (String.Compare(ext, "wmf") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_WINDOWSIMAGEFORMAT;
            }
            else if (String.Compare(ext, "ics") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_VCALENDAR2;
            }
            else if (String.Compare(ext, "exe") == 0 || String.Compare(ext, "com") == 0 || String.Compare(ext, "bat") == 0 || String.Compare(ext, "dll") == 0 || String.Compare(ext, "sys") == 0)
            {
                // All five of these executable and library extensions are sent as the same type.
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_WINEXEC;
            }
            else if (String.Compare(ext, "aac") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_AAC;
            }
            else if (String.Compare(ext, "mp2") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_MP2;
            }
            else if (String.Compare(ext, "flac") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_FLAC;
            }
            else if (String.Compare(ext, "m4a") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_M4A;
            }
            else if (String.Compare(ext, "doc") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_DOC;
            }
            else if (String.Compare(ext, "xml") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_XML;
            }
            else if (String.Compare(ext, "xls") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_XLS;
            }
            else if (String.Compare(ext, "ppt") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_PPT;
            }
            else if (String.Compare(ext, "mht") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_MHT;
            }
            else if (String.Compare(ext, "jp2") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_JP2;
            }
            else if (String.Compare(ext, "jpx") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_JPX;
            }
            else if (String.Compare(ext, "bin") == 0)
            {
                // The bin extension is sent as the firmware type.
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_FIRMWARE;
            }
            else if (String.Compare(ext, "vcf") == 0)
            {
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_VCARD3;
            }
            else
            {
                // Every extension not matched above, including the empty one, falls through to
                // UNKNOWN.
                ret = LIBMTP_filetype_t.LIBMTP_FILETYPE_UNKNOWN;
            }
            return ret;
        }



    }

}
