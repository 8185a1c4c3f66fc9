/*
 * Marks a span of the stream as opaque. Parse stores the current position and a length clamped to
 * the bytes that remain, without reading anything, and Write declines by returning false.
 */
using System.IO;

namespace Syromex.iTunes
{
    public class RootUnknownNode : INode
    {
        #region Fields
        private long offset;
        private long length;
        #endregion

        public RootUnknownNode()
        { }

        #region INode Members
        public bool Parse(BinaryReader reader, long length)
        {
            this.offset = reader.BaseStream.Position;

            long len = reader.BaseStream.Length - this.offset;
            this.length = length;
            // Example: a stream of length 100, position 40 and requested length 80 gives len 60,
            // so the stored length becomes 60.
            if (length > len)
            {
                this.length = len;
            }
            return true;
        }

        public bool Write(BinaryWriter writer)
        {
            return false;
        }

        public long Offset
        {
            get { return offset; }
        }

        public int Size
        {
            get { return (int)length; }
        }

        public event WriteEventHandler WriteEvent;
        #endregion      
    }
}
