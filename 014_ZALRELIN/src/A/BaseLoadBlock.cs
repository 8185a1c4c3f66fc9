/*
 * Decodes the fixed header that opens each record block in a byte buffer and is the base for the
 * typed block readers. ParseBlock reads marker, length, kind, version and id in that order and
 * returns the offset just past them. Subclasses call it first, then walk their own fields from
 * that offset and check their progress against Length. Data lets each subclass return its decoded
 * object as T0; the base returns default(T0).
 */
using System;

namespace A
{
    internal class BaseLoadBlock< T0 >
    {
        private short marker;
        private int length;
        private byte kind;
        private short version;
        private int id;
        private string tag;

        public BaseLoadBlock( string tag )
        {
            this.tag = tag;
        }

        protected virtual short Marker
        {
            get { return this.marker; }
        }

        protected virtual int Length
        {
            get { return this.length; }
        }

        protected virtual byte Kind
        {
            get { return this.kind; }
        }

        protected virtual short Version
        {
            get { return this.version; }
        }

        protected virtual int Id
        {
            get { return this.id; }
        }

        public string Tag
        {
            get { return this.tag; }
        }

        public long MaxTime
        {
            get
            {
                // Milliseconds from the Unix epoch to the far-future date below, about 2.534e14.
                // Readers treat stamps at or above this value as unusable. The value is recomputed
                // on every access.
                return (long) ( new DateTime( 9999, 12, 12 ) 
                    - new DateTime( 1970, 1, 1, 0, 0, 0 ) ).TotalMilliseconds;
            }
        }

        public virtual int ParseBlock( byte[] data, int offset )
        {
            // Values are read in BitConverter's platform byte order. A negative marker means six
            // extra bytes follow it, and they are skipped. The header is therefore 13 bytes from
            // offset, or 19 with a negative marker; for example, offset 0 returns 13 or 19.
            this.marker = BitConverter.ToInt16( data, offset );
            offset += 2;
            if ( this.marker < 0 )
            {
                offset += 6;
            }
            this.length = BitConverter.ToInt32( data, offset );
            offset += 4;
            this.kind = data[ offset ];
            offset++;
            this.version = BitConverter.ToInt16( data, offset );
            offset += 2;
            this.id = BitConverter.ToInt32( data, offset );
            offset += 4;
            return offset;
        }

        internal virtual T0 Data
        {
            get { return default(T0); }
        }
    }
}
