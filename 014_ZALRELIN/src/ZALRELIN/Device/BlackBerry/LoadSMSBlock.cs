/*
 * Parses one SMS record from a BlackBerry backup buffer into an InnerSMSRecord. After
 * base.ParseBlock reads the header, fixed offsets from the record start supply the timestamp
 * (+16), a status byte (+4), a received flag (+3) and a text-encoding flag (+32). A walk over
 * items with a length and an index then collects numbers (0x02), the session id (0x11) and the
 * message text (0x04). The record is created in the constructor, so Data returns it even when
 * parsing stops early.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using ZALRELIN.Device;
    using ZALRELIN.Device.BlackBerry.Serialization;

    class SMSLoadBlock<T> : BaseLoadBlock<T> where T : class
    {
        private InnerSMSRecord record;

        public SMSLoadBlock(string dbName)
            : base(dbName)
        {
            record = new InnerSMSRecord();
        }

        public override int ParseBlock(byte[] datas, int start)
        {
            try
            {
                start = base.ParseBlock(datas, start);
                // Stops with default values when the record length is not positive or fewer than
                // 16 bytes remain after the header.
                if (this.TotalRecordLength <= 0 || start + 16 > datas.Length)
                {
                    return start;
                }

                int total = 7;
                int count = 0;

                int indexStart = start;
                // The timestamp is in milliseconds since 1970. Values outside the range (0,
                // MaxTimeSpan] leave the epoch itself; for example, 1000 gives one second after
                // the epoch. ToLocalTime treats this unspecified-kind time as UTC.
                long timestmap = BitConverter.ToInt64(datas, indexStart + 16);
                DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0);
                if (MaxTimeSpan >= timestmap && timestmap > 0)
                {
                    baseTime = baseTime.AddMilliseconds(timestmap);
                }

                this.record.Record.Time = baseTime.ToLocalTime();
                short itemLength = 0;
                // The status byte at +4 decides between sent and failed. For 0x60, 0x70 and 0x78,
                // the byte at +11 decides: 0x01 means sent, 0x7f means failed, and any other value
                // leaves SendState unchanged.
                switch (datas[indexStart + 4])
                {
                    case 0:
                    case 0x10:
                    case 0x18:
                    case 0x20:
                    case 0x30:
                    case 0x38:
                    case 0xe0:
                    case 0xF8:
                        this.record.Record.SendState = SmsSendState.SeccessSend;
                        break;

                    case 0x60://unread
                    case 0x70:
                    case 0x78:
                        if (datas[indexStart + 11] == 0x01)
                            this.record.Record.SendState = SmsSendState.SeccessSend;
                        else if (datas[indexStart + 11] == 0x7f)
                            this.record.Record.SendState = SmsSendState.FailedSend;
                        break;

                    default:
                        this.record.Record.SendState = SmsSendState.SeccessSend;
                        break;
                }

                // When the byte at +3 is 1, SendState becomes Received whatever the byte at +4
                // holds, overriding the result above.
                if (datas[indexStart + 3] == 0x1)
                {
                    switch (datas[indexStart + 4])
                    {
                        case 0:
                        case 1:
                        case 0x10:
                        case 0x11:
                        case 0x18:
                        case 0x19:
                        case 0x21:
                        case 0x39:
                            this.record.Record.SendState = SmsSendState.Received;
                            break;
                        default:
                            this.record.Record.SendState = SmsSendState.Received;
                            break;
                    }
                }

                // total starts at 7 and only grows, so the loop ends only through one of the
                // breaks.
                while (total > 0)
                {
                    count++;
                    itemLength = BitConverter.ToInt16(datas, start);
                    start += 2;

                    byte index = datas[start];
                    start++;

                    if (start + itemLength <= datas.Length)
                    {
                        if (itemLength > 0)
                        {
                            if (index == 0x02)
                            {
                                byte[] numB = new byte[itemLength];
                                Array.Copy(datas, start, numB, 0, itemLength);
                                string number = System.Text.Encoding.UTF8.GetString(numB).Trim('\0');
                                // Only the text after the last inner NUL is kept; for example,
                                // "ab\0+123" becomes "+123". Each number gets a trailing comma, so
                                // two items "+1" and "+2" build "+1,+2," before the final trim.
                                int numCha = number.LastIndexOf('\0');
                                if (numCha > 0 && numCha + 1 < number.Length)
                                {
                                    number = number.Substring(numCha + 1);
                                }

                                record.Record.Number += number.Trim() + ',';
                            }

                            if (index == 0x11)
                            {
                                this.record.SessionId = BitConverter.ToInt64(datas, start);
                            }

                            // Re-read for each item from the fixed byte at +32 of the record. The
                            // value 0x02 selects big-endian UTF-16 text.
                            bool isUniCode = datas[indexStart + 32] == 0x02;
                            if (index == 0x04)
                            {
                                byte[] contentB = new byte[itemLength];
                                Array.Copy(datas, start, contentB, 0, itemLength);
                                if (isUniCode)
                                {
                                    // Each pass takes two bytes as a big-endian UTF-16 unit; for
                                    // example, 0x00 0x41 gives 'A'. With an odd length the last
                                    // read goes past the array and throws. In this branch text is
                                    // appended, so several 0x04 items are joined, while the UTF-8
                                    // branch replaces earlier text.
                                    for (int ii = 0; ii < itemLength; ii++)
                                    {
                                        long tem = contentB[ii++] * 0x100 + contentB[ii];
                                        record.Record.Content += (char)tem;
                                    }
                                }
                                else
                                {
                                    this.record.Record.Content = System.Text.Encoding.UTF8.GetString(contentB);
                                }

                                this.record.Record.Content = this.record.Record.Content.Trim('\0');
                            }

                            start += itemLength;
                            total += 3 + itemLength;
                            if (total >= this.TotalRecordLength)
                            {
                                count = 0;
                                break;
                            }
                        }
                        else
                        {
                            // An item with length zero or less adds only its 3 header bytes to
                            // total and moves start no further.
                            total += 3;
                            if (total >= this.TotalRecordLength)
                            {
                                count = 0;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // An item that would run past the end of the buffer ends the walk; the
                        // numbers gathered so far are still trimmed below.
                        break;
                    }
                }

                // Removes the trailing comma left by the last appended number.
                record.Record.Number = record.Record.Number.TrimEnd(',');
                return start;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Parse BBB SMS error:" + ex.Message);
                return start;
            }
        }

        internal override T Data
        {
            get
            {
                return this.record as T;
            }
        }
    }

    class InnerSMSRecord
    {
        private MsgItemRecord msgItemRecord;

        public InnerSMSRecord()
        {
        }

        public MsgItemRecord Record
        {
            get
            {
                if (this.msgItemRecord == null)
                {
                    // Created on first access as an SMS marked as read. The parser fills in time,
                    // state, number and content afterwards.
                    this.msgItemRecord = new MsgItemRecord()
                    {
                        SmsType = SmsType.SMS,
                        Read = true,
                    };
                }

                return this.msgItemRecord;
            }
        }

        public long SessionId
        {
            get;
            set;
        }
    }
}
