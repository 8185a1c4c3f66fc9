/*
 * Wraps an MsgItemRecord, created on first access with SmsType GEI.Sms and Read true, together
 * with a session id that SMSLoadBlock fills from field 0x11.
 */
using ZALRELIN.Device.BlackBerry.Serialization;
using System.Diagnostics;

namespace A
{
    internal class InnerSMSRecord
    {
        #region Private Variable
        private MsgItemRecord message;
        /// <summary>
        /// Hidden in the debugger, so only the SessionId property shows.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private long sessionId;
        #endregion

        public InnerSMSRecord( )
        {

        }
        #region Properties
        public MsgItemRecord Record
        {
            get
            {
                if ( this.message == null )
                {
                    this.message = new MsgItemRecord();
                    this.message.SmsType = GEI.Sms;
                    this.message.Read = true;
                }
                return this.message;
            }
        }

        public long SessionId
        {
            get { return this.sessionId; }
            set { this.sessionId = value; }
        }
        #endregion
    }
}
