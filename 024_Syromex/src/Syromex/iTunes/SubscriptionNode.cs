/*
 * Adapts a Subscription to the node interface so a node tree can parse and save it. Reads and
 * writes go through endian-aware wrappers over the underlying stream with the byte order given at
 * construction, and Size is taken live from the subscription.
 */
namespace Syromex.iTunes {
    /// <summary>
    /// A node whose bytes are read and written through a Subscription, so edits to that
    /// subscription are what gets saved. Size follows the subscription's current size.
    /// </summary>
    public class SubscriptionNode : INode {
        
        private Subscription subscription;
        
        private Endian byteOrder;
        
        /// <summary>
        /// Only reported through Offset; Parse and Write do not use it.
        /// </summary>
        private long offset;
        
        public SubscriptionNode(Subscription subscription, long offset, Endian byteOrder) {
            this.byteOrder = byteOrder;
            this.offset = offset;
            this.subscription = subscription;
        }
        
        public bool Parse(System.IO.BinaryReader reader, long length) {
            // Wraps reader.BaseStream rather than the reader itself, so parsing continues from the
            // stream's current position using the stored byte order, not the caller's.
            EndianAwareBinaryReader endianReader = new EndianAwareBinaryReader(reader.BaseStream, this.byteOrder);
            return this.subscription.Parse(((System.IO.BinaryReader)(endianReader)), length, this.byteOrder);
        }
        
        public bool Write(System.IO.BinaryWriter writer) {
            EndianAwareBinaryWriter endianWriter = new EndianAwareBinaryWriter(writer.BaseStream, this.byteOrder);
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
        
        internal Subscription Subscription {
            get {
                return this.subscription;
            }
        }
    }
}
