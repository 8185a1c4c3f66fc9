/*
 * Wraps a connected portable media device and the data read from it. A static helper loads a
 * byte-image database from a file, runs path-based calls on it and exports it again. A
 * usage-statistics object queues a sync operation that reads a nested dictionary of counts and
 * sizes and sums them into category totals. The device class waits for a mounted volume after a
 * connection event, retries opening a session, and stores that session for the lazily created
 * modules and the device-info object. The device-info class throttles its own syncs, sends one
 * result to parked handlers, and derives screen sizes, image paths and model names from
 * product-type strings.
 */
namespace A
{
    /// <summary>
    /// Static helpers around a KLG database object. The path-taking methods add the MRG.I(504)
    /// prefix only when it is missing, and every call turns the database's status into a bool where
    /// only 0 counts as success.
    /// </summary>
    internal static class DatabaseFileHelper
    {
        /// <summary>
        /// Builds an empty KLG through RSG.I from a type looked up by its runtime handle; the
        /// file-loading overload calls this first and then fills the instance.
        /// </summary>
        public static KLG I()
        {
            KLG database = RSG.I(MLG.I(System.Type.GetTypeFromHandle(XRG.I())));
            return database;
        }
        /// <summary>
        /// Normalises the item's LB path and runs database.AB on it. Returns true only when AB
        /// returns 0.
        /// </summary>
        public static bool I(KLG database, SMG item)
        {
            string path = string.Empty;
            // A path that already starts with the prefix is used as is, so the prefix is never
            // doubled; any other path gets the prefix joined in front of it through ORG.I.
            if (item.LB.StartsWith(MRG.I(504)))
            {
                path = item.LB;
            }
            else
            {
                path = MRG.I(504);
                path = ORG.I(path, item.LB);
            }
            return database.AB(path) == 0;
        }
        /// <summary>
        /// Reads the whole file into one buffer and hands the buffer and its length to the
        /// database. Returns false when the load status is nonzero or when anything throws; the
        /// exception message is logged at debug level.
        /// </summary>
        public static bool I(string fileName, out KLG database)
        {
            bool result = true;
            database = null;
            try
            {
                // The database is created before the file is opened, so when opening or reading
                // throws, the caller gets false together with a non-null database that was never
                // loaded.
                database = DatabaseFileHelper.I();
                using (System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open))
                {
                    VPK.I(MRG.I(4097), UPK.Debug);
                    long length = stream.Length;
                    // The buffer is sized from the stream length cast to int, and the same cast
                    // length is passed to the database.
                    byte[] buffer = PRG.I((int)length);
                    stream.Read(buffer, 0, (int)SRG.I(buffer));
                    VPK.I(ORG.I(MRG.I(4154), length.ToString()), UPK.Debug);
                    // A nonzero status makes the method return false but throws nothing; the file
                    // stream is still closed by the using block.
                    int status = database.I(buffer, length);
                    VPK.I(MRG.I(4241), UPK.Information);
                    if (status != 0)
                    {
                        result = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                VPK.I(ORG.I(MRG.I(4274), ex.Message), UPK.Debug);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Same prefix rule as the item overload, applied to a plain string path, followed by
        /// database.Z; true only when Z returns 0.
        /// </summary>
        public static bool I(KLG database, string path)
        {
            string fullPath = string.Empty;
            if (path.StartsWith(MRG.I(504)))
            {
                fullPath = path;
            }
            else
            {
                fullPath = MRG.I(504);
                fullPath = ORG.I(fullPath, path);
            }
            return database.Z(fullPath) == 0;
        }
        /// <summary>
        /// Item-based twin of the string overload above: both end in database.Z, while the other
        /// item overload calls AB.
        /// </summary>
        public static bool Z(KLG database, SMG item)
        {
            string path = string.Empty;
            if (item.LB.StartsWith(MRG.I(504)))
            {
                path = item.LB;
            }
            else
            {
                path = MRG.I(504);
                path = ORG.I(path, item.LB);
            }
            return database.Z(path) == 0;
        }
        /// <summary>
        /// Export in two calls. BB reports the size, then CB fills a buffer of exactly that size,
        /// and the bytes reach output only when both return 0 and SRG.I(buffer) is nonzero. For
        /// example, BB reporting 4096 gives a 4096-byte buffer, and Write copies all 4096 bytes. On
        /// any false result nothing is written.
        /// </summary>
        public static bool I(KLG database, System.IO.Stream output)
        {
            long length = 0L;
            bool succeeded = database.BB(out length) == 0;
            if (!succeeded)
            {
                return false;
            }
            byte[] buffer = PRG.I((int)length);
            succeeded = database.CB(buffer, length) == 0;
            if (!succeeded)
            {
                return false;
            }
            if ((int)SRG.I(buffer) != 0)
            {
                output.Write(buffer, 0, (int)length);
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Holds 24 usage entries exposed through SEI properties, together with a sync state and a
    /// version counter. A sync operation run through Z replaces some of these entries with freshly
    /// summed totals.
    /// </summary>
    internal class UsageStatistics : PEI, ISyncVersioned
    {
        private iPodDevice owner;
        private UsageEntry usage1;
        private UsageEntry usage2;
        private UsageEntry usage3;
        private UsageEntry usage4;
        private UsageEntry usage5;
        private UsageEntry usage6;
        private UsageEntry usage7;
        private UsageEntry usage8;
        private UsageEntry usage9;
        private UsageEntry usage10;
        private UsageEntry usage11;
        private UsageEntry usage12;
        private UsageEntry usage13;
        private UsageEntry usage14;
        private UsageEntry usage15;
        private UsageEntry usage16;
        private UsageEntry usage17;
        private UsageEntry usage18;
        private UsageEntry usage19;
        private UsageEntry usage20;
        private UsageEntry usage21;
        private UsageEntry usage22;
        private UsageEntry usage23;
        private UsageEntry usage24;
        /// <summary>
        /// Set by the sync operation: Syncing when a run starts, then Failed or Synced when it
        /// ends.
        /// </summary>
        private ZGK syncState;
        /// <summary>
        /// Goes up by one only after a fully successful sync, so a reader can compare two values to
        /// see whether new totals arrived.
        /// </summary>
        private int syncVersion;
        /// <summary>
        /// Each sync operation is handed to this queue before it is started.
        /// </summary>
        private HGK operationQueue = new VUK();
        public UsageStatistics(iPodDevice device)
        {
            // Every entry starts as an empty UsageEntry, so each property returns a zero count and
            // size, never null, before the first sync.
            owner = device;
            usage1 = new UsageEntry();
            usage2 = new UsageEntry();
            usage3 = new UsageEntry();
            usage4 = new UsageEntry();
            usage6 = new UsageEntry();
            usage8 = new UsageEntry();
            usage7 = new UsageEntry();
            usage5 = new UsageEntry();
            usage10 = new UsageEntry();
            usage9 = new UsageEntry();
            usage11 = new UsageEntry();
            usage12 = new UsageEntry();
            usage13 = new UsageEntry();
            usage14 = new UsageEntry();
            usage15 = new UsageEntry();
            usage16 = new UsageEntry();
            usage17 = new UsageEntry();
            usage18 = new UsageEntry();
            usage19 = new UsageEntry();
            usage20 = new UsageEntry();
            usage21 = new UsageEntry();
            usage22 = new UsageEntry();
            usage23 = new UsageEntry();
            usage24 = new UsageEntry();
        }
        /// <summary>
        /// Builds a new operation bound to this object, enqueues it, starts it through IB, and
        /// returns it as the task. Unlike the device-info sync, it has no throttling: each call
        /// starts another run.
        /// </summary>
        public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            UsageStatistics.UsageSyncOperation operation = new UsageStatistics.UsageSyncOperation(this, handler, state);
            operationQueue.I(operation);
            operation.IB();
            return operation;
        }
        public SEI KQ
        {
            get
            {
                return usage1;
            }
        }
        public SEI LQ
        {
            get
            {
                return usage2;
            }
        }
        public SEI MQ
        {
            get
            {
                return usage3;
            }
        }
        public SEI NQ
        {
            get
            {
                return usage4;
            }
        }
        public SEI OQ
        {
            get
            {
                return usage5;
            }
        }
        public SEI PQ
        {
            get
            {
                return usage6;
            }
        }
        public SEI JN
        {
            get
            {
                return usage7;
            }
        }
        public SEI RQ
        {
            get
            {
                return usage8;
            }
        }
        public SEI SQ
        {
            get
            {
                return usage9;
            }
        }
        public SEI LD
        {
            get
            {
                return usage10;
            }
        }
        public SEI NK
        {
            get
            {
                return usage11;
            }
        }
        public SEI SK
        {
            get
            {
                return usage12;
            }
        }
        public SEI TQ
        {
            get
            {
                return usage13;
            }
        }
        public SEI NHB
        {
            get
            {
                return usage14;
            }
        }
        public SEI VD
        {
            get
            {
                return usage15;
            }
        }
        public SEI MH
        {
            get
            {
                return usage16;
            }
        }
        public SEI SS
        {
            get
            {
                return usage17;
            }
        }
        public SEI LX
        {
            get
            {
                return usage18;
            }
        }
        public SEI FX
        {
            get
            {
                return usage19;
            }
        }
        public SEI RX
        {
            get
            {
                return usage20;
            }
        }
        public SEI OHB
        {
            get
            {
                return usage21;
            }
        }
        public SEI PHB
        {
            get
            {
                return usage22;
            }
        }
        public SEI QHB
        {
            get
            {
                return usage23;
            }
        }
        public SEI RHB
        {
            get
            {
                return usage24;
            }
        }
        public ZGK SyncState
        {
            get
            {
                return syncState;
            }
        }
        public int SyncVersion
        {
            get
            {
                return syncVersion;
            }
        }
        /// <summary>
        /// Always reports Available; this value does not depend on the sync state.
        /// </summary>
        public AHK CB
        {
            get
            {
                return AHK.Available;
            }
        }
        /// <summary>
        /// One sync run. Reads the session's usage dictionary into private entries, then writes
        /// three summed entries back into the owner. Every private entry starts empty, so a group
        /// that is missing from the data adds zero to the sums.
        /// </summary>
        private class UsageSyncOperation : MKG
        {
            private UsageStatistics owner;
            private UsageEntry entry1;
            private UsageEntry entry2;
            private UsageEntry entry3;
            private UsageEntry entry4;
            private UsageEntry entry5;
            private UsageEntry entry6;
            private UsageEntry entry7;
            private UsageEntry entry8;
            private UsageEntry entry9;
            private UsageEntry otherEntry1;
            private UsageEntry otherEntry2;
            private UsageEntry totalEntry;
            private UsageEntry extraEntry;
            public UsageSyncOperation(UsageStatistics statistics, ZALRELIN.Device.SyncCompletedHandler handler, object state) : base(statistics, state, handler)
            {
                if (statistics == null)
                {
                    throw new System.ArgumentNullException(MRG.I(4665));
                }
                owner = statistics;
                entry1 = new UsageEntry();
                entry2 = new UsageEntry();
                entry3 = new UsageEntry();
                entry4 = new UsageEntry();
                entry5 = new UsageEntry();
                entry9 = new UsageEntry();
                entry6 = new UsageEntry();
                entry7 = new UsageEntry();
                entry8 = new UsageEntry();
                entry9 = new UsageEntry();
                otherEntry1 = new UsageEntry();
                otherEntry2 = new UsageEntry();
                totalEntry = new UsageEntry();
                extraEntry = new UsageEntry();
            }
            /// <summary>
            /// Runs the sync. It marks the owner Syncing, stops early when there is no device or
            /// when reading fails or throws, then builds the totals and reports progress in three
            /// steps. Every exit sets both the owner state and the operation status and calls OC
            /// exactly once.
            /// </summary>
            protected override void WC()
            {
                owner.syncState = ZGK.Syncing;
                int progress = 0;
                int step = 0;
                // The progress target is step * 100 / steps with integer division, so steps 1, 2
                // and 3 ask for 33, 66 and 100 percent.
                int steps = 3;
                iPodDevice device = owner.owner;
                if (device == null)
                {
                    owner.syncState = ZGK.Failed;
                    base.SC = IHK.Failed;
                    ((KTK)this).CB = MRG.I(4315);
                    OC();
                    return;
                }
                TQK usage;
                try
                {
                    // The raw usage data comes from the device session's VB; an exception here or
                    // inside ReadUsage is logged and ends the run as Failed.
                    usage = device.Session.VB;
                    if (!ReadUsage(usage))
                    {
                        owner.syncState = ZGK.Failed;
                        base.SC = IHK.Failed;
                        OC();
                        return;
                    }
                }
                catch (System.Exception ex)
                {
                    VPK.I(string.Format(MRG.I(4350), ex.Message), UPK.Debug);
                    owner.syncState = ZGK.Failed;
                    base.SC = IHK.Failed;
                    OC();
                    return;
                }
                // usage7 is the entry-wise sum of entry1, entry9, entry7 and entry5. For example,
                // counts 2, 0, 3 and 1 give a count of 6, and sizes are added the same way as
                // longs.
                owner.usage7 = new UsageEntry(entry1.Z + entry9.Z + entry7.Z + entry5.Z, entry1.I + entry9.I + entry7.I + entry5.I);
                // usage8 sums entry2, entry3, entry4, entry6 and entry8, and usage6 sums the two
                // entries from the other group. Each owner field is replaced by a new object,
                // while the other owner entries keep their earlier values.
                owner.usage8 = new UsageEntry(entry2.Z + entry3.Z + entry4.Z + entry6.Z + entry8.Z, entry2.I + entry3.I + entry4.I + entry6.I + entry8.I);
                owner.usage6 = new UsageEntry(otherEntry2.Z + otherEntry1.Z, otherEntry2.I + otherEntry1.I);
                step++;
                IHK result = base.SC;
                // LKG.I receives the status and the running progress by ref, together with the
                // target percentage. A true return ends the run: the owner becomes Failed and the
                // status LKG.I wrote into result becomes the operation's status.
                if (LKG.I(this, ref result, ref progress, step * 100 / steps))
                {
                    owner.syncState = ZGK.Failed;
                    base.SC = result;
                    OC();
                    return;
                }
                step++;
                if (LKG.I(this, ref result, ref progress, step * 100 / steps))
                {
                    owner.syncState = ZGK.Failed;
                    base.SC = result;
                    OC();
                    return;
                }
                step++;
                result = base.SC;
                if (LKG.I(this, ref result, ref progress, step * 100 / steps))
                {
                    owner.syncState = ZGK.Failed;
                    base.SC = result;
                    OC();
                    return;
                }
                // Reached only after all three progress steps return false: the status becomes
                // Succeeded, the owner becomes Synced, and the version goes up.
                base.SC = IHK.Succeeded;
                owner.syncState = ZGK.Synced;
                owner.syncVersion++;
                OC();
            }
            /// <summary>
            /// Returns false only for a null input. A top-level details object is then looked up,
            /// and inside it two optional groups each fill their own entries. A missing group
            /// leaves its entries as they were, and a missing key inside a present group resets
            /// that entry to zero.
            /// </summary>
            protected bool ReadUsage(TQK usage)
            {
                if (usage == null)
                {
                    return false;
                }
                TQK details;
                try
                {
                    // The usage object is cast to a string-keyed dictionary and indexed directly.
                    // A missing key or a failed conversion throws, and the catch falls back to
                    // TSG.I.
                    details = SSG.I(((System.Collections.Generic.Dictionary<string, object>)usage)[MRG.I(4411)]);
                }
                catch
                {
                    details = TSG.I;
                }
                if (details != null)
                {
                    // totalEntry is filled straight from the details level, not from one of the
                    // groups.
                    totalEntry = GetEntry(details, MRG.I(4424));
                    object value;
                    TQK otherGroup;
                    // The key MRG.I(4447) selects the group and also one entry inside that group.
                    if (((System.Collections.Generic.Dictionary<string, object>)details).TryGetValue(MRG.I(4447), out value) && value != null)
                    {
                        otherGroup = SSG.I(value);
                        if (otherGroup != null)
                        {
                            otherEntry1 = GetEntry(otherGroup, MRG.I(4458));
                            otherEntry2 = GetEntry(otherGroup, MRG.I(4447));
                        }
                    }
                    object groupValue;
                    if (((System.Collections.Generic.Dictionary<string, object>)details).TryGetValue(MRG.I(4479), out groupValue) && groupValue != null)
                    {
                        TQK mediaGroup = SSG.I(groupValue);
                        if (mediaGroup != null)
                        {
                            entry1 = GetEntry(mediaGroup, MRG.I(4490));
                            entry2 = GetEntry(mediaGroup, MRG.I(1021));
                            entry3 = GetEntry(mediaGroup, MRG.I(4501));
                            entry4 = GetEntry(mediaGroup, MRG.I(4520));
                            entry5 = GetEntry(mediaGroup, MRG.I(3359));
                            entry6 = GetEntry(mediaGroup, MRG.I(4541));
                            entry7 = GetEntry(mediaGroup, MRG.I(4566));
                            entry8 = GetEntry(mediaGroup, MRG.I(4581));
                            entry9 = GetEntry(mediaGroup, MRG.I(4606));
                        }
                    }
                }
                return true;
            }
            /// <summary>
            /// Converts one raw value into an entry. The count is unboxed straight to int, while
            /// the size goes through Convert.ToInt64, which accepts any convertible number or
            /// numeric string. A count stored as a boxed long therefore throws, and the result
            /// becomes (0, 0).
            /// </summary>
            private UsageEntry ToEntry(object value)
            {
                TQK entry = SSG.I(value);
                if (entry != null)
                {
                    try
                    {
                        int count = (int)((System.Collections.Generic.Dictionary<string, object>)entry)[MRG.I(4625)];
                        long size = System.Convert.ToInt64(((System.Collections.Generic.Dictionary<string, object>)entry)[MRG.I(4638)]);
                        return new UsageEntry(count, size);
                    }
                    catch
                    {
                    }
                }
                return new UsageEntry(0, 0L);
            }
            /// <summary>
            /// A missing key or a null value gives a zero entry; any other value goes through
            /// ToEntry.
            /// </summary>
            private UsageEntry GetEntry(TQK group, string key)
            {
                object value;
                if (((System.Collections.Generic.Dictionary<string, object>)group).TryGetValue(key, out value) && value != null)
                {
                    return ToEntry(value);
                }
                return new UsageEntry(0, 0L);
            }
        }
    }
    /// <summary>
    /// Immutable pair: the count is read through Z and the size through I. The parameterless
    /// constructor gives 0 and 0, and CB is always false.
    /// </summary>
    internal class UsageEntry : SEI
    {
        private int count;
        private long size;
        public UsageEntry()
        {
        }
        public UsageEntry(int count, long size)
        {
            this.count = count;
            this.size = size;
        }
        public int Z
        {
            get
            {
                return count;
            }
        }
        public long I
        {
            get
            {
                return size;
            }
        }
        public bool CB
        {
            get
            {
                return false;
            }
        }
    }
    internal partial class iPodDevice : CBI, System.IDisposable
    {
        /// <summary>
        /// Set only by OnConnectionChanged after a connection opens. RC, DB, the usage sync and
        /// ApplyToOperations all read it, and RC needs it to be non-null on first use.
        /// </summary>
        private IMG session;
        private VVD baseDevice;
        private iPodDeviceInfo deviceInfo;
        private IPG libraryManager;
        private QQG mediaManager;
        private CQG collectionManager;
        private BNG storage;
        private UsageStatistics statistics;
        private ZQG extensionManager;
        private readonly object syncLock;
        private HGK operationQueue;
        private YUK operations;
        /// <summary>
        /// Builds the device-info object from the base device's DE and subscribes to TD, so later
        /// connection changes reach OnConnectionChanged.
        /// </summary>
        public iPodDevice(VVD device) : this()
        {
            baseDevice = device;
            deviceInfo = new iPodDeviceInfo(this, device.DE);
            ((UVD)device).TD += new GWD(OnConnectionChanged);
        }
        /// <summary>
        /// The finalizer passes false, and Dispose(bool) does work only when disposing is true, so
        /// the finalizer releases nothing.
        /// </summary>
        ~iPodDevice()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Stops the operation queue and the operation list first, then disposes the lazily created
        /// modules, and disposes the session last. Each field is null-checked because modules exist
        /// only once their getter has been read.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (operationQueue != null)
                {
                    operationQueue.AB();
                }
                if (operations != null)
                {
                    operations.Z();
                }
                if (mediaManager != null)
                {
                    mediaManager.Dispose();
                }
                if (libraryManager != null)
                {
                    libraryManager.Dispose();
                }
                if (collectionManager != null)
                {
                    collectionManager.Dispose();
                }
                if (session != null)
                {
                    session.Dispose();
                }
            }
        }
        /// <summary>
        /// Acts only on a Connected state. It polls for a mounted volume, checks that volume
        /// through VC, then tries up to ten times to open a session. On success it stores the
        /// session, copies the device name into the info object, and marks the event state
        /// Connected. Otherwise it reports a final status based on a second VC check.
        /// </summary>
        private void OnConnectionChanged(object sender, HWD e)
        {
            if (e.I != BWD.Connected)
            {
                return;
            }
            VPK.I(MRG.I(4880), UPK.All);
            KGK progress = e.I;
            int wait = 0;
            while (true)
            {
                // wait goes from 0 to 11 with a one-second sleep each time, so with no volume the
                // loop gives up after about 11 seconds.
                if ((int)VSG.I(baseDevice.DE.KBB.EC) > 0 || wait > 10)
                {
                    break;
                }
                System.Threading.Thread.Sleep(1000);
                wait++;
            }
            bool volumeAvailable = true;
            if ((int)VSG.I(baseDevice.DE.KBB.EC) > 0)
            {
                string volume = deviceInfo.KBB.EC[0].RootDirectory.Name;
                VPK.I(ORG.I(MRG.I(4943), volume), UPK.All);
                int result = VC(volume);
                // The uint is cast to int at run time without overflow checking, so the comparison
                // matches the int -2147023891, which has the same bit pattern. A VC result with
                // that value reports waiting and returns without trying to connect.
                uint busyCode = 2147943405u;
                if (result != 0)
                {
                    if (result.Equals((int)busyCode))
                    {
                        progress.XE(MRG.I(5000), NHK.Waiting);
                        return;
                    }
                    // Any other nonzero VC result still allows connection attempts, but each new
                    // connection is told that no volume is available.
                    volumeAvailable = false;
                }
            }
            else
            {
                VPK.I(MRG.I(5037), UPK.All);
            }
            VPK.I(MRG.I(5114), UPK.All);
            progress.XE(MRG.I(5203), NHK.Waiting);
            // Ten attempts with a five-second sleep after each one that does not return, so a run
            // that never connects takes about 50 seconds plus the connection time. A true RB on
            // the progress object stops the loop before the next attempt.
            for (int attempts = 10, attempt = 0; attempt < attempts; attempt++)
            {
                if (((IDeviceTask)progress).RB)
                {
                    break;
                }
                VPK.I(string.Format(MRG.I(5236), attempt), UPK.All);
                IMG connection = new GNG(baseDevice.DE, volumeAvailable);
                if (connection.Z())
                {
                    VPK.I(MRG.I(5357), UPK.All);
                    try
                    {
                        // Assigning TFB also runs the info object's refresh, so the try keeps an
                        // exception from either assignment from ending the attempt; it is only
                        // logged.
                        session = connection;
                        deviceInfo.TFB = connection;
                    }
                    catch (System.Exception ex)
                    {
                        VPK.I(MRG.I(5450), ex);
                    }
                    // If RB became true after the session was stored, the session stays in place.
                    // The loop then sleeps once and breaks at the next check without marking the
                    // event Connected.
                    if (!((IDeviceTask)progress).RB)
                    {
                        // Session is now set, so the CustomName setter sends the device's own HB
                        // name back through the session. An empty name, or one equal to the stored
                        // local name, is ignored.
                        SC.CustomName = connection.HB;
                        progress.XE(MRG.I(5503), NHK.Notice);
                        e.I = YVD.Connected;
                        progress.XE(MRG.I(5520), NHK.Completed);
                        return;
                    }
                }
                System.Threading.Thread.Sleep(5000);
            }
            // Runs once the attempts are used up or stopped. VC is called again so that the final
            // progress message tells a still-unavailable volume apart from a usable one.
            if ((int)VSG.I(baseDevice.DE.KBB.EC) > 0)
            {
                string volume = deviceInfo.KBB.EC[0].RootDirectory.Name;
                if (VC(volume) != 0)
                {
                    progress.XE(MRG.I(5537), NHK.Waiting);
                    VPK.I(MRG.I(5566), UPK.All);
                }
                else
                {
                    progress.XE(MRG.I(5609), NHK.Notice);
                }
            }
            else
            {
                progress.XE(MRG.I(5630), NHK.Notice);
            }
        }
        /// <summary>
        /// Takes a snapshot of the pending MKG operations and passes each one to operation.UE. The
        /// session's UB is bracketed with Z and AB, and AB runs in a finally even when UE throws.
        /// An empty snapshot returns true without touching the session. The non-short-circuit
        /// &amp;= means a false result does not stop later items.
        /// </summary>
        private bool ApplyToOperations(ITK operation, object state)
        {
            bool result = true;
            System.Collections.Generic.ICollection<MKG> pending = operations.Z<MKG>();
            if (pending.Count > 0)
            {
                session.UB.Z();
                try
                {
                    MKG current;
                    System.Collections.Generic.IEnumerator<MKG> enumerator = pending.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            current = enumerator.Current;
                            // AE is checked before each item, so once it reads false the remaining
                            // items are skipped and true is kept for them.
                            if (!((KTK)operation).AE)
                            {
                                break;
                            }
                            result &= operation.UE(current);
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
                finally
                {
                    session.UB.AB();
                }
            }
            return result;
        }
        /// <summary>
        /// The public Z throws, while the explicit CBI.Z below returns null, so the outcome depends
        /// on whether the call goes through the interface.
        /// </summary>
        public System.Drawing.Image Z()
        {
            throw new System.NotSupportedException();
        }
        public iPodDeviceInfo SC
        {
            get
            {
                return deviceInfo;
            }
        }
        /// <summary>
        /// The explicit CBI.SC and the public SC both return the same deviceInfo instance.
        /// </summary>
        OWH CBI.SC
        {
            get
            {
                return deviceInfo;
            }
        }
        QVD CBI.FC
        {
            get
            {
                return baseDevice;
            }
        }
        public VVD FC
        {
            get
            {
                return baseDevice;
            }
        }
        public EWH ZB
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Capabilities come from the lowercased model string. Three model substrings give the base
        /// set plus Export, and Import too unless the session is a GNG whose XB is 16 to 18.
        /// Otherwise a fourth substring, or a non-empty serial shorter than 40 characters, gives a
        /// fixed set without Videos or Photos. Any other device gets the base set plus Export and
        /// DiskMode. For example, an unmatched model with a 12-character serial takes the fixed
        /// set.
        /// </summary>
        public IBI DB
        {
            get
            {
                IBI capabilities = IBI.Videos | IBI.Music | IBI.Photos | IBI.Playlists;
                string model = deviceInfo.Model.ToLower();
                if (model.Contains(MRG.I(2970)) || (model.Contains(MRG.I(3136)) || model.Contains(MRG.I(5661))))
                {
                    if (USG.I(session) != null)
                    {
                        GNG connection = USG.I(session);
                        if (connection.XB >= 16 && connection.XB <= 18)
                        {
                            return capabilities | IBI.Export;
                        }
                    }
                    return capabilities | IBI.Export | IBI.Import;
                }
                if (model.Contains(MRG.I(1248)) || !string.IsNullOrEmpty(deviceInfo.SerialNumber) && deviceInfo.SerialNumber.Length < 40)
                {
                    return IBI.Import | IBI.Export | IBI.Playlists | IBI.Music;
                }
                return capabilities | IBI.Export | IBI.DiskMode;
            }
        }
        /// <summary>
        /// Created from session.TB on first read and then cached, so a later change of session does
        /// not rebuild the storage object.
        /// </summary>
        public BNG RC
        {
            get
            {
                if (storage == null)
                {
                    storage = new BNG(session.TB);
                }
                return storage;
            }
        }
        RAI CBI.RC
        {
            get
            {
                return RC;
            }
        }
        FYH CBI.IB
        {
            get
            {
                return null;
            }
        }
        FZH CBI.EC
        {
            get
            {
                return null;
            }
        }
        WDI CBI.KB
        {
            get
            {
                return null;
            }
        }
        LDI CBI.LB
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Created with this device on first read and kept until Dispose; the next three module
        /// getters follow the same pattern.
        /// </summary>
        public QQG MB
        {
            get
            {
                if (mediaManager == null)
                {
                    mediaManager = new QQG(this);
                }
                return mediaManager;
            }
        }
        IMediaModule CBI.MB
        {
            get
            {
                return MB;
            }
        }
        public CQG NB
        {
            get
            {
                if (collectionManager == null)
                {
                    collectionManager = new CQG(this);
                }
                return collectionManager;
            }
        }
        ADI CBI.NB
        {
            get
            {
                return NB;
            }
        }
        public IPG OB
        {
            get
            {
                if (libraryManager == null)
                {
                    libraryManager = new IPG(this);
                }
                return libraryManager;
            }
        }
        UXH CBI.OB
        {
            get
            {
                return OB;
            }
        }
        /// <summary>
        /// Created lazily like the modules above, so every caller shares one statistics object and
        /// therefore one sync state and version.
        /// </summary>
        public PEI AC
        {
            get
            {
                if (statistics == null)
                {
                    statistics = new UsageStatistics(this);
                }
                return statistics;
            }
        }
        public VEI CC
        {
            get
            {
                if (extensionManager == null)
                {
                    extensionManager = new ZQG(this);
                }
                return extensionManager;
            }
        }
        /// <summary>
        /// Always true, regardless of connection or session state.
        /// </summary>
        public bool I
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Members for unsupported features either return null (ZB, QB and several explicit CBI
        /// members) or throw NotSupportedException (PB through XB, and GB). A caller must handle
        /// both behaviours.
        /// </summary>
        public ICallLogModule QB
        {
            get
            {
                return null;
            }
        }
        public MYH PB
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        public WCI RB
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        public YVH SB
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        public INotesModule TB
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        public YEI UB
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        public CFI VB
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        public QCI WB
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        public SVH XB
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        /// <summary>
        /// Internal access to the current session; the usage sync reads its VB from here.
        /// </summary>
        internal IMG Session
        {
            get
            {
                return session;
            }
        }
        System.Drawing.Bitmap CBI.Z()
        {
            return null;
        }
        public TDI GB
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        public object SyncLock
        {
            get
            {
                return syncLock;
            }
        }
        public HGK OperationQueue
        {
            get
            {
                return operationQueue;
            }
        }
        public YUK Operations
        {
            get
            {
                return operations;
            }
        }
    }
    internal partial class iPodDeviceInfo : LTB, EMG
    {
        /// <summary>
        /// Minimum gap in milliseconds between two device-info sync starts, measured against
        /// Environment.TickCount.
        /// </summary>
        private const int SyncInterval = 500;
        /// <summary>
        /// TickCount wraps around, but the int subtraction in Z wraps the same way, so the elapsed
        /// time stays correct across the wrap.
        /// </summary>
        private int lastSyncTick;
        /// <summary>
        /// Kept after the operation finishes, so a later caller within the interval gets its stored
        /// result instead of a new run.
        /// </summary>
        private iPodDeviceInfo.DeviceInfoSyncOperation currentOperation;
        /// <summary>
        /// Combined delegate of handlers parked while a sync is running; it changes only through
        /// the PendingSyncCompleted add and remove accessors.
        /// </summary>
        private ZALRELIN.Device.SyncCompletedHandler syncCompletedHandlers;
        /// <summary>
        /// Set to true when a sync starts and cleared in OnSyncOperationCompleted; while it is
        /// true, new handlers are parked.
        /// </summary>
        private bool syncing;
        private iPodDevice owner;
        private IMG session;
        private string rawIdentifier;
        private string customName;
        /// <summary>
        /// Filled only by ParseIdentifier; stays 0 until a matching identifier part is parsed.
        /// </summary>
        private ulong uniqueId;
        private System.Drawing.Color color;
        private HGK operationQueue = new VUK();
        public iPodDeviceInfo(iPodDevice device, SUD source) : base(source)
        {
            owner = device;
            base.I = source;
            // The raw identifier is copied from the source at construction time and is not
            // refreshed afterwards.
            rawIdentifier = source.GY;
        }
        /// <summary>
        /// Lock-free add and remove: each pass reads the field, builds the combined or reduced
        /// delegate, and swaps it in only if the field has not changed. Otherwise it retries with
        /// the newer value, so two concurrent adds cannot lose either handler.
        /// </summary>
        private event ZALRELIN.Device.SyncCompletedHandler PendingSyncCompleted
        {
            add
            {
                ZALRELIN.Device.SyncCompletedHandler current = syncCompletedHandlers;
                ZALRELIN.Device.SyncCompletedHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<ZALRELIN.Device.SyncCompletedHandler>(ref syncCompletedHandlers, BTG.I(System.Delegate.Combine(previous, value)), current);
                }
                while ((object)current != (object)previous);
            }
            remove
            {
                ZALRELIN.Device.SyncCompletedHandler current = syncCompletedHandlers;
                ZALRELIN.Device.SyncCompletedHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<ZALRELIN.Device.SyncCompletedHandler>(ref syncCompletedHandlers, BTG.I(System.Delegate.Remove(previous, value)), current);
                }
                while ((object)current != (object)previous);
            }
        }
        protected override void KJ()
        {
        }
        /// <summary>
        /// Splits on '_' and looks for the first part that starts with the MRG.I(5670) prefix,
        /// ignoring case. The rest of that part is parsed as invariant hex into uniqueId, so a
        /// suffix of "1F" gives 31. A failed parse stores 0, and when no part matches, uniqueId is
        /// left unchanged.
        /// </summary>
        private void ParseIdentifier(string identifier)
        {
            string text = identifier;
            char[] separators = PSG.I(1);
            separators[0] = '_';
            string[] parts = text.Split(separators);
            string part;
            string[] items = parts;
            int index = 0;
            while (index < (int)YRG.I(items))
            {
                part = items[index];
                if (part.StartsWith(MRG.I(5670), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    ulong.TryParse(part.Substring(MRG.I(5670).Length), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out uniqueId);
                    break;
                }
                index++;
            }
        }
        /// <summary>
        /// Starts a new device-info sync only when more than 500 ms have passed since the last
        /// start and none is running. Otherwise the handler is parked in the pending list, or called
        /// at once with the last result when that sync has already finished, and the current
        /// operation is returned. That is null if nothing has started yet.
        /// </summary>
        public override IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            if (currentOperation == null || System.Environment.TickCount - lastSyncTick > SyncInterval)
            {
                if (!syncing)
                {
                    lastSyncTick = System.Environment.TickCount;
                    iPodDeviceInfo.DeviceInfoSyncOperation operation = new iPodDeviceInfo.DeviceInfoSyncOperation(this, handler, state);
                    // syncing is set before IB runs, so a call to Z made during the start parks
                    // its handler instead of starting a second sync.
                    syncing = true;
                    // The completion handler is subscribed before IB, so even a completion raised
                    // during IB itself reaches the parked handlers.
                    operation.GC += new System.EventHandler(OnSyncOperationCompleted);
                    currentOperation = operation;
                    operationQueue.I(operation);
                    operation.IB();
                    return operation;
                }
            }
            if (handler != null)
            {
                // The handler runs at once on the calling thread with the stored status and CB,
                // and it receives this call's state object.
                if (!syncing && currentOperation != null)
                {
                    handler.Invoke(currentOperation, new ZALRELIN.Device.SyncCompletedEventArgs(state, ((KTK)currentOperation).SC, 0, ((KTK)currentOperation).CB));
                }
                else
                {
                    // A parked handler later receives the AsyncState of the operation that was
                    // started, not the state passed with this call.
                    PendingSyncCompleted += handler;
                }
            }
            return currentOperation;
        }
        /// <summary>
        /// Fires every parked handler with the result of the operation that just finished, then
        /// removes those handlers from the list so each parked handler runs exactly once.
        /// </summary>
        private void OnSyncOperationCompleted(object sender, System.EventArgs e)
        {
            iPodDeviceInfo.DeviceInfoSyncOperation operation = sender as iPodDeviceInfo.DeviceInfoSyncOperation;
            ZALRELIN.Device.SyncCompletedHandler handlers = syncCompletedHandlers;
            if (operation != null)
            {
                if (handlers != null)
                {
                    handlers.Invoke(sender, new ZALRELIN.Device.SyncCompletedEventArgs(((TSK)operation).AsyncState, ((KTK)operation).SC, 0, ((KTK)operation).CB));
                }
            }
            // The handlers read above are removed even when the sender is not a sync operation,
            // which drops them without calling them. Handlers parked since then stay in the list.
            PendingSyncCompleted -= handlers;
            // syncing is cleared only after the handlers have run, so a handler that calls Z from
            // inside the callback is parked again and waits for the next sync.
            syncing = false;
        }
        /// <summary>
        /// Derives a screen size from the session's product type KB and its major number LB. Two
        /// prefixes return fixed values: Empty, and 240×320. In the first family, majors 1–2 give
        /// 320×480, majors 5–6 give 640×1136, and any other major gives 640×960. In the second
        /// family, majors 3–4 give 1536×2048 and any other major gives 768×1024. Any other product
        /// type gives Empty; for example, major 5 in the first family yields 640×1136.
        /// </summary>
        public static System.Drawing.Size NHB(IMG session)
        {
            if (session.KB.StartsWith(MRG.I(5681)))
            {
                return System.Drawing.Size.Empty;
            }
            if (session.KB.StartsWith(MRG.I(5706)))
            {
                return new System.Drawing.Size(240, 320);
            }
            System.Drawing.Size size = System.Drawing.Size.Empty;
            int major = session.LB;
            int minor = session.MB;
            System.Drawing.Size phoneSize = new System.Drawing.Size(320, 480);
            System.Drawing.Size phoneRetinaSize = new System.Drawing.Size(640, 960);
            System.Drawing.Size phoneTallSize = new System.Drawing.Size(640, 1136);
            System.Drawing.Size tabletSize = new System.Drawing.Size(768, 1024);
            System.Drawing.Size tabletRetinaSize = new System.Drawing.Size(1536, 2048);
            string productType = session.KB;
            if (productType != null)
            {
                if (ZSG.I(productType, MRG.I(5715)))
                {
                    switch (major)
                    {
                        case 1:
                        case 2:
                            size = phoneSize;
                            break;

                        case 5:
                        case 6:
                            size = phoneTallSize;
                            break;

                        case 3:
                        case 4:
                        default:
                            size = phoneRetinaSize;
                            break;
                    }
                }
                else if (ZSG.I(productType, MRG.I(5728)))
                {
                    switch (major)
                    {
                        case 3:
                        case 4:
                            size = tabletRetinaSize;
                            break;

                        case 1:
                        case 2:
                        default:
                            size = tabletSize;
                            break;
                    }
                }
            }
            return size;
        }
        /// <summary>
        /// Writes only the base name and skips the session path of the CustomName override, so
        /// nothing is sent to the device and MAB is not raised.
        /// </summary>
        internal void SetCustomName(string name)
        {
            base.CustomName = name;
        }
        /// <summary>
        /// Returns path unchanged unless both path and imageKey are non-empty. A given name
        /// replaces the file name after MRG.I(681) is removed from it. A name containing
        /// MRG.I(5737) loses its first '#', and the path is rebuilt from it. The path is then
        /// rebuilt again with a colour code, unless it already ends in that code plus the extension
        /// and no name was given.
        /// </summary>
        private static string BuildColoredImagePath(string name, string path, string imageKey, System.Drawing.Color imageColor)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (!string.IsNullOrEmpty(imageKey))
                {
                    string fileName = System.IO.Path.GetFileName(path);
                    // The directory keeps its trailing separator, because only the file name's
                    // length is cut from the end.
                    string directory = path.Substring(0, path.Length - fileName.Length);
                    if (!string.IsNullOrEmpty(name))
                    {
                        fileName = name.Replace(MRG.I(681), string.Empty);
                    }
                    if (fileName.Contains(MRG.I(5737)))
                    {
                        fileName = fileName.Remove(fileName.IndexOf('#'), 1);
                        path = System.IO.Path.Combine(directory, fileName);
                    }
                    string extension = System.IO.Path.GetExtension(path);
                    // ToHtml gives "#FF0080" for Color.FromArgb(255, 0, 128), which becomes
                    // "ff0080" after trimming and lowercasing. A known colour gives its name, so
                    // Color.Red gives "red". Color.Empty gives an empty string, which skips the
                    // colour step.
                    string html = System.Drawing.ColorTranslator.ToHtml(imageColor);
                    char[] trimChars = PSG.I(1);
                    trimChars[0] = '#';
                    string colorCode = html.TrimStart(trimChars).ToLower();
                    if (!string.IsNullOrEmpty(colorCode))
                    {
                        if (!path.EndsWith(ORG.I(colorCode, extension)) || !string.IsNullOrEmpty(name))
                        {
                            string format = MRG.I(5740);
                            object[] args = WSG.I(4);
                            args[0] = directory;
                            args[1] = System.IO.Path.GetFileNameWithoutExtension(fileName);
                            args[2] = colorCode;
                            args[3] = extension;
                            path = string.Format(format, args);
                        }
                    }
                }
            }
            return path;
        }
        /// <summary>
        /// Reads through the owning device's base device, the same volume list that
        /// OnConnectionChanged polls.
        /// </summary>
        public EVD KBB
        {
            get
            {
                return owner.FC.DE.KBB;
            }
        }
        public IMG TFB
        {
            get
            {
                return session;
            }
            // Assigning a session also runs the parameterless NHB on this object; the connection
            // code calls this setter once a session opens.
            set
            {
                session = value;
                NHB();
            }
        }
        public override string CustomName
        {
            get
            {
                // A non-empty local name takes precedence, and the base name is used only when no
                // local name is stored.
                string name = customName;
                if (string.IsNullOrEmpty(name))
                {
                    name = base.CustomName;
                }
                return name;
            }
            set
            {
                // An empty value, or one equal to the stored local name, is ignored. Without a
                // session the name is kept only locally and the base name stays unchanged.
                if (string.IsNullOrEmpty(value) || string.Equals(value, customName))
                {
                    return;
                }
                if (session == null)
                {
                    customName = value;
                }
                else
                {
                    // The base name is updated before the device write. The local name is stored
                    // and MAB raised only when HB reads back the same value, while EB always runs
                    // to pair with CB.
                    base.CustomName = value;
                    try
                    {
                        session.CB();
                        session.HB = value;
                        if (string.Equals(session.HB, value))
                        {
                            customName = value;
                            MAB(System.EventArgs.Empty);
                        }
                    }
                    finally
                    {
                        session.EB();
                    }
                }
            }
        }
        public bool KFB
        {
            get
            {
                // This and the following key-based properties read base lookups with fixed
                // defaults: false for the flags and an empty string for the text values.
                return base.QHB(MRG.I(5767), false);
            }
        }
        public bool LFB
        {
            get
            {
                return base.QHB(MRG.I(5790), false);
            }
        }
        public string XEB
        {
            get
            {
                return base.PHB(MRG.I(5825), string.Empty);
            }
        }
        public string DeviceProperty
        {
            get
            {
                return base.PHB(MRG.I(5848), string.Empty);
            }
        }
        public System.Drawing.Color BFB
        {
            get
            {
                return color;
            }
            private set
            {
                color = value;
            }
        }
        public string ZEB
        {
            get
            {
                return base.PHB(MRG.I(5871), string.Empty);
            }
        }
        public string AFB
        {
            get
            {
                return base.PHB(MRG.I(5900), string.Empty);
            }
        }
        public string OHB
        {
            get
            {
                return base.PHB(MRG.I(5923), string.Empty);
            }
        }
        public string PHB
        {
            get
            {
                return base.PHB(MRG.I(5956), string.Empty);
            }
        }
        /// <summary>
        /// Returns the value parsed from an identifier part; it is 0 until ParseIdentifier finds a
        /// match.
        /// </summary>
        public ulong UY
        {
            get
            {
                return uniqueId;
            }
        }
        private class DeviceInfoSyncOperation : MKG
        {
            private iPodDeviceInfo owner;
            public DeviceInfoSyncOperation(iPodDeviceInfo info, ZALRELIN.Device.SyncCompletedHandler handler, object state) : base(info, state, handler)
            {
                if (info == null)
                {
                    throw new System.ArgumentNullException(MRG.I(7657));
                }
                owner = info;
            }
            /// <summary>
            /// Copies under the same key. Both overloads write only when the source has the key,
            /// and they overwrite any value already in the target.
            /// </summary>
            private void CopyValue(TQK source, System.Collections.Generic.Dictionary<string, object> target, string key)
            {
                CopyValue(source, target, key, key);
            }
            private void CopyValue(TQK source, System.Collections.Generic.Dictionary<string, object> target, string sourceKey, string targetKey)
            {
                object value;
                if (((System.Collections.Generic.Dictionary<string, object>)source).TryGetValue(sourceKey, out value))
                {
                    target[targetKey] = value;
                }
            }
            /// <summary>
            /// A null or empty value is skipped, so it never overwrites an existing entry in the
            /// target.
            /// </summary>
            private void SetValue(System.Collections.Generic.Dictionary<string, object> target, string key, string value)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    target[key] = value;
                }
            }
            /// <summary>
            /// The log line is written before base.TC runs the rest of the completion handling.
            /// </summary>
            protected override void TC(System.EventArgs e)
            {
                VPK.I(MRG.I(7346), UPK.Information);
                base.TC(e);
            }
            /// <summary>
            /// Splits a product type at its first digit into a family and a version, scanning every
            /// character except the last. A string whose only digit is at the end, such as "Abc1",
            /// comes back unchanged. "Abc4,1" gives the family "Abc" with major 4 and minor 1.
            /// </summary>
            private string DescribeProductType(string productType, out string alternateName)
            {
                alternateName = string.Empty;
                int index = 0;
                while (index < productType.Length - 1)
                {
                    char current = productType[index];
                    if (char.IsNumber(current))
                    {
                        string family = productType.Substring(0, index);
                        string generation = string.Empty;
                        string version = productType.Substring(index);
                        char[] separators = PSG.I(1);
                        separators[0] = ',';
                        string[] parts = version.Split(separators);
                        int major = 0;
                        int minor = 0;
                        string format = MRG.I(7385);
                        // Without a comma there are fewer than two parts, so generation stays
                        // empty and the default format is used. A part that fails TryParse leaves
                        // its number at 0, which falls into the default cases.
                        if ((int)YRG.I(parts) >= 2)
                        {
                            int.TryParse(parts[0], out major);
                            int.TryParse(parts[1], out minor);
                            if (family != null)
                            {
                                if (ZSG.I(family, MRG.I(5715)))
                                {
                                    switch (major)
                                    {
                                        case 1:
                                            switch (minor)
                                            {
                                                case 1:
                                                    generation = MRG.I(7400);
                                                    break;

                                                case 2:
                                                    generation = MRG.I(7405);
                                                    break;
                                            }
                                            break;

                                        case 2:
                                            generation = MRG.I(7410);
                                            break;

                                        case 3:
                                            switch (minor)
                                            {
                                                case 2:
                                                    generation = MRG.I(7420);
                                                    break;

                                                case 3:
                                                    generation = MRG.I(7439);
                                                    break;

                                                default:
                                                    generation = MRG.I(7417);
                                                    break;
                                            }
                                            // In the first family, major 3 always gets this
                                            // alternate name, whatever its minor generation turned
                                            // out to be.
                                            alternateName = MRG.I(7417);
                                            break;

                                        case 4:
                                            generation = MRG.I(7452);
                                            break;

                                        case 5:
                                            switch (minor)
                                            {
                                                case 3:
                                                    generation = MRG.I(7460);
                                                    // Major 5, minor 3 gets generation 7460 with
                                                    // alternate 7477, so the two outputs differ. Minor 4
                                                    // uses 7477 as its generation and sets no alternate,
                                                    // so both outputs match.
                                                    alternateName = MRG.I(7477);
                                                    break;

                                                case 4:
                                                    generation = MRG.I(7477);
                                                    break;

                                                default:
                                                    generation = MRG.I(7457);
                                                    break;
                                            }
                                            break;

                                        case 6:
                                            if (minor != 1)
                                            {
                                                generation = MRG.I(7482);
                                            }
                                            else
                                            {
                                                generation = MRG.I(7487);
                                                alternateName = MRG.I(7482);
                                            }
                                            break;

                                        default:
                                            generation = string.Format(MRG.I(7504), major);
                                            break;
                                    }
                                }
                                else if (ZSG.I(family, MRG.I(5706)))
                                {
                                    generation = string.Format(MRG.I(7511), major);
                                }
                                else if (ZSG.I(family, MRG.I(5728)))
                                {
                                    switch (major)
                                    {
                                        case 1:
                                            generation = string.Empty;
                                            break;

                                        case 2:
                                            // Minors 1 to 3 share one alternate name. Minor 5, or
                                            // any minor not listed, sets no alternate, and an
                                            // unlisted minor also leaves generation empty.
                                            switch (minor)
                                            {
                                                case 1:
                                                    generation = MRG.I(7532);
                                                    alternateName = MRG.I(7549);
                                                    break;

                                                case 2:
                                                    generation = MRG.I(7552);
                                                    alternateName = MRG.I(7549);
                                                    break;

                                                case 3:
                                                    generation = MRG.I(7567);
                                                    alternateName = MRG.I(7549);
                                                    break;

                                                case 5:
                                                    generation = MRG.I(7584);
                                                    break;
                                            }
                                            break;

                                        case 3:
                                            if (minor == 4)
                                            {
                                                generation = MRG.I(7417);
                                            }
                                            else
                                            {
                                                // Major 3 with any minor other than 4 switches to
                                                // the MRG.I(7593) format, which then also shapes the
                                                // alternate name built below.
                                                format = MRG.I(7593);
                                                generation = MRG.I(7608);
                                            }
                                            break;

                                        case 4:
                                            switch (minor)
                                            {
                                                case 4:
                                                    format = MRG.I(7385);
                                                    generation = MRG.I(7622);
                                                    alternateName = MRG.I(7622);
                                                    break;

                                                case 8:
                                                    format = MRG.I(7385);
                                                    generation = MRG.I(7633);
                                                    alternateName = MRG.I(7633);
                                                    break;

                                                default:
                                                    format = MRG.I(7385);
                                                    generation = MRG.I(7615);
                                                    break;
                                            }
                                            break;

                                        case 5:
                                            format = MRG.I(7385);
                                            generation = MRG.I(7646);
                                            alternateName = MRG.I(7646);
                                            break;

                                        default:
                                            generation = string.Format(MRG.I(7504), major);
                                            break;
                                    }
                                }
                            }
                        }
                        // When no alternate name was chosen, it repeats the main description.
                        // Otherwise the chosen alternate is placed into the same format with the
                        // same family.
                        if (string.IsNullOrEmpty(alternateName))
                        {
                            alternateName = string.Format(format, family, generation);
                        }
                        else
                        {
                            alternateName = string.Format(format, family, alternateName);
                        }
                        return string.Format(format, family, generation);
                    }
                    index++;
                }
                return productType;
            }
        }
    }
}
