/*
 * Unpacks resource streams by reading a flag byte and then optionally DES-decrypting and
 * deflate-inflating the rest, and drives a staged workflow that prepares, transfers and installs a
 * plan folder for a device. ResourceStreamDecoder keeps two static output buffers shared by every
 * call, and the locked Decode entry point serializes access to them. DevicePlanManager wraps each
 * device step in try/catch, logs failures through VPK.I, and reports outcomes as bool or int
 * instead of throwing. PreparePlan runs its steps in a fixed order: kill matching processes,
 * recreate the local folder, clone content, check or write a manifest, then copy folders to a
 * second location. PlanSyncTask runs PreparePlan on a thread-pool thread and maps its outcome onto
 * the task's status fields, while a second pool thread sends early progress values.
 */
namespace A {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Globalization;
    using System.Security.Cryptography;
    using ZALRELIN.Device;
    using ZALRELIN.Device.BELVORIA;

    internal class ResourceStreamDecoder {
        /// <summary>
        /// Lock object for Decode; it is needed because decryptBuffer and inflateBuffer are static
        /// and every decode writes into them.
        /// </summary>
        private static readonly object syncRoot;
        private static readonly int decryptCapacity;
        private static readonly int inflateCapacity;
        private static readonly MemoryStream decryptBuffer;
        private static readonly MemoryStream inflateBuffer;

        static ResourceStreamDecoder () {
            // int.MaxValue and int.MinValue act as markers that DecodeUnlocked compares against
            // when it picks a buffer capacity.
            decryptCapacity = int.MaxValue;
            inflateCapacity = int.MinValue;
            decryptBuffer = new MemoryStream(0);
            inflateBuffer = new MemoryStream(0);
            syncRoot = new Object();
        }

        public ResourceStreamDecoder () {
        }

        /// <summary>
        /// Parses the 16 hex digits after "PublicKeyToken=" (15 characters, hence the +15) into 8
        /// bytes. Int64.Parse plus BitConverter gives little-endian bytes on a little-endian
        /// machine, so Array.Reverse restores text order: "b77a5c561934e089" becomes b7 7a 5c 56 19
        /// 34 e0 89. Returns an empty array when the name has no token or the token is "null", and
        /// returns null when anything throws, such as a name too short for Substring.
        /// </summary>
        private static Byte[] GetPublicKeyToken (Assembly assembly) {
            try {
                String name = assembly.FullName;
                Int32 index = name.IndexOf("PublicKeyToken=");
                if (index < 0) {
                    index = name.IndexOf("publickeytoken=");
                }

                if (index < 0) return new Byte[0];

                index = index + 15;
                if (name[index] == 'n' || name[index] == 'N') return new Byte[0];

                String token = name.Substring(index, 16);
                Int64 temp = Int64.Parse(token, System.Globalization.NumberStyles.HexNumber);
                Byte[] array = BitConverter.GetBytes(temp);
                Array.Reverse(array);
                return array;
            }
            catch {
            }
            return null;
        }

        // Decrypts and uncompresses the byte stream at hand
        internal static Byte[] Decode (Stream stream) {
            // Holds syncRoot for the whole decode so concurrent callers cannot interleave writes
            // into the shared static buffers.
            lock (syncRoot) {
                return DecodeUnlocked(97, stream);
            }
        }

        internal static Byte[] SafeDecode (long _type, Stream stream) {
            try {
                return Decode(stream);
            }
            catch (System.Security.HostProtectionException) {
                // If entering the lock raises HostProtectionException, the same decode is retried
                // without taking syncRoot.
                return DecodeUnlocked(97, stream);
            }
        }

        /// <summary>
        /// Expects a 4-byte header whose first byte, bit-inverted, holds flags. Value 2 means DES
        /// data preceded by an 8-byte IV and an 8-byte key, and value 8 means deflate data. For
        /// example, a first byte of 0xF5 becomes 0xFF0A after ~, which sets both bits, so the
        /// stream is decrypted and then inflated. If neither step produces output, the raw bytes
        /// after the header are returned.
        /// </summary>
        internal static Byte[] DecodeUnlocked (long _type, Stream stream) {
            Stream ins = stream;
            MemoryStream ms = null;

            // ReadByte returns -1 at end of stream; cast to ushort and inverted, that gives 0, so
            // no flag is set.
            ushort keyDescription = (ushort)stream.ReadByte();
            keyDescription = (ushort)~keyDescription;

            // The other three header bytes are skipped and their values are not used.
            for (int q = 1; q < 4; q++)
                stream.ReadByte();

            // Decrypt
            if ((keyDescription & 2) != 0) {
                // With the provider's defaults (CBC mode, PKCS7 padding), TransformFinalBlock
                // strips the padding.
                DESCryptoServiceProvider DESProvider = new DESCryptoServiceProvider();

                // read Initialization Vector
                byte[] Vector = new byte[8];
                stream.Read(Vector, 0, 8);
                DESProvider.IV = Vector;

                // read Key
                byte[] key = new byte[8];
                stream.Read(key, 0, 8);

                // Checks whether all eight key bytes are zero, which selects the assembly-token
                // key below.
                bool isZero = true;
                foreach (byte b in key) {
                    if (b != 0) {
                        isZero = false;
                        break;
                    }
                }

                // An empty key means the public key token of the executing assembly is used
                if (isZero)
                    key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                // If GetPublicKeyToken returned an empty array or null, this setter throws, and
                // the exception leaves DecodeUnlocked.
                DESProvider.Key = key;

                if (decryptBuffer == null) {
                    if (decryptCapacity == int.MaxValue) {
                        decryptBuffer.Capacity = (int)stream.Length;
                    }
                    else {
                        decryptBuffer.Capacity = decryptCapacity;
                    }
                }
                // Rewinds so this call writes from the start of the shared buffer.
                decryptBuffer.Position = 0;

                ICryptoTransform decryptor = DESProvider.CreateDecryptor();
                int inputBlockSize = decryptor.InputBlockSize;

                byte[] outBuffer = new byte[decryptor.OutputBlockSize];
                byte[] inBuffer = new byte[decryptor.InputBlockSize];

                // After the header, IV and key have been read, this is normally offset 20; pos
                // tracks the absolute offset alongside the stream's own position.
                int pos = (int)stream.Position;

                // Transforms whole blocks only while bytes remain beyond the current block, so the
                // last block is always kept for TransformFinalBlock. For a 44-byte stream, pos 20
                // and 8-byte blocks, the blocks at 20 and 28 go through here and the block at 36
                // is finalized.
                for (; pos + inputBlockSize < stream.Length; pos += inputBlockSize) {
                    stream.Read(inBuffer, 0, inputBlockSize);
                    int written = decryptor.TransformBlock(inBuffer, 0, inputBlockSize, outBuffer, 0);
                    decryptBuffer.Write(outBuffer, 0, written);
                }

                // The remainder, from 1 up to one block, is read and finalized here so that
                // padding is removed from the output.
                stream.Read(inBuffer, 0, (int)(stream.Length - pos));
                byte[] finalBuffer = decryptor.TransformFinalBlock(inBuffer, 0, (int)(stream.Length - pos));
                decryptBuffer.Write(finalBuffer, 0, finalBuffer.Length);

                // Decompression below reads the decrypted bytes, and ms marks that there is output
                // to return.
                ins = decryptBuffer;
                ins.Position = 0;
                ms = decryptBuffer;
            }

            // Decompress
            if ((keyDescription & 8) != 0) {
                try {
                    if (inflateBuffer == null) {
                        if (inflateCapacity == int.MinValue) {
                            inflateBuffer.Capacity = (int)ins.Length * 2;
                        }
                        else {
                            inflateBuffer.Capacity = inflateCapacity;
                        }
                    }
                    // Rewinds the shared inflate buffer so this call writes from its start.
                    inflateBuffer.Position = 0;

                    // DeflateStream reads raw deflate data with no zlib header.
                    DeflateStream deflateStream = new DeflateStream(ins, CompressionMode.Decompress);

                    int bufferSize = 1000;
                    byte[] buf = new byte[bufferSize];
                    int res = 0;
                    // Keeps reading while a read fills all 1000 bytes and stops at the first
                    // shorter read; 2500 inflated bytes arrive as reads of 1000, 1000 and 500.
                    do {
                        res = deflateStream.Read(buf, 0, bufferSize);
                        if (res > 0)
                            inflateBuffer.Write(buf, 0, res);
                    }
                    while (res >= bufferSize);
                    // Set only after the loop finishes, so if inflation throws, ms still points at
                    // the decrypted buffer, or stays null.
                    ms = inflateBuffer;
                }
                catch (System.Exception) {
                    // not compressed
                }
            }

            // ToArray copies the buffer contents, so the caller gets its own array.
            if (ms != null)
                return ms.ToArray();

            // The checked cast throws OverflowException if more than int.MaxValue bytes remain.
            byte[] allBytes = new byte[checked((int)(stream.Length - stream.Position))];
            stream.Read(allBytes, 0, allBytes.Length);
            return allBytes;
        }
    }

    internal class DevicePlanManager {
        private SJJ checksums;
        private String planID;
        /// <summary>
        /// Shared parameter object; the manifest text, plan ID and both folder paths are all read
        /// from it.
        /// </summary>
        private NLJ param;
        /// <summary>
        /// Local working folder; the LocalZipPath getter replaces it whenever it is empty or
        /// missing on disk.
        /// </summary>
        private String localZipPath;
        private String localZipPath2;
        private String downloadPath;
        /// <summary>
        /// Receiver that SetProgress and OnProgressChanged forward to; Transfer and PreparePlan set
        /// it, and until then progress is dropped.
        /// </summary>
        private LMJ progressReceiver;

        public DevicePlanManager (NLJ parameters) {
            localZipPath = parameters.Z;
            progressReceiver = null;
            param = parameters;
            planID = param.HB;
            // Goes through the LocalZipPath getter, so a missing folder from the parameters is
            // already replaced here.
            downloadPath = Path.Combine(LocalZipPath, planID);
            localZipPath2 = param.AB;
        }

        /// <summary>
        /// Calls LNJ.Z on the plan folder before executing. A -1, whether from ExecuteWithResult or
        /// from the catch, is reported as 0, and other codes pass through.
        /// </summary>
        public int RunPlan () {
            int retErr = 0;
            try {
                String planFolder = param.Z + WOJ.I(8490) + param.HB;
                LNJ.Z(planFolder);
                retErr = ExecuteWithResult(WOJ.I(8493));
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(8522) + ex.Message, UPK.Warn);
                retErr = -1;
            }

            if (retErr == -1)
                retErr = 0;
            return retErr;
        }

        // Update the progress bar's current position according to parameters supplied
        public int SetProgress (int n) {
            if (progressReceiver != null) {
                // Never sends a value lower than progressReceiver.NC: with NC at 40 and n at 25,
                // JC receives 40.
                if (progressReceiver.NC > n)
                    progressReceiver.JC(progressReceiver.NC);
                else
                    progressReceiver.JC(n);
            }
            return 0;
        }

        public bool Execute (String path) {
            bool ret = true;
            try {
                // Builds the task through LZE.AB and returns its BE result; an exception is logged
                // and turned into false.
                ret = LZE.AB(param.Z, path, (SyncCompletedHandler)null, RPJ.I).BE();
            }
            catch (Exception e) {
                ret = false;
                VPK.I(WOJ.I(8585) + e.Message, UPK.Warn);
            }
            return ret;
        }

        public int ExecuteWithResult (String path) {
            int retErr = 0;
            try {
                // QUK.I receives the task together with -1, which matches the value the catch
                // returns.
                retErr = QUK.I(LZE.Z(param.Z, path, (SyncCompletedHandler)null, RPJ.I), -1);
            }
            catch (Exception e) {
                retErr = -1;
                VPK.I(WOJ.I(8626) + e.Message, UPK.Warn);
            }
            return retErr;
        }

        public bool Execute (String path1, String path2) {
            bool ret = true;
            try {
                ret = LZE.Z(param.Z, path1, path2, (SyncCompletedHandler)null, RPJ.I).BE();
            }
            catch (Exception e) {
                ret = false;
                VPK.I(WOJ.I(8671) + e.Message, UPK.Warn);
            }
            return ret;
        }

        /// <summary>
        /// Sends progress 10, 30, 90 and 100. The push and install steps run only when
        /// param.Z.Major exceeds 5. Progress 100 is sent even when ret is false, unless an
        /// exception skipped it.
        /// </summary>
        public bool InstallPlan (String path, LMJ receiver) {
            bool ret = true;
            try {
                receiver.JC(10);
                VPK.I(WOJ.I(8718), UPK.Warn);
                if (param.Z.Major > 5) {
                    receiver.JC(30);
                    ret = PushFolders(path);
                    receiver.JC(90);
                    // Don't do this part if the initial part failed
                    if (ret) {
                        VPK.I(WOJ.I(8769), UPK.Warn);
                        // Waits two seconds before the first attempt. On failure it waits three
                        // more seconds and retries once, and only a success leads to LNJ.Z on the
                        // pushed path.
                        Thread.Sleep(2000);
                        ret = param.Z();
                        if (!ret) {
                            Thread.Sleep(3000);
                            ret = param.Z();
                        }

                        if (ret) {
                            VPK.I(WOJ.I(8846), UPK.Warn);
                            LNJ.Z(path);
                            VPK.I(WOJ.I(8895), UPK.Warn);
                        }
                        VPK.I(WOJ.I(8950), UPK.Warn);
                    }
                }
                receiver.JC(100);
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(8973) + ex.Message, UPK.Warn);
                ret = false;
            }

            VPK.I(WOJ.I(9030), UPK.Warn);
            return ret;
        }

        public bool Transfer (WipeType _type, String src, String dest, LMJ progressRec) {
            bool ret = true;
            try {
                progressReceiver = progressRec;
                // The cast to BGK throws InvalidCastException for other task types; the catch
                // below turns that into false.
                IDeviceTask fileCloner = LZE.I(param.Z, src, dest, (SyncCompletedHandler)null, RPJ.I);
                ((BGK)fileCloner).EE += new ProgressChangedEventHandler(OnProgressChanged);
                ret = fileCloner.BE();
            }
            catch (Exception e) {
                ret = false;
                VPK.I(WOJ.I(9079) + e.Message, UPK.Warn);
            }
            finally {
                // Runs on success, failure and exception alike, so the local zip folder is gone
                // after every Transfer.
                DeleteLocalZip();
            }
            return ret;
        }

        /// <summary>
        /// Applies the same rule as SetProgress, so progress events never move the receiver below
        /// its NC value.
        /// </summary>
        private void OnProgressChanged (Object sender, ProgressChangedEventArgs e) {
            if (progressReceiver != null) {
                if (progressReceiver.NC > e.ProgressPercentage)
                    progressReceiver.JC(progressReceiver.NC);
                else
                    progressReceiver.JC(e.ProgressPercentage);
            }
        }

        public bool PreparePlan (String path, LMJ receiver) {
            bool ret = true;
            try {
                progressReceiver = receiver;
                // RunManifest runs first, then KillProcesses(false), which waits five seconds
                // before the folder is recreated.
                RunManifest();
                KillProcesses(false);
                RecreateDirectory(path);
                String savePath = path + WOJ.I(8490) + param.HB;
                LNJ.Z(savePath);

                // Clones into path, and its progress events are forwarded through
                // OnProgressChanged.
                IDeviceTask fileCloner = LZE.I(param.Z, path, (SyncCompletedHandler)null, RPJ.I);
                ((BGK)fileCloner).EE += new ProgressChangedEventHandler(OnProgressChanged);
                ret = fileCloner.BE();

                if (ret) {
                    // If the existing manifest passes IsManifestValid, preparation stops: param.Z
                    // is set to -31 and the method returns false.
                    if (IsManifestValid(savePath)) {
                        VPK.I(WOJ.I(9112), UPK.Warn);
                        param.Z = -31;
                        ret = false;
                    }
                    else {
                        // WriteManifest leaves an existing file untouched, so this only creates a
                        // manifest when none is present.
                        String manifestFileName = savePath + WOJ.I(9169);
                        WriteManifest(manifestFileName);
                        if (param.Z.Major > 5) {
                            // On the same Major > 5 condition as InstallPlan, the folders are also
                            // copied under LocalZipPath2, in a subfolder named after the plan ID.
                            String realCompPath = Path.Combine(LocalZipPath2, planID);
                            if (!System.IO.Directory.Exists(realCompPath)) {
                                System.IO.Directory.CreateDirectory(realCompPath);
                            }

                            CopyFolders(realCompPath);
                        }
                    }
                }
                else {
                    // A failed clone removes the partial local folder.
                    VPK.I(WOJ.I(9192), UPK.Warn);
                    DeleteLocalZip();
                }
            }
            catch (Exception e) {
                ret = false;
                VPK.I(WOJ.I(9237) + e.Message, UPK.Warn);
                DeleteLocalZip();
            }
            return ret;
        }

        /// <summary>
        /// Kills every process whose name contains the WOJ.I(9268) text. The first Kill that
        /// throws, for example on access denied, ends the loop through the catch and returns false.
        /// </summary>
        public bool KillProcesses (bool noWait = false) {
            bool ret = true;
            try {
                // Kill all processes with this name
                Process[] ps = Process.GetProcesses();
                foreach (Process p in ps) {
                    if (p.ProcessName.Contains(WOJ.I(9268))) {
                        p.Kill();
                    }
                }

                // Unless noWait is set, waits five seconds so the killed processes can exit before
                // callers touch their files.
                if (!noWait)
                    Thread.Sleep(5000);
            }
            catch (Exception e) {
                VPK.I(WOJ.I(9303) + e.Message, UPK.Warn);
                ret = false;
            }
            return ret;
        }

        public bool Cleanup () {
            // Kills without waiting, then passes the raw localZipPath field to LNJ.Z, bypassing
            // the getter's fallback; the result is always true.
            KillProcesses(true);
            LNJ.Z(localZipPath);
            return true;
        }

        public bool QueryDeviceState (String src, String dst) {
            bool ret = false;
            String val = String.Empty;

            // Below Major 7 it returns false without querying.
            if (param.Z.Major < 7)
                return false;

            try {
                return param.Z.I.Z;
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(9374) + ex.Message, UPK.Warn);
                ret = false;
            }
            // Reached only when the try block throws.
            LNJ.Z(val);
            return ret;
        }

        public bool SaveChecksums (String path) {
            bool ret = true;
            try {
                // Loads the checksums once and keeps them in the field, so later calls reuse the
                // cached object.
                if (checksums == null) {
                    ret = TryLoadChecksums(out checksums);
                    if (!ret)
                        return false;
                }
                ret = XJJ.I(checksums, path);
            }
            catch (Exception ex) {
                ret = false;
                VPK.I(WOJ.I(9463) + ex.Message, UPK.Warn);
            }
            return ret;
        }

        public bool DeleteLocalZip () {
            bool ret = true;
            // Uses the LocalZipPath getter, so it acts on the fallback folder when the stored one
            // is missing.
            ret = LNJ.Z(LocalZipPath);
            return ret;
        }

        /// <summary>
        /// Kills without waiting and sets the receiver's SC to Cancelled or Failed, depending on
        /// whether the kill succeeded.
        /// </summary>
        public bool Cancel (LMJ receiver) {
            bool ret = true;
            ret = this.KillProcesses(true);
            if (ret) {
                receiver.SC = IHK.Cancelled;
            }
            else {
                receiver.SC = IHK.Failed;
            }
            return ret;
        }

        private bool RunManifest () {
            bool ret = true;
            try {
                ILJ manifestComm = new ILJ(param);
                // The ILJ instance is created per call and disposed right after the BB call.
                ret = manifestComm.BB(WOJ.I(9574));
                manifestComm.Dispose();
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(9599) + ex.Message, UPK.Warn);
                ret = false;
            }
            return ret;
        }

        private bool CopyFolders (String path) {
            bool ret = true;
            try {
                ILJ manifestComm = new ILJ(param, JLJ.I);
                ret = manifestComm.CB(WOJ.I(7949), path);
                ret = manifestComm.CB(WOJ.I(7970), path);
                manifestComm.Dispose();
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(9648) + ex.Message, UPK.Warn);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Both subfolders must exist under src, or it returns false without creating an ILJ. The
        /// second push runs only if the first one succeeded.
        /// </summary>
        private bool PushFolders (String src) {
            bool ret = true;
            try {
                String diagsFolder = Path.Combine(src, WOJ.I(9705));
                String planFolder = Path.Combine(src, WOJ.I(9724));
                if (!Directory.Exists(diagsFolder)
                || !Directory.Exists(planFolder))
                    return false;

                ILJ manifestComm = new ILJ(param, JLJ.I);
                VPK.I(WOJ.I(9737), UPK.Warn);

                ret = manifestComm.BB(diagsFolder, WOJ.I(7949));
                if (ret) {
                    VPK.I(WOJ.I(9778), UPK.Warn);
                    ret = manifestComm.BB(planFolder, WOJ.I(7970));
                }
                manifestComm.Dispose();
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(9813) + ex.Message, UPK.Warn);
                ret = false;
            }
            return ret;
        }

        // Creates the manifest file if it does not exist yet
        private bool WriteManifest (String path) {
            if (File.Exists(path))
                return true;

            bool ret = true;
            String fileContents = String.Empty;
            // The text is built from fixed WOJ.I fragments. Each parameter value is wrapped
            // between WOJ.I(1890) and WOJ.I(10796), so its surrounding markup stays uniform.
            fileContents += WOJ.I(10388);
            fileContents += WOJ.I(10469);
            fileContents += WOJ.I(10679);
            fileContents += WOJ.I(10726);
            fileContents += WOJ.I(10743);
            fileContents += WOJ.I(1890) + param.CB + WOJ.I(10796);
            fileContents += WOJ.I(10819);
            fileContents += WOJ.I(1890) + param.JB + WOJ.I(10796);
            fileContents += WOJ.I(10868);
            fileContents += WOJ.I(1890) + param.JB + WOJ.I(10796);
            fileContents += WOJ.I(10919);
            Guid guid = Guid.NewGuid();
            // A fresh GUID is made on each write, so two manifests written for the same plan
            // differ in this field.
            String upperGuid = guid.ToString().Replace(WOJ.I(10954), String.Empty).ToUpper();
            fileContents += WOJ.I(1890) + upperGuid + WOJ.I(10796);
            fileContents += WOJ.I(10957);
            fileContents += WOJ.I(1890) + param.DB + WOJ.I(10796);
            DateTime date = DateTime.Now;
            // Uses the local time at the moment of writing, formatted by the WOJ.I(12992) pattern.
            String stringDate = String.Format(WOJ.I(10992), date);
            fileContents += WOJ.I(11005);
            fileContents += WOJ.I(11064) + stringDate + WOJ.I(11077);
            fileContents += WOJ.I(11096);
            fileContents += WOJ.I(1890) + param.FB + WOJ.I(10796);
            fileContents += WOJ.I(11147);
            fileContents += WOJ.I(1890) + param.Z.ToString() + WOJ.I(10796);
            fileContents += WOJ.I(11204);
            fileContents += WOJ.I(1890) + param.IB + WOJ.I(10796);
            fileContents += WOJ.I(11257);
            fileContents += WOJ.I(1890) + param.HB + WOJ.I(10796);
            fileContents += WOJ.I(11318);
            fileContents += WOJ.I(11367);
            fileContents += WOJ.I(11418);
            fileContents += WOJ.I(1890) + param.HB.ToUpper() + WOJ.I(10796);
            fileContents += WOJ.I(11479);
            fileContents += WOJ.I(11534);
            fileContents += WOJ.I(11585);
            fileContents += WOJ.I(2031);

            try {
                // FileMode.Create truncates any file that appeared after the Exists check.
                // Encoding.UTF8.GetBytes adds no byte-order mark.
                using (FileStream fstream = new FileStream(path, FileMode.Create)) {
                    byte[] buf = Encoding.UTF8.GetBytes(fileContents);
                    fstream.Write(buf, 0, buf.Length);
                }
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(11604) + ex.Message, UPK.Warn);
                ret = false;
            }
            return ret;
        }

        private bool TryLoadChecksums (out SJJ checksums) {
            checksums = null;
            try {
                // Any exception from XJJ.I is logged and leaves checksums null with a false
                // result.
                checksums = XJJ.I();
                return true;
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(11655) + ex.Message, UPK.Warn);
                return false;
            }
        }

        /// <summary>
        /// Reads the WOJ.I(11708) file under path, passes its bytes through VMJ.I, decodes the
        /// result with Encoding.Default and strips three fragments. It then looks for two keywords:
        /// with an 8-character first keyword at index 100 and the second at 112, endIndex is 104
        /// and the gap of 4 is under 10, so the result is true. If the first keyword is missing,
        /// IndexOf with start -1 throws, and the catch returns false.
        /// </summary>
        public static Boolean IsManifestValid (String path) {
            Boolean ret = false;
            String localPath = String.Empty;
            try {
                localPath = Path.Combine(path, WOJ.I(11708));
                if (!File.Exists(localPath)) {
                    VPK.I(WOJ.I(11737) + path, UPK.Warn);
                    return ret;
                }
                FileInfo fileinfo = new FileInfo(localPath);
                long lengthInBytes = fileinfo.Length;
                FileStream fs = new FileStream(localPath, FileMode.Open);
                if (fs == null) {
                    return ret;
                }
                byte[] allBytes = new byte[checked((int)lengthInBytes)];
                fs.Read(allBytes, 0, (int)lengthInBytes);
                fs.Close();
                byte[] result = new byte[checked((int)lengthInBytes)];
                VMJ.I(allBytes, out result);
                String content = Encoding.Default.GetString(result);
                content = content.Replace(WOJ.I(7321), String.Empty).Replace(WOJ.I(7324), String.Empty).Replace(WOJ.I(7327), String.Empty);
                String searchKeyWord1 = WOJ.I(11796);
                String searchKeyWord2 = WOJ.I(11841);
                Int32 startIndex = content.IndexOf(searchKeyWord1);
                Int32 endIndex = content.IndexOf(searchKeyWord2, startIndex) - searchKeyWord1.Length;
                if (endIndex > 0 && startIndex > 0 && endIndex - startIndex < 10)
                    ret = true;
            }
            catch (Exception e) {
                VPK.I(WOJ.I(11852) + e.Message, UPK.Warn);
                ret = false;
            }
            return ret;
        }

        public static bool RecreateDirectory (String path) {
            bool ret = true;
            try {
                // LNJ.Z runs on the path first, so the directory is created fresh and empty when
                // that call clears it.
                LNJ.Z(path);
                System.IO.Directory.CreateDirectory(path);
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(11909) + ex.Message, UPK.Warn);
                ret = false;
            }
            return ret;
        }

        // Gets the work folder on the fixed drive with the most free space
        public static String GetWorkFolder () {
            string retString = string.Empty;
            long availableFreeSpace = 0L;
            String driveName = String.Empty;
            try {
                // Root of the system drive. When that drive wins, its folder name comes from the
                // registry value instead of the drive letter.
                String systemRoot = System.IO.Path.GetPathRoot(Environment.SystemDirectory);
                DriveInfo[] drivers = DriveInfo.GetDrives();
                foreach (DriveInfo driver in drivers) {
                    if (driver.IsReady) {
                        if (driver.DriveType == DriveType.Fixed && driver.DriveType != DriveType.Removable) {
                            // The comparison is strict, so among drives with equal free space the
                            // first one listed is kept.
                            if (driver.AvailableFreeSpace > availableFreeSpace) {
                                availableFreeSpace = driver.AvailableFreeSpace;
                                if (driver.RootDirectory.Name == systemRoot) {
                                    driveName = SPJ.I(Microsoft.Win32.Registry.GetValue(WOJ.I(11952), WOJ.I(12118), RPJ.I));
                                    if (String.IsNullOrEmpty(driveName))
                                        driveName = driver.Name;
                                }
                                else
                                    driveName = driver.Name;
                            }
                        }
                    }
                }

                VPK.I(WOJ.I(12133) + driveName + WOJ.I(12168) + availableFreeSpace.ToString(), UPK.Warn);
                // If no ready fixed drive was found, driveName stays empty, and Path.Combine
                // yields a path relative to the current directory.
                retString = Path.Combine(driveName, WOJ.I(12219));
                if (!Directory.Exists(retString)) {
                    System.IO.Directory.CreateDirectory(retString);
                }
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(12236) + ex.Message, UPK.Warn);
                retString = String.Empty;
            }
            return retString;
        }

        /// <summary>
        /// Finds seekPattern in data with LNJ.BB, which this code treats as -1 when not found, and
        /// overwrites the 20 bytes starting there with the SHA-1 of the file at path. The array is
        /// changed in place and returned. If the checksum could not be computed, indexing the empty
        /// string throws before any byte is written. If fewer than 20 bytes follow the match, the
        /// write stops partway when it throws.
        /// </summary>
        public static byte[] PatchChecksum (string path, byte[] data, byte[] seekPattern) {
            int location;
            try {
                location = LNJ.BB(data, seekPattern, 0);
                if (location == -1) {
                    VPK.I(path + WOJ.I(12275), UPK.Warn);
                    return data;
                }

                String strChecksum = String.Empty;
                TryComputeChecksum(path, out strChecksum);

                byte[] checksum = new byte[20];
                for (int index = 0; index < 20; index++) {
                    String hex = String.Format(WOJ.I(12310), strChecksum[2 * index], strChecksum[2 * index + 1]);
                    checksum[index] = byte.Parse(hex, System.Globalization.NumberStyles.AllowHexSpecifier);
                    data[location + index] = checksum[index];
                }
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(12323) + ex.Message, UPK.Warn);
            }
            return data;
        }

        public static string ComputeHash (string file, string device) {
            String retString = String.Empty;
            try {
                // Hashes the two strings joined by a separator, not file contents; any exception
                // yields an empty string.
                String str = file + WOJ.I(10954) + device;
                SHA1CryptoServiceProvider crySHA1 = new SHA1CryptoServiceProvider();
                System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();
                byte[] resByte = System.Text.Encoding.UTF8.GetBytes(str);
                byte[] bytSHA1 = crySHA1.ComputeHash(resByte);

                for (int i = 0; i < bytSHA1.Length; i++) {
                    // Each of the 20 SHA-1 bytes is formatted with WOJ.I(12382), so the output
                    // length depends on that format.
                    sBuilder.Append(bytSHA1[i].ToString(WOJ.I(12382)));
                }
                retString = sBuilder.ToString();
            }
            catch (Exception ex) {
                VPK.I(WOJ.I(12387) + ex.Message, UPK.Warn);
                retString = string.Empty;
            }
            return retString;
        }

        public static byte[] GetChecksumBytes (string path) {
            String checkSum = String.Empty;
            TryComputeChecksum(path, out checkSum);
            byte[] value = new byte[20];
            // Assumes two characters per byte. A 40-character checksum fills all 20 bytes, while a
            // failed computation leaves the string empty and returns 20 zero bytes.
            for (int index = 0, valueIndex = 0; index < checkSum.Length;) {
                value[valueIndex++] = System.Convert.ToByte(
                    checkSum.Substring(index, 2), 16);
                index += 2;
            }
            return value;
        }

        /// <summary>
        /// Hashes the file contents with SHA-1, 20 bytes each formatted by WOJ.I(12440). A missing
        /// or locked file throws on open, which is logged and returns false with an empty string.
        /// </summary>
        public static bool TryComputeChecksum (string path, out String checkSum) {
            bool retChecksum = true;
            checkSum = String.Empty;

            try {
                using (FileStream f = new FileStream(path, FileMode.Open)) {
                    using (SHA1Managed sha = new SHA1Managed()) {
                        byte[] checkSumBytes = sha.ComputeHash(f);
                        StringBuilder sb = new StringBuilder(checkSumBytes.Length);
                        foreach (byte b in checkSumBytes) {
                            sb.AppendFormat(WOJ.I(12440), b);
                        }
                        checkSum = sb.ToString();
                    }
                }
            }
            catch (Exception ex) {
                VPK.I(ex.Message, UPK.Warn);
                retChecksum = false;
            }
            return retChecksum;
        }

        public String LocalZipPath {
            get {
                // The fallback is written back into the field, so every later read and
                // DeleteLocalZip use it.
                if (String.IsNullOrEmpty(localZipPath) || !Directory.Exists(localZipPath))
                    localZipPath = param.Z;
                return localZipPath;
            }
        }
        public String LocalZipPath2 {
            get {
                if (String.IsNullOrEmpty(localZipPath2) || !Directory.Exists(localZipPath2))
                    localZipPath2 = param.AB;
                return localZipPath2;
            }
        }
    }

    internal class PlanSyncTask : PMJ {
        public String LocalPath;
        private DevicePlanManager manager;
        private NLJ param;
        /// <summary>
        /// Set only around PreparePlan; AnimateProgress stops once it sees true.
        /// </summary>
        private bool busy;

        public PlanSyncTask (NLJ parameters, SyncCompletedHandler completedHandler)
            : base(false, null, completedHandler) {
            LocalPath = String.Empty;
            param = parameters;
            if (param != null) {
                // LocalPath is filled only when param.KB is non-empty; otherwise it stays empty.
                if (!String.IsNullOrEmpty(param.KB))
                    LocalPath = Path.Combine(parameters.Z, param.HB);
            }
        }

        public void Start () {
            // Returns at once, and Run continues on a thread-pool thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback(Run));
        }

        private void Run (Object parameters) {
            JC(0);

            manager = new DevicePlanManager(param);
            String planID = String.Empty;
            // AnimateProgress runs on a second pool thread while this one continues.
            ThreadPool.QueueUserWorkItem(new WaitCallback(AnimateProgress));

            int result = param.Z;
            // A task already cancelled deletes the local folder and returns without calling OC.
            if (this.VF == IHK.Cancelled) {
                if (!String.IsNullOrEmpty(manager.LocalZipPath))
                    LNJ.Z(manager.LocalZipPath);
                return;
            }

            if (result != 0) {
                VPK.I(WOJ.I(12453) + result.ToString(), UPK.Warn);
                base.VF = IHK.Failed;
                base.RC = result;
                base.VF = WOJ.I(12528);
            }
            else {
                JC(10);
                // The busy flag brackets PreparePlan, which also receives this task as its
                // progress receiver.
                busy = true;
                planID = manager.LocalZipPath;
                Boolean succRes = manager.PreparePlan(manager.LocalZipPath, this);
                busy = false;

                if (succRes) {
                    base.VF = IHK.Completed;
                }
                else {
                    if (!String.IsNullOrEmpty(manager.LocalZipPath))
                        LNJ.Z(manager.LocalZipPath);
                    // Failure is reported with code -3; LocalZipPath is read again here, so it
                    // reflects any fallback taken during PreparePlan.
                    base.RC = -3;
                    base.VF = WOJ.I(12577);
                    base.SC = IHK.Failed;
                }
            }
            // Reached on both the failed-result and the prepare paths, but not after the early
            // cancelled return.
            OC();
        }

        private void AnimateProgress (Object parameters) {
            Int32 index = 0;
            // Sends 0 through 9, one every 1.8 seconds, until busy becomes true or the status
            // check breaks the loop.
            while (!busy) {
                if (this.VF == IHK.Cancelled || this.VF == IHK.Failed) {
                    break;
                }
                if (index >= 0 && index <= 9) {
                    JC(index++);
                    Thread.Sleep(1800);
                }
            }
        }

        public override void AB () {
            base.AB();

            // After the base call, asks the manager to kill processes without waiting, and Cancel
            // then writes this task's SC status.
            manager.Cancel(this);
        }
    }
}
