/*
 * Stores files and serialized objects in the file area reached through context.b_. Reads, writes,
 * copies, deletes and directory creation each lock the Queue's MB object, so those calls never
 * overlap. The NHB overloads read a key's file, decompress it into a TQK document and deserialize
 * it with ARK; kl does the reverse. WJ and IF queue tasks that copy data in or out through
 * CopyStream, which reports progress. The other members answer size, existence and listing queries
 * by wrapping entries in DeviceFileInfo or DeviceDirInfo, and several members throw
 * NotSupportedException.
 */
namespace A {
    internal class FileManager : RAI, IDeviceModule {
        /// <summary>
        /// Copy buffer sizes in bytes: 262144 (256 KiB) for copies into storage and 131072 (128
        /// KiB) for copies out of it.
        /// </summary>
        private const int LargeBufferSize = 262144, SmallBufferSize = 131072;
        private XZ context;
        public FileManager(XZ context) {
            this.context = context;
        }

        /// <summary>
        /// Its MB object is the single lock shared by every synchronized method here. WJ and IF
        /// also enqueue their copy tasks on it.
        /// </summary>
        private readonly HGK queue = new VUK();
        /// <summary>
        /// DevicePath has no fields, so one static instance serves every FileManager.
        /// </summary>
        private static DevicePath pathHelper = new DevicePath();
        public void RS() {
            queue.AB();
        }

        private MZ Files {
            get {
                return context.b_;
            }
        }

        private HGK Queue {
            get {
                return queue;
            }
        }

        /// <summary>
        /// Returns default(I) both when the stored data is missing and when deserialization gives
        /// null. A caller therefore cannot tell a missing key from a stored null.
        /// </summary>
        public I NHB<I>(string key) {
            object value = this.NHB(key, typeof(I));
            if (value != null) {
                return (I)value;
            }

            return default(I);
        }

        /// <summary>
        /// Same read as above, but the return value says whether a non-null object came back. On
        /// false, result is default(I).
        /// </summary>
        public bool NHB<I>(string key, out I result) {
            object value = this.NHB(key, typeof(I));
            if (value != null) {
                result = (I)value;
                return true;
            } else {
                result = default(I);
                return false;
            }
        }

        public object NHB(string key, System.Type type) {
            // The document stays SKB.I when file.Z is false. The null check below then decides
            // whether anything is deserialized.
            TQK document = SKB.I;
            object syncRoot = this.Queue.MB;
            // Only the file read happens under the queue lock. Deserialization runs after the lock
            // is released, so it does not block other file operations.
            System.Threading.Monitor.Enter(syncRoot);
            try {
                KZ file = this.Files.KB(key);
                if (file.Z) {
                    using (System.IO.Stream stream = file.EB()) {
                        // The read uses XQK.Compress, the same flag kl writes with. Loading and
                        // saving must keep using matching settings.
                        document = TQK.I(stream, XQK.Compress);
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }

            if (document != null) {
                ARK serializer = new ARK();
                return serializer.I(document, type);
            }

            return null;
        }

        /// <summary>
        /// Deserializes into the existing target instead of creating a new object. Target is left
        /// unchanged when the document is null.
        /// </summary>
        public void NHB(string key, System.Type type, object target) {
            TQK document = SKB.I;
            object syncRoot = this.Queue.MB;
            System.Threading.Monitor.Enter(syncRoot);
            try {
                KZ file = this.Files.KB(key);
                if (file.Z) {
                    using (System.IO.Stream stream = file.EB()) {
                        document = TQK.I(stream, XQK.Compress);
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }

            if (document != null) {
                ARK serializer = new ARK();
                serializer.I(document, target, type);
            }
        }

        public bool NHB(string key, object value) {
            // Uses the runtime type of value, so the concrete type is stored. A null value throws
            // NullReferenceException here.
            return this.kl(key, value.GetType(), value);
        }

        /// <summary>
        /// Serializes into a fresh TQK before taking the lock, so only the compressed write to the
        /// file's FB stream holds it. The method returns true whenever no exception escapes; write
        /// failures surface as exceptions, not as false.
        /// </summary>
        public bool kl(string key, System.Type type, object value) {
            ARK serializer = new ARK();
            TQK document = new TQK();
            serializer.Z(document, type, value);
            object syncRoot = this.Queue.MB;
            System.Threading.Monitor.Enter(syncRoot);
            try {
                KZ file = this.Files.KB(key);
                using (System.IO.Stream stream = file.FB()) {
                    document.I(stream, XQK.Compress);
                }
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }

            return true;
        }

        public IDeviceTask WJ(string path, IDataSource source, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            // Queues CopyToStorage with path and source as its two typed arguments. The task is
            // returned whatever DB reports.
            ITK task = ITK.VF<string, IDataSource>(KHB.I(1067), new IUK<string, IDataSource>(this.CopyToStorage), path, source, callback, state);
            bool queued = this.Queue.DB(task);
            return task;
        }

        /// <summary>
        /// Body of the queued task. It holds the queue lock for the whole copy, so every other
        /// synchronized call waits. When the source stream is null, it returns false without
        /// opening an output.
        /// </summary>
        private bool CopyToStorage(ITK task, string path, IDataSource source) {
            bool result = false;
            object syncRoot = this.Queue.MB;
            System.Threading.Monitor.Enter(syncRoot);
            try {
                using (System.IO.Stream input = source.QF(System.IO.FileOptions.SequentialScan)) {
                    if (input != null) {
                        // The file time starts as the current local time. The source's HZ replaces
                        // it when NKB.I accepts HZ against a default DateTime prepared by MKB.I.
                        // IZ then replaces it under the same test and only when RKB.I(modified,
                        // fileTime) is also true.
                        System.DateTime fileTime = System.DateTime.Now;
                        HJL info = QKB.I(source);
                        if (info != null) {
                            System.DateTime created = info.HZ;
                            System.DateTime createdValue = created;
                            System.DateTime emptyCreated = default(System.DateTime);
                            MKB.I(ref emptyCreated);
                            if (NKB.I(createdValue, emptyCreated)) {
                                fileTime = created;
                            }

                            System.DateTime modified = info.IZ;
                            System.DateTime modifiedValue = modified;
                            System.DateTime emptyModified = default(System.DateTime);
                            MKB.I(ref emptyModified);
                            if (NKB.I(modifiedValue, emptyModified)) {
                                if (RKB.I(modified, fileTime)) {
                                    fileTime = modified;
                                }
                            }
                        }

                        // Files.FB receives fileTime together with the path. The output stream is
                        // disposed before the finally block releases the lock.
                        using (System.IO.Stream output = this.Files.FB(path, fileTime)) {
                            result = this.CopyStream(task, input, output, LargeBufferSize);
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }

            return result;
        }

        private bool CopyStream(ITK task, System.IO.Stream input, System.IO.Stream output, int bufferSize) {
            // Progress is computed as copied * 100 / total, so the source must report its Length.
            // When Length is 0 and Read returns 0, the loop never runs and no division happens.
            long total = input.Length;
            byte[] buffer = OKB.I(bufferSize);
            int read;
            long copied = 0;
            int lastPercent = 0;
            // The loop stops at the end of the stream or as soon as task.RB is true. In either
            // case the output is flushed and true is returned.
            while (!task.RB && (read = input.Read(buffer, 0, (int)PKB.I(buffer))) > 0) {
                output.Write(buffer, 0, read);
                copied += read;
                // Example: with total 1000 and copied 250, percent is 25. task.JC is called only
                // when the whole percentage rises, so several reads within one percent produce a
                // single report.
                int percent = (int)(copied * (long)100 / total);
                if (percent > lastPercent) {
                    lastPercent = percent;
                    task.JC(lastPercent);
                }
            }

            output.Flush();
            return true;
        }

        public IDeviceTask IF(string path, IDataTarget target, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            // Queues CopyFromStorage, the outbound counterpart of WJ, and returns the task
            // whatever DB reports.
            ITK task = ITK.VF<string, IDataTarget>(KHB.I(1082), new IUK<string, IDataTarget>(this.CopyFromStorage), path, target, callback, state);
            bool queued = this.Queue.DB(task);
            return task;
        }

        /// <summary>
        /// Copies a stored file out while holding the queue lock. Only if CopyStream returned true
        /// does it stamp the target's HZ and IZ with the stored file's time. Errors while setting
        /// the times are logged through VPK.Z and do not change the result.
        /// </summary>
        private bool CopyFromStorage(ITK task, string path, IDataTarget target) {
            bool result = false;
            object syncRoot = this.Queue.MB;
            System.Threading.Monitor.Enter(syncRoot);
            try {
                System.IO.Stream input;
                input = this.Files.EB(path);
                try {
                    using (System.IO.Stream output = target.FF(System.IO.FileOptions.SequentialScan)) {
                        result = this.CopyStream(task, input, output, SmallBufferSize);
                    }
                } finally {
                    // Disposed in its own finally block, so the input is closed even if opening or
                    // writing the output throws.
                    if (input != null) {
                        ((System.IDisposable)input).Dispose();
                    }
                }

                if (result) {
                    try {
                        KMN storedInfo = this.Files.MB(path);
                        PJL targetInfo = THB.I(target);
                        if (storedInfo != null && targetInfo != null) {
                            System.DateTime storedTime = storedInfo.I;
                            System.DateTime timeValue = storedTime;
                            System.DateTime emptyTime = default(System.DateTime);
                            MKB.I(ref emptyTime);
                            if (NKB.I(timeValue, emptyTime)) {
                                targetInfo.HZ = storedInfo.I;
                                targetInfo.IZ = storedInfo.I;
                            }
                        }
                    } catch (System.Exception ex) {
                        VPK.Z(KHB.I(1097), ex);
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }

            return result;
        }

        public IDeviceTask IF(string path, string targetPath, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            // Wraps targetPath in a VMK data target and reuses the IDataTarget overload, including
            // its queueing and locking.
            return this.IF(path, (IDataTarget)new VMK(targetPath), callback, state);
        }

        /// <summary>
        /// ReadWrite returns the file's FB stream directly. Any other mode wraps the EB stream
        /// through TRK.NHB with options. The lock covers only opening the stream; reads and writes
        /// on it happen outside the lock, and the caller must dispose it.
        /// </summary>
        public System.IO.Stream EB(string path, ZIL mode, System.IO.FileOptions options) {
            object syncRoot = this.Queue.MB;
            System.Threading.Monitor.Enter(syncRoot);
            try {
                KZ file = this.Files.KB(path);
                if (mode == ZIL.ReadWrite) {
                    return file.FB();
                } else {
                    System.IO.Stream stream = file.EB();
                    return TRK.NHB(stream, options);
                }
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Calls BB on the file whether or not it exists and returns the file.Z value from before
        /// that call.
        /// </summary>
        public bool GF(string path) {
            object syncRoot = this.Queue.MB;
            System.Threading.Monitor.Enter(syncRoot);
            try {
                KZ file = this.Files.KB(path);
                bool existed = file.Z;
                file.BB();
                return existed;
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        public bool BK(string source, string target) {
            throw new System.NotSupportedException();
        }

        public IDeviceTask CK(string source, string target, bool overwrite, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Takes no lock, unlike the read and write paths, and returns the KZ Length as is.
        /// </summary>
        public long FK(string path) {
            KZ file = this.Files.KB(path);
            return file.Length;
        }

        /// <summary>
        /// Calls FB only when directory.Z is false, and returns true otherwise as well. If anything
        /// throws, including taking the lock, the exception message is traced and the method
        /// returns false.
        /// </summary>
        public bool GK(string path) {
            try {
                object syncRoot = this.Queue.MB;
                System.Threading.Monitor.Enter(syncRoot);
                try {
                    LZ directory = this.Files.JB(path);
                    if (!directory.Z) {
                        directory.FB();
                    }

                    return true;
                } finally {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            } catch (System.Exception ex) {
                System.Diagnostics.Trace.WriteLine(JIB.I(KHB.I(1140), ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Returns true for any path and recursive value without touching storage.
        /// </summary>
        public bool IK(string path, bool recursive) {
            return true;
        }

        public bool FJ(string path) {
            KZ file = this.Files.KB(path);
            return file.Z;
        }

        public ABI EK(string path) {
            DeviceFileInfo entry = new DeviceFileInfo(this.Files.KB(path));
            return entry;
        }

        public string DK(string path) {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Lists only files directly inside path (TopDirectoryOnly), each wrapped as
        /// DeviceFileInfo. A folder with no files gives an empty array.
        /// </summary>
        public ABI[] JK(string path) {
            System.Collections.Generic.List<DeviceFileInfo> entries = new System.Collections.Generic.List<DeviceFileInfo>();
            KZ file;
            KZ[] files = this.Files.IB(path, System.IO.SearchOption.TopDirectoryOnly);
            int index = 0;
            while (index < (int)LKB.I(files)) {
                file = files[index];
                entries.Add(new DeviceFileInfo(file));
                index++;
            }

            return entries.ToArray();
        }

        public ABI[] KK(string path) {
            System.Collections.Generic.List<DeviceDirInfo> entries = new System.Collections.Generic.List<DeviceDirInfo>();
            LZ directory;
            LZ[] directories = this.Files.HB(path, System.IO.SearchOption.TopDirectoryOnly);
            for (int index = 0; index < (int)KKB.I(directories); index++) {
                directory = directories[index];
                DeviceDirInfo entry = new DeviceDirInfo(directory);
                entries.Add(entry);
            }

            return entries.ToArray();
        }

        /// <summary>
        /// Directories come first, then files, both from the top level only. Callers that depend on
        /// order see folders before files.
        /// </summary>
        public ABI[] LK(string path) {
            System.Collections.Generic.List<ABI> entries = new System.Collections.Generic.List<ABI>();
            LZ directory;
            LZ[] directories = this.Files.HB(path, System.IO.SearchOption.TopDirectoryOnly);
            int directoryIndex = 0;
            while (directoryIndex < (int)KKB.I(directories)) {
                directory = directories[directoryIndex];
                entries.Add((ABI)new DeviceDirInfo(directory));
                directoryIndex++;
            }

            KZ file;
            KZ[] files = this.Files.IB(path, System.IO.SearchOption.TopDirectoryOnly);
            int fileIndex = 0;
            while (fileIndex < (int)LKB.I(files)) {
                file = files[fileIndex];
                entries.Add((ABI)new DeviceFileInfo(file));
                fileIndex++;
            }

            return entries.ToArray();
        }

        public bool MK(string path) {
            throw new System.NotSupportedException();
        }

        public IDeviceTask HB(IDataTarget source, string path, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            throw new System.NotSupportedException();
        }

        public IDeviceTask AK(string source, string target, ZALRELIN.Device.SyncCompletedHandler callback, LBI progress, object state) {
            throw new System.NotSupportedException();
        }

        public ZAI LB {
            get {
                return pathHelper;
            }
        }

        /// <summary>
        /// Path helper that joins two parts with RPK.AB and reports '/' as the separator character.
        /// </summary>
        private class DevicePath : ZAI {
            public DevicePath() {
            }

            public string I(string first, string second) {
                return RPK.AB(first, second);
            }

            public char Z {
                get {
                    return '/';
                }
            }
        }

        /// <summary>
        /// Adapts a KZ file to ABI. BB is always BBI.Remote, FB is always empty and GB is always
        /// false.
        /// </summary>
        internal class DeviceFileInfo : ABI {
            private KZ file;
            public DeviceFileInfo(KZ file) {
                this.file = file;
            }

            public string Z {
                get {
                    return file.FullName;
                }
            }

            public BBI BB {
                get {
                    return BBI.Remote;
                }
            }

            public bool EB {
                get {
                    // True only when the file's NJL kind is File.
                    return file.I == NJL.File;
                }
            }

            public System.DateTime DB {
                get {
                    return file.LastWriteTime;
                }
            }

            public string FB {
                get {
                    return string.Empty;
                }
            }

            public bool GB {
                get {
                    return false;
                }
            }

            public string I {
                get {
                    return file.Name;
                }
            }

            public long AB {
                get {
                    return file.Length;
                }
            }

            public System.DateTime CB {
                get {
                    return file.CreationTime;
                }
            }

            public NJL HB {
                get {
                    return file.I;
                }
            }
        }

        /// <summary>
        /// Directory counterpart of DeviceFileInfo. AB is always 0, and FB repeats the full name
        /// instead of being empty.
        /// </summary>
        internal class DeviceDirInfo : ABI {
            private LZ directory;
            public DeviceDirInfo(LZ directory) {
                this.directory = directory;
            }

            public string Z {
                get {
                    return directory.FullName;
                }
            }

            public BBI BB {
                get {
                    return BBI.Remote;
                }
            }

            /// <summary>
            /// Uses the same test as the file version, so it is true only if the directory object
            /// itself reports NJL.File.
            /// </summary>
            public bool EB {
                get {
                    return directory.I == NJL.File;
                }
            }

            public System.DateTime DB {
                get {
                    return directory.LastWriteTime;
                }
            }

            public string FB {
                get {
                    return directory.FullName;
                }
            }

            public bool GB {
                get {
                    return false;
                }
            }

            public string I {
                get {
                    return directory.Name;
                }
            }

            public long AB {
                get {
                    return 0;
                }
            }

            public System.DateTime CB {
                get {
                    return directory.CreationTime;
                }
            }

            public NJL HB {
                get {
                    return directory.I;
                }
            }
        }
    }
}
