/*
 * Decodes one SMS block into an InnerSMSRecord. After the base header, it reads a few values at
 * fixed positions from the block start: timestamp, state, direction and the text-encoding flag. It
 * then walks size/id/value fields from that same start for the number, session id and content.
 * Numbers from several field 2 entries are joined into one string. Errors are logged through
 * Trace, the offset reached is returned, and Data returns the InnerSMSRecord cast to T0.
 */
using System;
using System.Text;
using ZALRELIN.Device.BlackBerry.Serialization;
using System.Diagnostics;

namespace A
{
    internal class SMSLoadBlock<T0> : BaseLoadBlock<T0> where T0 : class
    {
        #region Private Variable
        private InnerSMSRecord message;
        #endregion

        #region Constructors
        public SMSLoadBlock( string tag ) : base( tag )
        {
            // The record is created once per block object, so parsing twice on one instance adds
            // to the same message.
            this.message = new InnerSMSRecord();
        }
        #endregion

        #region Class Methods
        public override int ParseBlock( byte[] data, int offset )
        {
            try
            {
                offset = base.ParseBlock( data, offset );
                // Skips all decoding when Length is zero or negative or fewer than 16 bytes
                // remain; the offset past the header is then returned.
                if ( this.Length > 0 &&  offset + 16 <= data.Length )
                {
                    int read = 7;
                    // start anchors the fixed positions read below. The field walk also begins
                    // here, so those bytes are parsed as fields too.
                    int start = offset;
                    long stamp = BitConverter.ToInt64( data, start + 16 );
                    DateTime time = new DateTime( 1970, 1, 1, 0, 0, 0 );
                    // Only stamps from 1 to MaxTime are used; otherwise the time is the epoch.
                    // ToLocalTime treats the unspecified-kind value as UTC.
                    if ( this.MaxTime >= stamp && stamp > 0 )
                    {
                        time = time.AddMilliseconds( stamp ) ;
                    }
                    this.message.Record.Time = time.ToLocalTime();
                    short size = 0;
                    // Status byte: the listed values and any unlisted value give Received. For
                    // 0x60, 0x70 and 0x78 the byte at start + 11 decides: 1 gives Received, 0x7f
                    // gives Failed, and any other value leaves SendState as it was.
                    switch ( data[ start + 4 ] )
                    {
                        case 0x00:
                        case 0x10:
                        case 0x18:
                        case 0x20:
                        case 0x30:
                        case 0x38:
                        case 0xE0:
                        case 0xF8:
                            this.message.Record.SendState = KEI.Received;
                            break;
                        case 0x60:
                        case 0x70:
                        case 0x78:
                            if ( data[ start + 11 ] == 1 )
                                this.message.Record.SendState = KEI.Received;
                            else if ( data[ start + 11 ] == 0x7f )
                                this.message.Record.SendState = KEI.Failed;
                            break;
                        default:
                            this.message.Record.SendState = KEI.Received;
                            break;
                    }
                    // When the byte at start + 3 is 1, SendState becomes Sent for every status
                    // byte, overriding the choice above.
                    if ( data[ start + 3 ] == 1 )
                    {
                        switch ( data[ start + 4 ] )
                        {
                            case 0x00:
                            case 0x01:
                            case 0x10:
                            case 0x11:
                            case 0x18:
                            case 0x19:
                            case 0x21:
                            case 0x39:
                                this.message.Record.SendState = KEI.Sent;
                                break;
                            default:
                                this.message.Record.SendState = KEI.Sent;
                                break;
                        }
                    }
                    while ( read > 0 )
                    {
                        size = BitConverter.ToInt16( data, offset );
                        offset += 2;
                        byte field = data[ offset ];
                        offset++;
                        // A zero or negative size does not move offset past the value, but it
                        // still adds 3 to read, so the walk moves on by the 3 header bytes.
                        if ( offset + size <= data.Length )
                        {
                            if ( size > 0 )
                            {
                                if ( field == 2 )
                                {
                                    byte[] buffer = new byte[ size ];
                                    Array.Copy( data, offset, buffer, 0, size );
                                    // NULs at both ends are trimmed. Then only the text after the
                                    // last inner NUL is kept, when that NUL is not the first
                                    // character and text follows it; for example, ab, NUL, cd
                                    // yields cd.
                                    string number = Encoding.UTF8.GetString( buffer ).Trim( '\0' );
                                    int zeroIndex = number.LastIndexOf( '\0' );
                                    if ( zeroIndex > 0 && zeroIndex + 1 < number.Length )
                                        number = number.Substring( zeroIndex + 1 );
                                    // Each number is appended followed by the XMC.I(337) text, so
                                    // several field 2 entries accumulate in Number.
                                    this.message.Record.Number = this.message.Record.Number + number.Trim() + XMC.I( 337 );
                                }
                                if ( field == 0x11 )
                                {
                                    this.message.SessionId = BitConverter.ToInt64( data, offset );
                                }

                                // A byte at start + 32 equal to 2 selects two-byte content; any
                                // other value is read as UTF-8.
                                bool isUnicode = data[ start + 32 ] == 2;
                                if ( field == 4 )
                                {
                                    byte[] content = new byte[ size ];
                                    Array.Copy( data, offset, content, 0, size );
                                    if ( isUnicode )
                                    {
                                        for ( int i = 0; i < size; i++ )
                                        {
                                            // Pairs are big-endian code units, so bytes 0x00 0x41
                                            // give 'A'. The inner i++ consumes the second byte of
                                            // each pair.
                                            long code = content[ i++ ] * 0x100 + content[ i ];
                                            this.message.Record.Content += (char) code;
                                        }
                                    }
                                    else
                                    {
                                        // UTF-8 content replaces Content, whereas the two-byte
                                        // path appends to it.
                                        this.message.Record.Content = Encoding.UTF8.GetString( content );
                                    }
                                }

                                offset += size;
                                read = read + 3 + size;
                                if ( read >= this.Length )
                                {
                                    break;
                                }
                            }
                            else
                            {
                                read += 3;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Strips commas from the end of the joined number string.
                    this.message.Record.Number = this.message.Record.Number.TrimEnd( ',' );
                }
                return offset;
            }
            catch ( Exception ex )
            {
                Trace.WriteLine( XMC.I( 524 ) + ex.Message );
                return offset;
            }
        }
        #endregion

        internal override T0 Data
        {
            get
            {
                return this.message as T0;
            }
        }
    }
}
