/*
 * Keeps a photo library for a connected device in memory. KK loads it through PL.I with
 * OnImagesReceived as the response handler, fills a QK list of MK folders, each holding an RK list
 * of PK files, and tracks the result in syncState. Saving collects one request per changed file
 * into a CK task, and clearing sends one remove query. MK and PK keep their fields in the LK and
 * NK records and turn them into IQ packets. QK and RK add lookups, and SK holds the cell and
 * connection for a task.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A {
    /// <summary>
    /// Photo library for one cell. Call order matters for syncState: Reset sets NotLoaded, KB sets
    /// Loading, and OnImagesReceived sets Failed or, on the last page, Loaded. LB sets Saving and
    /// OnSaved moves it back to Loaded only on success.
    /// </summary>
    internal class KK
        : AOH
        , VMH
        , YMH
        , WJK
        , UJK
        , QJK
        , TJK
        , GJH
        , IJH {

        static string[] names = new string[] { UN.I(5739), UN.I(5746), UN.I(5755), UN.I(5762) };

        /// <summary>
        /// The cell whose PC connection and YB paths every request and default folder uses.
        /// </summary>
        UF cell;
        QK folders;
        RJK syncState;

        public KK(UF cell) {
            this.cell = cell;
            folders = new QK(this);
        }

        /// <summary>
        /// Drops all folders without contacting the device, so the next BB Load call reloads
        /// instead of short-cutting.
        /// </summary>
        internal void Reset() {
            this.syncState = RJK.NotLoaded;
            this.folders.ListClear();
        }

        /// <summary>
        /// Default load with a page size of 50 and no progress reporter.
        /// </summary>
        public MMK KB(BKK callback, object state) {
            return this.KB(50, null, callback, state);
        }

        /// <summary>
        /// Marks the library Loading before the request starts, so SyncState already reads Loading
        /// while pages are still arriving.
        /// </summary>
        public MMK KB(int pageSize, WMH progress, BKK callback, object state) {
            this.syncState = RJK.Loading;
            return PL.I(cell.PC, pageSize, new IQResponseEventHandler(OnImagesReceived), progress, callback, state);
        }

        /// <summary>
        /// Builds one CK task for the whole save. Each changed file from every folder adds its own
        /// request through UF, and FB is called once after all are queued. Files whose GZ returns
        /// no task still take part, and the CK task is returned either way.
        /// </summary>
        public MMK LB(BKK callback, DKK itemCallback, object state) {
            this.syncState = RJK.Saving;
            CK task = new CK(cell.PC, new BKK(OnSaved), callback, state);
            foreach (MK folder in (IEnumerable<DOH>)this.folders) {
                foreach (PK file in folder.IT.GetChanges()) {
                    task.UF(
                        file.GZ(itemCallback, state)
                        );
                }
            }
            task.FB();
            return task;
        }

        public MMK LB(BKK callback, object state) {
            return LB(callback, null, state);
        }

        /// <summary>
        /// Only a successful save brings the state back to Loaded. On failure it stays Saving.
        /// </summary>
        private void OnSaved(object sender, CKK e) {
            if (e.IB == AKK.Succeeded) {
                this.syncState = RJK.Loaded;
            }
        }

        /// <summary>
        /// Merges one page of the device's image list into the folders. The two dictionaries are
        /// new on each call, so on later pages foldersById and newFiles start empty. Folders there
        /// are found by path only, and every node becomes a new PK.
        /// </summary>
        private void OnImagesReceived(object sender, IQResponseEventArgs e) {
            // Any reply other than a response marks the load Failed and leaves the folders
            // untouched.
            if (e.State != IQResponseType.response) {
                this.syncState = RJK.Failed;
                return;
            }
            ImageResponse response = e.GetResponse<ImageResponse>();
            Dictionary<int, MK> foldersById = new Dictionary<int, MK>();
            Dictionary<string, PK> newFiles = new Dictionary<string, PK>();
            // The first page starts over. Each folder's files are removed, walking backwards so
            // removals do not shift unvisited indices. Only files with the Created flag (HZ) are
            // kept, keyed by lower-cased path, so a pending local file survives the reload. Two
            // kept files whose paths differ only in case make Add throw.
            if (response.IsFirstPage) {
                foreach (MK folder in (IEnumerable<DOH>)this.folders) {
                    // Folders with id 0 are left out of the id index. For duplicate ids, the first
                    // folder wins.
                    if (folder.WC != 0) {
                        if (!foldersById.ContainsKey(folder.WC)) {
                            foldersById.Add(folder.WC, folder);
                        }
                    }
                    for (int i = folder.IT.Count - 1; i >= 0; i--) {
                        PK file = (PK)folder.IT[i];
                        folder.IT.ListRemoveAt(i);
                        if (file.HZ) {
                            newFiles.Add(file.NC.ToLower(), file);
                        }
                    }
                }
            }
            if (response.items != null) {
                foreach (ImageNode node in response.items) {
                    // Nodes without a folder id or a path cannot be placed and are skipped.
                    if (node.folder == null || node.folder.id == 0) {
                        continue;
                    }
                    if (string.IsNullOrEmpty(node.path)) {
                        continue;
                    }
                    int folderId = node.folder.id;
                    MK folder;
                    // A known folder id refreshes the existing folder's id and title, between the
                    // RT and TT calls, instead of creating a second folder.
                    if (foldersById.TryGetValue(folderId, out folder)) {
                        folder.RT();
                        folder.WC = folderId;
                        folder.Title = node.folder.name;
                        folder.TT();
                        folder.YQ();
                    } else {
                        // With an unknown id, the folder is looked up by IN.sv of the node path,
                        // compared case-insensitively. Only a folder created here is added to
                        // foldersById. A folder found by path is not added, so later nodes with
                        // the same id repeat the path lookup. An empty IN.sv result leaves folder
                        // null and the node is dropped.
                        string folderPath = IN.sv(node.path);
                        if (!string.IsNullOrEmpty(folderPath)) {
                            folder = this.folders.UD(folderPath);
                            if (object.ReferenceEquals(null, folder)) {
                                folder = new MK(this, node.folder, folderPath);
                                this.folders.ListAdd(folder);
                                folder.YQ();
                                foldersById.Add(folderId, folder);
                            }
                        }
                    }
                    if (!object.ReferenceEquals(null, folder)) {
                        // A folder the device reports is no longer treated as locally created, so
                        // the last-page pruning can remove it once it is empty.
                        folder.SetCreated(false);
                        PK file;
                        // Example: a kept local file at "Pics/Y.JPG" matches a node path
                        // "pics/y.jpg". The file only loses its Created flag. It goes back into
                        // its own Folder at the end of the first page, not necessarily into the
                        // node's folder.
                        if (newFiles.TryGetValue(node.path.ToLower(), out file)) {
                            file.ClearCreated();
                        } else {
                            file = new PK(folder, node);
                            folder.IT.ListAdd(file);
                            file.YQ();
                        }
                    }
                }
                // Returns the kept local files to their folders, including those just confirmed by
                // the device.
                if (response.IsFirstPage) {
                    foreach (PK file in newFiles.Values) {
                        file.Folder.IT.ListAdd(file);
                    }
                }
                // After the last page, an empty library gets one default-category folder at
                // cell.YB.OZ. Folders that are neither locally created nor holding files are then
                // removed, walking backwards. The default folder is exempt, even though it is
                // empty.
                if (response.IsLastPage) {
                    MK defaultFolder = null;
                    if (this.folders.Count == 0) {
                        string defaultPath = cell.YB.OZ;
                        defaultFolder = this.folders.UD(defaultPath);
                        if (object.ReferenceEquals(null, defaultFolder)) {
                            defaultFolder = new MK(this, defaultPath, QJH.Default);
                            this.folders.Add(defaultFolder);
                        }
                    }
                    for (int i = this.folders.Count - 1; i >= 0; i--) {
                        MK folder = (MK)this.folders[i];
                        if (object.ReferenceEquals(folder, defaultFolder)) {
                            continue;
                        }
                        if (!((DOH)folder).GZ && folder.IT.Count == 0) {
                            this.folders.ListRemoveAt(i);
                        }
                    }
                }
            } else if (response.IsFirstPage) {
                foreach (PK file in newFiles.Values) {
                    file.Folder.IT.ListAdd(file);
                }
            }
            // Completion is read from the event's IsLastPage rather than the response's.
            if (e.IsLastPage) {
                this.syncState = RJK.Loaded;
            }
        }

        /// <summary>
        /// Sends one set query with the remove action. The local folders are cleared only in
        /// OnAllRemoved, after the device answers.
        /// </summary>
        public MMK AB(BKK callback, object state) {
            return cell.PC.FB(
                new IQPacket(IQPacketType.set, new MediaIQQuery(UN.I(5728), MediaAction.remove)),
                new IQResponseEventHandler(OnAllRemoved),
                callback,
                state
                );
        }

        private void OnAllRemoved(object sender, IQResponseEventArgs e) {
            if (e.State == IQResponseType.response) {
                this.folders.ListClear();
                this.syncState = RJK.Loaded;
            } else {
                this.syncState = RJK.Failed;
            }
        }

        /// <summary>
        /// Prepare never contacts the device. Load is skipped when already Loaded. In both cases a
        /// GMK built with true is returned in place of a request. Clear removes everything. Any
        /// other action throws ArgumentOutOfRangeException.
        /// </summary>
        public MMK BB(ZMH action, BKK callback, object state) {
            switch (action) {
                case ZMH.Prepare: {
                    return new GMK(true, callback, state);
                }
                case ZMH.Load: {
                    if (SyncState == RJK.Loaded) {
                        return new GMK(true, callback, state);
                    }
                    return this.KB(callback, state);
                }
                case ZMH.Clear: {
                    return this.AB(callback, state);
                }
                default: {
                    throw new ArgumentOutOfRangeException(UN.I(137));
                }
            }
        }

        /// <summary>
        /// Returns null for every action.
        /// </summary>
        public MMK CB(ZMH action, BKK callback, object state) {
            return null;
        }

        public UF GZ {
            get { return this.cell; }
        }

        HM AOH.GZ {
            get { return this.cell.PC; }
        }

        public QK PS {
            get { return folders; }
        }

        EOH AOH.PS {
            get { return this.folders; }
        }

        public INH WL {
            get { return null; }
        }

        /// <summary>
        /// Sums the file counts of all folders on each read. Nothing is cached.
        /// </summary>
        public int YL {
            get {
                int count = 0;
                foreach (MK folder in (IEnumerable<DOH>)this.folders) {
                    count += folder.IT.Count;
                }
                return count;
            }
        }

        public VJK OB {
            get { return VJK.Photo; }
        }

        public RJK SyncState {
            get { return this.syncState; }
        }

        public SJK PB {
            get { return SJK.Photo; }
        }

        public string[] GB {
            get {
                return names;
            }
        }

        public OIH HB {
            get { return null; }
        }

        /// <summary>
        /// Reads HZ from the folder list viewed as TVD. RK.FL calls GZ on this same object.
        /// </summary>
        public int SyncVersion {
            get {
                return ((TVD)this.folders).HZ;
            }
        }

        public JJH IB {
            get { return JJH.Photo; }
        }
    }

    /// <summary>
    /// Folder in the photo library, with its id, name and full path in the LK record. The Created
    /// flag marks a folder made locally that the device has not yet reported. KK keeps such folders
    /// even when empty, and the folder's save sends add, rename or remove queries based on its base
    /// BU state.
    /// </summary>
    internal class MK
        : VVD<MK.LK>
        , DOH
        , OJH
        , NJH
        , DNH
        , XVD
        , YJK
        , FNH {

        KK library;
        QJH category;
        DJH flags;
        RK files;

        /// <summary>
        /// Folders made through this constructor get Created but not Listed or Readable.
        /// </summary>
        internal MK(KK library, string path, QJH category)
            : this(library, path, category, DJH.Renamable | DJH.Deletable | DJH.Created | DJH.Writable) {
        }

        /// <summary>
        /// Camera folders default to the cell's PZ path and id 3, and other folders to OZ and id 0.
        /// An empty path takes the default path. A path for which IN.sv is empty is combined with
        /// the default path through IN.I. Any other path is used as is. Name always comes from the
        /// path as passed in, or from the default path when the argument was empty.
        /// </summary>
        internal MK(KK library, string path, QJH category, DJH flags) {

            string defaultPath;
            if (category == QJH.Camera) {
                defaultPath = library.GZ.YB.PZ;
                this.AQ.Id = 3;
            } else {
                defaultPath = library.GZ.YB.OZ;
            }
            this.library = library;
            this.category = category;
            this.AQ.Id = category == QJH.Camera ? 3 : 0;
            if (string.IsNullOrEmpty(path)) {
                path = defaultPath;
                this.AQ.FullPath = path;
            } else if (string.IsNullOrEmpty(IN.sv(path))) {
                this.AQ.FullPath = IN.I(defaultPath, path);
            } else {
                this.AQ.FullPath = path;
            }
            this.AQ.Name = Path.GetFileName(path);
            this.files = new RK(this);
            this.flags = flags;
        }

        /// <summary>
        /// Folder built from a device node. It is a camera folder if its id is 3 or its path equals
        /// the cell's PZ path ignoring case. Camera folders lack Renamable and Deletable. The
        /// Created flag is never set here.
        /// </summary>
        internal MK(KK library, MediaFolderNode node, string path) {

            this.library = library;
            this.AQ.EB(node, path);
            if (this.AQ.Id == 3 
                || string.Equals(path, library.GZ.YB.PZ, StringComparison.OrdinalIgnoreCase)
                ) {
                category = QJH.Camera;
                flags = DJH.Listed | DJH.Writable | DJH.Readable;
            } else {
                category = QJH.Folder;
                flags = DJH.Renamable | DJH.Deletable | DJH.Listed | DJH.Writable | DJH.Readable;
            }
            this.files = new RK(this);
        }

        internal void SetCreated(bool created) {
            if (created) {
                this.flags |= DJH.Created;
            } else {
                this.flags &= ~DJH.Created;
            }
        }

        public MMK YB(VYJ target, Size size, BKK callback, object state) {
            return null;
        }

        /// <summary>
        /// Returns null without sending anything when GZ finds nothing to do.
        /// </summary>
        public MMK LB(DKK callback, object state) {
            WJ task = GZ(callback, state);
            if (!object.ReferenceEquals(null, task)) {
                task.FB(this.library.GZ.PC);
            }
            return task;
        }

        /// <summary>
        /// Folders with id 0 have never been confirmed by the device. Deleting one only calls YQ
        /// and reports success at once with FKK.Remove, and renaming one sends nothing. An Added
        /// folder always gets an add query. The rename case returns a ZJ task built directly rather
        /// than going through CreateTask.
        /// </summary>
        public WJ GZ(DKK callback, object state) {
            WJ task = null;
            switch (base.BU) {
                case YVD.Deleted: {
                    if (this.WC != 0) {
                        task = CreateTask(FileAction.remove, new IQResponseEventHandler(OnRemoved), callback, state);
                        break;
                    }
                    this.YQ();
                    if (!object.ReferenceEquals(null, callback)) {
                        callback(this, new EKK(state, this, AKK.Succeeded, 0, string.Empty, FKK.Remove));
                    }
                    break;
                }
                case YVD.Added: {
                    task = CreateTask(FileAction.add, new IQResponseEventHandler(OnCreated), callback, state);
                    break;
                }
                case YVD.Modified: {
                    if (this.WC != 0) {
                        IQPacket packet = new IQPacket(IQPacketType.set, new RenameFileQuery(base.CU.FullPath, Title));
                        return new ZJ(this, packet, new IQResponseEventHandler(OnRenamed), callback, state);
                    }
                    break;
                }
            }

            return task;
        }

        /// <summary>
        /// Both add and remove send a CreateFileQuery carrying the folder's full path. Only the
        /// action differs.
        /// </summary>
        private WJ CreateTask(FileAction action, IQResponseEventHandler handler, DKK callback, object state) {
            IQPacket packet = new IQPacket(IQPacketType.set, new CreateFileQuery(action, NC, true));
            return new YJ((XVD)this, packet, handler, callback, state);
        }

        /// <summary>
        /// Gives the folder a random id from 1 to int.MaxValue - 1, seeded from a new Guid's hash,
        /// without reading the response. The non-zero id makes later delete or rename calls send
        /// requests. This runs whatever e.State is.
        /// </summary>
        private void OnCreated(object sender, IQResponseEventArgs e) {
            this.AQ.Id = new Random(Guid.NewGuid().GetHashCode()).Next(1, int.MaxValue);
        }

        private void OnRenamed(object sender, IQResponseEventArgs e) {
        }

        private void OnRemoved(object sender, IQResponseEventArgs e) {
        }

        internal KK Library {
            get { return this.library; }
        }

        object DNH.WC {
            get { return this.AQ.Id; }
        }

        /// <summary>
        /// The setter does nothing while AQ is null.
        /// </summary>
        public int WC {
            get { 
                return this.AQ.Id; 
            }
            set {
                if (this.AQ != null) {
                    this.AQ.Id = value; 
                }
            }
        }

        /// <summary>
        /// The name and the rebuilt full path are changed only when CR.I returns true for the new
        /// and old names.
        /// </summary>
        public string Title {
            get { return this.AQ.Name; }
            set {
                if (CR.I(value, this.AQ.Name)) {

                    this.AQ.Name = value;
                    this.AQ.FullPath = YTK.AB(IN.sv(this.AQ.FullPath), value);
                }
            }
        }

        public QJH Category {
            get { return this.category; }
        }

        public string NC {
            get { return this.AQ.FullPath; }
            set {
                this.AQ.FullPath = value;
            }
        }

        /// <summary>
        /// True while the Created flag is set. KK's last-page pruning reads this to keep local
        /// folders that are still empty.
        /// </summary>
        bool DOH.GZ {
            get { return (this.flags & DJH.Created) == DJH.Created; }
        }

        public DJH XC {
            get { return this.flags; }
        }

        public RK IT {
            get { return this.files; }
        }

        FOH DOH.IT {
            get { return this.files; }
        }

        /// <summary>
        /// Plain field record behind MK. EB copies the id and name from a device node but takes the
        /// path from its caller.
        /// </summary>
        public class LK
            : WVD {

            public int Id;
            public string Name;
            public string FullPath;

            public LK() {
            }

            public void EB(MediaFolderNode node, string path) {

                this.Id = node.id;
                this.Name = node.name;
                this.FullPath = path;
            }
        }

    }

    /// <summary>
    /// Photo file in a folder, with its fields in the NK record. The Created flag marks a file made
    /// locally and not yet uploaded or reported by the device. A zero id means the device never
    /// assigned one, which decides whether deleting or renaming sends a request.
    /// </summary>
    internal class PK
        : VVD<PK.NK>
        , BOH
        , AJH
        , YIH
        , XIH
        , WIH
        , XVD
        , YJK, DNH {

        MK folder;
        /// <summary>
        /// Default flags for files read from the device. They do not include Created.
        /// </summary>
        DJH flags = DJH.Renamable | DJH.Deletable | DJH.Listed | DJH.Writable | DJH.Readable;

        public PK(MK folder, ImageNode node) {

            this.folder = folder;
            this.AQ.EB(node);
            if (folder.Category == QJH.Camera) {
                this.AQ.Category = MediaCategoryType.Camera;
            }
        }

        /// <summary>
        /// Constructor for local files. The Created flag makes KK keep the file across a first-page
        /// reload until the device reports its path.
        /// </summary>
        public PK(MK folder, int id, string title, string path, MediaType type, System.DateTime created, System.DateTime modified) {

            flags |= DJH.Created;
            this.folder = folder;
            this.AQ = new NK(id, title, path, type, created, modified);
            if (folder.Category == QJH.Camera) {
                this.AQ.Category = MediaCategoryType.Camera;
            }
        }

        /// <summary>
        /// Applies a media-scanner result. The id, size and both times are always overwritten, but
        /// name and path only when the scanner sent them. The extension loses its dot, so "a.jpg"
        /// gives "jpg".
        /// </summary>
        public void KB(MediaScanResponse.MediaNode node) {
            this.AQ.Id = node.id;
            if (!string.IsNullOrEmpty(node.name)) {
                this.AQ.Title = node.name;
            }
            if (!string.IsNullOrEmpty(node.path)) {
                this.AQ.FullPath = node.path;
                this.AQ.Extension = Path.GetExtension(node.path).TrimStart('.');
            }
            this.AQ.FileSize = node.size;
            this.AQ.Created = IN.AB(node.addtime);
            this.AQ.Modified = IN.AB(node.lastmodified);
            if (this.folder.Category == QJH.Camera) {
                this.AQ.Category = MediaCategoryType.Camera;
            }
        }

        public MMK LB(DKK callback, object state) {
            WJ task = GZ(callback, state);
            if (!object.ReferenceEquals(null, task)) {
                task.FB(this.folder.Library.GZ.PC);
            }
            return task;
        }

        /// <summary>
        /// The Deleted and Modified cases follow the same id rule as MK.GZ. Any other state,
        /// including Added, returns null and sends nothing.
        /// </summary>
        public WJ GZ(DKK callback, object state) {
            WJ task = null;
            switch (base.BU) {
                case YVD.Deleted: {
                    if (this.WC != 0) {
                        task = CreateTask(MediaAction.remove, new IQResponseEventHandler(OnRemoved), callback, state);
                    } else {
                        this.YQ();
                        if (!object.ReferenceEquals(null, callback)) {
                            callback(this, new EKK(state, this, AKK.Succeeded, 0, string.Empty, FKK.Remove));
                        }
                    }
                    break;
                }
                case YVD.Modified: {
                    if (this.WC != 0) {
                        task = CreateTask(MediaAction.update, new IQResponseEventHandler(OnRenamed), callback, state);
                    }
                    break;
                }
            }
            return task;
        }

        /// <summary>
        /// The packet's ImageNode comes from NK.EB. It carries only the id for a remove, and the id
        /// plus title for an update.
        /// </summary>
        private WJ CreateTask(MediaAction action, IQResponseEventHandler handler, DKK callback, object state) {
            IQPacket packet = new IQPacket(IQPacketType.set, new ImageQuery(action, this.AQ.EB(base.BU)));
            return new YJ((XVD)this, packet, handler, callback, state);
        }

        /// <summary>
        /// An error whose text matches the two fixed strings is rewritten to a response and YQ is
        /// called, so that error counts as a completed removal. Other errors are left as they are.
        /// </summary>
        private void OnRemoved(object sender, IQResponseEventArgs e) {
            if (e.State == IQResponseType.error) {
                string message = e.ErrorText;
                if (!string.IsNullOrEmpty(message)) {
                    bool missing = message.StartsWith(UN.I(5529), StringComparison.InvariantCultureIgnoreCase) 
                        && message.EndsWith(UN.I(5550));
                    if (missing) {
                        e.State = IQResponseType.response;
                        this.YQ();
                    }
                }
            }
        }

        /// <summary>
        /// Example: for Title "new" and a FullPath ending in ".jpg", Path.ChangeExtension gives
        /// "new.jpg". That name is combined through IN.I with IN.sv of the old path. The path is
        /// replaced between RT and TT only when CR.I reports a difference.
        /// </summary>
        private void OnRenamed(object sender, IQResponseEventArgs e) {
            if (e.State != IQResponseType.response) {
                return;
            }
            string extension = Path.GetExtension(this.AQ.FullPath);
            string newPath = IN.I(IN.sv(this.AQ.FullPath), Path.ChangeExtension(this.AQ.Title, extension));
            if (CR.I(newPath, this.AQ.FullPath)) {
                base.RT();
                this.AQ.FullPath = newPath;
                base.TT();
                this.YQ();
            }
        }

        /// <summary>
        /// The size is copied from the source and Uploading is set before the transfer starts.
        /// Delegate combination makes OnUploaded run before the caller's callback.
        /// </summary>
        public MMK WB(ZYJ source, BKK callback, object state) {
            this.AQ.FileSize = ((YXJ)source).MB;
            this.flags |= DJH.Uploading;
            return this.folder.Library.GZ.MC.AB(this.NC, source, new BKK(OnUploaded) + callback, state);
        }

        /// <summary>
        /// Created and Uploading are cleared whatever the result. Only a successful upload of a
        /// file that is not Detached applies the task's media-scanner node, when there is one, and
        /// calls YQ.
        /// </summary>
        private void OnUploaded(object sender, CKK e){

            VK task = (VK)sender;
            flags &= ~DJH.Created;
            flags &= ~DJH.Uploading;
            if (e.IB == AKK.Succeeded) {
                if (base.BU != YVD.Detached) {
                    if (!object.ReferenceEquals(null, task.UF)) {
                        if (!object.ReferenceEquals(null, task.UF.mediascanner)) {
                            this.KB(task.UF.mediascanner);
                        }
                    }
                    this.YQ();
                }
            }
        }

        public MMK YB(VYJ target, Size size, BKK callback, object state) {
            return this.folder.Library.GZ.MC.EB(this.WC, size, NC, target, AD, callback, state);
        }

        public MMK XB(ZYJ source, BKK callback, object state) {
            throw new System.NotSupportedException();
        }

        public MMK EC(VYJ target, BKK callback, object state) {
            return this.folder.Library.GZ.MC.Z(NC, target, callback, state);
        }

        public Stream FC(PUK access, FileOptions options) {
            return this.folder.Library.GZ.MC.DB(NC, access, options);
        }

        public void GZ() {
            base.WT();
        }

        internal void ClearCreated() {
            flags &= ~DJH.Created;
        }

        public MK Folder {
            get { return this.folder; }
        }

        object DNH.WC {
            get { return this.AQ.Id; }
        }

        public int WC {
            get { return this.AQ.Id; }
        }

        /// <summary>
        /// True when the device has not assigned an id.
        /// </summary>
        bool BOH.GZ {
            get {
                return this.AQ.Id == 0;
            }
        }

        public string GC {
            get { return this.AQ.Title; }
            set { this.AQ.Title = value; }
        }

        public string LC {
            get { return this.AQ.Extension; }
        }

        public string JC {
            get { return this.AQ.FileName; }
        }

        public string NC {
            get { return this.AQ.FullPath; }
            set { this.AQ.FullPath = value; }
        }

        public long SC {
            get { return this.AQ.FileSize; }
        }

        public System.DateTime PC {
            get { return this.AQ.Created; }
        }

        public System.DateTime BD {
            get { return this.AQ.Modified; }
        }

        public PhotoOrientation AM {
            get { return this.AQ.Orientation; }
        }

        public CJH CD {
            get { return this.AQ.Status; }
        }

        public MediaType AD {
            get { return this.AQ.MediaType; }
        }

        public string DD {
            get { return this.AQ.MimeType; }
        }

        /// <summary>
        /// Same Created test that KK uses to keep local files when the first page arrives.
        /// </summary>
        public bool HZ {
            get {
                return (flags & DJH.Created) == DJH.Created;
            }
        }

        public DJH XC {
            get { return flags; }
        }

        public MediaCategoryType TK {
            get { return this.AQ.Category; }
        }

        public double BM {
            get { return this.AQ.Latitude; }
            set { this.AQ.Latitude = value; }
        }

        public double CM {
            get { return this.AQ.Longitude; }
            set { this.AQ.Longitude = value; }
        }

        public Size SK {
            get { return this.AQ.Dimensions; }
        }

        /// <summary>
        /// Plain field record behind PK. Status, MediaType and Category default to Normal, Image
        /// and Photo.
        /// </summary>
        public class NK
            : WVD {

            public int Id;
            public string Title;
            public string Extension;
            public string FileName;
            public string FullPath;
            public long FileSize;
            public System.DateTime Created;
            public System.DateTime Modified;
            public PhotoOrientation Orientation;
            public string MimeType;
            public double Longitude;
            public double Latitude;
            public System.Drawing.Size Dimensions;
            public CJH Status = CJH.Normal;
            public MediaType MediaType = MediaType.Image;
            public MediaCategoryType Category = MediaCategoryType.Photo;

            public NK() {
            }

            /// <summary>
            /// FileName and Extension come from the path, so "a.b.png" gives "a.b.png" and "png".
            /// </summary>
            public NK(int id, string title, string path, MediaType type, System.DateTime created, System.DateTime modified) {
                this.Id = id;
                this.Title = title;
                this.FullPath = path;
                this.MediaType = type;
                this.FileName = Path.GetFileName(path);
                this.Extension = Path.GetExtension(path).TrimStart('.');
                this.Created = created;
                this.Modified = modified;
            }

            /// <summary>
            /// A failing step is logged through OUK.I instead of thrown. Fields set before it keep
            /// their new values and later ones keep their old ones. A null node path makes the
            /// TrimStart call throw.
            /// </summary>
            public void EB(ImageNode node) {
                try {
                    this.Id = node.id;
                    this.Title = node.name;
                    this.FullPath = node.path;
                    this.FileName = Path.GetFileName(node.path);
                    this.Extension = Path.GetExtension(node.path).TrimStart('.');
                    this.FileSize = node.size;
                    this.Orientation = node.orientation;
                    this.Created = IN.AB(node.addtime);
                    this.Modified = IN.AB(node.lastmodified);
                    this.MimeType = node.mimetype;
                } catch (Exception ex) {
                    OUK.I(UN.I(5769), ex);
                }
            }

            /// <summary>
            /// The id is always sent. Path, size, orientation, times and MIME type are sent only
            /// for Added, and the title for Added or Modified.
            /// </summary>
            public ImageNode EB(YVD state) {
                ImageNode node = new ImageNode();
                node.id = this.Id;
                if (state == YVD.Added) {
                    node.path = FullPath;
                    node.size = FileSize;
                    node.orientation = Orientation;
                    node.addtime = IN.I(Created);
                    node.lastmodified = IN.I(Modified);
                    node.mimetype = MimeType;
                }
                if (state == YVD.Added || state == YVD.Modified) {
                    node.name = Title;
                }
                return node;
            }
        }
    }

    /// <summary>
    /// Folder list of one library.
    /// </summary>
    internal class QK
        : DataItemList<MK, DOH>
        , EOH
        , System.Collections.ICollection
        , System.Collections.IEnumerable {

        KK library;

        internal QK(KK library) {
            this.library = library;
        }

        /// <summary>
        /// The path goes through IN.AB first. The new folder is both Listed and Created and is
        /// added with Add.
        /// </summary>
        public DOH JB(string path, QJH category) {
            path = IN.AB(path);
            MK folder = new MK(library, path, category, DJH.Renamable | DJH.Deletable | DJH.Listed | DJH.Created | DJH.Writable | DJH.Readable);
            this.Add(folder);
            return folder;
        }


        /// <summary>
        /// Reading this property has a side effect. With no camera folder present, it creates one
        /// under a fixed name, adds it with ListAdd and calls YQ. Later reads then return that
        /// folder, since the camera constructor gives it id 3 and the camera category.
        /// </summary>
        public MK JT {
            get {
                foreach (MK folder in (IEnumerable<DOH>)this) {
                    if (folder.Category == QJH.Camera) {
                        return folder;
                    }
                }
                MK cameraFolder = new MK(this.library, IN.I(this.library.GZ.YB.XO.CB, UN.I(5620)), QJH.Camera, DJH.Renamable | DJH.Deletable | DJH.Listed | DJH.Writable | DJH.Readable);
                base.ListAdd(cameraFolder);
                cameraFolder.YQ();
                return cameraFolder;
            }
        }

        DOH EOH.JT {
            get {
                return this.JT;
            }
        }

        /// <summary>
        /// Each UD overload returns the first match in list order, or null.
        /// </summary>
        public MK UD(QJH category) {
            foreach (MK folder in (IEnumerable<DOH>)this) {
                if (folder.Category == category) {
                    return folder;
                }
            }
            return null;
        }

        public MK UD(int id) {
            foreach (MK folder in (IEnumerable<DOH>)this) {
                if (folder.WC == id) {
                    return folder;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares case-insensitively with string.Compare's culture-sensitive rules.
        /// </summary>
        public MK UD(string path) {
            foreach (MK folder in (IEnumerable<DOH>)this) {
                if (string.Compare(folder.NC, path, true) == 0) {
                    return folder;
                }
            }
            return null;
        }

        DOH EOH.UD(string path) {
            return UD(path);
        }

        void EOH.Clear() {
            base.Clear();
        }

        bool EOH.UL(DOH item) {
            return base.Remove(item);
        }

        void EOH.RemoveAt(int index) {
            base.RemoveAt(index);
        }

        DOH EOH.this[int index] {
            get { return base[index]; }
        }
    }

    /// <summary>
    /// File list of one folder.
    /// </summary>
    internal class RK
        : DataItemList<PK, BOH>
        , FOH
        , System.Collections.ICollection
        , System.Collections.IEnumerable {

        MK folder;

        public RK(MK folder) {
            this.folder = folder;
        }

        /// <summary>
        /// After the base handling, calls GZ on the owning library's folder list, the same object
        /// whose HZ KK.SyncVersion reads.
        /// </summary>
        protected override void FL(BWD e) {
            base.FL(e);
            ((TVD)this.folder.Library.PS).GZ();
        }

        /// <summary>
        /// Local image whose creation and modification times are both the current local time.
        /// </summary>
        public BOH JB(string path) {
            System.DateTime now = System.DateTime.Now;
            return JB(path, MediaType.Image, now, now);
        }

        /// <summary>
        /// A path whose root contains the fixed marker is cut down to its file name before being
        /// joined to the folder's path. The new file has id 0 and Created set, and its title drops
        /// the extension, so "x.jpg" gives "x".
        /// </summary>
        public BOH JB(string path, MediaType type, System.DateTime created, System.DateTime modified) {
            if (Path.GetPathRoot(path).Contains(UN.I(5093))) {
                path = Path.GetFileName(path);
            }
            string fullPath = IN.I(this.folder.NC, path);
            string title = Path.GetFileNameWithoutExtension(path);
            PK file = new PK(this.folder, 0, title, fullPath, type, created, modified);
            this.Add(file);
            return file;
        }

        /// <summary>
        /// Uses int.Equals(object), which matches only a boxed int of the same value. A long 5 does
        /// not match a file with id 5.
        /// </summary>
        public PK UD(object id) {
            foreach (PK file in (IEnumerable<BOH>)this) {
                if (file.WC.Equals(id)) {
                    return file;
                }
            }
            return null;
        }

        BOH FOH.UD(object id) {
            return UD(id);
        }

        void FOH.Clear() {
            base.Clear();
        }

        bool FOH.UL(BOH item) {
            return base.Remove(item);
        }

        void FOH.RemoveAt(int index) {
            base.RemoveAt(index);
        }

        BOH FOH.this[int index] {
            get { return base[index]; }
        }
    }

    /// <summary>
    /// Base task that keeps the cell and its PC connection.
    /// </summary>
    internal class SK
        : RLK {
        protected UF cell;
        protected ServerConnection io;

        public SK(UF cell, BKK callback, object state)
            : base(callback, state) {
            this.cell = cell;
            this.io = cell.PC;
        }

        /// <summary>
        /// Sets the base UF flag to false.
        /// </summary>
        public void UF() {
            base.UF = false;
        }

        public UF Cell {
            get { return cell; }
        }

        public ServerConnection Connection {
            get { return io; }
        }

        public HM Device {
            get { return this.io.I; }
        }
    }
}
