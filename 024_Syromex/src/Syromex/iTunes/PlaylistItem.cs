/*
 * Wraps one 72-byte playlist entry that points at a track. It is built either over an existing
 * node, whose tag is checked on construction, or over a freshly zeroed buffer filled from
 * constructor arguments. Numeric fields are read and written at fixed offsets in the chunk's Data
 * with the stored byte order, and the title lives in a data-object collection over the same chunk.
 */
namespace Syromex.iTunes {
    using System;
    
    public class PlaylistItem {
        
        private Chunk chunk;
        
        private DataObjectCollection dataObjects;
        
        private ByteOrder byteOrder;
        
        public PlaylistItem(DbNode node, ByteOrder byteOrder) {
            this.byteOrder = byteOrder;
            this.chunk = ChunkHelper.Expect(node, Strings.Get((int)1697));
            this.dataObjects = new DataObjectCollection(this.chunk, byteOrder);
        }
        
        /// <summary>
        /// Fields go into a zeroed buffer. Title is assigned last, so a non-empty title leaves
        /// Flags at 16777216 and an empty one leaves it at 0.
        /// </summary>
        public PlaylistItem(int id, ulong persistentId, int trackId, int position, string title, ByteOrder byteOrder) {
            this.byteOrder = byteOrder;
            byte[] data = new byte[72];
            this.chunk = new Chunk(Strings.Get((int)1697), data);
            this.dataObjects = new DataObjectCollection(this.chunk, byteOrder);
            this.Id = id;
            this.PersistentId = persistentId;
            this.TrackId = trackId;
            this.Position = position;
            this.Title = title;
        }
        
        private string ReadText(int offset, int length) {
            return DbUtil.ReadString(this.chunk.Data, offset, length);
        }
        
        /// <summary>
        /// Accepts only an encoding of exactly length bytes; any other size throws before Data is
        /// touched.
        /// </summary>
        private void WriteText(int offset, int length, string value) {
            byte[] bytes = DbUtil.GetBytes(value);
            if ((bytes.Length != length)) {
                throw new System.InvalidOperationException();
            }
            System.Array.Copy(((System.Array)(bytes)), 0, ((System.Array)(this.chunk.Data)), offset, length);
        }
        
        public int Value0 {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 0, this.byteOrder);
            }
            private set {
                EndianWriter.Write(this.chunk.Data, 0, value, this.byteOrder);
            }
        }
        
        public int Id {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 4, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 4, value, this.byteOrder);
            }
        }
        
        public int Value8 {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 8, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 8, value, this.byteOrder);
            }
        }
        
        /// <summary>
        /// This is the value FindByTrackId matches in the playlist's item collection, and several
        /// items can hold the same one.
        /// </summary>
        public int TrackId {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 12, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 12, value, this.byteOrder);
            }
        }
        
        internal int Flags {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 16, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 16, value, this.byteOrder);
            }
        }
        
        /// <summary>
        /// PlaylistItemCollection.Add numbers new entries one past the largest Position it has
        /// seen.
        /// </summary>
        public int Position {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 20, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 20, value, this.byteOrder);
            }
        }
        
        internal int Value24 {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 24, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 24, value, this.byteOrder);
            }
        }
        
        /// <summary>
        /// Layout: ints at 0, 4, 8, 12, 16, 20 and 24, this 28-byte text at 28..55, the 8-byte
        /// PersistentId at 56..63, then ints at 64 and 68, which end the 72-byte record.
        /// </summary>
        internal string Block28 {
            get {
                return this.ReadText(28, 28);
            }
            set {
                this.WriteText(28, 28, value);
            }
        }
        
        public ulong PersistentId {
            get {
                return EndianReader.ReadUInt64(this.chunk.Data, 56, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 56, value, this.byteOrder);
            }
        }
        
        internal int Value64 {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 64, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 64, value, this.byteOrder);
            }
        }
        
        internal int Value68 {
            get {
                return EndianReader.ReadInt32(this.chunk.Data, 68, this.byteOrder);
            }
            set {
                EndianWriter.Write(this.chunk.Data, 68, value, this.byteOrder);
            }
        }
        
        public DbNode Node {
            get {
                return this.chunk;
            }
        }
        
        /// <summary>
        /// A non-empty title replaces Flags wholesale with 16777216, dropping any bits set before.
        /// Null or empty leaves Flags as it is but is still stored in the data objects.
        /// </summary>
        public string Title {
            get {
                return this.dataObjects.GetString(Syromex.iTunes.HohmKind.PlaylistItemTitle);
            }
            set {
                if (!string.IsNullOrEmpty(value)) {
                    this.Flags = 16777216;
                }
                this.dataObjects.Set(Syromex.iTunes.HohmKind.PlaylistItemTitle, value);
            }
        }
        
        public DataObjectCollection DataObjects {
            get {
                return this.dataObjects;
            }
        }
    }
}
