/*
 * Builds a CalllogRecord from parsed call fields. The call-log readers create one per block and
 * expose its Record through their Data property.
 */
using ZALRELIN.Device.BlackBerry.Serialization;
using System;

namespace A
{
    internal class InnerCallLog : CalllogRecord
    {
        private ZALRELIN.Device.BlackBerry.Serialization.CalllogRecord record;
        public InnerCallLog( CallKind callType, string number, int duration, DateTime time, string contactName )
        {
            this.record = new ZALRELIN.Device.BlackBerry.Serialization.CalllogRecord();
            this.record.Time = time;
            // Removes NULs from both ends, such as padding left by fixed-width buffers; number
            // must not be null here.
            this.record.Number = number.Trim( '\0' );
            this.record.ContactName = contactName;
            this.record.Duration = duration;
            this.record.CallType = callType;
        }

        public ZALRELIN.Device.BlackBerry.Serialization.CalllogRecord Record
        {
            get
            {
                return this.record;
            }
        }
    }
}
