/*
 * Decodes one call-log block. After the shared header, it walks size/id/value fields and collects
 * call type, duration, time, number and name into locals. At the end it wraps them in an
 * InnerCallLog that Data exposes. Any exception is logged through Trace, and the offset reached so
 * far is returned so the caller can continue from there.
 */
using System;
using System.Text;
using ZALRELIN.Device.BlackBerry.Serialization;
using System.Diagnostics;

namespace A
{
    /// <summary>
    /// Call-log decoder for the other layout; same entry framing as LoadCallLogBlock but different field ids.
    /// </summary>
    internal class LoadCallHistoryBlock<T0> : BaseLoadBlock<T0> where T0 : class
    {
        #region Private Variable
        private InnerCallLog record;
        #endregion

        #region Constructors
        public LoadCallHistoryBlock( string tag ) : base( tag )
        {
            
        }
        #endregion

        #region Class Methods
        public override int ParseBlock( byte[] data, int offset )
        {
            try
            {
                offset = base.ParseBlock( data, offset );
                short size = 0;
                // read counts bytes since the length field; 7 covers the kind, version and id
                // bytes the base already consumed.
                int read = 7;
                string number = string.Empty;
                string name = string.Empty;
                int duration = 0;
                CallKind callType = CallKind.Unknown;
                DateTime time = new DateTime( 1970, 1, 1, 0, 0, 0 );
                // read only grows, so the loop ends through a break: when Length is reached, when
                // a size is not positive, or when a value would run past the buffer.
                while ( read > 0 )
                {
                    // Each field is a two-byte size, a one-byte id, then size bytes of value.
                    size = BitConverter.ToInt16( data, offset );
                    offset += 2;
                    byte field = data[ offset ];
                    offset++;
                    if ( offset + size <= data.Length )
                    {
                        if ( size > 0 )
                        {
                            switch ( field )
                            {
                                case 4:
                                    // 0, 1 and 2 map to Incoming, Outgoing and Missed; any other
                                    // byte leaves the type Unknown.
                                    switch ( data[ offset ] )
                                    {
                                        case 0:
                                            callType = CallKind.Incoming;
                                            break;
                                        case 1:
                                            callType = CallKind.Outgoing;
                                            break;
                                        case 2:
                                            callType = CallKind.Missed;
                                            break;
                                    }
                                    break;
                                case 2:
                                    duration = BitConverter.ToInt32( data, offset );
                                    break;
                                case 3:
                                    // Milliseconds after the Unix epoch. ToLocalTime treats the
                                    // unspecified-kind epoch value as UTC.
                                    long stamp = BitConverter.ToInt64( data, offset );
                                    // No MaxTime check here, unlike LoadCallLogBlock; a very large stamp throws
                                    // and is caught below.
                                    time = time.AddMilliseconds( stamp ).ToLocalTime();
                                    break;
                                case 5:
                                    number = Encoding.UTF8.GetString( data, offset, size );
                                    break;
                                case 10:
                                    // Each byte becomes one char, so this reads single-byte text
                                    // and appends it to name.
                                    for ( int i = 0; i < size; i++ )
                                        name += (char) data[ offset + i ];
                                    break;
                                case 138:
                                    name = Encoding.UTF8.GetString( data, offset, size );
                                    break;
                            }
                            offset += size;
                            // For example, with Length 20, a 4-byte field moves read from 7 to 14
                            // and a 3-byte field moves it to 20, which stops the loop.
                            read = read + 3 + size;
                            if ( read >= this.Length )
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // Locals that were never set keep their defaults: empty strings, 0, Unknown and
                // the epoch time.
                this.record = new InnerCallLog( callType, number, duration, time, name.Trim( '\0' ) );
                return offset;
            }
            catch ( Exception ex )
            {
                Trace.WriteLine( XMC.I( 285 ) + ex.Message );
                return offset;
            }
        }
        #endregion

        internal override T0 Data
        {
            get
            {
                return this.record.Record as T0;
            }
        }
    }
}
