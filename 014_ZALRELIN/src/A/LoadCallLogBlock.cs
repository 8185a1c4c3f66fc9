/*
 * Decodes one call-log block whose fields use ids 2, 3, 4, 12, 31 and 159, collecting type,
 * duration, time, number and name, then builds an InnerCallLog for Data. The field framing and
 * stop rules are the same as in LoadCallHistoryBlock. Failures are logged through Trace, and the
 * current offset is returned.
 */
using ZALRELIN.Device.BlackBerry.Serialization;
using System;
using System.Text;
using System.Diagnostics;

namespace A
{
    internal class LoadCallLogBlock< T0 > : BaseLoadBlock< T0 > where T0 : class
    {
        #region Private Variable
        private InnerCallLog record;
        #endregion

        #region Constructors
        public LoadCallLogBlock( string tag ) : base( tag )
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
                // 7 accounts for the kind, version and id bytes that the base header already read
                // after the length field.
                int read = 7;
                string number = string.Empty;
                string name = string.Empty;
                int duration = 0;
                CallKind callType = CallKind.Unknown;
                DateTime time = new DateTime( 1970, 1, 1, 0, 0, 0 );
                while ( read > 0 )
                {
                    size = BitConverter.ToInt16( data, offset );
                    offset += 2;
                    byte field = data[ offset ];
                    offset++;
                    // A value that would run past the buffer ends the walk, and the fields
                    // gathered so far are kept.
                    if ( offset + size <= data.Length )
                    {
                        if ( size > 0 )
                        {
                            switch ( field )
                            {
                                case 2:
                                    // The call type is decoded only when Tag equals the XMC.I(205)
                                    // string; for any other tag it stays Unknown.
                                    if ( this.Tag == XMC.I( 205 ) )
                                    {
                                        // 0 gives Incoming, 1 and 2 give Outgoing, and 3 gives
                                        // Missed; other bytes leave the type Unknown.
                                        switch ( data[ offset ] )
                                        {
                                            case 0:
                                                callType = CallKind.Incoming;
                                                break;
                                            case 1:
                                                callType = CallKind.Outgoing;
                                                break;
                                            case 2:
                                                callType = CallKind.Outgoing;
                                                break;
                                            case 3:
                                                callType = CallKind.Missed;
                                                break;
                                        }
                                    }
                                    break;
                                case 3:
                                    duration = BitConverter.ToInt32( data, offset );
                                    break;
                                case 4:
                                    long stamp = BitConverter.ToInt64( data, offset );
                                    // Stamps at or above MaxTime leave time at the epoch, not
                                    // converted to local time.
                                    if ( this.MaxTime > stamp )
                                        time = time.AddMilliseconds( stamp ).ToLocalTime();
                                    break;
                                case 12:
                                    number = Encoding.UTF8.GetString( data, offset, size );
                                    break;
                                case 31:
                                // Either id carries the contact name as UTF-8; a later field
                                // overwrites an earlier one.
                                case 159:
                                    name = Encoding.UTF8.GetString( data, offset, size );
                                    break;
                            }
                            offset += size;
                            // Each field costs 3 header bytes plus its value; once read reaches
                            // Length, the block is done.
                            read = read + 3 + size;
                            if ( read >= this.Length )
                                break;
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
                this.record = new InnerCallLog( callType, number, duration, time, name.Trim( '\0' ) );
                return offset;
            }
            catch ( Exception ex )
            {
                Trace.WriteLine( XMC.I( 236 ) + ex.Message );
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
