/*
 * Parses call-log records out of a raw byte buffer, one record per call to ParseBlock, which
 * returns the offset just past what it read so the caller can continue from there. BaseLoadBlock
 * reads the fixed record header. The two subclasses then walk a run of fields, each made of a
 * 2-byte length, a 1-byte code and a payload, and map the codes to call status, duration, time,
 * number and name, with each subclass assigning the codes differently. The parsed values end up in
 * an InnerCallLog whose inner CalllogRecord is exposed through Data, which is meaningful only
 * after a successful ParseBlock.
 */
using System;
using System.Text;
using ZALRELIN.Device.BlackBerry.Serialization;
using System.Diagnostics;

namespace ZALRELIN.Device.BlackBerry
{
    internal class BaseLoadBlock<T>
    {
        private short dataBaseID = 0;
        private int totalRecordLength;
        private byte databaseVersionrecode;
        private short databaseRecordHandle;
        private int databaseRecordUniqueID;
        private string databaseName;

        public BaseLoadBlock(string databaseName)
        {
            this.databaseName = databaseName;
        }

        protected virtual short DatabaseID
        {
            get { return dataBaseID; }
        }

        protected virtual int TotalRecordLength
        {
            get { return totalRecordLength; }
        }

        protected virtual byte DatabaseVersionrecode
        {
            get { return databaseVersionrecode; }
        }

        protected virtual short DatabaseRecordHandle
        {
            get { return databaseRecordHandle; }
        }

        protected virtual int DatabaseRecordUniqueID
        {
            get { return databaseRecordUniqueID; }
        }

        public string DatabaseName
        {
            get { return databaseName; }
        }

        /// <summary>
        /// Span in milliseconds between the two fixed dates below, computed on every read.
        /// LoadCallLogBlock adds a time offset only when it is smaller than this, which keeps the
        /// result inside DateTime's range.
        /// </summary>
        public long MaxTimeSpan
        {
            get
            {
                return (long)(new System.DateTime(9999, 12, 12) - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Reads the header with BitConverter in the machine's byte order: a 2-byte database id,
        /// six skipped bytes when that id is negative, a 4-byte total record length, a 1-byte
        /// version, a 2-byte handle and a 4-byte unique id. A header starting at offset 0 therefore
        /// ends at 13, or at 19 when the id is negative. A buffer too short for these reads throws
        /// from BitConverter or the indexer.
        /// </summary>
        public virtual int ParseBlock(byte[] datas, int start)
        {
            this.dataBaseID = System.BitConverter.ToInt16(datas, start);
            start += 2;
            if (dataBaseID < 0)
            {
                start += 6;
            }
            this.totalRecordLength = System.BitConverter.ToInt32(datas, start);
            start += 4;
            this.databaseVersionrecode = datas[start];
            start += 1;
            this.databaseRecordHandle = System.BitConverter.ToInt16(datas, start);
            start += 2;
            this.databaseRecordUniqueID = System.BitConverter.ToInt32(datas, start);
            start += 4;

            return start;
        }
        /// <summary>
        /// The base version returns default(T), which is null for the reference types the
        /// subclasses require.
        /// </summary>
        internal virtual T Data
        {
            get { return default(T); }
        }
    }

    class LoadCallLogBlock<T> : BaseLoadBlock<T> where T:class
    {
        InnerCallLog callLog;
        public LoadCallLogBlock(string dbName)
            : base(dbName)
        {

        }

        public override int ParseBlock(byte[] datas, int start)
        {
            try
            {
                start = base.ParseBlock(datas, start);
                short type = 0;
                // overLength counts the bytes consumed, starting at 7, and grows by 3 plus the
                // payload length for each field. The loop stops once it reaches TotalRecordLength,
                // on a zero or negative length, or when a payload would run past the buffer.
                // Example with TotalRecordLength 30: payloads of 4, 8 and 2 bytes bring it to 14,
                // 25 and 30, so parsing stops after the third field.
                int overLength = 7;
                int readPos = start;
                string number = string.Empty;
                string name = string.Empty;
                int howLong = 0;
                CallType status = CallType.Incoming;
                System.DateTime time = new System.DateTime(1970, 1, 1, 0, 0, 0);
                while (overLength > 0)
                {
                    type = System.BitConverter.ToInt16(datas, start);
                    start += 2;
                    byte dataType = datas[start];
                    //数据的类型长度是1
                    start += 1;
                    // On either early exit the 3-byte field header has already been passed, so the
                    // returned offset includes it.
                    if (start + type <= datas.Length)
                    {
                        if (type > 0)
                        {
                            switch (dataType)
                            {
                                //来去电状态
                                case 0x02:
                                    // The status byte is read only for this database name. Codes 1
                                    // and 2 both map to Outgoing, and any other code or database
                                    // name keeps the Incoming default.
                                    if (DatabaseName == "Phone Call Logs")
                                    {
                                        switch (datas[start])
                                        {
                                            case 0x00:
                                                status = CallType.Missed;
                                                break;
                                            case 0x01:
                                                status = CallType.Outgoing;
                                                break;
                                            case 0x02:
                                                status = CallType.Outgoing;
                                                break;
                                            case 0x03:
                                                status = CallType.Receiver;
                                                break;
                                        }
                                    }


                                    break;
                                //通话持续时间
                                case 0x03:
                                    howLong = System.BitConverter.ToInt32(datas, start);
                                    break;
                                case 0x04:
                                    // Milliseconds since the base time set above. ToLocalTime
                                    // treats the unspecified-kind base as UTC and converts it to
                                    // local time, while an offset at or above MaxTimeSpan leaves
                                    // the base unchanged.
                                    long addTime = System.BitConverter.ToInt64(datas, start);
                                    //如果已经是最大时间跨时就不把时间加上去
                                    if (MaxTimeSpan > addTime)
                                        time = time.AddMilliseconds(addTime).ToLocalTime();
                                    break;

                                case 0x0c:
                                    //号码
                                    number = System.Text.Encoding.UTF8.GetString(datas, start, type);
                                    break;
                                case 0x1f:
                                // Both codes decode the name as UTF-8, and NUL characters at
                                // either end are trimmed when the record is built.
                                case 0x9f:
                                    {
                                        name = System.Text.Encoding.UTF8.GetString(datas, start, type);
                                        break;
                                    }
                            }
                            start += type;
                            overLength += (3 + type);
                            if (overLength >= TotalRecordLength)
                                break;

                        }
                        else
                            break;
                    }
                    else
                        break;
                }
                callLog = new InnerCallLog(status, number, howLong, time, name.Trim('\0'));
                return start;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the current offset returned, which may lie inside
                // the record. callLog keeps whatever it held before, which is null on a first
                // parse.
                Trace.WriteLine("Parse BBB CallLog error:" + ex.Message);
                return start;
            }
        }

        internal override T Data
        {
            get
            {
                // Throws NullReferenceException when no parse has completed, since callLog is then
                // null.
                return this.callLog.Record as T;
            }
        }
    }

    class LoadCallHistoryBlock<T> : BaseLoadBlock<T> where T : class
    {
        InnerCallLog callLog;
        public LoadCallHistoryBlock(string databaseName)
            : base(databaseName)
        {

        }

        public override int ParseBlock(byte[] datas, int start)
        {
            try
            {
                start = base.ParseBlock(datas, start);
        short type = 0;
        int overLength = 7;
        int k = 0;
        int readPos = start;
        string number = string.Empty;
        string name = string.Empty;
        int howLong = 0;
        CallType status = CallType.Incoming;
        System.DateTime time = new System.DateTime(1970, 1, 1, 0, 0, 0);
        while (overLength > 0)
        {
            k++;
            type = System.BitConverter.ToInt16(datas, start);
            start += 2;
            byte dataType = datas[start];
            //数据的类型长度是1
            start += 1;
            if (start + type <= datas.Length)
            {
                if (type > 0)
                {
                    // The field codes differ from LoadCallLogBlock: 0x04 is status with no
                    // database-name check (0 Missed, 1 Outgoing, 2 Receiver, anything else
                    // Incoming), 0x02 is duration, 0x03 is time, 0x05 is number, and 0x0a and 0x8a
                    // are the name.
                    switch (dataType)
                    {
                        //来去电状态
                        case 0x04:
                            switch (datas[start])
                            {
                                case 0x00:
                                    status = CallType.Missed;
                                    break;
                                case 0x01:
                                    status = CallType.Outgoing;
                                    break;
                                case 0x02:
                                    status = CallType.Receiver;
                                    break;
                            }
                            break;
                        //通话持续时间
                        case 0x02:
                            howLong = System.BitConverter.ToInt32(datas, start);
                            break;
                        case 0x03:
                            long addTime = System.BitConverter.ToInt64(datas, start);
                            time = time.AddMilliseconds(addTime).ToLocalTime();
                            break;
                        case 0x05:
                            //号码
                            number = System.Text.Encoding.UTF8.GetString(datas, start, type);
                            break;
                        case 0x0a://联系人名
                            // Treats each byte as one character and appends it to any name already
                            // read, whereas code 0x8a replaces the name with a UTF-8 decode.
                            for (int i = 0; i < type; i++)
                            {
                                name += (char)datas[start + i];
                            }
                            break;
                        case 0x8a:
                            {
                                name = System.Text.Encoding.UTF8.GetString(datas, start, type);
                                break;
                            }
                    }
                    start += type;
                    overLength += (3 + type);
                    if (overLength >= TotalRecordLength)
                    {
                        k = 0;
                        break;
                    }

                }
                else
                    break;
            }
            else
                break;
        }
        callLog = new InnerCallLog(status, number, howLong, time, name.Trim('\0'));
        return start;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Parse BBB Contact error:" + ex.Message);
                return start;
            }
        }

        internal override T Data
        {
            get
            {
                return this.callLog.Record as T;
            }
        }
    }

    /// <summary>
    /// Derives from CalllogRecord yet fills a separate CalllogRecord that it holds, and that inner
    /// object is what Record and the blocks' Data return. The number is trimmed of NUL characters
    /// here, and the name arrives already trimmed.
    /// </summary>
    class InnerCallLog : CalllogRecord
    {
        CalllogRecord record;
        public InnerCallLog(CallType status, string number, int duration, DateTime date, string name)
        {
            this.record = new CalllogRecord();
            record.Time = date;
            record.Number = number.Trim('\0');
            record.ContactName = name;
            record.Duration = duration;
            record.CallType = status;
        }

        public CalllogRecord Record
        {
            get { return this.record; }
        }
    }

}
