/*
 * Reads call-log records out of a raw byte buffer. BaseLoadBlock.ParseBlock decodes the record
 * header at a given offset and returns the offset just past it. LoadCallLogBlock calls it first,
 * then walks the record's length-prefixed fields and collects the call type, duration, time,
 * number and name into an InnerCallLog. Data then hands out that log's record as T, or null when
 * none was built or T does not fit.
 */
using System;  
using System.Text;  
using System.Data;

namespace ZALRELIN.Device.WinPhone
{  
    class DataBlock  
    {  
        public DataBlock()  
        {  
          
        }  
    }

    class BaseLoadBlock<T>
    {
        private short dataBaseID;
        private int totalRecordLength;
        private byte databaseVersionrecode;
        private short databaseRecordHandle;
        private int databaseRecordUniqueID;
        private string databaseName;
        public BaseLoadBlock(string databaseName)
        {
            this.databaseName = databaseName;
        }
        /// <summary>  
        ///  plug-in data base Id  
        /// </summary>  
        protected virtual short DatabaseID
        {
            get { return dataBaseID;}
        }


       
        protected virtual int TotalRecordLength
        {
            get { return totalRecordLength; }
        }

      
        protected virtual byte DatabaseVersionrecode
        {
            get {return databaseVersionrecode;}
        }

        protected virtual short DatabaseRecordHandle
        {
            get {return databaseRecordHandle;}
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
        /// Milliseconds from 1970-01-01 to 9999-12-12, used as the upper bound for a timestamp
        /// before it is added to a date.
        /// </summary>
        public long MaxTimeSpan
        {
            get { return (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds; }
        }

        public virtual int ParseBlock(byte[] datas, int start)
        {
            // Header read in BitConverter's platform byte order. It holds a 2-byte id, then 6
            // skipped bytes if that id is negative, a 4-byte total length, a 1-byte version, a
            // 2-byte handle and a 4-byte unique id. From offset 0 this returns 13, or 19 for a
            // negative id.
            this.dataBaseID = BitConverter.ToInt16(datas, start);
            start += 2;
            if (dataBaseID < 0)
            {
                start += 6;
            }
            this.totalRecordLength = BitConverter.ToInt32(datas, start);
            start += 4;
            this.databaseVersionrecode = datas[start];
            start += 1;
            this.databaseRecordHandle = BitConverter.ToInt16(datas, start);
            start += 2;
            this.databaseRecordUniqueID = BitConverter.ToInt32(datas, start);
            start += 4;
            return start;
        }

        /// <summary>
        /// The base yields default(T); the subclasses return their parsed record.
        /// </summary>
        internal virtual T Data
        {
            get
            {
                return default(T);
            }
        } 
    }

    class LoadCallLogBlock<T> : BaseLoadBlock<T> where T:class
    {
        //出入中未   
        InnerCallLog callLog;
        public LoadCallLogBlock(string dbName)
            : base(dbName)
        {

        }

        public override int ParseBlock(byte[] datas, int start)
        {
           
            try
            {
                start=base.ParseBlock(datas, start);
                //parse data  
                short fieldLength = 0;
                // dataSignal starts at 7 and grows by each field's length plus its 3 prefix bytes;
                // the loop ends once it reaches TotalRecordLength. With fields of 4 and 8 bytes it
                // goes 7, 14, 25.
                int dataSignal = 7;
                string number = string.Empty;
                string name = string.Empty;
                int duration = 0;//持续时间  
                ZALRELIN.Device.CallType status = ZALRELIN.Device.CallType.AllType;
                DateTime date = new DateTime(1970, 1, 1, 0, 0, 0);
                while (dataSignal > 0)
                {
                    fieldLength = BitConverter.ToInt16(datas, start);//字段长路  
                    start += 2;
                    byte fieldType = datas[start];//val  
                    start += 1;
                    // A field declared past the buffer's end stops the walk, and the returned
                    // offset already lies past its 3 prefix bytes.
                    if (start + fieldLength > datas.Length)//大于了本可取数据段，返回  
                        break;
                    // A zero-length field ends the walk. A nonzero field is decoded by its type,
                    // and an unknown type is skipped by its length.
                    if (fieldLength > 0)
                    {
                        switch (fieldType)
                        {
                            case 0x02://电话且行为  
                                // Call type is decoded only for the database named "Phone Call
                                // Logs"; under any other name it stays AllType. Codes 1 and 2 both
                                // give incoming, 0 gives missed and 3 gives outgoing.
                                if (DatabaseName == "Phone Call Logs")
                                {
                                    switch (datas[start])
                                    {
                                        case 0x00:
                                            status = ZALRELIN.Device.CallType.MissType;
                                            break;
                                        case 0x01:
                                            status = ZALRELIN.Device.CallType.inType;
                                            break;
                                        case 0x02:
                                            status = ZALRELIN.Device.CallType.inType;
                                            break;
                                        case 0x03:
                                            status =ZALRELIN.Device.CallType.outType;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            case 0x03://duration 持续时间  
                                duration = BitConverter.ToInt32(datas, start);
                                break;
                            case 0x04://通话时间  
                                long time = BitConverter.ToInt64(datas, start);
                                // A timestamp at or beyond MaxTimeSpan is ignored and the date
                                // stays at the 1970 start. ToLocalTime converts that
                                // unspecified-kind date as UTC.
                                if (MaxTimeSpan > time)
                                    date = date.AddMilliseconds(time).ToLocalTime();
                                break;
                            case 0x0C:
                                number = Encoding.UTF8.GetString(datas, start, fieldLength);
                                break;
                            case 0x1F:
                            case 0x9F:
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

                this.callLog = new InnerCallLog( status,
                       number, duration,
                      date,name.Trim((char)0x00));
                return start;
            }
            catch (Exception ex)
            {
                // Any exception is traced and the offset reached so far is returned. callLog is
                // not replaced, so Data keeps giving an earlier parse's record, or null.
                System.Diagnostics.Trace.WriteLine("wp Parse BBB CallLog error:" + ex.Message);
                return start;
            } 
          
        }

        internal override T Data
        {
            get
            {
               
                // The as-cast gives null when T is not compatible with CalllogRecord.
                return this.callLog == null ? default(T) : this.callLog.Record as T;
            }
        }
    }

   
    
}
