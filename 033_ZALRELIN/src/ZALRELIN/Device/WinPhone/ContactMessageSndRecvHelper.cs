/*
 * Parses device responses into contact and SMS records for the Windows Phone 8 link. Both helpers
 * extend BaseSndRecvHelper<T> and expose their parsed object through InnerRecord, cast to T. The
 * message helper's ReceiveResultData first lets the base consume the command header. It then reads
 * a timestamp and status bytes at fixed positions and walks length-prefixed properties, filling
 * one MsgAndGroup. ContactGroup and MsgAndGroup create their inner records lazily with defaults,
 * so Contact, Groups and Item never return null.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using DRAVERIA.Utilities;
using QUARELOR.Interaction;
using ZALRELIN.Business;
using ZALRELIN.Device.WinPhone;
using ZALRELIN.Device.WinPhone.Command;
using ZALRELIN.Device.WinPhone.Responsibility;
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Device.WinPhone.Facility;
using ZALRELIN.Device.WinPhone.CompositeResults;
using FENMETIX.BaseConnection;
using FENMETIX.BaseConnection.WPConnection;

using Newtonsoft.Json;
namespace ZALRELIN.Device.WinPhone
{
    #region Wp8ContactsSndRecvHelper

    /// <summary>
    /// Holds one ContactGroup as its result, plus working lists and per-field record slots for
    /// contact properties.
    /// </summary>
    internal class Wp8ContactsSndRecvHelper<T> : BaseSndRecvHelper<T>
        where T : class
    {
        /// <summary>
        /// Property collections grouped by record kind; phone and email share the
        /// NormalPropertyRecord type but are kept in separate lists.
        /// </summary>
        private List<ContactRecord.AddressPropertyRecord> _addressPropertyRecords;
        private List<ContactRecord.NormalPropertyRecord> _normalPropertyRecords;
        private List<ContactRecord.OrganizationPropertyRecord> _organizationPropertyRecords;
        private List<ContactRecord.NormalPropertyRecord> _phonePropertyRecords;
        private List<ContactRecord.NormalPropertyRecord> _emailPropertyRecords;
        private List<ContactRecord.DatePropertyRecord> _datePropertyRecords;
        private List<ContactRecord.StringPropertyRecord> _stringPropertyRecords;

        /// <summary>
        /// Slots for individual contact fields; the constructor allocates each one, so none starts
        /// null.
        /// </summary>
        private ContactRecord.AddressPropertyRecord _homeAddress;
        private ContactRecord.AddressPropertyRecord _workAddress;
        private ContactRecord.NormalPropertyRecord _homePhone1;
        private ContactRecord.OrganizationPropertyRecord _organization;
        private ContactRecord.NormalPropertyRecord _homeTelephone2;
        private ContactRecord.NormalPropertyRecord _mobileTelephone1;
        private ContactRecord.NormalPropertyRecord _companyTelephone;
        private ContactRecord.NormalPropertyRecord _email1;
        private ContactRecord.NormalPropertyRecord _email2;
        private ContactRecord.NormalPropertyRecord _his_Anniversary;
        private ContactRecord.NormalPropertyRecord _spouse;
        private ContactRecord.NormalPropertyRecord work_AssistantsName;
        private ContactRecord.NormalPropertyRecord _manager;
        private ContactRecord.NormalPropertyRecord _mms;
        private ContactRecord.DatePropertyRecord _calendarBirthday;
        private ContactRecord.DatePropertyRecord _fileAs;

        private ContactGroup _record;

        /// <summary>
        /// Allocates every list and field record up front; commandPart is passed unchanged to the
        /// base helper.
        /// </summary>
        public Wp8ContactsSndRecvHelper( string commandPart )
            : base( commandPart )
        {
            _addressPropertyRecords = new List<ContactRecord.AddressPropertyRecord>( );
            _normalPropertyRecords = new List<ContactRecord.NormalPropertyRecord>( );
            _organizationPropertyRecords = new List<ContactRecord.OrganizationPropertyRecord>( );
            _phonePropertyRecords = new List<ContactRecord.NormalPropertyRecord>( );
            _emailPropertyRecords = new List<ContactRecord.NormalPropertyRecord>( );
            _datePropertyRecords = new List<ContactRecord.DatePropertyRecord>( );
            _stringPropertyRecords = new List<ContactRecord.StringPropertyRecord>( );

            _homeAddress = new ContactRecord.AddressPropertyRecord( );
            _workAddress = new ContactRecord.AddressPropertyRecord( );

            _homePhone1 = new ContactRecord.NormalPropertyRecord( );
            _organization = new ContactRecord.OrganizationPropertyRecord( );

            _homeTelephone2 = new ContactRecord.NormalPropertyRecord( );
            _mobileTelephone1 = new ContactRecord.NormalPropertyRecord( );

            _companyTelephone = new ContactRecord.NormalPropertyRecord( );
            _email1 = new ContactRecord.NormalPropertyRecord( );
            _email2 = new ContactRecord.NormalPropertyRecord( );

            _his_Anniversary = new ContactRecord.NormalPropertyRecord( );
            _spouse = new ContactRecord.NormalPropertyRecord( );
            work_AssistantsName = new ContactRecord.NormalPropertyRecord( );
            _manager = new ContactRecord.NormalPropertyRecord( );
            _mms = new ContactRecord.NormalPropertyRecord( );

            _calendarBirthday = new ContactRecord.DatePropertyRecord( );
            _fileAs = new ContactRecord.DatePropertyRecord( );
        }

        /// <summary>
        /// The cast through object lets the generic as-conversion compile; when T is not
        /// ContactGroup the result is null rather than an exception.
        /// </summary>
        internal override T InnerRecord
        {
            get { return ( object ) _record as T; }
        }
    }

    #endregion

    #region ContactGroup

    /// <summary>
    /// Bundles a ContactRecord with a list of ContactGroupRecord entries; both are created on first
    /// access.
    /// </summary>
    internal class ContactGroup
    {
        private ContactRecord _contact;
        private List<ContactGroupRecord> _groups;

        public ContactRecord Contact
        {
            get
            {
                // First access builds the contact with empty IMAddresses, Sips, Notes and
                // NickNames arrays, so code that iterates them needs no null checks; other members
                // keep whatever ContactRecord's constructor sets.
                if ( _contact == null )
                {
                    _contact = new ContactRecord( );
                    _contact.IMAddresses = new ContactRecord.IMAddressPropertyRecord[ 0 ];
                    _contact.Sips = new ContactRecord.NormalPropertyRecord[ 0 ];
                    _contact.Notes = new ContactRecord.StringPropertyRecord[ 0 ];
                    _contact.NickNames = new ContactRecord.StringPropertyRecord[ 0 ];
                }

                return _contact;
            }
        }

        public List<ContactGroupRecord> Groups
        {
            get
            {
                if ( _groups == null )
                {
                    _groups = new List<ContactGroupRecord>( );
                }

                return _groups;
            }
        }
    }

    #endregion

    #region Wp8MessageSndRecvHelper

    /// <summary>
    /// Decodes one message response into a MsgAndGroup, which is created once per helper and filled
    /// in place.
    /// </summary>
    internal class Wp8MessageSndRecvHelper<T> : BaseSndRecvHelper<T>
        where T : class
    {
        private MsgAndGroup _msgAndGroup;

        public Wp8MessageSndRecvHelper( string commandPart )
            : base( commandPart )
        {
            _msgAndGroup = new MsgAndGroup( );
        }

        /// <summary>
        /// Returns the index just past the bytes read; on an exception it returns the index reached
        /// so far, and the error goes only to Trace.
        /// </summary>
        public override int ReceiveResultData( byte[] response, int index )
        {
            try
            {
                index = base.ReceiveResultData( response, index );

                // Nothing is parsed when the base reports no payload or fewer than 16 bytes remain
                // after the header; the index is returned as the base left it.
                if ( CommandLength <= 0 || index + 16 > response.Length )
                {
                    return index;
                }

                // offset starts at 7 and grows by each property's size, and parsing stops once it
                // reaches CommandLength; start keeps the payload's beginning for the
                // fixed-position reads below, because index moves.
                int offset = 7;
                int start = index;
                // The Int64 at start+16 is milliseconds since 1970-01-01; zero, negative or
                // above-MaxTimeStamp values leave the time at that epoch. The DateTime has
                // Unspecified kind, so ToLocalTime treats it as UTC: 3600000 becomes 01:00 UTC on
                // 1970-01-01, shown in local time.
                long time = BitConverter.ToInt64( response, start + 16 );
                DateTime receiveTime = new DateTime( 1970, 01, 01, 00, 00, 00 );
                if ( MaxTimeStamp >= time && time > 0 )
                {
                    receiveTime = receiveTime.AddMilliseconds( time );
                }
                _msgAndGroup.Item.Time = receiveTime.ToLocalTime( );

                short length = 0;

                // The byte at start+4 picks the send state; 96, 112 and 120 defer to the byte at
                // start+11, where 1 gives Sent, 127 gives Failed and any other value leaves
                // SendState as it was.
                switch ( response[ start + 4 ] )
                {
                    case 0:
                    case 16:
                    case 24:
                    case 32:
                    case 48:
                    case 56:
                    case 224:
                    case 248:
                        _msgAndGroup.Item.SendState = MessageSendState.Sent;
                        break;
                    case 96:
                    case 112:
                    case 120:
                        if ( response[ start + 11 ] == 1 )
                        {
                            _msgAndGroup.Item.SendState = MessageSendState.Sent;
                        }
                        else if ( response[ start + 11 ] == 127 )
                        {
                            _msgAndGroup.Item.SendState = MessageSendState.Failed;
                        }
                        break;
                    default:
                        _msgAndGroup.Item.SendState = MessageSendState.Sent;
                        break;
                }

                // When the byte at start+3 is 1, the message is marked Received whatever the byte
                // at start+4 holds, overriding the state chosen above.
                if ( response[ start + 3 ] == 1 )
                {
                    switch ( response[ start + 4 ] )
                    {
                        case 0:
                        case 1:
                        case 16:
                        case 17:
                        case 24:
                        case 25:
                        case 33:
                        case 57:
                            _msgAndGroup.Item.SendState = MessageSendState.Received;
                            break;
                        default:
                            _msgAndGroup.Item.SendState = MessageSendState.Received;
                            break;
                    }
                }

                // Each property is a 16-bit length, a one-byte type, then length bytes of payload.
                // Example: with CommandLength 20, a 5-byte property moves offset from 7 to 15, an
                // empty one to 18, and a second empty one to 21, ending the loop.
                while ( offset > 0 )
                {
                    length = BitConverter.ToInt16( response, index );
                    index += 2;
                    byte propertyType = response[ index ];
                    index += sizeof( byte );

                    // A length that would run past the buffer stops parsing, with index left just
                    // after that property's header.
                    if ( index + length > response.Length )
                    {
                        break;
                    }

                    if ( length > 0 )
                    {
                        // "number" property
                        if ( propertyType == 2 )
                        {
                            // The number is read as UTF-8 with NUL padding trimmed; if a NUL
                            // remains inside, only the text after the last one is kept, so bytes
                            // spelling 12, NUL, 456 give 456. Each number gets a trailing comma so
                            // several number properties join into a list, and the final comma is
                            // removed after the loop.
                            byte[] numberBytes = new byte[ length ];
                            Array.Copy( response, index, numberBytes, 0, length );
                            string number = Encoding.UTF8.GetString( numberBytes ).Trim( '\0' );
                            int lastZero = number.LastIndexOf( '\0' );
                            if ( lastZero > 0 && lastZero + 1 < number.Length )
                            {
                                number = number.Substring( lastZero + 1 );
                            }

                            _msgAndGroup.Item.Number += number.Trim( ) + ",";
                        }

                        // "session" property
                        if ( propertyType == 17 )
                        {
                            // The session id is the Int64 at the start of the payload and is
                            // stored on the MsgAndGroup rather than on the item.
                            _msgAndGroup.SessionId = BitConverter.ToInt64( response, index );
                        }

                        // A value of 2 in the byte at start+32 selects two-byte big-endian content
                        // instead of UTF-8.
                        bool isUnicode = response[ start + 32 ] == 2;

                        // "content" property
                        if ( propertyType == 4 )
                        {
                            byte[] contentBytes = new byte[ length ];
                            Array.Copy( response, index, contentBytes, 0, length );
                            if ( isUnicode )
                            {
                                // Each pass consumes two bytes, high byte first: 0x00 0x41 gives
                                // 'A' and 0x4E 0x2D gives U+4E2D. This path appends to Content,
                                // while the UTF-8 path replaces it.
                                for ( int i = 0; i < length; i++ )
                                {
                                    long value = contentBytes[ i++ ] * 256 + contentBytes[ i ];
                                    _msgAndGroup.Item.Content += ( char ) value;
                                }
                            }
                            else
                            {
                                _msgAndGroup.Item.Content = Encoding.UTF8.GetString( contentBytes );
                            }
                        }

                        // index skips the payload whether or not its type was recognised, so
                        // unknown property types are passed over.
                        index += length;
                        offset += 3 + length;
                        if ( offset >= CommandLength )
                        {
                            break;
                        }
                    }
                    else
                    {
                        // An empty property still costs its 3 header bytes.
                        offset += 3;
                        if ( offset >= CommandLength )
                        {
                            break;
                        }
                    }
                }

                // Removes the separator left after the last number.
                _msgAndGroup.Item.Number = _msgAndGroup.Item.Number.TrimEnd( ',' );
            }
            catch ( Exception ex )
            {
                Trace.WriteLine( string.Concat( "Receive Result Data Exception! - ", ex.Message ) );
            }

            return index;
        }

        /// <summary>
        /// Yields the shared MsgAndGroup, or null when T is another type.
        /// </summary>
        internal override T InnerRecord
        {
            get { return ( object ) _msgAndGroup as T; }
        }
    }

    #endregion

    #region MsgAndGroup

    /// <summary>
    /// Groups one message item with the session id found in the same response.
    /// </summary>
    internal class MsgAndGroup
    {
        private MsgItemRecord _item;

        public MsgItemRecord Item
        {
            get
            {
                // A new item defaults to an inbox message already marked read; ReceiveResultData
                // then fills in time, state, number and content from the response.
                if ( _item == null )
                {
                    _item = new MsgItemRecord( );
                    _item.SmsType = SmsType.Inbox;
                    _item.Read = true;
                }

                return _item;
            }
        }

        public long SessionId { get; set; }
    }

    #endregion
}
