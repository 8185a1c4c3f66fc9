/*
 * Item list over a property chunk whose children are wrapped as DataObjects, with boolean flags
 * kept in bit 0 of the bytes that PropertyFlag values address.
 */
namespace Syromex.iTunes {
    public class PropertyList : ItemList {
        
        internal PropertyList(Chunk chunk, ByteOrder byteOrder) : 
                base(chunk, Strings.Get((int)92), Strings.Get((int)1751), Strings.Get((int)2305), byteOrder, 0) {
        }
        
        protected override ListItem CreateItem(Chunk child) {
            return new DataObject(((DbNode)(child)), this.byteOrder);
        }
        
        public void SetFlag(PropertyFlag flag, bool value) {
            value = ((flag != PropertyFlag.Inverted) ? value : !value);
            // True clears bit 0 and false sets it; other bits are kept.
            if (value) {
                this.chunk.Data[((int)(flag))] = ((byte)((this.chunk.Data[((int)(flag))] & 254)));
            }
            else {
                this.chunk.Data[((int)(flag))] = ((byte)((this.chunk.Data[((int)(flag))] | 1)));
            }
        }
        
        /// <summary>
        /// Bit 0 clear reads as true and Inverted flips it: byte 0x02 gives true, 0x03 false.
        /// </summary>
        public bool GetFlag(PropertyFlag flag) {
            byte current = this.chunk.Data[((int)(flag))];
            bool isSet = (0 == (current & 1));
            return ((flag != PropertyFlag.Inverted) ? isSet : !isSet);
        }
    }
}
