/*
 * Client-side models for playlists, SMS batch updates and sound settings on an Android device,
 * synced by sending IQ packets over the device connection `device.PC`. A playlist reads its state
 * from `BU` (compared with `YVD.Added`, `YVD.Modified`, `YVD.Deleted`) to pick the `MediaAction`
 * of a set packet whose node comes from `ToNode`. Replies write server ids back into the local
 * objects. `PlaylistList` loads every playlist in one reply and saves by collecting each changed
 * playlist's request into a single `CK` operation. `SmsBatchUpdate` folds thread and message
 * requests into one batch packet and matches the reply to them by `oldid`. `SoundSettings` keeps
 * one `SoundSettingNode`, sends it whole on save, and bumps a version counter on each successful
 * reply.
 */
namespace A {

    using System;

    using System.Collections.Generic;

    using ZALRELIN.Device;

    using ZALRELIN.Device.Android.Protocols.Packets;

    /// <summary>
    /// A playlist whose id and name live in `AQ` (`PlaylistData`) and whose members live in
    /// `items`; saving is either queued and coalesced (`QueueSave`) or sent at once (`Save`).
    /// </summary>
    internal class Playlist : VVD<Playlist.PlaylistData>, MNH, NJH, DNH, XVD, YJK {

        /// <summary>
        /// Supplies the connection `PC` that `FlushPending` and `Save` send requests over.
        /// </summary>
        private UF device;

        private PlaylistItemList items;

        /// <summary>
        /// Request built by `QueueSave` but not sent yet. While it is set, later `QueueSave` calls
        /// attach their callbacks to it instead of building a new one. `FlushPending` and
        /// `TakeRequest` clear it.
        /// </summary>
        private YJ pendingRequest;

        /// <summary>
        /// Only set when `QueueSave` found no `SynchronizationContext`; cleared by `FlushPending`
        /// and `TakeRequest`.
        /// </summary>
        private GKK commitTimer;

        /// <summary>
        /// Always carries the id. The name and the changed members are added only for `Added` or
        /// `Modified`, so a `Deleted` or `Unchanged` playlist becomes a node with just its id.
        /// </summary>
        public ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse.PlaylistNode ToNode() {
            ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse.PlaylistNode node = new ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse.PlaylistNode();
            node.id = this.Id;
            YVD state = base.BU;
            if ((state != YVD.Added) && (state != YVD.Modified)) {
                return node;
            }
            node.name = this.Title;
            node.members = this.items.ToNodes(base.BU);
            return node;
        }

        private DJH capabilities = DJH.Rename | DJH.Delete | DJH.AddItems | DJH.RemoveItems | DJH.Reorder;

        /// <summary>
        /// A new local playlist gets a temporary id from `Random.Next()` seeded by a fresh `Guid`'s
        /// hash; `OnAdded` replaces it with the id from the reply. Its item list starts empty.
        /// </summary>
        internal Playlist(UF device, string title) {
            this.device = device;
            this.AQ.Id = new System.Random(System.Guid.NewGuid().GetHashCode()).Next();
            this.AQ.Name = title;
            this.items = new PlaylistItemList(this);
        }

        /// <summary>
        /// Builds a playlist from a reply node: `Load` copies the id and name, and `node.members`
        /// (null gives an empty list) becomes the items.
        /// </summary>
        internal Playlist(UF device, ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse.PlaylistNode node) {
            this.device = device;
            this.AQ.Load(this, node);
            this.items = new PlaylistItemList(this, node.members);
        }

        /// <summary>
        /// Coalesces saves. The first call builds the request and schedules `FlushPending`, either
        /// posted to the current `SynchronizationContext` so it runs after the current work, or on
        /// a `GKK` timer. Calls made before the flush only add their callback to the same request.
        /// `CreateRequest` can return null; then nothing is stored, the scheduled flush does
        /// nothing, and null is returned.
        /// </summary>
        internal WJ QueueSave(DKK callback, object state) {
            YJ request = this.pendingRequest;
            if (request != null) {
                GKK timer = this.commitTimer;
                if (timer != null) {
                    timer.AB();
                }
                request.UF(callback, state);
            }
            else {
                request = this.CreateRequest(callback, state);
                this.pendingRequest = request;
                System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
                if (context != null) {
                    context.Post(this.FlushPending, null);
                }
                else {
                    this.commitTimer = new GKK(500, this.FlushPending, null);
                }
            }
            return request;
        }

        /// <summary>
        /// Clears both fields before sending, so a `QueueSave` made after this point starts a new
        /// request rather than joining one already sent.
        /// </summary>
        private void FlushPending(object state) {
            YJ request = this.pendingRequest;
            if (request != null) {
                this.commitTimer = null;
                this.pendingRequest = null;
                MMK operation = request.FB(this.device.PC);
            }
        }

        /// <summary>
        /// Chooses the action from `BU`. `Added` gives `add` with `OnAdded`. `Deleted` with a
        /// nonzero id gives `remove`. `Modified` with a nonzero id gives `update` with `OnUpdated`.
        /// Every other case returns null.
        /// </summary>
        public YJ CreateRequest(DKK callback, object state) {
            YJ request = null;
            YVD rowState = this.BU;
            if (rowState == YVD.Added)
                request = this.BuildRequest(ZALRELIN.Device.Android.Protocols.Packets.MediaAction.add, new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler(this.OnAdded), callback, state);
            else if (rowState == YVD.Deleted) {
                if (this.Id != 0)
                    request = this.BuildRequest(ZALRELIN.Device.Android.Protocols.Packets.MediaAction.remove, null, callback, state);
                else {
                    // A deleted playlist whose id is 0 sends no packet: `YQ` runs and the callback
                    // is invoked right away with `Success` and `Completed`.
                    this.YQ();
                    if (callback != null)
                        callback(this, new EKK(state, this, AKK.Success, 0, string.Empty, FKK.Completed));
                }
            }
            else if (rowState == YVD.Modified && this.Id != 0)
                request = this.BuildRequest(ZALRELIN.Device.Android.Protocols.Packets.MediaAction.update, new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler(this.OnUpdated), callback, state);
            return request;
        }

        /// <summary>
        /// Removes the queued request so the caller can send it now. The callback is attached, the
        /// timer is cleared and `Z` is called on it, and any flush already posted later finds
        /// `pendingRequest` null and does nothing. If nothing is queued, a fresh request is built.
        /// </summary>
        public YJ TakeRequest(DKK callback, object state) {
            YJ request = this.pendingRequest;
            if (request != null) {
                request.UF(callback, state);
                this.pendingRequest = null;
                GKK timer = this.commitTimer;
                if (timer != null) {
                    this.commitTimer = null;
                    timer.Z();
                }
                return request;
            }
            return this.CreateRequest(callback, state);
        }

        /// <summary>
        /// The node is captured when the request is built. A queued request keeps that snapshot, so
        /// edits made after queuing are not in its packet, even though later callers join it.
        /// </summary>
        private YJ BuildRequest(ZALRELIN.Device.Android.Protocols.Packets.MediaAction action, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler handler, DKK callback, object state) {
            ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse.PlaylistNode node = this.ToNode();
            IQPacket packet = new IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.set, new PlaylistQuery(action, node));
            return new YJ(this, packet, handler, callback, state);
        }

        /// <summary>
        /// Only a reply of type `response` is used, and only its first node: that id replaces the
        /// temporary one, then item changes are accepted and `YQ` runs. Any other reply leaves the
        /// playlist unchanged.
        /// </summary>
        private void OnAdded(object sender, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs e) {
            if (e.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response) {
                ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse response = e.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse>();
                if (response.items != null) {
                    foreach (ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse.PlaylistNode node in response.items) {
                        this.Id = node.id;
                        this.items.AcceptChanges();
                        this.YQ();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For each returned member with a nonzero `oldid`, local items whose id equals `oldid`
        /// take the new id. Example: an item created with temporary id 12345, with a reply member
        /// of oldid 12345 and id 7, becomes id 7. Changes are then accepted and `YQ` runs even when
        /// the reply has no items.
        /// </summary>
        private void OnUpdated(object sender, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs e) {
            if (e.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response) {
                ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse response = e.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse>();
                if (response.items != null) {
                    foreach (ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse.PlaylistNode node in response.items) {
                        if (node.members != null) {
                            foreach (ZALRELIN.Device.Android.Protocols.Packets.PlaylistItemNode member in node.members) {
                                if (member.oldid != 0) {
                                    foreach (NNH entry in (IEnumerable<NNH>)this.items) {
                                        PlaylistItem item = (PlaylistItem)entry;
                                        if (item.Id == member.oldid)
                                            item.Id = member.id;
                                    }
                                }
                            }
                        }
                    }
                }
                this.items.AcceptChanges();
                this.YQ();
            }
        }

        /// <summary>
        /// Sends at once through `TakeRequest`, so any queued request goes out now with this
        /// callback added. Returns null when there is nothing to send.
        /// </summary>
        public MMK Save(DKK callback, object state) {
            WJ request = this.TakeRequest(callback, state);
            if (request != null)
                request.FB(this.device.PC);
            return request;
        }

        public MMK GetThumbnail(VYJ source, System.Drawing.Size size, BKK callback, object state) {
            return null;
        }

        public UF Device {
            get {
                return this.device;
            }
        }

        /// <summary>
        /// Boxes the id so `RemoveById` can compare through `DNH` alone.
        /// </summary>
        object DNH.WC {
            get {
                return this.AQ.Id;
            }
        }

        public int Id {
            get {
                return this.AQ.Id;
            }

            set {
                this.AQ.Id = value;
            }
        }

        public string Title {
            get {
                return this.AQ.Name;
            }

            set {
                this.AQ.Name = value;
            }
        }

        public ONH Kind {
            get {
                return ONH.None;
            }
        }

        public DJH Capabilities {
            get {
                return this.capabilities;
            }
        }

        public QJH Category {
            get {
                return QJH.Playlist;
            }
        }

        PNH MNH.IT {
            get {
                return this.items;
            }
        }

        public PlaylistItemList Items {
            get {
                return this.items;
            }
        }

        object MNH.TS {
            get {
                return 0;
            }
        }

        public bool IsReadOnly {
            get {
                return false;
            }
        }

        public bool IsSmart {
            get {
                return false;
            }
        }

        public byte[] Thumbnail {
            get {
                return new byte[0];
            }
        }

        public byte[] Artwork {
            get {
                return new byte[0];
            }
        }

        public System.DateTime CreatedTime {
            get {
                return DateTime.MinValue;
            }
        }

        public System.DateTime ModifiedTime {
            get {
                return DateTime.MinValue;
            }
        }

        public bool IsSystem {
            get {
                return false;
            }
        }

        public bool IsHidden {
            get {
                return false;
            }
        }

        public int PlayCount {
            get {
                return 0;
            }
        }

        public bool IsShared {
            get {
                return false;
            }
        }

        public bool IsLocked {
            get {
                return false;
            }
        }

        /// <summary>
        /// Playlist fields that `AQ` holds; `Load` copies only the id and name from a node.
        /// </summary>
        public class PlaylistData : WVD {

            public int Id;

            public string Name;

            public void Load(Playlist owner, ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse.PlaylistNode node) {
                this.Id = node.id;
                this.Name = node.name;
            }
        }
    }

    /// <summary>
    /// One playlist entry pointing at a media id; its `Order` and `Id` live in `AQ`.
    /// </summary>
    internal class PlaylistItem : VVD<PlaylistItem.PlaylistItemData>, NNH, DNH, XVD, YJK {

        private Playlist playlist;

        private ZIH tag;

        /// <summary>
        /// Kept only on the item, outside `AQ`, so it is never written into a packet node.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool isChecked;

        public object MediaId {
            get {
                return this.AQ.MediaId;
            }
        }

        public int Order {
            get {
                return this.AQ.Order;
            }

            set {
                this.AQ.Order = value;
            }
        }

        object DNH.WC {
            get {
                return this.AQ.Id;
            }
        }

        public int Id {
            get {
                return this.AQ.Id;
            }

            set {
                this.AQ.Id = value;
            }
        }

        public bool Checked {
            get {
                return this.isChecked;
            }

            set {
                this.isChecked = value;
            }
        }

        public ZIH Tag {
            get {
                return this.tag;
            }

            set {
                this.tag = value;
            }
        }

        /// <summary>
        /// A new local entry gets a temporary random id the same way a new playlist does. `Order`
        /// starts at 0 until set.
        /// </summary>
        public PlaylistItem(Playlist playlist, int mediaId) {
            this.playlist = playlist;
            this.AQ.MediaId = mediaId;
            this.AQ.Id = new System.Random(System.Guid.NewGuid().GetHashCode()).Next();
        }

        /// <summary>
        /// Builds an entry from a reply node; `Load` copies its id, media id and order.
        /// </summary>
        public PlaylistItem(Playlist playlist, ZALRELIN.Device.Android.Protocols.Packets.PlaylistItemNode node) {
            this.playlist = playlist;
            this.AQ.Load(node);
        }

        /// <summary>
        /// Item changes are never sent alone; they are carried in the owning playlist's queued
        /// request.
        /// </summary>
        public WJ QueueSave(DKK callback, object state) {
            return this.playlist.QueueSave(callback, state);
        }

        /// <summary>
        /// Also goes through the queue, so unlike `Playlist.Save` it does not send at once.
        /// </summary>
        public MMK Save(DKK callback, object state) {
            WJ request = this.QueueSave(callback, state);
            return request;
        }

        public class PlaylistItemData : WVD {

            public int Id;

            public int Order;

            public int MediaId;

            public void Load(PlaylistItemNode node) {
                this.Id = node.id;
                this.MediaId = node.mediaid;
                this.Order = node.order;
            }

            /// <summary>
            /// The id and media id are always set. `Added` also sets `state` to `Add` and sets the
            /// order. `Modified` sets only the order. `Deleted` sets `state` to `Remove` without an
            /// order. Any other state adds nothing.
            /// </summary>
            public PlaylistItemNode ToNode(YVD state) {
                PlaylistItemNode node = new PlaylistItemNode();
                node.id = this.Id;
                node.mediaid = this.MediaId;
                if (state == YVD.Added) {
                    node.state = ZALRELIN.Device.Android.Protocols.Packets.DataUpdateState.Add;
                    node.order = this.Order;
                }
                else if (state == YVD.Modified)
                    node.order = this.Order;
                else if (state == YVD.Deleted)
                    node.state = ZALRELIN.Device.Android.Protocols.Packets.DataUpdateState.Remove;
                return node;
            }
        }
    }

    /// <summary>
    /// Item collection of one playlist; it passes item changes up to the playlist.
    /// </summary>
    internal class PlaylistItemList : ZALRELIN.Device.DataItemList<PlaylistItem, NNH>, PNH, System.Collections.ICollection, System.Collections.IEnumerable {

        private Playlist playlist;

        public PlaylistItemList(Playlist playlist) {
            this.playlist = playlist;
        }

        /// <summary>
        /// Items from a reply are added with `ListAdd`, and `YQ` is called on each.
        /// </summary>
        public PlaylistItemList(Playlist playlist, ZALRELIN.Device.Android.Protocols.Packets.PlaylistItemNode[] nodes) {
            this.playlist = playlist;
            if (nodes != null) {
                foreach (ZALRELIN.Device.Android.Protocols.Packets.PlaylistItemNode node in nodes) {
                    PlaylistItem item = new PlaylistItem(playlist, node);
                    base.ListAdd(item);
                    item.YQ();
                }
            }
        }

        /// <summary>
        /// For item changed, added or removed events, calls `XT` on the playlist, but only while
        /// the playlist's `BU` is `Unchanged`. An `Added` or `Deleted` playlist is never passed to
        /// `XT`.
        /// </summary>
        protected override void RJ(DWD change) {
            base.RJ(change);
            ZVD type = change.I;
            if ((type != ZVD.ItemChanged) && ((type != ZVD.ItemRemoved) && (type != ZVD.ItemAdded)))
                return;
            if (this.playlist.BU == YVD.Unchanged)
                this.playlist.XT();
        }

        /// <summary>
        /// Serializes only the items that `GetSubChanges(state)` returns. Each item uses its own
        /// `BU`, not the playlist's, to pick what goes in its node.
        /// </summary>
        public ZALRELIN.Device.Android.Protocols.Packets.PlaylistItemNode[] ToNodes(YVD state) {
            List<ZALRELIN.Device.Android.Protocols.Packets.PlaylistItemNode> nodes = new List<ZALRELIN.Device.Android.Protocols.Packets.PlaylistItemNode>();
            PlaylistItem[] changes = base.GetSubChanges(state);
            for (int i = 0; i < changes.Length; i++) {
                PlaylistItem item = changes[i];
                nodes.Add(item.AQ.ToNode(item.BU));
            }
            return nodes.ToArray();
        }

        /// <summary>
        /// The cast throws `InvalidCastException` unless `mediaId` is a boxed `int`. The item is
        /// added through `Add`, unlike the loading constructor.
        /// </summary>
        NNH PNH.JB(object mediaId) {
            PlaylistItem item = new PlaylistItem(this.playlist, (int)mediaId);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Linear scan. `int.Equals(object)` is true only for a boxed `int` of the same value, so
        /// for example a `long` id never matches.
        /// </summary>
        public NNH FindById(object id) {
            foreach (NNH entry in (IEnumerable<NNH>)this) {
                PlaylistItem item = (PlaylistItem)entry;
                if (item.Id.Equals(id))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Scans from the end and removes just one entry, the last one whose id matches; returns
        /// false if none match.
        /// </summary>
        public bool RemoveById(object id) {
            for (int i = base.Count - 1; i >= 0; i--) {
                NNH entry = base[i];
                if (((DNH)entry).WC.Equals(id)) {
                    base.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        bool PNH.TL(NNH item) {
            return base.Contains(item);
        }

        void PNH.Clear() {
            base.Clear();
        }

        bool PNH.UL(NNH item) {
            return base.Remove(item);
        }

        void PNH.RemoveAt(int index) {
            base.RemoveAt(index);
        }

        NNH PNH.get_VL(int index) {
            return base[index];
        }
    }

    /// <summary>
    /// All playlists of the device, with their load and save state.
    /// </summary>
    internal class PlaylistList : ZALRELIN.Device.DataItemList<Playlist, MNH>, LNH, System.Collections.ICollection, System.Collections.IEnumerable, WJK, UJK, QJK, TJK {

        private UF device;

        private RJK syncState;

        /// <summary>
        /// Sets the state back to `NotLoaded` and empties the list with `ListClear`.
        /// </summary>
        public void Reset() {
            this.syncState = RJK.NotLoaded;
            base.ListClear();
        }

        internal PlaylistList(UF device) {
            this.device = device;
        }

        /// <summary>
        /// Sets `Loading` before the call so the state is already set when `OnLoaded` runs.
        /// </summary>
        public MMK Load(BKK callback, object state) {
            this.syncState = RJK.Loading;
            return PL.I(this.device.PC, new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler(this.OnLoaded), callback, state);
        }

        /// <summary>
        /// A `response` reply replaces the whole list with playlists built from its nodes, calling
        /// `YQ` on each, and sets `Loaded`. Any other reply sets `Failed` and keeps the current
        /// list.
        /// </summary>
        private void OnLoaded(object sender, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs e) {
            if (e.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response) {
                base.ListClear();
                ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse response = e.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse>();
                if (response.items != null) {
                    foreach (ZALRELIN.Device.Android.Protocols.Packets.PlaylistResponse.PlaylistNode node in response.items) {
                        Playlist playlist = new Playlist(this.device, node);
                        base.ListAdd(playlist);
                        playlist.YQ();
                    }
                }
                this.syncState = RJK.Loaded;
            }
            else
                this.syncState = RJK.Failed;
        }

        public MMK Save(BKK callback, object state) {
            return this.Save(callback, null, state);
        }

        /// <summary>
        /// Takes the request of each playlist in `GetChanges`, whether queued or freshly built,
        /// adds it to one `CK` operation, and then starts the operation with `FB`. `OnSaved` sets
        /// the final state.
        /// </summary>
        public MMK Save(BKK callback, DKK itemCallback, object state) {
            this.syncState = RJK.Saving;
            CK operation = new CK(this.device.PC, new BKK(this.OnSaved), callback, state);
            Playlist[] changes = base.GetChanges();
            for (int i = 0; i < changes.Length; i++) {
                // `TakeRequest` gets a null callback here, and `itemCallback` is passed in its
                // `state` slot.
                operation.UF(changes[i].TakeRequest(null, itemCallback));
            }
            operation.FB();
            return operation;
        }

        private void OnSaved(object sender, CKK e) {
            if (e.IB == AKK.Success)
                this.syncState = RJK.Loaded;
            else
                this.syncState = RJK.Failed;
        }

        /// <summary>
        /// The cast throws unless `id` is a boxed `int`.
        /// </summary>
        MNH LNH.UD(object id) {
            return this.FindById((int)id);
        }

        public Playlist FindById(int id) {
            foreach (MNH entry in (IEnumerable<MNH>)this) {
                Playlist playlist = (Playlist)entry;
                if (playlist.Id == id)
                    return playlist;
            }
            return null;
        }

        public VJK Access {
            get {
                return VJK.ReadWrite;
            }
        }

        public RJK SyncState {
            get {
                return this.syncState;
            }

            internal set {
                this.syncState = value;
            }
        }

        public SJK SyncOptions {
            get {
                return SJK.ReadWrite;
            }
        }

        /// <summary>
        /// Creates the playlist with its temporary id and adds it through `Add`; nothing is sent
        /// until a save.
        /// </summary>
        public MNH Create(string title) {
            Playlist playlist = new Playlist(this.device, title);
            this.Add(playlist);
            return playlist;
        }

        bool LNH.TL(MNH item) {
            return base.Contains(item);
        }

        void LNH.Clear() {
            base.Clear();
        }

        bool LNH.UL(MNH item) {
            return base.Remove(item);
        }

        void LNH.RemoveAt(int index) {
            base.RemoveAt(index);
        }

        MNH LNH.get_VL(int index) {
            return base[index];
        }

        int QJK.SyncVersion {
            get {
                return base.HZ;
            }
        }
    }

    /// <summary>
    /// Sends many SMS thread and message requests in one batch packet, then writes the returned ids
    /// back into the local objects.
    /// </summary>
    internal class SmsBatchUpdate : RLK {

        private AndroidSmsManager owner;

        private WJ[] requests;

        private Dictionary<int, AndroidSmsThread> threads;

        private Dictionary<int, WM> messages;

        /// <summary>
        /// Only stores its inputs; the id maps are built in `I`.
        /// </summary>
        public SmsBatchUpdate(AndroidSmsManager owner, WJ[] requests, BKK callback, object state) : base(callback, state) {
            this.owner = owner;
            this.requests = requests;
        }

        /// <summary>
        /// Requests that are not YJ, or whose target is neither AndroidSmsThread nor WM, are skipped. Both maps
        /// are keyed by the id before saving, which the reply returns as oldid. With duplicate ids,
        /// the last request wins.
        /// </summary>
        protected override bool I(object state) {
            // Rebuilt on each run, so ids from an earlier run cannot match this reply.
            this.threads = new Dictionary<int, AndroidSmsThread>();
            this.messages = new Dictionary<int, WM>();
            List<ZALRELIN.Device.Android.Protocols.Packets.DataSubNode> nodes = new List<ZALRELIN.Device.Android.Protocols.Packets.DataSubNode>();
            for (int i = 0; i < this.requests.Length; i++) {
                YJ request = this.requests[i] as YJ;
                if (request != null) {
                    AndroidSmsThread thread = request.UF as AndroidSmsThread;
                    if (thread != null) {
                        this.threads[thread.WC] = thread;
                        nodes.Add((ZALRELIN.Device.Android.Protocols.Packets.DataSubNode)((ZALRELIN.Device.Android.Protocols.Packets.SmsThreadQuery)request.HB.Query).thread);
                    }
                    else {
                        WM message = request.UF as WM;
                        if (message != null) {
                            this.messages[message.WC] = message;
                            nodes.Add((ZALRELIN.Device.Android.Protocols.Packets.DataSubNode)((ZALRELIN.Device.Android.Protocols.Packets.SmsQuery)request.HB.Query).sms);
                        }
                    }
                }
            }
            // Sends only if at least one request gave a node. If the array is empty or nothing
            // matched, it returns true without sending.
            if (this.requests.Length > 0) {
                if (nodes.Count > 0) {
                    HM connection = this.owner.GZ.PC;
                    ZALRELIN.Device.Android.Protocols.Packets.IQPacket packet = new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.set, new ZALRELIN.Device.Android.Protocols.Packets.SmsBatchUpdateQuery(ZALRELIN.Device.Android.Protocols.Packets.MediaAction.batch, nodes.ToArray()));
                    return this.EE(connection.FB(packet, new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler(this.OnBatchUpdated), null));
                }
            }
            return true;
        }

        /// <summary>
        /// Only a `response` reply is used. Nodes whose `oldid` matches no map entry are ignored.
        /// </summary>
        private void OnBatchUpdated(object sender, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs e) {
            if (e.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response) {
                ZALRELIN.Device.Android.Protocols.Packets.SmsBatchResponse response = e.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.SmsBatchResponse>();
                if (response.thread != null) {
                    foreach (ZALRELIN.Device.Android.Protocols.Packets.SmsThreadResponse.SmsThreadNode node in response.thread) {
                        AndroidSmsThread thread;
                        if (this.threads.TryGetValue(node.oldid, out thread)) {
                            thread.WC = node.id;
                            thread.YQ();
                        }
                    }
                }
                if (response.sms != null) {
                    foreach (ZALRELIN.Device.Android.Protocols.Packets.SmsResponse.SmsNode node in response.sms) {
                        WM message;
                        if (this.messages.TryGetValue(node.oldid, out message)) {
                            message.WC = node.id;
                            // Part ids change only when the reply has exactly one more part than
                            // the message. Example: with 3 reply parts and 2 local parts, local
                            // part 0 takes `parts[0].id` and part 1 takes `parts[1].id`, while
                            // `parts[2]` is not used. With 3 and 3, no part id changes, but the
                            // message id still does.
                            if (node.parts != null)
                                if (node.parts.Length > 0)
                                    if (message.GT != null)
                                        if (message.GT.Count == node.parts.Length - 1)
                                            for (int i = 0; i < node.parts.Length; i++)
                                                if (i < message.GT.Count) {
                                                    AndroidSmsPart part = (AndroidSmsPart)message.GT[i];
                                                    part.WC = node.parts[i].id;
                                                    part.YQ();
                                                }
                            message.YQ();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Device sound settings, kept in one node that is loaded and saved whole.
    /// </summary>
    internal class SoundSettings : ZOH, UJK, QJK, TJK {

        private UF device;

        private RJK syncState;

        private int syncVersion;

        /// <summary>
        /// Starts as an empty node so the properties can be read and written before any load.
        /// </summary>
        private ZALRELIN.Device.Android.Protocols.Packets.SoundSettingNode settings = new ZALRELIN.Device.Android.Protocols.Packets.SoundSettingNode();

        public MMK Load(BKK callback, object state) {
            this.syncState = RJK.Loading;
            return this.device.PC.FB(new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.get, new ZALRELIN.Device.Android.Protocols.Packets.IQQuery(UN.I(4700))), new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler(this.OnLoaded), callback, state);
        }

        internal SoundSettings(UF device) {
            this.device = device;
        }

        /// <summary>
        /// A `response` reply replaces the node only if it carries one, but the version rises on
        /// every such reply. Any other reply sets `Failed` and keeps the current values.
        /// </summary>
        private void OnLoaded(object sender, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs e) {
            if (e.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response) {
                ZALRELIN.Device.Android.Protocols.Packets.SoundSettingResponse response = e.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.SoundSettingResponse>();
                if (response.soundsetting != null)
                    this.settings = response.soundsetting;
                this.syncVersion++;
                this.syncState = RJK.Loaded;
            }
            else
                this.syncState = RJK.Failed;
        }

        /// <summary>
        /// Sends the whole current node with `update`; `OnSaved` then takes any node the reply
        /// returns in place of the local one.
        /// </summary>
        public MMK Save(BKK callback, object state) {
            this.syncState = RJK.Saving;
            return this.device.PC.FB(new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.set, new ZALRELIN.Device.Android.Protocols.Packets.SoundSettingQuery(ZALRELIN.Device.Android.Protocols.Packets.MediaAction.update, this.settings)), new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler(this.OnSaved), callback, state);
        }

        private void OnSaved(object sender, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs e) {
            if (e.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response) {
                ZALRELIN.Device.Android.Protocols.Packets.SoundSettingResponse response = e.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.SoundSettingResponse>();
                if (response.soundsetting != null)
                    this.settings = response.soundsetting;
                this.syncVersion++;
                this.syncState = RJK.Loaded;
            }
            else
                this.syncState = RJK.Failed;
        }

        public VJK Access {
            get {
                return VJK.ReadWrite;
            }
        }

        public RJK SyncState {
            get {
                return this.syncState;
            }
        }

        public int SyncVersion {
            get {
                return this.syncVersion;
            }
        }

        public SJK SyncOptions {
            get {
                return SJK.Read;
            }
        }

        /// <summary>
        /// These setters change only the local node; nothing reaches the device until `Save`.
        /// </summary>
        public int RingerVolume {
            get {
                return this.settings.ringervol;
            }

            set {
                this.settings.ringervol = value;
            }
        }

        public int MediaVolume {
            get {
                return this.settings.mediavol;
            }

            set {
                this.settings.mediavol = value;
            }
        }

        public string CallRingtone {
            get {
                return this.settings.callringtone;
            }

            set {
                this.settings.callringtone = value;
            }
        }

        public string SmsRingtone {
            get {
                return this.settings.smsringtone;
            }

            set {
                this.settings.smsringtone = value;
            }
        }

        public string AlarmRingtone {
            get {
                return this.settings.alarmringtone;
            }

            set {
                this.settings.alarmringtone = value;
            }
        }

        public bool IsSilent {
            get {
                return this.settings.slient;
            }

            set {
                this.settings.slient = value;
            }
        }

        public bool CallVibrate {
            get {
                return this.settings.callvibrate;
            }

            set {
                this.settings.callvibrate = value;
            }
        }
    }
}
