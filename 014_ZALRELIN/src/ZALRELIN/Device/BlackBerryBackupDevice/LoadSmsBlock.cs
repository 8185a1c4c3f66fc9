/*
 * Parses one SMS record from a backup block into an InnerSMSRecord built in the constructor. After
 * the base header, ParseBlock reads the send time, direction, send state and text-encoding flag
 * from fixed offsets counted from the first byte after that header. It then walks length-key-value
 * fields: key 0x02 appends a number, 0x11 sets SessionId and 0x04 sets the text. Numbers are
 * collected with trailing commas, and the last comma is cut once the walk ends normally.
 */
using System;
using System.Text;
using System.Diagnostics;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
    internal class SMSLoadBlock<T> : BaseLoadBlock<T>
        where T : class
    {
        /// <summary>
        /// Built in the constructor, so Data is non-null whenever T is InnerSMSRecord, even after a
        /// failed parse.
        /// </summary>
        private InnerSMSRecord record = null;

        public SMSLoadBlock(string dbName)
            : base(dbName)
        {
            record = new InnerSMSRecord();
        }

        internal override T Data
        {
            get { return record as T; ; }
        }

        public override int ParseBlock(byte[] datas, int start)
        {
            try
            {
                start = base.ParseBlock(datas, start);

                Trace.WriteLine("Start to Parse SMS Detail Block Data");
                int lengths = 7; //长度+内容
                int i = 0;

                // temp keeps the position just after the base header. The fixed offsets below (+3,
                // +4, +11, +16, +32) are measured from it and do not move as start advances.
                int temp = start;
                // Milliseconds since the Unix epoch; a value above MaxTimeSpan leaves the epoch
                // itself. ToLocalTime treats this unspecified-kind value as UTC, so 0 shows as the
                // epoch in local time.
                Int64 time = BitConverter.ToInt64(datas, temp + 16);
                DateTime d = new DateTime(1970, 1, 1, 0, 0, 0);
                if (MaxTimeSpan >= time)
                {
                    d = d.AddMilliseconds(time);
                }
                record.Record.Time = d.ToLocalTime();

                short leng = 0;
                // Byte +4 sets the state. Every listed value and the default give Sended, except
                // 0x60, 0x70 and 0x78, where byte +11 decides: 0x01 gives Sended, 0x7f gives
                // Failure, and any other value leaves SendState as it was.
                switch (datas[temp + 4])
                {
                    case 0x00:
                        record.Record.SendState = SmsSendState.Sended;
                        break;
                    case 0x10:
                        record.Record.SendState = SmsSendState.Sended;
                        break;
                    case 0x18:
                        record.Record.SendState = SmsSendState.Sended;
                        break;
                    case 0x20:
                        record.Record.SendState = SmsSendState.Sended;
                        break;
                    case 0x30:
                        record.Record.SendState = SmsSendState.Sended;
                        break;
                    case 0x38:
                        record.Record.SendState = SmsSendState.Sended;
                        break;
                    case 0x60:
                        //fail if the data[11]==0x7f
                        if (datas[temp + 11] == 0x01)
                        {
                            record.Record.SendState = SmsSendState.Sended;
                        }
                        else if (datas[temp + 11] == 0x7f)
                        {
                            record.Record.SendState = SmsSendState.Failure;
                        }
                        break;
                    case 0x70:
                        //fail if the data[11]==0x7f
                        if (datas[temp + 11] == 0x01)
                        {
                            record.Record.SendState = SmsSendState.Sended;
                        }
                        else if (datas[temp + 11] == 0x7f)
                        {
                            record.Record.SendState = SmsSendState.Failure;
                        }
                        break;
                    case 0x78:
                        //fail if the data[11]==0x7f
                        if (datas[temp + 11] == 0x01)
                        {
                            record.Record.SendState = SmsSendState.Sended;
                        }
                        else if (datas[temp + 11] == 0x7f)
                        {
                            record.Record.SendState = SmsSendState.Failure;
                        }
                        break;
                    case 0xe0:
                        record.Record.SendState = SmsSendState.Sended;
                        break;
                    case 0xf8:
                        record.Record.SendState = SmsSendState.Sended;
                        break;
                    default:
                        record.Record.SendState = SmsSendState.Sended;
                        break;
                }

                // When byte +3 is 0x01, every branch marks the record Received, overriding the
                // state chosen above.
                if (datas[temp + 3] == 0x01)
                {
                    switch (datas[temp + 4])
                    {
                        case 0x00:
                            record.Record.SendState = SmsSendState.Received;
                            break;
                        case 0x01:
                            record.Record.SendState = SmsSendState.Received;
                            break;
                        case 0x10:
                            record.Record.SendState = SmsSendState.Received;
                            break;
                        case 0x11:
                            record.Record.SendState = SmsSendState.Received;
                            break;
                        case 0x18:
                            record.Record.SendState = SmsSendState.Received;
                            break;
                        case 0x19:
                            record.Record.SendState = SmsSendState.Received;
                            break;
                        case 0x21:
                            record.Record.SendState = SmsSendState.Received;
                            break;
                        case 0x39:
                            record.Record.SendState = SmsSendState.Received;
                            break;
                        default:
                            record.Record.SendState = SmsSendState.Received;
                            break;
                    }
                }

                while (lengths > 0)
                {
                    i++;
                    // Each field is a 2-byte length, a 1-byte key and the value, as in the other
                    // block parsers here.
                    leng = BitConverter.ToInt16(datas, start);
                    start += 2;
                    byte key = datas[start];
                    start++;

                    if (start + leng <= datas.Length)
                    {
                        if (leng > 0)
                        {
                            if (key == 0x02)
                            {
                                //有跳转长短信的情况
                                int tmp = 4;
                                // A 4-byte prefix before the number is skipped unless the first
                                // three value bytes are all non-zero, in which case the value is
                                // taken whole.
                                if (datas[start] != 0x00 && datas[start + 1] != 0x00 && datas[start + 2] != 0x00)
                                {
                                    tmp = 0;
                                }
                                byte[] phone = new byte[leng - tmp];
                                Array.Copy(datas, start + tmp, phone, 0, leng - tmp);
                                var phoneStr = Encoding.UTF8.GetString(phone).Trim('\0');
                                // Each number is appended with a comma, so number fields 123 and
                                // 456 build "123,456,", and the last comma is trimmed after the
                                // loop.
                                record.Record.Number += phoneStr + ",";
                            }
                            if (key == 0x11)
                            {
                                record.SessionId = BitConverter.ToInt64(datas, start);
                            }

                            // Byte +32 equal to 0x02 selects 16-bit big-endian text for the body.
                            bool uniencode = datas[temp + 32] == 0x02;
                            if (key == 0x04)
                            {
                                byte[] content = new byte[leng];
                                Array.Copy(datas, start, content, 0, leng);
                                if (uniencode)
                                {
                                    // j advances twice per pass, joining each byte pair high byte
                                    // first, so 00 48 00 69 gives Hi. These chars are appended to
                                    // Content, while the UTF-8 branch replaces it.
                                    for (int j = 0; j < leng; j++)
                                    {
                                        long d1 = content[j++] * 256 + content[j];
                                        record.Record.Content += (char)d1;
                                    }
                                }
                                else
                                {
                                    record.Record.Content = Encoding.UTF8.GetString(content);
                                }
                            }

                            start += leng;
                            lengths += 3 + leng;
                            // The record ends once header plus value bytes reach
                            // TotalRecordLength, with lengths starting at 7 toward that total.
                            if (lengths >= TotalRecordLength)
                            {
                                i = 0;
                                break;
                            }
                        }
                        else
                        {
                            // An empty field still adds its 3 header bytes, and the record ends
                            // once the total length is reached.
                            lengths += 3;
                            if (lengths >= TotalRecordLength)
                            {
                                i = 0;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A value running past the buffer ends the walk; Number is still trimmed
                        // below.
                        break;
                    }
                }

                record.Record.Number = record.Record.Number.TrimEnd(',');

                return start;
            }
            catch (Exception ex)
            {
                // On failure the record keeps whatever was set, and the trailing comma on Number
                // stays.
                Trace.WriteLine("Parse BBB SMS error:" + ex.Message);
                return start;
            }

        }
    }

    /// <summary>
    /// Wraps the message record together with the SessionId read from key 0x11.
    /// </summary>
    internal class InnerSMSRecord
    {
        private MsgItemRecord msgItemRecord;
        private Int64 sessionId;

        public InnerSMSRecord()
        {
        }

        public MsgItemRecord Record
        {
            get
            {
                // Created on first access as a normal, read SMS with an empty Number, so the
                // number field can append to it.
                if (msgItemRecord == null)
                {
                    msgItemRecord = new MsgItemRecord();
                    msgItemRecord.SmsType = SmsType.NormalSms;
                    msgItemRecord.Read = true;
                    msgItemRecord.Number = string.Empty;
                }
                return msgItemRecord;
            }
        }

        public Int64 SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }
    }
}
