namespace Syromex.iTunes {
    /// <summary>
    /// A node whose bytes are read and written through a PodcastSubscription, so edits to that
    /// subscription are what gets saved. Size follows the subscription's current size.
    /// </summary>
    public class SubscriptionNode : DbNode {
        
        private PodcastSubscription subscription;
        
        private ByteOrder byteOrder;
        
        private long offset;
        
        /// <summary>
        /// offset is the position of the raw data this node replaced.
        /// </summary>
        public SubscriptionNode(PodcastSubscription subscription, long offset, ByteOrder byteOrder) {
            this.byteOrder = byteOrder;
            this.offset = offset;
            this.subscription = subscription;
        }
        
        public bool Read(System.IO.BinaryReader reader, long length) {
            EndianReader endianReader = new EndianReader(reader.BaseStream, this.byteOrder);
            return this.subscription.Read(((System.IO.BinaryReader)(endianReader)), length, this.byteOrder);
        }
        
        public bool Write(System.IO.BinaryWriter writer) {
            EndianWriter endianWriter = new EndianWriter(writer.BaseStream, this.byteOrder);
            return this.subscription.Write(((System.IO.BinaryWriter)(endianWriter)));
        }
        
        public long Offset {
            get {
                return this.offset;
            }
        }
        
        public int Size {
            get {
                return this.subscription.Size;
            }
        }
        
        internal PodcastSubscription Subscription {
            get {
                return this.subscription;
            }
        }
    }
}
