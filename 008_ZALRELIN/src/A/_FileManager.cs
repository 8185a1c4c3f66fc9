/*
 * Keeps the device's video files as a list of folders (a UJ of RJ, each holding a VJ of TJ
 * entries) and keeps that list in step with the device over IQ requests. KB loads pages of video
 * nodes, and OnVideosLoaded merges each page into the folders. LB batches every file's pending
 * changes into one CK request, and AB asks the device to remove the media, clearing the list on
 * success. syncState follows these calls: Loading or Saving while they run, then Success or Error
 * from the response handlers. RJ carries a folder's id, name and path in its QJ data and turns its
 * own pending add, delete or rename into one request.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using IOPath = System.IO.Path;
using ZALRELIN.Device;

namespace A
{
    internal class PJ : QNH, YMH, WJK, UJK, QJK, TJK, IJH
    {
        private static string[] fileTypes;
        private UF device;
        private UJ folders;
        private RJK syncState;

        /// <summary>
        ///
        /// </summary>
        /// <param name="device"></param>
        public PJ(UF device)
        {
            this.device = device;
            // The folder list is created once here; Reset and OnRemoveCompleted empty it but never
            // replace it.
            folders = new UJ(this);
        }

        /// <summary>
        /// Clears the folder list.
        /// </summary>
        internal void Reset()
        {
            // Also returns the sync state to Idle, besides emptying the folders.
            syncState = RJK.Idle;
            folders.ListClear();
        }

        public MMK KB(BKK callback, object state)
        {
            // Uses a count of 20 and no filter.
            return KB(20, null, callback, state);
        }

        public MMK KB(int count, WMH filter, BKK callback, object state)
        {
            // The state stays Loading until the last page arrives or a page fails; each page is
            // handled by OnVideosLoaded.
            syncState = RJK.Loading;
            return PL.AB(device.PC, count, new IQResponseEventHandler(OnVideosLoaded), filter, callback, state);
        }

        public MMK LB(BKK callback, object state)
        {
            return LB(callback, null, state);
        }

        public MMK LB(BKK callback, DKK detail, object state)
        {
            syncState = RJK.Saving;
            // Every file request goes into this one CK, and FB is called only after all have been
            // added. Only the file changes from each folder's IT are batched; a folder's own
            // change is sent through RJ.LB.
            CK v = new CK(device.PC, new BKK(OnSaveCompleted), callback, state);
            foreach (RJ folder in folders)
            {
                TJ[] changes = folder.IT.GetChanges();
                for (int i = 0; i < changes.Length; i++)
                {
                    TJ tj = changes[i];
                    v.UF(tj.GZ(detail, state));
                }
            }
            v.FB();
            return v;
        }

        private void OnSaveCompleted(object sender, CKK e)
        {
            // Any outcome other than Success leaves the state at Saving.
            if (e.IB == AKK.Success)
                syncState = RJK.Success;
        }

        private void OnVideosLoaded(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                VideoResponse response = e.GetResponse<VideoResponse>();
                // Both maps are local to this call, so they hold entries only when this page is
                // the first page. On later pages, folders are found by path through folders.UD
                // instead.
                Dictionary<int, RJ> foldersById = new Dictionary<int, RJ>();
                Dictionary<string, TJ> videosByPath = new Dictionary<string, TJ>();
                if (e.IsFirstPage)
                {
                    foreach (RJ node in folders)
                    {
                        if (!foldersById.ContainsKey(node.WC))
                        {
                            foldersById.Add(node.WC, node);
                        }

                        // Remove our old list so any videos we query can be added directly to this path.
                        for (int index = node.IT.Count - 1; index >= 0; index--)
                        {
                            // Walks backwards so removing at index does not shift entries still to
                            // be visited. Files without the Manager bit in XC are simply dropped.
                            TJ item = (TJ)node.IT[index];
                            node.IT.ListRemoveAt(index);
                            // Flagged items are kept and reloaded below.
                            if ((item.XC & DJH.Manager) == DJH.Manager)
                            {
                                // Keys are lower-cased, so matching against later items' paths
                                // ignores case.
                                videosByPath.Add(item.NC.ToLower(), item);
                            }
                        }
                    }
                }

                if (response.items != null)
                {
                    int index = 0;
                    while (index < response.items.Length)
                    {
                        VideoNode item = response.items[index];
                        // Items with no folder, a folder id of 0 or an empty path are skipped.
                        if (item.folder != null && item.folder.id != 0 && !string.IsNullOrEmpty(item.path))
                        {
                            int folderId = item.folder.id;
                            RJ node;
                            // For an unknown id, the folder is looked up by IN.sv of the item
                            // path. A new RJ is made and added only when none is found and that
                            // value is not empty; if the value is empty, node stays null and the
                            // item is dropped.
                            if (!foldersById.TryGetValue(folderId, out node))
                            {
                                string path = IN.sv(item.path);
                                if (!string.IsNullOrEmpty(path))
                                {
                                    node = folders.UD(path);
                                    if (node == null)
                                    {
                                        // Otherwise we need to implicitly create it from the folder information of the item.
                                        node = new RJ(this, item.folder, path, QJH.Success);
                                        folders.ListAdd(node);
                                        foldersById.Add(folderId, node);
                                        node.YQ();
                                    }
                                }
                            }

                            if (node != null)
                            {
                                // Clears the Manager bit on any folder that receives an item.
                                node.SetPinned(false);
                                TJ data;
                                // A kept file with the same path, ignoring case, is updated in
                                // place from the node; otherwise a new TJ is added to the folder.
                                if (videosByPath.TryGetValue(item.path.ToLower(), out data))
                                {
                                    data.KB(item);
                                    data.YQ();
                                }
                                else
                                {
                                    data = new TJ(node, item);
                                    node.IT.ListAdd(data);
                                    data.YQ();
                                }
                            }
                        }
                        index++;
                    }

                    if (e.IsLastPage)
                    {
                        // Create our root folder when there is none yet.
                        string top = device.YB.QZ;
                        // topNode stays null when no folder matches QZ and other folders exist; a
                        // new root folder is made only when the list is empty.
                        RJ topNode = folders.UD(top);
                        if (topNode == null)
                        {
                            if (folders.Count == 0)
                            {
                                topNode = new RJ(this, top, QJH.Success, DJH.Miscellaneous);
                                folders.Add(topNode);
                            }
                        }

                        // Puts the kept files back into the list reached through each file's GZ
                        // member, after this page's items are in.
                        foreach (TJ file in videosByPath.Values)
                        {
                            file.GZ.IT.ListAdd(file);
                        }

                        // Remove empty folders that are not flagged.
                        for (int position = folders.Count - 1; position >= 0; position--)
                        {
                            // Example: with folders A (pinned, empty), B (2 files) and C (not
                            // pinned, empty), only C is removed. topNode is never removed here.
                            RJ node = (RJ)folders[position];
                            if (node != topNode)
                            {
                                if (!node.IsPinned)
                                {
                                    if (node.IT.Count == 0)
                                    {
                                        folders.RemoveAt(position);
                                    }
                                }
                            }
                        }
                    }
                }

                if (e.IsLastPage)
                {
                    // Success is set only on the last page; earlier pages leave the state at
                    // Loading.
                    syncState = RJK.Success;
                }
            }
            else
            {
                // Any page whose state is not a response sets Error.
                syncState = RJK.Error;
            }
        }

        public MMK AB(BKK callback, object state)
        {
            // Send the removal query packet, on success we'll clear.
            return Connection.FB(
                new IQPacket(IQPacketType.set,
                            new MediaIQQuery(UN.I(5457), MediaAction.remove)),
                new IQResponseEventHandler(OnRemoveCompleted), callback, state);
        }

        private void OnRemoveCompleted(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                // On a response, the whole folder list is emptied and the state becomes Success;
                // any other state sets Error.
                folders.ListClear();
                syncState = RJK.Success;
            }
            else
            {
                syncState = RJK.Error;
            }
        }

        public MMK BB(ZMH mode, BKK callback, object state)
        {
            // Data always returns a GMK built with true at once, and Count does the same when the
            // last sync succeeded, loading otherwise. Clean sends the removal, and any other value
            // throws.
            switch (mode)
            {
                case ZMH.Data:
                    return new GMK(true, callback, state);
                case ZMH.Count:
                    return SyncState == RJK.Success ? new GMK(true, callback, state) : KB(callback, state);
                case ZMH.Clean:
                    return AB(callback, state);
                default:
                    throw new ArgumentOutOfRangeException(UN.I(137));
            }
        }

        public MMK CB(ZMH mode, BKK callback, object state)
        {
            // Returns null for every mode.
            return null;
        }

        public UF Device
        {
            get
            {
                return device;
            }
        }

        public HM Connection
        {
            get
            {
                return device.PC;
            }
        }

        public UJ PS
        {
            get
            {
                return folders;
            }
        }

        UNH QNH.PS
        {
            get
            {
                return folders;
            }
        }

        public int PK
        {
            get
            {
                // Count the total number of files in all folders.
                int count = 0;
                // Example: folders holding 3 and 5 files give 8.
                foreach (RJ folder in folders)
                {
                    count += folder.IT.Count;
                }
                return count;
            }
        }

        public VJK OB
        {
            get
            {
                return VJK.Video;
            }
        }

        public RJK SyncState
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
                // Read from the folder list viewed as TVD.
                return ((TVD)folders).HZ;
            }
        }

        public SJK PB
        {
            get
            {
                return SJK.Video;
            }
        }

        public string[] GB
        {
            get
            {
                return fileTypes;
            }
        }

        public OIH HB
        {
            get
            {
                return MYH.AB(device.NC.ScreenSize, ZALRELIN.Device.MediaType.Video, UFE.Assets);
            }
        }

        public JJH IB
        {
            get
            {
                return JJH.SupportedExtensionList;
            }
        }

        static PJ()
        {
            // Filled once, when the type is first used, from eight UN.I entries. GB returns this
            // same array to every caller of every instance.
            string[] array = new string[8];
            array[0] = UN.I(5468);
            array[1] = UN.I(5475);
            array[2] = UN.I(5482);
            array[3] = UN.I(5489);
            array[4] = UN.I(5496);
            array[5] = UN.I(5503);
            array[6] = UN.I(5510);
            array[7] = UN.I(5519);
            fileTypes = array;
        }
    }

    /// <summary>
    /// A video folder on the device.
    /// </summary>
    internal class RJ : VVD<RJ.QJ>, SNH, OJH, NJH, DNH, XVD, YJK
    {
        private PJ manager;
        private VJ files;
        private QJH category;
        /// <summary>
        /// Holds the Manager bit that IsPinned reads and SetPinned changes.
        /// </summary>
        private DJH flags;

        internal RJ(PJ manager, string path, QJH category, DJH flags)
        {
            string root;
            // Error folders are rooted at YB.PZ with id 3; all others are rooted at YB.QZ with id
            // 0.
            if (category == QJH.Error)
            {
                root = manager.Device.YB.PZ;
                this.AQ.Id = 3;
            }
            else
            {
                root = manager.Device.YB.QZ;
            }

            this.manager = manager;
            this.AQ.Id = category == QJH.Error ? 3 : 0;

            // An empty path becomes the root itself. A path whose IN.sv value is empty is combined
            // with the root by YTK.AB, and any other path is kept as given.
            if (string.IsNullOrEmpty(path))
            {
                path = root;
                this.AQ.Path = path;
            }
            else if (string.IsNullOrEmpty(IN.sv(path))) // For referencing a file.
            {
                this.AQ.Path = YTK.AB(root, path);
            }
            else
            {
                this.AQ.Path = path;
            }

            // For an empty path, path now holds the root, so Name is the root's last segment. In
            // the other cases Name comes from the path as passed in.
            this.AQ.Name = IOPath.GetFileName(path);

            this.category = category;
            this.flags = flags;
            files = new VJ(this);
        }

        internal RJ(PJ manager, MediaFolderNode folder, string path, QJH category)
        {
            this.manager = manager;
            this.AQ.Assign(folder, path);
            // The folder counts as Error when the device gave id 3 or its path equals YB.PZ,
            // ignoring case. flags are Miscellaneous either way, so a folder built here starts
            // unpinned.
            if (this.AQ.Id == 3 ||
                string.Equals(path, manager.Device.YB.PZ, StringComparison.OrdinalIgnoreCase))
            {
                this.category = QJH.Error;
                flags = DJH.Miscellaneous;
            }
            else
            {
                this.category = QJH.Success;
                flags = DJH.Miscellaneous;
            }
            files = new VJ(this);
        }

        /// <summary>
        /// Sets or clears the flag that keeps an empty folder in the list.
        /// </summary>
        /// <param name="pinned"></param>
        public void SetPinned(bool pinned)
        {
            if (pinned)
            {
                // Only the Manager bit is touched; other bits in flags keep their values.
                flags |= DJH.Manager;
            }
            else
            {
                flags &= ~DJH.Manager;
            }
        }

        /// <summary>
        /// Retrieve our thumbnail.
        /// </summary>
        public MMK YB(VYJ kind, System.Drawing.Size size, BKK callback, object state)
        {
            // Folders have no thumbnail.
            return null;
        }

        /// <summary>
        /// Sends the pending add, delete or rename of this folder.
        /// </summary>
        public MMK LB(DKK callback, object state)
        {
            // Nothing is sent when GZ returns null.
            WJ v = GZ(callback, state);
            if (v != null)
            {
                v.FB(manager.Connection);
            }
            return v;
        }

        /// <summary>
        /// Generate the request for the pending change.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public WJ GZ(DKK callback, object state)
        {
            WJ v = JT.I;
            // Added always builds an add request answered by OnAdded. Deleted and Renamed send a
            // request only when WC is non-zero. A deleted folder with id 0 is settled locally
            // through YQ, and the callback is told of success at once. Every other case returns
            // JT.I.
            switch (BU)
            {
                case YVD.Added:
                    v = CreateFileRequest(FileAction.add, new IQResponseEventHandler(OnAdded), callback, state);
                    break;
                case YVD.Deleted:
                    if (WC != 0)
                    {
                        v = CreateFileRequest(FileAction.remove,
                            new IQResponseEventHandler(OnRemoved), callback, state);
                    }
                    else
                    {
                        YQ();
                        if (callback != null)
                        {
                            callback(this, new EKK(state, this, AKK.Success, 0, string.Empty, FKK.Completed));
                        }
                    }
                    break;
                case YVD.Renamed:
                    if (WC != 0)
                    {
                        IQPacket p = new IQPacket(IQPacketType.set,
                                    new RenameFileQuery(CU.Path, Title));
                        // Returns its AK directly, built from CU.Path and the current Title.
                        return new AK(this, p, new IQResponseEventHandler(OnRenamed), callback, state);
                    }
                    break;
            }
            return v;
        }

        private WJ CreateFileRequest(
            FileAction action,
            IQResponseEventHandler handler,
            DKK callback,
            object state)
        {
            // The query carries the folder's path from NC together with a true flag.
            IQPacket v = new IQPacket(IQPacketType.set,
                                        new CreateFileQuery(action,
                                        NC, true));
            return new YJ(this, v, handler, callback, state);
        }

        private void OnAdded(object sender, IQResponseEventArgs e)
        {
            // Picks a random id from 1 to int.MaxValue - 1, seeded from a new GUID's hash. Any
            // such id is non-zero, so later delete or rename calls take the request path in GZ.
            this.AQ.Id = new Random(Guid.NewGuid().GetHashCode()).Next(1, int.MaxValue);
        }

        private void OnRenamed(object sender, IQResponseEventArgs e)
        {
        }

        private void OnRemoved(object sender, IQResponseEventArgs e)
        {
        }

        internal PJ Manager
        {
            get
            {
                return manager;
            }
        }

        object DNH.WC
        {
            get
            {
                return this.AQ.Id;
            }
        }

        public int WC
        {
            get
            {
                return this.AQ.Id;
            }
        }

        public string Title
        {
            get
            {
                return this.AQ.Name;
            }
            set
            {
                // Name and path change only when CR.I(value, Name) returns true.
                if (CR.I(value, this.AQ.Name))
                {
                    // The new path is built by WP.I from IN.sv of the old path, the UN.I(5526)
                    // string and the new name.
                    this.AQ.Name = value;
                    // Change our reference path.
                    this.AQ.Path = WP.I(IN.sv(this.AQ.Path), UN.I(5526), value);
                }
            }
        }

        public string NC
        {
            get
            {
                return this.AQ.Path;
            }
        }

        public QJH Category
        {
            get
            {
                return category;
            }
        }

        /// <summary>
        /// Whether the folder is kept in the list even when empty.
        /// </summary>
        public bool IsPinned
        {
            get
            {
                // Read by PJ's last-page pruning, where a folder with this bit set survives even
                // with no files.
                return ((flags & DJH.Manager) == DJH.Manager);
            }
        }

        public DJH XC
        {
            get
            {
                return flags;
            }
        }

        public VJ IT
        {
            get
            {
                return files;
            }
        }

        TNH SNH.IT
        {
            get
            {
                return files;
            }
        }

        /// <summary>
        /// Plain data for the folder. Assign copies the id and name from a device folder node but
        /// takes the path from the caller, not from the node.
        /// </summary>
        public class QJ : WVD
        {
            public int Id;
            public string Name;
            public string Path;

            public QJ()
            {
            }

            public void Assign(MediaFolderNode folder, string path)
            {
                Id = folder.id;
                Name = folder.name;
                Path = path;
            }
        }
    }
}
