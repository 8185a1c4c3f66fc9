/*
 * Decodes call-history records from a raw byte buffer and defines InnerCallLog, which packages the
 * decoded values into a CalllogRecord. LoadCallHistoryBlock reuses the shared header parsing and
 * the same length-prefixed field walk as the call-log parser. It uses its own field type codes and
 * reads the call type for every database name. After ParseBlock, Data returns the built record as
 * T.
 */
using System;  
using System.Text;  
using System.Data;  
namespace ZALRELIN.Device.WinPhone
{
    class LoadCallHistoryBlock<T> : BaseLoadBlock<T> where T:class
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
                start=base.ParseBlock(datas, start);
                //parse data  
                short fieldLength = 0;
                int dataSignal = 7;
                string number = string.Empty;
                string name = string.Empty;
                int duration = 0;//持续时间  
                ZALRELIN.Device.CallType status =  ZALRELIN.Device.CallType.AllType;
                DateTime date = new DateTime(1970, 1, 1, 0, 0, 0);
                while (dataSignal > 0)
                {
                    fieldLength = BitConverter.ToInt16(datas, start);//字段长路  
                    start += 2;
                    byte fieldType = datas[start];//val  
                    start += 1;
                    if (start + fieldLength > datas.Length)//大于了本可取数据段，返回  
                        break;
                    if (fieldLength > 0)
                    {
                        switch (fieldType)
                        {
                            // Codes 0, 1 and 2 give missed, incoming and outgoing; any other value
                            // leaves the status at AllType or at a value set earlier.
                            case 0x04://电话且行为,0x00:已拨未接，0x01:接听，0x02=呼出  
                                switch (datas[start])
                                {
                                    case 0x00:
                                        status = ZALRELIN.Device.CallType.MissType;
                                        break;
                                    case 0x01:
                                        status = ZALRELIN.Device.CallType.inType;
                                        break;
                                    case 0x02:
                                        status = ZALRELIN.Device.CallType.outType;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case 0x02://duration 持续时间  
                                duration = BitConverter.ToInt32(datas, start);
                                break;
                            case 0x03://通话时间  
                                long time = BitConverter.ToInt64(datas, start);
                                // The milliseconds are added to the unspecified-kind 1970 start,
                                // which ToLocalTime converts as UTC.
                                date = date.AddMilliseconds(time).ToLocalTime();
                                break;
                            case 0x05:
                                number = Encoding.UTF8.GetString(datas, start, fieldLength);
                                break;
                            case 0x0A:
                                // Each byte becomes one char with the same code and is appended,
                                // so bytes 0x41 0x42 add "AB". The 0x8A case instead replaces the
                                // name with UTF-8 text.
                                for (int i = 0; i < fieldLength; i++)
                                    name += (char)datas[start + i];
                                break;
                            case 0x8A:
                                name = Encoding.UTF8.GetString(datas, start, fieldLength);
                                break;
                        }
                        start += fieldLength;
                        dataSignal += (fieldLength + 3);
                        if (dataSignal >= TotalRecordLength)//已经找栘完记录了  
                            break;
                    }
                    else
                        break;
                }

                this.callLog = new InnerCallLog(status,
                       number, duration,
                      date, name.Trim((char)0x00));
                return start;
            }
            catch (Exception ex)
            {
                // Errors are traced and the offset reached so far is returned; callLog keeps its
                // previous value, which is null on a fresh instance.
                System.Diagnostics.Trace.WriteLine("wp Parse BBB Contact error:" + ex.Message);
                return start;
            } 
          
        }

        internal override T Data
        {
            get
            {
                return this.callLog == null ? default(T) : this.callLog.Record as T;
            }
        }
    }

    /// <summary>
    /// Puts its values into a separate CalllogRecord that Record returns, and the parsers' Data
    /// hands out that inner record, not the InnerCallLog itself.
    /// </summary>
    class InnerCallLog : ZALRELIN.Device.WinPhone.Serialization.CalllogRecord
    {
        ZALRELIN.Device.WinPhone.Serialization.CalllogRecord record;
        public InnerCallLog(ZALRELIN.Device.CallType  status, string number, int duration, DateTime date, string name)
        {
            record = new ZALRELIN.Device.WinPhone.Serialization.CalllogRecord();
                record.Time = date;
            // NUL characters are stripped from both ends of the number; the parsers pass either an
            // empty string or decoded text here.
            record.Number = number.Trim((char)0x00);
            record.ContactName = name;
            record.Duration = duration;
            record.CallType = status;
                  
        }

        public ZALRELIN.Device.WinPhone.Serialization.CalllogRecord Record
        {
            get { return record; }
        }
    }
}
