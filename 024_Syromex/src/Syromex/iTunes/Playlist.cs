/*
 * Wraps one playlist record. Fixed fields are read and written at byte offsets in the chunk's Data
 * with the stored byte order, while the title, smart rules and subscription live in the
 * data-object collection. Items are kept in the nested collection, which mirrors the chunk's item
 * children and numbers new entries after the highest Id and Position it has seen. It also rewrites
 * the item count at offset 4 whenever the chunk reports a child added or removed. Fixed text
 * blocks accept only values that encode to exactly their field length.
 */
namespace Syromex.iTunes {
    using System;
    using System.Collections;
    using System.Xml;
    using System.Xml.XPath;
    
    public class Playlist : ListItem {
        
        private Chunk chunk;
        
        private PlaylistItemCollection items;
        
        private DataObjectCollection dataObjects;
        
        private PodcastSubscription subscription;
        
        private ByteOrder byteOrder;
        
        private byte[] defaultSmartInfo;
        
        public bool HasDataObject(Syromex.iTunes.HohmKind kind) {
            return this.dataObjects.Contains(kind);
        }
        
        public int Value0 {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 0, this.byteOrder);
            }
        }
        
        /// <summary>
        /// These four bytes are also rewritten by PlaylistItemCollection with its own count
        /// whenever the chunk reports a child change, so a value set here is replaced after the
        /// next add or remove.
        /// </summary>
        public int ItemCount {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 4, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 4, value, this.byteOrder);
            }
        }
        
        internal short Value8 {
            get {
                return EndianReader.ReadInt16(this.chunk.Data, 8, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 8, value, this.byteOrder);
            }
        }
        
        /// <summary>
        /// Any nonzero byte at offset 10 counts as master, e.g. 1 or 255.
        /// </summary>
        public bool IsMaster {
            get {
                return (0 < this.chunk.Data[10]);
            }
        }
        
        internal byte Value11 {
            get {
                return this.chunk.Data[11];
            }
            set {
                this.chunk.Data[11] = value;
            }
        }
        
        internal int Value12 {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 12, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 12, value, this.byteOrder);
            }
        }
        
        public System.DateTime DateCreated {
            get {
                return DateConverter.Read(this.chunk.Data, 16, this.byteOrder);
            }
            set {
                DateConverter.Write(this.chunk.Data, 16, value, this.byteOrder);
            }
        }
        
        /// <summary>
        /// Fixed layout after the date at 16: this text spans 20..427, PersistentId 428..435, text
        /// 436..556, the bytes at 557 and 558, text 559..615, DateModified at 616, then Tail from
        /// 620 to the end of Data.
        /// </summary>
        internal string Block20 {
            get {
                return this.ReadText(20, 408);
            }
            set {
                this.WriteText(20, 408, value);
            }
        }
        
        public ulong PersistentId {
            get {
                return EndianReader.ReadUInt64(this.chunk.Data, 428, this.byteOrder);
            }
            private set {
                EndianWriter.Write(this.chunk.Data, 428, value, this.byteOrder);
            }
        }
        
        public string PersistentIdText {
            get {
                ulong id = this.PersistentId;
                return id.ToString(Strings.Get((int)1830));
            }
        }
        
        internal string Block436 {
            get {
                return this.ReadText(436, 121);
            }
            set {
                this.WriteText(436, 121, value);
            }
        }
        
        /// <summary>
        /// Falls back to byte 558 only when byte 557 is zero: bytes 0 and 5 give 5, bytes 3 and 5
        /// give 3, and both zero give 0.
        /// </summary>
        public byte Value557 {
            get {
                byte value = this.chunk.Data[557];
                if ((0 == value)) {
                    value = this.chunk.Data[558];
                }
                return value;
            }
        }
        
        internal string Block559 {
            get {
                return this.ReadText(559, 57);
            }
            set {
                this.WriteText(559, 57, value);
            }
        }
        
        public System.DateTime DateModified {
            get {
                return DateConverter.Read(this.chunk.Data, 616, this.byteOrder);
            }
            set {
                DateConverter.Write(this.chunk.Data, 616, value, this.byteOrder);
            }
        }
        
        /// <summary>
        /// Spans 620 to the end of Data, so the field length, and the exact length a written value
        /// must encode to, follows the chunk size; 700 bytes of data give an 80-byte field.
        /// </summary>
        public string Tail {
            get {
                return this.ReadText(620, this.chunk.Data.Length - 620);
            }
            set {
                this.WriteText(620, this.chunk.Data.Length - 620, value);
            }
        }
        
        /// <summary>
        /// Checks run in order: master wins whatever the count; a zero count with non-empty smart
        /// criteria is Smart; 200 or more is Large; 1 to 199 is Small; anything else, such as zero
        /// without criteria, is Empty. A count of 0 with 12 criteria bytes gives Smart, while 250
        /// gives Large even if criteria exist.
        /// </summary>
        public PlaylistState State {
            get {
                int count = this.ItemCount;
                if (this.IsMaster) {
                    return PlaylistState.Master;
                }
                if (((0 == count) 
                            && (!this.IsMaster 
                            && ((null != this.SmartCriteria) 
                            && (0 < this.SmartCriteria.Length))))) {
                    return PlaylistState.Smart;
                }
                if ((count >= 200)) {
                    return PlaylistState.Large;
                }
                if (((0 < count) 
                            && (count < 200))) {
                    return PlaylistState.Small;
                }
                return PlaylistState.Empty;
            }
        }
        
        public string Title {
            get {
                return this.dataObjects.GetString(Syromex.iTunes.HohmKind.PlaylistTitle);
            }
            set {
                this.dataObjects.Set(Syromex.iTunes.HohmKind.PlaylistTitle, value);
            }
        }
        
        public byte[] SmartCriteria {
            get {
                return this.dataObjects.GetBytes(HohmKind.SmartCriteria);
            }
            // Replacing the criteria also resets SmartInfo to defaultSmartInfo, so a custom
            // SmartInfo has to be assigned after the criteria.
            set {
                this.dataObjects.Set(HohmKind.SmartCriteria, value);
                this.dataObjects.Set(HohmKind.SmartInfo, this.defaultSmartInfo);
            }
        }
        
        public byte[] SmartInfo {
            get {
                return this.dataObjects.GetBytes(HohmKind.SmartInfo);
            }
            set {
                this.dataObjects.Set(HohmKind.SmartInfo, value);
            }
        }
        
        public byte[] SubscriptionData {
            get {
                return this.dataObjects.GetBytes(HohmKind.Subscription);
            }
            set {
                this.dataObjects.Set(HohmKind.Subscription, value);
            }
        }
        
        /// <summary>
        /// Built lazily: the first child of the subscription data object's node is read as raw
        /// bytes and parsed little-endian whatever byteOrder holds. That raw child is then swapped
        /// for a SubscriptionNode at the same offset, so later saves serialise the parsed object.
        /// The result is cached; any exception, e.g. no subscription object or a first child that
        /// is not a RawNode, yields null and the attempt repeats on the next read.
        /// </summary>
        public PodcastSubscription Subscription {
            get {
                if ((null == this.subscription)) {
                    try {
                        DataObject dataObject = this.dataObjects.Get(HohmKind.Subscription);
                        RawNode raw = ((RawNode)(((Chunk)(dataObject.Node)).Children[0]));
                        this.subscription = new PodcastSubscription(raw.Data, ByteOrder.LittleEndian);
                        SubscriptionNode node = new SubscriptionNode(this.subscription, raw.Offset, ByteOrder.LittleEndian);
                        ((Chunk)(dataObject.Node)).Children.RemoveAt(0);
                        bool added = ((Chunk)(dataObject.Node)).Children.Add(node);
                    }
                    catch (System.Exception) {
                        this.subscription = null;
                    }
                }
                return this.subscription;
            }
        }
        
        public PlaylistItemCollection Items {
            get {
                return this.items;
            }
        }
        
        public DbNode Node {
            get {
                return this.chunk;
            }
        }
        
        public DataObjectCollection DataObjects {
            get {
                return this.dataObjects;
            }
        }
        
        /// <summary>
        /// Equality follows GetHashCode, which comes only from PersistentId, so separate wrappers
        /// over records with the same id compare equal; null or a non-playlist gives false.
        /// </summary>
        public override bool Equals(object obj) {
            Playlist other = obj as Playlist;
            if ((null != other)) {
                if ((other.GetHashCode() == this.GetHashCode())) {
                    return true;
                }
                return false;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return this.PersistentId.GetHashCode();
        }
        
        /// <summary>
        /// Creates the element from the parent's owner document and sets its text from
        /// value.ToString(), so a null value throws.
        /// </summary>
        private void AppendElement(XmlElement parent, string name, object value) {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            XmlNode appended = parent.AppendChild(((XmlNode)(element)));
            element.InnerText = value.ToString();
        }
        
        private string ReadText(int offset, int length) {
            return DbUtil.ReadString(this.chunk.Data, offset, length);
        }
        
        /// <summary>
        /// Any encoding other than exactly length bytes throws before Data is touched, so a value
        /// has to match the field width before assignment.
        /// </summary>
        private void WriteText(int offset, int length, string value) {
            byte[] bytes = DbUtil.GetBytes(value);
            if ((bytes.Length != length)) {
                throw new System.InvalidOperationException();
            }
            System.Array.Copy(((System.Array)(bytes)), 0, ((System.Array)(this.chunk.Data)), offset, length);
        }
        
        /// <summary>
        /// Keeps the ArrayList and chunk.Children in step on add and remove; maxId and maxPosition
        /// only grow, so removals never lower the numbers given to later additions.
        /// </summary>
        public class PlaylistItemCollection : System.Collections.ICollection, System.Collections.IEnumerable {
            
            private Chunk chunk;
            
            private System.Collections.ArrayList items;
            
            private int maxId;
            
            private int maxPosition;
            
            private ByteOrder byteOrder;
            
            public bool ContainsTrack(int trackId) {
                return (null != this.FindByTrackId(trackId));
            }
            
            /// <summary>
            /// Gets a track by an identifier.
            /// </summary>
            /// <param name="trackId">Value of the identifier of the item to get.</param>
            /// <returns>A track element.</returns>
            public PlaylistItem FindByTrackId(int trackId) {
                // Linear scan returning the first match, so if a track appears twice only its
                // earliest entry is found; null when absent.
                foreach (object current in this.items) {
                    PlaylistItem item = ((PlaylistItem)(current));
                    if ((item.TrackId == trackId)) {
                        return item;
                    }
                }
                return null;
            }
            
            /// <summary>
            /// Gets a track by its iD number.
            /// </summary>
            /// <param name="id">Value of the iD of the item to get.</param>
            /// <returns>A track element.</returns>
            public PlaylistItem FindById(int id) {
                foreach (object current in this.items) {
                    PlaylistItem item = ((PlaylistItem)(current));
                    if ((item.Id == id)) {
                        return item;
                    }
                }
                return null;
            }
            
            public bool RemoveTrack(int trackId) {
                return this.Remove(this.FindByTrackId(trackId));
            }
            
            /// <summary>
            /// A null item, as RemoveTrack passes when no track matches, returns false with no
            /// change. The ArrayList is updated before chunk.Children, so the count
            /// OnChildrenChanged records already excludes the item.
            /// </summary>
            public bool Remove(PlaylistItem item) {
                if ((null != item)) {
                    this.items.Remove(item);
                    this.chunk.Children.Remove(item.Node);
                    return true;
                }
                return false;
            }
            
            /// <summary>
            /// A negative index or one at or past Count throws before any lookup; index 3 in a
            /// three-item list throws.
            /// </summary>
            public bool RemoveAt(int index) {
                if (((0 > index) 
                            || (index >= this.items.Count))) {
                    throw new System.ArgumentOutOfRangeException();
                }
                PlaylistItem item = ((PlaylistItem)(this.items[index]));
                return this.Remove(item);
            }
            
            public System.Collections.IEnumerator GetEnumerator() {
                return this.items.GetEnumerator();
            }
            
            /// <summary>
            /// Gets a track by its position in the playlist.
            /// </summary>
            /// <param name="index">Value of the index of the item to get.</param>
            /// <returns>A track element.</returns>
            public PlaylistItem this[int index] {
                get {
                    return ((PlaylistItem)(this.items[index]));
                }
            }

            public void CopyTo(Array array, int index) {
                this.items.CopyTo(array, index);
            }

            public int Count {
                get {
                    return this.items.Count;
                }
            }

            public bool IsSynchronized {
                get {
                    return this.items.IsSynchronized;
                }
            }

            public object SyncRoot {
                get {
                    return this.items.SyncRoot;
                }
            }
            /// <summary>
            /// Wraps each direct Chunk child carrying the same tag that PlaylistItem expects and
            /// raises the maximums as it goes; other children stay in the chunk but are not listed.
            /// </summary>
            internal PlaylistItemCollection(Chunk chunk, ByteOrder byteOrder) {
                this.items = new System.Collections.ArrayList();
                this.byteOrder = byteOrder;
                this.chunk = chunk;
                foreach (DbNode node in chunk.Children) {
                    if ((node is Chunk)) {
                        Chunk child = ((Chunk)(node));
                        if ((child.Tag == Strings.Get((int)1697))) {
                            PlaylistItem item = new PlaylistItem(((DbNode)(child)), byteOrder);
                            int index = this.items.Add(item);
                            this.UpdateMaximums(item);
                        }
                    }
                }
                // Subscribed after the scan, so from here on every reported child change, from
                // this collection or elsewhere, rewrites the playlist's count.
                chunk.ChildAdded += new ChildEventHandler(this.OnChildrenChanged);
                chunk.ChildRemoved += new ChildEventHandler(this.OnChildrenChanged);
            }
            
            /// <summary>
            /// Writes the list's count, not the number of chunk children, so non-item children are
            /// never counted.
            /// </summary>
            private void OnChildrenChanged(object sender, ChildEventArgs e) {
                EndianWriter.Write(this.chunk.Data, 4, this.items.Count, this.byteOrder);
            }

            protected void UpdateMaximums(PlaylistItem item) {
                this.maxId = System.Math.Max(item.Id, maxId);
                this.maxPosition = System.Math.Max(item.Position, maxPosition);
            }

            protected void OnRemoved(PlaylistItem item) {
            }
            
            /// <summary>
            /// With Ids 3 and 7 and Positions 1 and 2, the new item gets Id 8 and Position 3; an
            /// empty list starts at 1 and 1.
            /// </summary>
            public PlaylistItem Add(int trackId) {
                PlaylistItem item = new PlaylistItem((this.maxId + 1), DbUtil.NewPersistentId(), trackId, (this.maxPosition + 1), string.Empty, this.byteOrder);
                item.Flags = 0;
                this.AddItem(item);
                return item;
            }

            /// <summary>
            /// Creates a new track.
            /// </summary>
            /// <param name="trackId">Identifier of the track.</param>
            /// <param name="title">Title of the track.</param>
            /// <returns>A track element.</returns>
            public PlaylistItem Add(int trackId, string title) {
                PlaylistItem item = new PlaylistItem((this.maxId + 1), DbUtil.NewPersistentId(), trackId, (this.maxPosition + 1), title, this.byteOrder);
                // Assigned after construction, so it replaces the 16777216 the Title setter writes
                // for a non-empty title; the stored Flags is 257 either way.
                item.Flags = 257;
                this.AddItem(item);
                return item;
            }

            /// <summary>
            /// Adds a track to this playlist.
            /// </summary>
            /// <param name="item">The track element to add.</param>
            private void AddItem(PlaylistItem item) {
                // Updating the ArrayList before the chunk means the count recorded on the chunk's
                // child-added event already includes the new item; maximums are raised last from
                // the item's own values.
                int index = this.items.Add(item);
                bool added = this.chunk.Children.Add(item.Node);
                this.UpdateMaximums(item);
            }
        }
    }
}
