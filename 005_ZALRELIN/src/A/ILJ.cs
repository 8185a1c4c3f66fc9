/*
 * Wraps a per-device file-service connection: the constructors set up afcService and obtain
 * afcHandle under the device lock, and every later file call passes that handle to DYE. Whole-file
 * methods (UploadFile, DownloadFile, WriteFile, WriteFillFile, ReadText) follow one pattern: get a
 * numeric file handle from a DYE.I call, move data in blocks of at most 200 MiB, then pass the
 * handle to DYE.AB. Directory helpers build on ListEntries and GetFileInfo and recurse into
 * subdirectories. AfcStream exposes one file handle as a System.IO.Stream, optionally limited to a
 * window of the file. cancelWrite is state shared between Stop, which sets it, and WriteFillFile,
 * which polls it between blocks.
 */
namespace A {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    partial class AfcConnection : IDisposable {
        /// <summary>
        /// Handle passed to every DYE call. It stays IntPtr.Zero when setup in a constructor fails,
        /// because the constructors log instead of throwing.
        /// </summary>
        private IntPtr afcHandle;
        private YLJ afcService;
        /// <summary>
        /// Set by Stop and reset at the start of each WriteFillFile call, so a stop request only
        /// ends the fill write that is running when it arrives.
        /// </summary>
        private bool cancelWrite = false;
        /// <summary>
        /// 209715200 is 200 * 1024 * 1024, the same block size that the write and download loops
        /// spell out inline.
        /// </summary>
        private const uint MaxBlockSize = 209715200u;

        /// <summary>
        /// img selects which root string is passed to afcService.Z. JLJ.Sung keeps the same root as
        /// the single-argument constructor, and any other value uses a second root.
        /// </summary>
        public AfcConnection(NLJ dev, JLJ img) {

            this.afcHandle = IntPtr.Zero;

            string root = WOJ.I(23426);

            if (img == JLJ.Sung) {

                root = WOJ.I(23426);

            }

            else {

                root = WOJ.I(24022);

            }

            // The device lock is held for the whole setup. dev.lm() runs in finally, so it is
            // called even when afcService.Z fails and the constructor returns early.
            lock(dev.AB) {

                this.afcService = new YLJ(dev.Z);

                try {

                    if (dev.DB()) {

                        // On failure this logs and returns, leaving afcHandle at IntPtr.Zero. The
                        // object is still created, so callers only see the problem when later
                        // calls fail.
                        if (!this.afcService.Z(root)) {
                            VPK.I((WOJ.I(23453)), UPK.DBG);
                            return;
                        }

                        this.afcHandle = this.afcService.Z();

                        if (this.afcHandle == IntPtr.Zero) {
                            VPK.I((WOJ.I(23522)), UPK.DBG);
                        }

                    }

                }

                finally {

                    dev.lm();

                }

            }
        }

        /// <summary>
        /// Same setup as the two-argument constructor, with the root fixed to the string used for
        /// JLJ.Sung.
        /// </summary>
        public AfcConnection(NLJ dev) {

            this.afcHandle = IntPtr.Zero;

            lock(dev.AB) {

                this.afcService = new YLJ(dev.Z);

                try {

                    if (dev.DB()) {
                        if (!this.afcService.Z(WOJ.I(23426))) {
                            VPK.I((WOJ.I(23453)), UPK.DBG);
                            return;
                        }

                        this.afcHandle = this.afcService.Z();

                        if (this.afcHandle == IntPtr.Zero) {
                            VPK.I((WOJ.I(23522)), UPK.DBG);

                        }

                    }

                }

                finally {

                    dev.lm();

                }

            }
        }

        public void Dispose() {

            this.Dispose(true);

        }

        /// <summary>
        /// Replaces afcService with a new one and repeats the setup. Unlike the constructors, it
        /// throws EOJ when either step fails, so a caller can tell that the reconnect did not work.
        /// </summary>
        public void Reconnect(NLJ dev) {

            lock(dev.AB) {

                this.afcService = new YLJ(dev.Z);

                try {

                    if (dev.DB()) {
                        if (!this.afcService.Z(WOJ.I(23426))) {
                            throw new EOJ(WOJ.I(23453));
                        }

                        this.afcHandle = this.afcService.Z();

                        if (this.afcHandle == IntPtr.Zero) {
                            throw new EOJ(WOJ.I(23522));

                        }

                    }

                }

                finally {

                    dev.lm();

                }

            }
        }

        /// <summary>
        /// Only the managed path disposes afcService. From the finalizer, disposing is false and
        /// nothing is released here.
        /// </summary>
        protected virtual void Dispose(bool disposing) {

            if (disposing) {

                this.afcService.Dispose();

            }

        }

        ~AfcConnection() {

            this.Dispose(false);

        }

        /// <summary>
        /// Calls DYE.Z on the target first and ignores its result, then gets a write handle, sends
        /// the local file's contents through it and finishes with DYE.AB. Returns false when the
        /// handle cannot be obtained or any write call returns nonzero.
        /// </summary>
        public bool UploadFile(string LocalFile, string AfcTargetPath) {

            bool bState = true;

            long handle = 0;

            int res = DYE.Z(this.afcHandle, AfcTargetPath);

            res = DYE.I(this.afcHandle, AfcTargetPath, IYE.Write, 0, ref handle);

            if (res != 0) {

                return false;

            }

            FileStream fstream = new FileStream(LocalFile, FileMode.Open);

            long bytesRemaining = fstream.Length;

            // The buffer is sized to the whole local file length, cast to int.
            byte[] fileBuffer = PPJ.I((int)(fstream.Length));

            while (fstream.Position < fstream.Length) {

                if (bytesRemaining > Int32.MaxValue) {

                    fstream.Read(fileBuffer, 0, Int32.MaxValue);

                    bytesRemaining = Int32.MaxValue;

                }

                else {

                    fstream.Read(fileBuffer, 0, (int)bytesRemaining);

                }

                res = DYE.I(this.afcHandle, handle, fileBuffer, (int)(QPJ.I(fileBuffer)));

                if (res != 0) {

                    return false;

                }

                fstream.Seek(fstream.Position, SeekOrigin.Begin);

                bytesRemaining = fstream.Length - bytesRemaining;

            }

            fstream.Close();

            res = DYE.AB(this.afcHandle, handle);

            return bState;

        }

        /// <summary>
        /// Any existing local file is deleted first because FileMode.CreateNew below would throw if
        /// it were still there.
        /// </summary>
        public bool DownloadFile(string AfcSourcePath, string LocalFile) {

            bool bState = true;

            long handle = 0;

            uint blockSize = 1024 * 1024 * 200;

            if (System.IO.File.Exists(LocalFile)) {

                System.IO.File.Delete(LocalFile);

            }

            // Mode 2 is the same value ReadText passes when it reads a file.
            int res = DYE.I(this.afcHandle, AfcSourcePath, 2, 0, ref handle);

            if (res != 0) {

                return false;

            }

            FileStream fstream = new FileStream(LocalFile, FileMode.CreateNew);

            byte[] fileBuffer = PPJ.I((int)blockSize);

            int readSize = (int)blockSize;

            // Loops until a read call returns nonzero or reports zero bytes. bState is true only
            // when the loop ends on a zero-length read with no error code.
            while (true) {

                res = DYE.I(this.afcHandle, handle, fileBuffer, ref readSize);

                if (res != 0 || readSize == 0) {

                    bState = (res == 0);

                    break;

                }

                fstream.Write(fileBuffer, 0, readSize);

            }

            res = DYE.AB(this.afcHandle, handle);

            fstream.Close();

            return bState;

        }

        /// <summary>
        /// Replaces the target tree. An existing device directory is deleted first, then recreated
        /// (CreateDirectory throws EOJ on failure). Files at this level are uploaded next, then
        /// each local subdirectory recurses under the joined path. Results of individual uploads
        /// and deletes are not checked, so the method returns true unless an exception escapes.
        /// </summary>
        public bool UploadDirectory(string LocalSourcePath, string AfcTargetPath) {

            bool bState = true;

            string strFilePath = string.Empty;

            if (DirectoryExists(AfcTargetPath)) {

                bool bDeleted = DeleteDirectory(AfcTargetPath);

            }

            bool bCheckAfcTargetPath = CreateDirectory(AfcTargetPath);

            string[] fileArray = System.IO.Directory.GetFiles(LocalSourcePath);

            foreach (string fileName in fileArray) {

                System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);

                strFilePath = (((AfcTargetPath + WOJ.I(8202))) + fileInfo.Name);

                bool bProcessRet = this.UploadFile(fileName, strFilePath);

            }

            string[] fileDirectory = System.IO.Directory.GetDirectories(LocalSourcePath);

            foreach (string strSub in fileDirectory) {

                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(strSub);

                strFilePath = (((AfcTargetPath + WOJ.I(8202))) + di.Name);

                bool bCopySub = UploadDirectory(strSub, strFilePath);

            }

            return bState;

        }

        /// <summary>
        /// The destination folder is named after the source's last path segment. Because
        /// GetFileInfo sets Name before querying the device, that name is filled even when the
        /// query fails. Example: source "/a/b" with destination "C:\out" downloads into "C:\out\b",
        /// and a device subfolder c then lands in "C:\out\b\c" because the recursion receives the
        /// already extended path.
        /// </summary>
        public bool DownloadDirectory(string strDevicePathSrc, string strPCPathDest) {

            bool bState = true;

            string[] fileArray, fileDir;

            string strFilePath = string.Empty;

            AfcFileInfo fileInfo;

            bool bRet = this.GetFileInfo(out fileInfo, strDevicePathSrc);

            strPCPathDest = Path.Combine(strPCPathDest, fileInfo.Name);

            if (!System.IO.Directory.Exists(strPCPathDest)) {

                System.IO.DirectoryInfo dir = System.IO.Directory.CreateDirectory(strPCPathDest);

            }

            // The returned value reflects only the GetFileInfo result of the last listed file, or
            // true when there are none. DownloadFile results are not folded in.
            fileArray = ListFiles(strDevicePathSrc);

            for (int i = 0; i < fileArray.Length; i++) {

                string strDeviceFile = fileArray[i];

                bState = this.GetFileInfo(out fileInfo, strDeviceFile);

                if (bState) {

                    strFilePath = Path.Combine(strPCPathDest, fileInfo.Name);

                    bool bRetAB = DownloadFile(strDeviceFile, strFilePath);

                }

            }

            fileDir = ListDirectories(strDevicePathSrc);

            foreach (string strSubDir in fileDir) {

                bool bSet = DownloadDirectory(strSubDir, strPCPathDest);

            }

            return bState;

        }

        /// <summary>
        /// Writes the whole buffer to devicePath in chunks of at most 200 MiB, using the DYE.I
        /// overload that takes an offset into bf. Example: 450 MiB goes out as 200, 200 and 50 MiB,
        /// with offset moving through 0, 200 Mi and 400 Mi. Returns false for an empty buffer, when
        /// the handle cannot be obtained, on a failed chunk, or on an exception, which is logged.
        /// </summary>
        public bool WriteFile(string devicePath, byte[] bf) {

            bool bState = true;

            try {

                if (QPJ.I(bf) <= 0) {

                    return false;

                }

                long handle = 0;

                int ret = DYE.I(afcHandle, devicePath, 3, 0, ref handle);

                if (ret != 0) {

                    return false;

                }

                UInt32 length = 0;

                UInt32 bytesToWrite = ((UInt32)(QPJ.I(bf)));

                int offset = 0;

                while (bytesToWrite > 0) {

                    if (bytesToWrite > ((1024 * 1024 * 200))) {

                        length = ((1024 * 1024 * 200));

                    }

                    else {

                        length = bytesToWrite;

                    }

                    ret = DYE.I(afcHandle, handle, bf, offset, ((int)(length)));

                    if (ret != 0) {

                        bState = false;

                        break;

                    }

                    // A 5 ms pause separates chunks.
                    System.Threading.Thread.Sleep(5);

                    offset = (offset + ((int)(length)));

                    bytesToWrite = bytesToWrite - length;

                }

                ret = DYE.AB(afcHandle, handle);

            }

            catch (Exception ex) {

                VPK.I(WOJ.I(23589) + ex.Message, UPK.DBG);

                bState = false;

            }

            return bState;

        }

        /// <summary>
        /// Below 1 GiB of progress the result is distance / 200 MiB, so 0 to 5; from 1 GiB on it is
        /// a true percentage. Example: Total 10 GiB and Remaining 9.9 GiB give a distance of about
        /// 102 MiB and return 0, while Remaining 4 GiB gives 6 GiB and returns 60. A non-positive
        /// Total or negative Remaining returns 0.
        /// </summary>
        private int CalcPercent(long Total, long Remaining) {

            int ret = 0;

            if ((((Total <= 0) || ((Remaining < 0))))) {

                return 0;

            }

            long distance = Total - Remaining;

            if (((long)(((1024L * 1024L * 1024L)))) > distance) {

                ret = ((int)((distance / ((1024 * 1024 * 200)))));

            }

            else {

                ret = ((int)((((double)(distance) / (double)Total * 100d))));

            }

            return ret;

        }

        /// <summary>
        /// MediaAvailableCache is first turned into whole MiB, then x = floor(sqrt(MB / Counts)).
        /// The result is 100 * (1 - 1/2^(x+1) + ((MB - 30*(2^(x+1) - 1)) / (30 * 2^(x+1))) /
        /// 2^(x+2)), truncated to int. Example: MB 30 and Counts 30 give x 1, so 100 * (0.75 +
        /// (-60/120)/8) = 68.75, returned as 68. Zero returns 0.
        /// </summary>
        public int CalcProgress(long MediaAvailableCache, int Counts) {

            if (0 == MediaAvailableCache) {

                return 0;

            }

            long MB = ((long)(((MediaAvailableCache / 1048576))));

            int x = ((int)(((long)(Math.Sqrt((((double)(MB)) / (double)Counts))))));

            return ((int)((((1 - (1 / (Math.Pow((double)2, ((double)((x + 1)))))) + (((MB - ((30 * ((Math.Pow((double)2, ((double)((x + 1)))) - 1))))) / ((30 * ((Math.Pow(
                                        ((double)(2)), ((double)((x + 1))))))))) / (Math.Pow(((double)(2)), ((double)((x + 2))))))) * 100))));

        }

        /// <summary>
        /// The argument is not read. Any call sets cancelWrite, which WriteFillFile checks after
        /// each block it writes.
        /// </summary>
        public void Stop(bool bStop) {

            cancelWrite = true;

        }

        /// <summary>
        /// A Type below 10 takes the AB(Size) path, otherwise this.Z(Size). The buffer allocated
        /// first is replaced in both branches.
        /// </summary>
        private byte[] BuildPatternBuffer(int Type, long Size) {

            byte[] buf = PPJ.I((int)((Size)));

            if (Type < 10) {

                buf = AB(Size);

            }

            else {

                buf = this.Z(Size);

            }

            return buf;

        }

        /// <summary>
        /// Writes Size bytes to devicePath in blocks of at most 200 MiB, building each block from
        /// writetype and reporting progress through pc.JC. It returns true without writing when
        /// Size is not positive or the handle cannot be obtained. After a completed run it returns
        /// true whatever the closing DYE.AB call returned; only an exception gives false.
        /// </summary>
        public bool WriteFillFile(string devicePath, GLJ writetype, long Size, LMJ pc, int StepPercent, int PieceIndex, int nStep, int nPerPhasePercent) {

            bool bState = true;

            uint length = 0;

            long bytesToWrite = Size;

            cancelWrite = false;

            // For GLJ.AAA the piece index is halved before use, so pieces 2k and 2k+1 share one
            // pattern and one progress slot. With the Type < 10 split in BuildPatternBuffer,
            // pieces 0 to 19 take the first branch. Example: piece 25 becomes 12 and takes this.Z.
            if (writetype == GLJ.AAA) {

                PieceIndex /= 2;

            }

            VPK.I(devicePath, UPK.DBG);

            try {

                if (Size <= 0) {

                    return bState;

                }

                long handle = 0;

                int ret = DYE.I(this.afcHandle, devicePath, 3, 0, ref handle);

                if (ret != 0) {

                    return bState;

                }

                int nProcess = 0;

                while (bytesToWrite > 0) {

                    if (bytesToWrite > 209715200) {

                        length = 209715200;

                    }

                    else {

                        length = ((uint)(bytesToWrite));

                    }

                    byte[] bufTemp;

                    // Buffers are rebuilt for every block. Unlisted writetype values fall back to
                    // the same fill as GLJ.Zero, every byte 48.
                    switch (writetype) {

                            case GLJ.Zero:

                            bufTemp = PPJ.I((int)((length)));

                            for (int i = 0; i < length; ++i) {

                                bufTemp[i] = ((byte)(48));

                            }

                            break;

                            case GLJ.One:

                            bufTemp = PPJ.I((int)((length)));

                            for (int i = 0; i < length; ++i) {

                                bufTemp[i] = ((byte)(49));

                            }

                            break;

                            case GLJ.AAA:

                            bufTemp = BuildPatternBuffer(PieceIndex, length);

                            break;

                            case GLJ.Random:

                            bufTemp = PPJ.I((int)((length)));

                            // A new generator, seeded from a fresh Guid's hash, is created for
                            // each block.
                            Random random = new Random(((Guid.NewGuid().GetHashCode())));

                            random.NextBytes(bufTemp);

                            break;

                            default:

                            bufTemp = PPJ.I((int)((length)));

                            for (int i = 0; i < length; ++i) {

                                bufTemp[i] = ((byte)(48));

                            }

                            break;

                    }

                    ret = DYE.I(this.afcHandle, handle, bufTemp, length);

                    // The cancel flag is checked only after a block has been written, so a stop
                    // takes effect at the next block boundary, up to 200 MiB later.
                    if (ret != 0 || length == 0 || cancelWrite == true) {

                        break;

                    }

                    bytesToWrite = bytesToWrite - length;

                    // Progress per block is reported only when StepPercent is above 1. It is
                    // CalcPercent scaled by StepPercent/100, offset by completed phases and
                    // earlier pieces. Example: StepPercent 50, Size 10 GiB and 6 GiB written give
                    // CalcPercent 60 and nProcess 30; with PieceIndex 1, nStep 0 and
                    // nPerPhasePercent 100, pc.JC receives 30 + 0 + 50 = 80.
                    if (StepPercent > 1) {

                        double dPerStepPercent = (((double)StepPercent) / 100d);

                        nProcess = ((int)((CalcPercent(Size, bytesToWrite) * dPerStepPercent)));

                        if (nProcess <= StepPercent) {

                            int nTemp = ((int)(((nProcess + (nStep * nPerPhasePercent)) + (PieceIndex * StepPercent))));

                            pc.JC(nTemp);

                        }

                    }

                    System.Threading.Thread.Sleep(5);

                }

                ret = DYE.AB(this.afcHandle, handle);

                if (ret != 0) {

                    bState = false;

                }

                else {

                    bState = true;

                }

                // With StepPercent 1, one report is sent after the loop. nProcess is still 0 there
                // because the per-block branch never ran, so the value is nStep * nPerPhasePercent
                // + PieceIndex. A StepPercent of 0 sends no report at all.
                if (StepPercent == 1) {

                    int nTemp = ((int)(((nProcess + (nStep * nPerPhasePercent)) + (PieceIndex * StepPercent))));

                    pc.JC(nTemp);

                }

                bState = true;

            }

            catch (Exception ex) {

                VPK.I(WOJ.I(23644) + ex.Message + WOJ.I(23681) + length.ToString(), UPK.DBG);

                bState = false;

            }

            return bState;

        }

        /// <summary>
        /// Reads in 1 KiB blocks and decodes the collected bytes as UTF-8 at the end.
        /// </summary>
        public string ReadText(string AfcTargetPath) {

            long handle = 0;

            int ret = DYE.I(this.afcHandle, AfcTargetPath, 2, 0, ref handle);

            byte[] fileBuffer = PPJ.I(1024);

            uint length = 1024;

            string buff = string.Empty;

            MemoryStream textBytes = new MemoryStream();

            while (true) {

                ret = DYE.I(this.afcHandle, handle, fileBuffer, ref length);

                if (ret != 0 || length == 0) {

                    break;

                }

                // Bytes are collected before decoding, so a multi-byte UTF-8 character split
                // across two 1 KiB reads is still decoded as one character.
                textBytes.Write(fileBuffer, 0, (int)length);

            }

            buff = Encoding.UTF8.GetString(textBytes.ToArray());

            ret = DYE.AB(this.afcHandle, handle);

            return buff;

        }

        /// <summary>
        /// FullPath and Name come from the path itself and are set before the query, so they are
        /// filled even when false is returned. On success, Size is parsed with long.Parse from one
        /// key, which throws on a non-numeric value. Type is mapped from another key's string, and
        /// a string matching none of the eight cases leaves Type at its default.
        /// </summary>
        public bool GetFileInfo(out AfcFileInfo fileInfo, string AfcTargetPath) {

            Dictionary<string, string> fileInfoDictionary = null;

            fileInfo = new AfcFileInfo();

            fileInfo.FullPath = AfcTargetPath;

            fileInfo.Name = System.IO.Path.GetFileName(AfcTargetPath);

            int ret = DYE.I(afcHandle, AfcTargetPath, ref fileInfoDictionary);

            if (ret != 0) {

                return false;

            }

            if (fileInfoDictionary.ContainsKey(WOJ.I(23704))) {

                fileInfo.Size = long.Parse(fileInfoDictionary[(WOJ.I(23704))]);

            }

            if (fileInfoDictionary.ContainsKey(((WOJ.I(23719))))) {

                string fileType = fileInfoDictionary[((WOJ.I(23719)))];

                if (fileType == WOJ.I(23734)) {

                    fileInfo.Type = LLJ.Z;

                }

                else if (fileType == WOJ.I(23749)) {

                    fileInfo.Type = LLJ.I;

                }

                else if (fileType == WOJ.I(23764)) {

                    fileInfo.Type = LLJ.AB;

                }

                else if (fileType == WOJ.I(23779)) {

                    fileInfo.Type = LLJ.BB;

                }

                else if (fileType == WOJ.I(23794)) {

                    fileInfo.Type = LLJ.CB;

                }

                else if (fileType == WOJ.I(23809)) {

                    // Only this type also copies a link-target key, when present, into LinkTarget.
                    fileInfo.Type = LLJ.DB;

                    string linkTarget;

                    if (fileInfoDictionary.TryGetValue(WOJ.I(23854), out linkTarget)) {

                        fileInfo.LinkTarget = linkTarget;

                    }

                }

                else if (fileType == WOJ.I(23824)) {

                    fileInfo.Type = LLJ.EB;

                }

                else if (fileType == WOJ.I(23837)) {

                    fileInfo.Type = LLJ.FB;

                }

            }

            return true;

        }

        public Stream OpenStream(string path, MLJ mode) {

            return new AfcStream(this, path, mode);

        }

        public Stream OpenRangeStream(string srcPath, MLJ destMode, long startOffset, long endOffset) {

            return new AfcStream(this, srcPath, destMode, startOffset, endOffset);

        }

        /// <summary>
        /// Opens with MLJ.BB. Per CanRead and CanWrite, that mode allows writing but not reading.
        /// </summary>
        public Stream OpenFile(string path) {

            return new AfcStream(this, path, MLJ.BB);

        }

        /// <summary>
        /// A zero result means success; otherwise the path is logged and false returned.
        /// DeleteDirectory also calls this on directory paths once they are emptied.
        /// </summary>
        public bool DeleteFile(string filePath) {

            if (DYE.Z(this.afcHandle, filePath) == 0) {

                return true;
            }

            VPK.I(((WOJ.I(23875) + filePath) + WOJ.I(23898)), UPK.DBG);

            return false;
        }

        /// <summary>
        /// Probes with a mode-1 DYE.I call and passes the handle to DYE.AB when the call succeeds.
        /// Existence needs both a zero result and a nonzero handle.
        /// </summary>
        public bool FileExists(string strSourcePath) {

            long handle = 0;

            bool bRet = (DYE.I(afcHandle, strSourcePath, 1, 0, ref handle) == 0);

            if (bRet) {

                int ret = DYE.AB(afcHandle, handle);

            }

            return bRet && handle != 0;
        }

        public string[] ListDirectories(string afcDir) {

            return ListEntries(afcDir, LLJ.Z);

        }

        public string[] ListFiles(string afcDir) {

            return ListEntries(afcDir, LLJ.I);

        }

        /// <summary>
        /// A null or empty directory falls back to the same string that joins names into paths.
        /// Each entry except two fixed names is checked with GetFileInfo, and entries whose query
        /// fails are dropped. After reading, the directory pointer is passed back to DYE.I.
        /// </summary>
        public string[] ListEntries(string afcdir, LLJ pathstype) {

            if (string.IsNullOrEmpty(afcdir)) {

                afcdir = WOJ.I(8202);
            }

            List<string> result = new List<string>();

            string file = string.Empty;

            IntPtr dir = IntPtr.Zero;

            if (DYE.I(afcHandle, afcdir, ref dir) == 0) {

                if (dir != IntPtr.Zero) {

                    // Reading stops at the first nonzero result or empty name.
                    while ((DYE.I(afcHandle, dir, ref file) == 0) && !string.IsNullOrEmpty(file)) {

                        if (!String.IsNullOrEmpty(file)) {

                            if (!(file.Equals(WOJ.I(23925)) || file.Equals(WOJ.I(23928)))) {

                                AfcFileInfo fileInfo;

                                if (this.GetFileInfo(out fileInfo, (afcdir + (WOJ.I(8202) + file)))) {

                                    bool bIsType = false;

                                    // Files mode accepts LLJ.I, LLJ.DB, LLJ.EB and LLJ.AB.
                                    // Directory mode accepts LLJ.Z and LLJ.DB, so LLJ.DB entries
                                    // appear in both lists.
                                    if (pathstype == LLJ.I) {

                                        if (fileInfo.Type == LLJ.I || fileInfo.Type == LLJ.DB || fileInfo.Type == LLJ.EB || fileInfo.Type == LLJ.AB) {

                                            bIsType = true;

                                        }

                                    }

                                    else {

                                        if (fileInfo.Type == LLJ.Z || fileInfo.Type == LLJ.DB) {

                                            bIsType = true;

                                        }

                                    }

                                    if (bIsType) {

                                        string strFilterPath;

                                        // For these three spellings the result is the joining
                                        // string plus the name. For example, when afcdir is the
                                        // joining string itself, the general form would start with
                                        // it twice.
                                        if (afcdir.Equals((WOJ.I(23925))) || (afcdir.Equals((WOJ.I(23933))) || afcdir.Equals(WOJ.I(8202)))) {

                                            strFilterPath = ((WOJ.I(8202) + file));

                                        }

                                        else {

                                            strFilterPath = (afcdir + (WOJ.I(8202) + file));

                                        }

                                        result.Add(strFilterPath);

                                    }

                                }

                            }

                        }

                    }

                    DYE.I(afcHandle, dir);

                }

            }

            return result.ToArray();

        }

        /// <summary>
        /// Deletes depth first. Files at this level go first, stopping at the first failure; then
        /// each subdirectory is deleted recursively, with results ignored; then the directory
        /// itself, whose DeleteFile result is returned. A directory that does not exist counts as
        /// deleted and returns true.
        /// </summary>
        public bool DeleteDirectory(string devicePath) {

            if (DirectoryExists(devicePath) == false) {

                return true;

            }

            bool bState = true;

            string[] subDirList = ListFiles(devicePath);

            if (subDirList.Length > 0) {

                foreach (string file in subDirList) {

                    bState = DeleteFile(file);

                    if (bState == false) {

                        break;

                    }

                }

            }

            string[] subDirNameList = ListDirectories(devicePath);

            if (subDirNameList.Length > 0) {

                foreach (string dir in subDirNameList) {

                    bool bDir = this.DeleteDirectory(dir);

                }

            }

            return DeleteFile(devicePath);

        }

        /// <summary>
        /// Existence means the directory call returned 0 and gave a nonzero pointer. The pointer is
        /// handed back to DYE.I before returning.
        /// </summary>
        public bool DirectoryExists(string deviceDir) {

            IntPtr dir = IntPtr.Zero;

            bool bRet = (DYE.I(afcHandle, deviceDir, ref dir) == 0);

            if (bRet) {

                DYE.I(afcHandle, dir);

            }

            return bRet && dir != IntPtr.Zero;

        }

        /// <summary>
        /// Returns true or throws EOJ; it never returns false.
        /// </summary>
        public bool CreateDirectory(string strSrcPath) {

            if (DYE.I(afcHandle, strSrcPath) == 0) {

                return true;
            }

            throw new EOJ(WOJ.I(23938));

        }

        /// <summary>
        /// Like CreateDirectory, this returns true or throws EOJ.
        /// </summary>
        public bool Rename(string strSrcPath, string strDestPath) {

            if (DYE.IB(afcHandle, strSrcPath, strDestPath) == 0) {

                return true;
            }

            throw new EOJ(WOJ.I(23989));

        }

        /// <summary>
        /// Stream over one device file handle. In range mode (canChangeLength false), startOffset
        /// is added to positions on the way in and subtracted on the way out, and endOffset serves
        /// as the window length. So a start of 100 and an end of 50 expose file bytes 100 to 149 as
        /// positions 0 to 49.
        /// </summary>
        public class AfcStream : System.IO.Stream {
            private AfcConnection client;
            private long fileHandle;
            private MLJ mode;
            private bool isOpen;
            private long startOffset;
            private long endOffset;
            private string filePath;

            public AfcStream(AfcConnection afcConn, string path, MLJ mode) : this(afcConn, path, mode, true, 0, 0) {
            }

            public AfcStream(AfcConnection afcConn, string path, MLJ mode, long startOffset, long endOffset) : this(afcConn, path, mode, false, startOffset, endOffset) {
            }

            /// <summary>
            /// false indicates the stream has a defined start/end
            /// </summary>
            private bool canChangeLength = true;

            /// <summary>
            /// An Open failure leaves isOpen false without throwing, so callers must check CanRead,
            /// CanWrite or CanSeek. In range mode the start is clamped to the current file size and
            /// the stream is positioned at window offset 0. An EOJ from the size query or the seek
            /// also marks the stream closed.
            /// </summary>
            private AfcStream(AfcConnection afcConn, string path, MLJ mode, bool canChangelength,
                        long ureStartOffset, long endoffset) {

                client = afcConn;
                this.filePath = path;
                this.canChangeLength = canChangelength;
                this.mode = mode;
                if (!this.Open()) {
                    this.isOpen = false;

                }
                else {
                    this.isOpen = true;

                    try {

                        if (!this.canChangeLength) {

                            this.startOffset = Math.Min(ureStartOffset, this.FileSize);
                            this.endOffset = endoffset;
                            this.Seek(0, System.IO.SeekOrigin.Begin);
                        }

                    }
                    catch (EOJ) {
                        this.isOpen = false;
                    }

                }
            }

            /// <summary>
            /// The handle is flushed and passed to DYE.AB only on explicit disposal while client is
            /// set. client is then replaced with RQJ.I.
            /// </summary>
            protected override void Dispose(bool disposing) {
                base.Dispose(disposing);
                if (disposing) {
                    if (client != null) {
                        this.Flush();
                        int ret = DYE.AB(this.client.afcHandle, this.fileHandle);
                    }
                }
                this.client = RQJ.I;
            }

            private bool Open() {
                return DYE.I(this.client.afcHandle, this.filePath, (int)this.mode, 0, ref this.fileHandle) == 0;
            }

            public override void Flush() {
                if (this.client != null) {
                    if (isOpen) {
                        int ret = DYE.BB(this.client.afcHandle, this.fileHandle);
                    }
                }
            }

            /// <summary>
            /// With offset 0 the device data goes straight into the caller's buffer; otherwise it
            /// goes into a temporary array of count bytes that is then copied at offset. Range mode
            /// returns 0 at or past the window end and shortens count so reads stop there. A failed
            /// read returns -1 rather than throwing.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) {
                if (client == null || !isOpen) {
                    throw new ArgumentException();
                }
                if (canChangeLength == false) {
                    if (this.Position >= Length) {
                        return 0;
                    }
                    count = (int)Math.Min((long)count, Length - this.Position);
                }
                byte[] buf = BQJ.I;
                if (offset == 0) {
                    buf = buffer;
                }
                else {
                    buf = PPJ.I(count);
                }
                uint cnt = (uint)count;
                if (DYE.I(this.client.afcHandle, this.fileHandle, buf, ref cnt) != 0) {
                    return -1;
                }
                count = (int)cnt;
                if (offset != 0) {
                    Array.Copy(buf, 0, buffer, offset, count);
                }
                return count;
            }

            /// <summary>
            /// Mirrors Read: range mode drops writes at or past the window end without error and
            /// trims the rest, and a nonzero offset copies the slice into a temporary array first.
            /// A failed write throws EOJ.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count) {
                if (client == null || !isOpen) {
                    throw new ArgumentException();
                }
                if (canChangeLength == false) {
                    if (this.Position >= Length) {
                        return;
                    }
                    count = (int)Math.Min((long)count, Length - this.Position);
                }
                byte[] buf = BQJ.I;
                if (offset == 0) {
                    buf = buffer;
                }
                else {
                    buf = PPJ.I(count);
                    Array.Copy(buffer, offset, buf, 0, count);
                }
                uint cnt = (uint)count;
                if (DYE.I(this.client.afcHandle, this.fileHandle, buf, cnt) != 0) {
                    throw new EOJ(WOJ.I(24051));
                }
                count = (int)cnt;
            }

            /// <summary>
            /// In range mode only SeekOrigin.Begin is shifted by startOffset; Current and End are
            /// passed through unchanged.
            /// </summary>
            public override long Seek(long offset, System.IO.SeekOrigin origin) {
                if (client == null || !isOpen) {
                    throw new ArgumentException();
                }
                long pos;
                if (canChangeLength || origin != System.IO.SeekOrigin.Begin) {
                    pos = offset;
                }
                else {
                    pos = offset + this.startOffset;
                }
                // The returned value is the same position that the Position getter reports.
                if (DYE.CB(this.client.afcHandle, this.fileHandle, pos, (long)(int)origin) != 0) {
                    throw new EOJ(WOJ.I(24082));
                }
                return this.Position;
            }

            public override void SetLength(long value) {
                throw new NotImplementedException();
            }

            public override bool CanRead {
                get {
                    return isOpen && (mode == MLJ.AB || mode == MLJ.Z);
                }
            }

            public override bool CanSeek {
                get {
                    return isOpen;
                }
            }

            public override bool CanWrite {
                get {
                    return isOpen && !(this.mode == MLJ.I);
                }
            }

            /// <summary>
            /// In normal mode -1 is returned when the size lookup fails. Range mode returns
            /// endOffset without any query.
            /// </summary>
            public override long Length {
                get {
                    long length;
                    if (canChangeLength) {

                        try {
                            length = this.FileSize;
                        }
                        catch (EOJ e) {
                            VPK.I(string.Format((WOJ.I(24111)), e.Message), UPK.DBG);
                            length = -1;
                        }

                    }
                    else {
                        return this.endOffset;

                    }
                    return length;
                }
            }

            /// <summary>
            /// Each get queries the device, so reading Position costs one call.
            /// </summary>
            public override long Position {
                get {
                    if (client == null || !isOpen) {
                        throw new ArgumentException();
                    }
                    long pos = 0;
                    if (DYE.I(this.client.afcHandle, this.fileHandle, ref pos) != 0) {
                        throw new EOJ(WOJ.I(24192));
                    }
                    if (canChangeLength)
                        return pos;
                    return pos - this.startOffset;
                }
                // The comparison reads Position first, so the setter always issues a query, and an
                // equal value then skips the seek.
                set {
                    if (value != this.Position) {
                        if (client == null || !isOpen) {
                            throw new ArgumentException();
                        }
                        if (DYE.CB(client.afcHandle, this.fileHandle, canChangeLength ? value : value + this.startOffset, (long)(int)System.IO.SeekOrigin.Begin) != 0) {
                            throw new EOJ(WOJ.I(24221));
                        }
                    }
                }
            }

            /// <summary>
            /// Queried through GetFileInfo on every access, so each use costs a device call. Throws
            /// EOJ when the lookup fails.
            /// </summary>
            private long FileSize {
                get {
                    AfcFileInfo fileinfo;
                    if (this.client.GetFileInfo(out fileinfo, this.filePath)) {
                        return fileinfo.Size;
                    }
                    throw new EOJ(WOJ.I(24242));
                }
            }
        }

    }

    /// <summary>
    /// Filled by GetFileInfo. Size and Type keep their defaults when the device reply lacks those
    /// keys, and LinkTarget is set only for one type.
    /// </summary>
    public class AfcFileInfo {
        public LLJ Type;

        public long Size;

        public string FullPath;

        public string Name;

        public string LinkTarget;

    }

}
