/*
 * Connects to USB devices through a native library, keeps the opened device handles in static
 * caches, and offers folder and file listing, storage figures, descriptive strings, download to a
 * temp file and upload from a stream. A caller first connects with I(string, ...). That call
 * enumerates raw devices in GetUSBDevList and matches one by bus, address and a third field in
 * GetMTDeviceWithSN. It then opens the device and stores the handle in devDict, or in
 * devDictNoRegister when a non-empty Z is given. Every other public method turns its device object
 * into a key with StringCast.From and reads devDict, returning an empty or default value when the
 * key is absent. Uploads run through the nested TYD, which feeds native callbacks from a managed
 * buffer; deviceLock is taken only by connect and release.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Utilities;
using Tasks;

namespace A
{
    public static class UYD
    {
        /// <summary>
        /// Downloads are written to dg + a new Guid + the item's extension; Path.GetTempPath
        /// returns a path ending in a separator, so no separator is added between the two.
        /// </summary>
        public static string dg = Path.GetTempPath();

        /** 系统中USB设备列表 */
        static List<HYD> usbDevList = new List<HYD>();

        /** 设备操作锁对象 */
        static object deviceLock = new object();

        /** 设备缓存表 */
        static Dictionary<string, VYD> devDict = new Dictionary<string, VYD>();

        /** 设备缓存表 */
        static Dictionary<string, KYD> devDictNoRegister = new Dictionary<string, KYD>();

        /** 
         * 主体函数，获取usb设备列表
         */
        private static void GetUSBDevList()
        {
            usbDevList.Clear();

            IntPtr usbDevListPtr = IntPtr.Zero;
            int usbDevCount = 0;
            CYD.I();
            if (EYD.ERR_NONE == CYD.I(ref usbDevListPtr, ref usbDevCount))
            {
                if (usbDevCount > 0)
                {
                    // temp first serves only as the argument to Marshal.SizeOf; each loop pass
                    // then overwrites it with a fresh copy before adding it.
                    HYD temp = new HYD();
                    LibMtpRawDeviceStructReset.Reset(ref temp);

                    for (int i = 0; i < usbDevCount; i++)
                    {
                        // The address of element i is the base address plus i times the marshalled
                        // HYD size. With a 24-byte struct, for example, element 2 starts 48 bytes
                        // past the base.
                        IntPtr p = IntPtrFromInt64.From((uint)Int32FromIntPtr.From(usbDevListPtr) + (Marshal.SizeOf(temp) * i));
                        temp = (HYD)Marshal.PtrToStructure(p, typeof(HYD));
                        usbDevList.Add(temp);
                    }
                }
            }
        }

        #region basic
        public static Object I(string I, string Z,
                                          ref string AB,
                                          ref string BB,
                                          ref string CB,
                                          ref string DB,
                                          ref string EB)
        {
            // Fast path without the lock. When the id is already cached, the ref strings are
            // returned untouched, so they keep whatever the caller passed in.
            if (devDict.ContainsKey(I))
            {
                VPK.I(NCE.I(2141), (UPK)1);
                return I;
            }
            lock (deviceLock)
            {
                // Checked again under the lock because another thread may have connected the same
                // id between the first check and acquiring deviceLock; without this the device
                // would be opened twice.
                if (devDict.ContainsKey(I))
                {
                    VPK.I(NCE.I(2186), (UPK)1);
                    return I;
                }
                bool bRegister = true;
                if (!String.IsNullOrEmpty(Z))
                {
                    bRegister = false;
                }

                // A stale unregistered handle for this id is released through CYD.AB and forgotten
                // before reopening. The 2000 ms sleep happens inside deviceLock, so any other
                // connect or release waits behind it.
                if (devDictNoRegister.ContainsKey(I))
                {
                    KYD temp = devDictNoRegister[I];
                    CYD.AB(ref temp);
                    devDictNoRegister.Remove(I);
                    System.Threading.Thread.Sleep(2000);
                }

                // retry = 1 means a single enumeration pass and a single open attempt, with no
                // sleeps in GetMTDeviceWithSN.
                IntPtr mtType = GetMTDeviceWithSN(I, 1, bRegister);
                if (IntPtr.Zero != mtType)
                {
                    KYD f = new KYD();
                    LibMtpMtpdeviceStructReset.Reset(ref f);
                    // The local struct is first filled by LibMtpMtpdeviceStructReset.Reset and then fully overwritten from
                    // native memory, so only the PtrToStructure result is used afterwards.
                    f = (KYD)Marshal.PtrToStructure(mtType, typeof(KYD));
                    // Each native getter's pointer is read as an ANSI string; when a getter
                    // returns IntPtr.Zero, the matching ref parameter keeps its incoming value.
                    IntPtr i = IntPtr.Zero;
                    i = CYD.jc(ref f);
                    if (IntPtr.Zero != i)
                    {
                        BB = Marshal.PtrToStringAnsi(i);
                    }
                    IntPtr n = IntPtr.Zero;
                    n = CYD.ja(ref f);
                    if (IntPtr.Zero != n)
                    {
                        AB = Marshal.PtrToStringAnsi(n);
                    }
                    IntPtr d = IntPtr.Zero;
                    d = CYD.jb(ref f);
                    if (IntPtr.Zero != d)
                    {
                        CB = Marshal.PtrToStringAnsi(d);
                    }
                    IntPtr f1 = IntPtr.Zero;
                    f1 = CYD.CB(ref f);
                    if (IntPtr.Zero != f1)
                    {
                        DB = Marshal.PtrToStringAnsi(f1);
                    }
                    IntPtr sn = IntPtr.Zero;
                    sn = CYD.BB(ref f);
                    if (IntPtr.Zero != sn)
                    {
                        EB = Marshal.PtrToStringAnsi(sn);
                    }

                    VPK.I(StringPairConcatenation.Of(NCE.I(2231), I), (UPK)1);
                    // Only registered handles become visible to the other public methods, because
                    // they all look in devDict alone.
                    if (bRegister)
                    {
                        devDict[I] = new VYD(f);
                    }
                    else
                    {
                        devDictNoRegister[I] = f;
                    }

                    return I;
                }
                else
                {
                    VPK.I(StringPairConcatenation.Of(NCE.I(2308), I), (UPK)1);
                }
            }
            // Reached when GetMTDeviceWithSN returns IntPtr.Zero; the failure has already been
            // logged with the id.
            return null;
        }

        /// <summary>
        /// The id must give 4 colon-separated parts. The first three are parsed with int.Parse (a
        /// non-numeric part throws FormatException) and compared to HYD.I.bh, HYD.I.bi and HYD.bl;
        /// the fourth part is not read. For example, "3:7:2:x" matches bus 3, address 7, bl 2.
        /// Returns the opened device pointer, or IntPtr.Zero when no device matches or every open
        /// attempt fails.
        /// </summary>
        static IntPtr GetMTDeviceWithSN(string id, int retry = 1, bool bRegister = true)
        {
            string[] terms = id.Split(':');
            // Any result other than 4 from LDE.I on the split parts is logged at level 16 and
            // returns IntPtr.Zero before any parsing.
            if (LDE.I(terms) != 4)
            {
                VPK.I(StringPairConcatenation.Of(NCE.I(2395), id), (UPK)16);
                return IntPtr.Zero;
            }

            int bus = int.Parse(terms[0]);
            int addr = int.Parse(terms[1]);
            int size = int.Parse(terms[2]);

            HYD hmtType = new HYD();
            LibMtpRawDeviceStructReset.Reset(ref hmtType);
            bool find = false;
            IntPtr dev = IntPtr.Zero;

            int attempts = retry;
            // retry bounds both this scan loop and the open loop below, with a 500 ms pause only
            // between attempts. retry = 3 therefore means at most three scans and 1000 ms of
            // waiting before giving up.
            while (attempts > 0)
            {
                GetUSBDevList();
                foreach (HYD hsType in usbDevList)
                {
                    // The first enumerated device matching all three fields wins. The break leaves
                    // only the foreach; the find flag then ends the while loop.
                    if (hsType.I.bh == bus)
                    {
                        if (hsType.I.bi == addr)
                        {
                            if (hsType.bl == size)
                            {
                                hmtType = hsType;
                                find = true;
                                break;
                            }
                        }
                    }
                }
                if (find) break;
                --attempts;
                if (attempts > 0)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }

            if (find)
            {
                int p = retry;
                while (p > 0)
                {
                    // The same bRegister choice made by the caller picks between the two native
                    // open calls, CYD.I and CYD.Z.
                    if (bRegister)
                    {
                        dev = CYD.I(ref hmtType);
                    }
                    else
                    {
                        dev = CYD.Z(ref hmtType);
                    }
                    if (dev != IntPtr.Zero) break;
                    --p;
                    if (p > 0)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }
            else
            {
                // On a miss, logs the wanted id followed by the bus, address and bl of every
                // device seen in the last scan, so the mismatch can be compared by eye.
                VPK.I(StringPairConcatenation.Of(NCE.I(2527), id), (UPK)1);
                foreach (HYD hsType in usbDevList)
                {
                    VPK.I(string.Format(NCE.I(2564), hsType.I.bh, hsType.I.bi, hsType.bl), (UPK)1);
                }
            }
            return dev;
        }

        /**
         * 释放设备
         */
        public static void I(YYD I)
        {
            VPK.I(string.Format(NCE.I(2619), I.Z), (UPK)1);
            // Releases the native KYD handle and drops the cache entry while holding deviceLock.
            lock (deviceLock)
            {
                VYD dev;
                if (devDict.TryGetValue(I.Z, out dev))
                {
                    CYD.AB(ref dev.I);
                }
                bool bRemoved = devDict.Remove(I.Z);
            }
        }

        public static void Z(YYD I)
        {

        }

        /**
         * 检索根目录
         */
        public static BZD jd(YYD I)
        {
            // Root item whose path is the separator string NCE.I(2674), the same string the tree
            // builder inserts between path parts, with an empty id and kind WYD.I.
            return new BZD(I, null, NCE.I(2674), string.Empty, WYD.I);
        }

        public static List<DZD> I(BZD I)
        {
            List<DZD> subExFolderItems = new List<DZD>();

            // Both StringCast.From(I.I.I) here and StringCast.From(I.I) in the other methods are assumed to map a
            // device object to its devDict key. An empty key skips all work.
            string sn = StringCast.From(I.I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    // devDict[sn].I.AB points to a JYD block; while it is null (a locked screen)
                    // nothing is listed. I(YYD, ref bool) or jf asks for it again.
                    if (IntPtr.Zero != devDict[sn].I.AB)
                    {
                        JYD jmtDevInfoType = (JYD)Marshal.PtrToStructure(devDict[sn].I.AB, typeof(JYD));
                        subExFolderItems.Add(new DZD(I.I, I, NCE.I(2677), ((int)jmtDevInfoType.I).ToString()));
                    }
                }
                else
                {
                    Trace.WriteLine(StringPairConcatenation.Of(NCE.I(2702), sn));
                }
            }
            // Written on every call, whether or not an item was added.
            Trace.WriteLine(NCE.I(2787));

            return subExFolderItems;
        }

        /**递归函数用于构建树结果*/
        private static void I(BZD I, NYD Z, ref List<BZD> AB)
        {
            string folderName = Marshal.PtrToStringAnsi(Z.cl);
            string parentPath = I.I;
            if (!parentPath.EndsWith(NCE.I(2674)))
            {
                parentPath = StringPairConcatenation.Of(parentPath, NCE.I(2674));
            }
            parentPath = StringPairConcatenation.Of(parentPath, folderName);
            // The node id is cast to int before ToString so that it round-trips through
            // (uint)int.Parse in the lookup below; an id of 4294967295 is stored as "-1".
            BZD a = new BZD(I.I, I, parentPath, ((int)Z.I).ToString(), WYD.AB);
            AB.Add(a);

            IntPtr ch = Z.cm;
            IntPtr br = Z.cn;

            if (IntPtr.Zero != ch)
            {
                NYD childFolder = (NYD)Marshal.PtrToStructure(ch, typeof(NYD));
                UYD.I(I, childFolder, ref AB);
            }

            if (IntPtr.Zero != br)
            {
                NYD brotherFolder = (NYD)Marshal.PtrToStructure(br, typeof(NYD));
                UYD.I(a, brotherFolder, ref AB);
            }
        }

        /// <summary>
        /// Linear search for the item whose AB id equals I; returns null when none matches. The
        /// (uint) cast makes a stored "-1" equal 4294967295, matching the (int) cast used when ids
        /// are written. A non-numeric AB throws from int.Parse.
        /// </summary>
        private static BZD I(uint I, ref List<BZD> Z)
        {
            uint temp = 0;
            foreach (BZD ti in Z)
            {
                temp = (uint)int.Parse(ti.AB);
                if (temp == I)
                {
                    return ti;
                }
            }
            return null;
        }

        private static List<uint> I(ref KYD I)
        {
            List<uint> freeSpaceIndexTable = new List<uint>();
            freeSpaceIndexTable.Clear();
            IntPtr idxTable = IntPtr.Zero;
            idxTable = CYD.FB(ref I);
            if (IntPtr.Zero != idxTable)
            {
                OYD idx = (OYD)Marshal.PtrToStructure(idxTable, typeof(OYD));
                while (IntPtr.Zero != idx.co)
                {
                    freeSpaceIndexTable.Add(idx.I);

                    if (IntPtr.Zero != idx.cq)
                    {
                        idx = (OYD)Marshal.PtrToStructure(idx.cq, typeof(OYD));
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return freeSpaceIndexTable;
        }

        /// <summary>
        /// Linear membership test; returns false for an empty list.
        /// </summary>
        private static bool I(List<uint> I, uint Z)
        {
            bool bRetVal = false;
            foreach (uint ui in I)
            {
                if (ui == Z)
                {
                    bRetVal = true;
                    break;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Walks the MYD chain from CYD.I(ref I, null, IntPtr.Zero) and appends an AZD for each
        /// entry whose parent id, flist.Z, is found in AB. Entries with no matching parent are
        /// skipped. The walk ends at the first entry with a null name pointer cg or a null next
        /// pointer ck.
        /// </summary>
        private static void I(ref KYD I, List<uint> Z, ref List<BZD> AB)
        {
            IntPtr flistPtr = IntPtr.Zero;
            flistPtr = CYD.I(ref I, (ZXD)null, IntPtr.Zero);
            if (IntPtr.Zero != flistPtr)
            {
                MYD flist = (MYD)Marshal.PtrToStructure(flistPtr, typeof(MYD));
                while (IntPtr.Zero != flist.cg)
                {
                    string fileName = Marshal.PtrToStringAnsi(flist.cg);
                    // AB holds the folders from the tree builder plus files already appended, so
                    // the parent lookup searches both.
                    BZD parentFolder = UYD.I(flist.Z, ref AB);
                    if (null == parentFolder)
                    {
                        if (IntPtr.Zero != flist.ck)
                        {
                            flist = (MYD)Marshal.PtrToStructure(flist.ck, typeof(MYD));
                        }
                        else
                        {
                            break;
                        }
                        continue;
                    }
                    string fileFullLocator = parentFolder.I;
                    if (!fileFullLocator.EndsWith(NCE.I(2674)))
                    {
                        fileFullLocator = StringPairConcatenation.Of(fileFullLocator, NCE.I(2674));
                    }
                    fileFullLocator = StringPairConcatenation.Of(fileFullLocator, fileName);
                    AZD fileItem = new AZD(parentFolder.I, parentFolder, fileFullLocator, ((int)flist.I).ToString(), WYD.I);
                    // The file size from flist.ch goes into the AZD member I, which is a long.
                    fileItem.I = (long)flist.ch;
                    if (UYD.I(Z, flist.I))
                    {
                        ((BZD)fileItem).I = WYD.EB;
                    }
                    AB.Add(fileItem);

                    if (IntPtr.Zero != flist.ck)
                    {
                        flist = (MYD)Marshal.PtrToStructure(flist.ck, typeof(MYD));
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /**
         * 查询一个目录有哪些文件和目录
         */
        public static List<BZD> ji(BZD I)
        {
            return je(I.I);
        }

        /// <summary>
        /// Treats the first item of I.I as the parent folder. It adds the native folder tree under
        /// that folder's id first, then the file entries, so that the file pass can find its parent
        /// folders in the same list. Returns null when the key is empty or the device is not
        /// cached; the second case is logged at level 17.
        /// </summary>
        public static List<BZD> je(YYD I)
        {
            string sn = StringCast.From(I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    BZD parentFolderItem = I.I[0];
                    uint parentFolderId = Convert.ToUInt32(parentFolderItem.AB);
                    List<BZD> subFolderItems = new List<BZD>();
                    IntPtr h = IntPtr.Zero;
                    // ref devDict[sn].I passes the struct field inside the cached VYD object, so
                    // any change the native call makes lands in the cache; a struct stored
                    // directly in the dictionary could not be passed this way.
                    h = CYD.I(ref devDict[sn].I, parentFolderId);
                    if (IntPtr.Zero != h)
                    {
                        NYD f = (NYD)Marshal.PtrToStructure(h, typeof(NYD));
                        if (IntPtr.Zero != f.cl)
                        {
                            UYD.I(parentFolderItem, f, ref subFolderItems);
                        }
                    }
                    List<uint> freeSpaceIndexTable = UYD.I(ref devDict[sn].I);
                    // Must run after the folder pass, since files whose parent folder is not
                    // already in subFolderItems are dropped.
                    UYD.I(ref devDict[sn].I, freeSpaceIndexTable, ref subFolderItems);
                    return subFolderItems;
                }
                else
                {
                    VPK.I(String.Format(NCE.I(2848), sn), (UPK)17);
                }
            }
            Trace.WriteLine(NCE.I(2965));
            return null;
        }

        public static List<BZD> Z(BZD I)
        {
            List<BZD> ret = new List<BZD>();
            return ret;
        }

        /// <summary>
        /// When the cached device has no JYD block pointer, sets Z to true and calls CYD.I(ref ...,
        /// 1), logging the returned code. It returns true in every case, so the outcome is reported
        /// only through Z. Z stays false for a missing device or an existing block.
        /// </summary>
        public static bool I(YYD I, ref bool Z)
        {
            Z = false;
            string sn = StringCast.From(I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    if (IntPtr.Zero == devDict[sn].I.AB)
                    {
                        Z = true;
                        int ret = CYD.I(ref devDict[sn].I, 1);
                        VPK.I(string.Format(NCE.I(3068), sn, ret), (UPK)17);
                    }
                }
            }
            else
            {
                VPK.I(string.Format(NCE.I(3171), sn), (UPK)17);
                Trace.WriteLine(NCE.I(3262));
            }
            return true;
        }

        /// <summary>
        /// Same request as I(YYD, ref bool), but the flag is the return value. It is false when the
        /// key is empty, the device is not cached, or the block pointer is already set.
        /// </summary>
        public static bool jf(YYD I)
        {
            bool bRetVal = false;
            string sn = StringCast.From(I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    if (IntPtr.Zero == devDict[sn].I.AB)
                    {
                        bRetVal = true;
                        int ret = CYD.I(ref devDict[sn].I, 1);
                        VPK.I(string.Format(NCE.I(3068), sn, ret), (UPK)17);
                    }
                }
            }
            else
            {
                VPK.I(string.Format(NCE.I(3171), sn), (UPK)17);
                Trace.WriteLine(NCE.I(3262));
            }
            return bRetVal;
        }

        public static List<string> I(YYD I, Dictionary<string, int> Z)
        {
            return null;
        }

        public static bool I(YYD I, IEnumerable<string> Z)
        {
            return false;
        }

        /// <summary>
        /// Same native getter as the BB ref string of connect, CYD.jc. Returns an empty string when
        /// the key is empty, the device is not cached or the pointer is null.
        /// </summary>
        public static string jg(YYD I)
        {
            string bRetVal = string.Empty;
            string sn = StringCast.From(I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    IntPtr ptr = IntPtr.Zero;
                    ptr = CYD.jc(ref devDict[sn].I);
                    if (IntPtr.Zero != ptr)
                    {
                        bRetVal = Marshal.PtrToStringAnsi(ptr);
                    }
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(3373));
            }
            return bRetVal;
        }

        /// <summary>
        /// Reads CYD.jb, the source of connect's CB ref string; returns an empty string in the same
        /// cases as jg.
        /// </summary>
        public static string jh(YYD I)
        {
            string bRetVal = string.Empty;
            string sn = StringCast.From(I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    IntPtr ptr = IntPtr.Zero;
                    ptr = CYD.jb(ref devDict[sn].I);
                    if (IntPtr.Zero != ptr)
                    {
                        bRetVal = Marshal.PtrToStringAnsi(ptr);
                    }
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(3496));
            }
            return bRetVal;
        }

        /// <summary>
        /// Reads CYD.BB, the source of connect's EB ref string; returns an empty string in the same
        /// cases as jg.
        /// </summary>
        public static string AB(YYD I)
        {
            string bRetVal = string.Empty;
            string sn = StringCast.From(I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    IntPtr ptr = IntPtr.Zero;
                    ptr = CYD.BB(ref devDict[sn].I);
                    if (IntPtr.Zero != ptr)
                    {
                        bRetVal = Marshal.PtrToStringAnsi(ptr);
                    }
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(3605));
            }
            return bRetVal;
        }

        /// <summary>
        /// Reads CYD.ja, the source of connect's AB ref string; returns an empty string in the same
        /// cases as jg.
        /// </summary>
        public static string BB(YYD I)
        {
            string bRetVal = string.Empty;
            string sn = StringCast.From(I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    IntPtr ptr = IntPtr.Zero;
                    ptr = CYD.ja(ref devDict[sn].I);
                    if (IntPtr.Zero != ptr)
                    {
                        bRetVal = Marshal.PtrToStringAnsi(ptr);
                    }
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(3726));
            }
            return bRetVal;
        }

        public static void I(YYD I, string Z)
        {

        }

        /// <summary>
        /// Reads CYD.CB, the source of connect's DB ref string; returns an empty string in the same
        /// cases as jg.
        /// </summary>
        public static string CB(YYD I)
        {
            string bRetVal = string.Empty;
            string sn = StringCast.From(I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    IntPtr ptr = IntPtr.Zero;
                    ptr = CYD.CB(ref devDict[sn].I);
                    if (IntPtr.Zero != ptr)
                    {
                        bRetVal = Marshal.PtrToStringAnsi(ptr);
                    }
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(3849));
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns the bp field of the device's JYD block. When jf reports that the block pointer
        /// was null and has just been requested, it returns 0 at once, because the pointer can
        /// still be IntPtr.Zero and marshalling from it would fail.
        /// </summary>
        public static ulong I(DZD I)
        {
            ulong bRetVal = 0;

            if (jf(((BZD)I).I))
            {
                return bRetVal;
            }

            string sn = StringCast.From(((BZD)I).I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    bRetVal = ((JYD)Marshal.PtrToStructure(devDict[sn].I.AB, typeof(JYD))).bp;
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(3972));
            }
            return bRetVal;
        }

        /// <summary>
        /// Same flow as I(DZD) but returns the bq field of the JYD block.
        /// </summary>
        public static ulong Z(DZD I)
        {
            ulong bRetVal = 0;

            if (jf(((BZD)I).I))
            {
                return bRetVal;
            }

            string sn = StringCast.From(((BZD)I).I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    bRetVal = ((JYD)Marshal.PtrToStructure(devDict[sn].I.AB, typeof(JYD))).bq;
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(4099));
            }
            return bRetVal;
        }

        /// <summary>
        /// Scans I.jo() for an item whose path equals Z and returns a new AZD with that item's id
        /// and kind WYD.AB, or null. string.Compare(string, string) is case-sensitive and uses the
        /// current culture.
        /// </summary>
        public static AZD jn(YYD I, string Z)
        {
            List<BZD> ret = I.jo();
            foreach (BZD tmp in ret)
            {
                if (string.Compare(tmp.I, Z) == 0)
                {
                    return new AZD(I, tmp.I, Z, tmp.AB, WYD.AB);
                }
            }
            return null;
        }

        /// <summary>
        /// Creates an empty file entry at path Z. The directory part has backslashes turned into
        /// forward slashes so that it matches device paths in jn. A native result greater than 0 is
        /// the new file id; the new item is then passed to I.Z and returned. Otherwise the method
        /// returns null.
        /// </summary>
        public static AZD Z(YYD I, string Z)
        {
            string directoryName = Path.GetDirectoryName(Z).Replace('\\', '/');
            string fileName = Path.GetFileName(Z);
            BZD folder = jn(I, directoryName);
            string sn = StringCast.From(I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    uint fileId = CYD.I(ref devDict[sn].I, fileName,
                                              (uint)int.Parse(folder.AB),
                                              0);
                    if (fileId > 0)
                    {
                        AZD newFileItem = new AZD(folder.I, folder, Z,
                                                                        ((int)fileId).ToString(),
                                                                        WYD.AB);
                        I.Z(newFileItem);
                        return newFileItem;
                    }
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(4099));
            }
            return null;
        }

        public static bool jj(BZD I)
        {
            bool target = false;
            return target;
        }

        private static string I(string I, string Z)
        {
            Process p = new Process();
            p.EnableRaisingEvents = false;
            p.StartInfo.FileName = I;
            p.StartInfo.Arguments = Z;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.UseShellExecute = false;
            Boolean started = p.Start();
            string errOutput = p.StandardError.ReadToEnd();
            Console.WriteLine(StringPairConcatenation.Of(NCE.I(4233), errOutput));
            p.WaitForExit();
            p.Close();

            return errOutput;
        }

        /// <summary>
        /// Copies the item with id AB into a new temp file named from a Guid and the extension of
        /// I.BB. A native result of 0 returns a YXD opened on that file, any other result returns
        /// null, and this method does not delete the file.
        /// </summary>
        public static Stream I(BZD I, ITK Z)
        {
            string sn = StringCast.From(I.I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    var extension = Path.GetExtension(I.BB);
                    string tempFile = dg + Guid.NewGuid() + extension;
                    int ret = CYD.I(ref devDict[sn].I, (uint)int.Parse(I.AB), tempFile, (ZXD)null, IntPtr.Zero);
                    YXD fsAbstraction = null;
                    if (0 == ret)
                    {
                        Trace.WriteLine(StringTripleConcatenation.Of(NCE.I(4258), I.I, NCE.I(4269)));
                        fsAbstraction = new YXD(tempFile, FileMode.Open);
                    }
                    return fsAbstraction;
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(4286));
            }
            return null;
        }

        public static bool I(BZD I, ITK Z, Stream AB, out string BB)
        {
            BB = string.Empty;
            string sn = StringCast.From(I.I.I);
            if (!string.IsNullOrEmpty(sn))
            {
                if (devDict.ContainsKey(sn))
                {
                    var drive = new TYD(sn, I, AB);
                    BB = drive.Upload(Z);
                }
            }
            else
            {
                Trace.WriteLine(StringPairConcatenation.Of(NCE.I(4405), I.BB));
            }
            return !String.IsNullOrEmpty(BB);
        }

        public static bool jm(BZD I)
        {
            bool bRetVal = false;
            return bRetVal;
        }

        public static long jk(BZD I)
        {
            return 0;
        }

        /// <summary>
        /// Reads an OYD from CYD.Z for item id AB and returns its ist.BB 32-bit ints from the array
        /// at ist.cp as decimal strings. Offsets step by 4 bytes, so BB = 3 reads offsets 0, 4 and
        /// 8. Returns an empty list when the key is empty, the device is not cached or the pointer
        /// is null.
        /// </summary>
        public static List<string> jl(BZD I)
        {
            List<string> bRetVal = new List<string>();
            bRetVal.Clear();
            string parentSN = StringCast.From(I.I.I);
            if (!string.IsNullOrEmpty(parentSN))
            {
                if (devDict.ContainsKey(parentSN))
                {
                    IntPtr nnse = IntPtr.Zero;
                    nnse = CYD.Z(ref devDict[parentSN].I, (uint)int.Parse(I.AB));
                    if (IntPtr.Zero != nnse)
                    {
                        OYD ist = (OYD)Marshal.PtrToStructure(nnse, typeof(OYD));
                        int tempID = 0;
                        for (int i = 0; i < ist.BB; ++i)
                        {
                            tempID = Marshal.ReadInt32(ist.cp, (i * 4));
                            bRetVal.Add(tempID.ToString());
                        }
                    }
                }
            }
            else
            {
                Trace.WriteLine(NCE.I(4516));
            }
            return bRetVal;
        }
        #endregion

        #region helper functions

        /// <summary>
        /// TagLib file abstraction over a single stream that serves as both the read and the write
        /// stream. CloseStream does nothing, so the stream stays open for whoever supplied it.
        /// </summary>
        private class SYD : TagLib.File.IFileAbstraction
        {
            private string name;
            private Stream stream;

            public SYD(string I, Stream Z) { this.name = I; stream = Z; }

            public string Name { get { return name; } }
            public Stream ReadStream { get { return stream; } }
            public Stream WriteStream { get { return stream; } }
            public void CloseStream(Stream stream) { }
        }

        /// <summary>
        /// Maps a file name's extension to an LYD value. The extension loses its leading dot, is
        /// lowercased, and is compared against fixed strings; some groups of extensions share one
        /// value, and any extension not listed gives LYD.TC.
        /// </summary>
        private static LYD I(string I)
        {
            string sExtentName = Path.GetExtension(I);
            if (sExtentName.Length > 0)
            {
                sExtentName = sExtentName.Substring(1); // trim the leading '.'
            }
            sExtentName = sExtentName.ToLower();

            LYD enType;
            if (string.Compare(sExtentName, NCE.I(4985)) == 0)
            {
                enType = LYD.Z;
            }
            else if (string.Compare(sExtentName, NCE.I(4992)) == 0)
            {
                enType = LYD.AB;
            }
            else if (string.Compare(sExtentName, NCE.I(4999)) == 0)
            {
                enType = LYD.BB;
            }
            else if (string.Compare(sExtentName, NCE.I(5006)) == 0)
            {
                enType = LYD.CB;
            }
            else if (string.Compare(sExtentName, NCE.I(5013)) == 0)
            {
                enType = LYD.EB;
            }
            else if (string.Compare(sExtentName, NCE.I(5020)) == 0)
            {
                enType = LYD.GB;
            }
            else if (string.Compare(sExtentName, NCE.I(5027)) == 0)
            {
                enType = LYD.HB;
            }
            else if (string.Compare(sExtentName, NCE.I(5034)) == 0 || string.Compare(sExtentName, NCE.I(5043)) == 0)
            {
                enType = LYD.IB;
            }
            else if (string.Compare(sExtentName, NCE.I(5050)) == 0)
            {
                enType = LYD.JB;
            }
            else if (string.Compare(sExtentName, NCE.I(5057)) == 0 || string.Compare(sExtentName, NCE.I(5062)) == 0)
            {
                enType = LYD.KB;
            }
            else if (string.Compare(sExtentName, NCE.I(5069)) == 0 || string.Compare(sExtentName, NCE.I(5076)) == 0 || string.Compare(sExtentName, NCE.I(5085)) == 0)
            {
                enType = LYD.MB;
            }
            else if (string.Compare(sExtentName, NCE.I(5092)) == 0)
            {
                enType = LYD.NB;
            }
            else if (string.Compare(sExtentName, NCE.I(5101)) == 0 || string.Compare(sExtentName, NCE.I(5108)) == 0)
            {
                enType = LYD.OB;
            }
            else if (string.Compare(sExtentName, NCE.I(5117)) == 0)
            {
                enType = LYD.PB;
            }
            else if (string.Compare(sExtentName, NCE.I(5124)) == 0)
            {
                enType = LYD.QB;
            }
            else if (string.Compare(sExtentName, NCE.I(5131)) == 0 || string.Compare(sExtentName, NCE.I(5138)) == 0)
            {
                enType = LYD.RB;
            }
            else if (string.Compare(sExtentName, NCE.I(5147)) == 0)
            {
                enType = LYD.SB;
            }
            else if (string.Compare(sExtentName, NCE.I(5154)) == 0)
            {
                enType = LYD.XB;
            }
            else if (string.Compare(sExtentName, NCE.I(5161)) == 0)
            {
                enType = LYD.UB;
            }
            else if (string.Compare(sExtentName, NCE.I(5168)) == 0 || string.Compare(sExtentName, NCE.I(5175)) == 0
                    || string.Compare(sExtentName, NCE.I(5182)) == 0 || string.Compare(sExtentName, NCE.I(5189)) == 0
                    || string.Compare(sExtentName, NCE.I(5196)) == 0)
            {
                enType = LYD.YB;
            }
            else if (string.Compare(sExtentName, NCE.I(5203)) == 0)
            {
                enType = LYD.EC;
            }
            else if (string.Compare(sExtentName, NCE.I(5210)) == 0)
            {
                enType = LYD.HC;
            }
            else if (string.Compare(sExtentName, NCE.I(5217)) == 0)
            {
                enType = LYD.GC;
            }
            else if (string.Compare(sExtentName, NCE.I(5226)) == 0)
            {
                enType = LYD.IC;
            }
            else if (string.Compare(sExtentName, NCE.I(5233)) == 0)
            {
                enType = LYD.JC;
            }
            else if (string.Compare(sExtentName, NCE.I(5240)) == 0)
            {
                enType = LYD.LC;
            }
            else if (string.Compare(sExtentName, NCE.I(5247)) == 0)
            {
                enType = LYD.MC;
            }
            else if (string.Compare(sExtentName, NCE.I(5254)) == 0)
            {
                enType = LYD.NC;
            }
            else if (string.Compare(sExtentName, NCE.I(5261)) == 0)
            {
                enType = LYD.OC;
            }
            else if (string.Compare(sExtentName, NCE.I(5268)) == 0)
            {
                enType = LYD.PC;
            }
            else if (string.Compare(sExtentName, NCE.I(5275)) == 0)
            {
                enType = LYD.QC;
            }
            else if (string.Compare(sExtentName, NCE.I(5282)) == 0)
            {
                enType = LYD.CC;
            }
            else if (string.Compare(sExtentName, NCE.I(5289)) == 0)
            {
                enType = LYD.WB;
            }
            else
            {
                enType = LYD.TC;
            }

            return enType;
        }

        /// <summary>
        /// Drives one upload: the native send call pulls data through OnGetData and reports
        /// progress through OnProgress. Both delegates are stored in fields, so they stay reachable
        /// while native code calls them during Upload.
        /// </summary>
        private class TYD
        {
            /// <summary>
            /// Values returned to native code to stop a transfer once the task's RB flag is set.
            /// TRANSFER_ABORTED is used by the progress callback and TRANSFER_STOP by the data
            /// callback.
            /// </summary>
            private const int TRANSFER_ABORTED = 1;
            private const short TRANSFER_STOP = 2;

            private string deviceSerial;
            private BZD targetFolder;
            private Stream sourceStream;
            private AYD dataGetter;
            private ZXD progressHandler;
            private byte[] buffer;
            private ITK task = null;
            /// <summary>
            /// Starts at -1 so the first progress report, even at 0 percent, is passed to the task.
            /// </summary>
            private int lastPercent = -1;

            public TYD(string I, BZD Z, Stream AB)
            {
                deviceSerial = I;
                targetFolder = Z;
                sourceStream = AB;
                dataGetter = new AYD(this.OnGetData);
                progressHandler = new ZXD(this.OnProgress);
                buffer = TDE.I(16384);
            }

            /// <summary>
            /// Fills an MYD with the stream length, the ANSI name, the type from the name's
            /// extension and the parent id, then calls the native send. On success it returns the
            /// new id from sPara.I as a signed decimal string and passes targetFolder to
            /// targetFolder.I.Z. On failure it calls CYD.Z on the device, logs the code, sleeps
            /// 5000 ms and returns an empty string.
            /// </summary>
            public string Upload(ITK I)
            {
                task = I;

                string scratch = string.Empty;
                string name = targetFolder.BB;
                Trace.WriteLine(StringPairConcatenation.Of(NCE.I(5296), targetFolder.BB));
                Console.WriteLine(StringPairConcatenation.Of(NCE.I(5365), targetFolder.BB));
                MYD sPara = new MYD();
                LibMtpFileStructReset.Reset(ref sPara);
                // Stream.Length throws NotSupportedException for a stream that cannot seek, so the
                // source must be seekable.
                sPara.ch = (ulong)sourceStream.Length;
                // The unmanaged name copy must stay valid during the native call; it is freed only
                // after the call returns, on both branches.
                sPara.cg = Marshal.StringToHGlobalAnsi(name);
                sPara.cj = UYD.I(name);
                sPara.Z = (uint)int.Parse(targetFolder.I.AB);
                sPara.AB = 0;
                sPara.ci = 0;
                int ret = CYD.I(ref UYD.devDict[deviceSerial].I, dataGetter, IntPtr.Zero,
                                                ref sPara, progressHandler, IntPtr.Zero);
                if (0 != ret)
                {
                    CYD.Z(ref UYD.devDict[deviceSerial].I);
                    Console.WriteLine(StringTripleConcatenation.Of(NCE.I(5422), ret.ToString(), targetFolder.BB));
                    Thread.Sleep(5000);
                }
                else
                {
                    scratch = ((int)sPara.I).ToString();
                    targetFolder.I.Z(targetFolder);
                }
                Marshal.FreeHGlobal(sPara.cg);
                return scratch;
            }

            private int OnProgress(long I, long Z, IntPtr AB)
            {
                int bRetVal = 0;
                if (null != task)
                {
                    int current = (int)(I * 100 / Z);
                    if (current > lastPercent)
                    {
                        lastPercent = current;
                        ((KTK)task).JC(current);
                    }
                    if (((KTK)task).RB)
                    {
                        bRetVal = TRANSFER_ABORTED;
                    }
                }
                return bRetVal;
            }

            /// <summary>
            /// Clamps the requested size AB to SCE.I(buffer), reads that much from the source
            /// stream and copies the bytes read into the native buffer BB, reporting the count in
            /// CB. If SCE.I(buffer) gives 16384 and AB is 65536, at most 16384 bytes are read. A
            /// count of 0 at end of stream copies nothing.
            /// </summary>
            private short OnGetData(IntPtr I, IntPtr Z, int AB, IntPtr BB, out int CB)
            {
                short bRetVal = 0;
                AB = Math.Min((int)SCE.I(buffer), AB);
                CB = sourceStream.Read(buffer, 0, AB);
                if (CB > 0)
                {
                    Marshal.Copy(buffer, 0, BB, CB);
                }

                if (null != task && ((KTK)task).RB)
                {
                    bRetVal = TRANSFER_STOP;
                }

                return bRetVal;
            }
        }
        #endregion
    }

    /// <summary>
    /// Reference wrapper that lets a cached KYD be passed by ref into native calls, so changes made
    /// there persist in devDict.
    /// </summary>
    class VYD
    {
        public KYD I;

        public VYD(KYD I)
        {
            this.I = I;
        }
    }

    public class XYD
    {
        public XYD() { }
    }
}
