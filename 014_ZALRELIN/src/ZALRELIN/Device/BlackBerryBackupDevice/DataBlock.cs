/*
 * Parses call log records out of a raw byte buffer. BaseLoadBlock reads a fixed header from the
 * given offset and returns the offset after it. The two subclasses then read a run of fields, each
 * a 2-byte length, a 1-byte type code and a payload, and build an InnerCallLog, whose record they
 * expose as Data. Each ParseBlock returns the offset it stopped at. BitConverter reads in the
 * machine's byte order, which is little-endian on common hardware.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	class DataBlock {
		public DataBlock() {
		}
	}

	/// <summary>
	/// The base class never assigns data, so Data here yields default(T) unless a subclass
	/// overrides it.
	/// </summary>
	class BaseLoadBlock<T>
	{
		private Int16 dataBaseID;
		private Int32 totalRecordLength;
		private Byte databaseVersionrecode;
		private Int16 databaseRecordHandle;
		private Int32 databaseRecordUniqueID;
		private string databaseName;

		private T data;

		public BaseLoadBlock(string databaseName) 
		{
			this.databaseName = databaseName;
		}

		protected virtual Int16 DatabaseID 
		{
			get { return this.dataBaseID; }
		}

		protected virtual Int32 TotalRecordLength 
		{
			get { return this.totalRecordLength; }
		}

		protected virtual Byte DatabaseVersionrecode 
		{ 
			get { return this.databaseVersionrecode; }
		}

		protected virtual Int16 DatabaseRecordHandle 
		{
			get { return this.databaseRecordHandle; }
		}

		protected virtual Int32 DatabaseRecordUniqueID 
		{
			get { return this.databaseRecordUniqueID; }
		}

		public string DatabaseName 
		{
			get { return this.databaseName; }
		}

		/// <summary>
		/// The number of milliseconds from 1970-01-01 to 9999-12-12, used as an upper bound on
		/// timestamps before they are added to the 1970 date.
		/// </summary>
		public long MaxTimeSpan 
		{
			get 
			{
				return (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;

			}
		}

		internal virtual T Data 
		{
			get { return this.data; }

		}

		/// <summary>
		/// With start 0 and a non-negative id, the id is at bytes 0-1, the length at 2-5, the
		/// version at 6, the handle at 7-8 and the unique id at 9-12, so the method returns 13.
		/// </summary>
		public virtual int ParseBlock(byte[] datas, int start) {
			System.Diagnostics.Trace.WriteLine("Start to Parse Base Block Data");
			dataBaseID = BitConverter.ToInt16(datas, start);
			start += 2;
			// A negative id skips 6 more bytes before the length, so the example above would
			// return 19.
			if (dataBaseID < 0) {
				start += 6;
			}

			totalRecordLength = BitConverter.ToInt32(datas, start);
			start += 4;

			databaseVersionrecode = datas[start];
			start++;

			databaseRecordHandle = BitConverter.ToInt16(datas, start);
			start += 2;

			databaseRecordUniqueID = BitConverter.ToInt32(datas, start);
			start += 4;

			return start;
		}
	}

	class LoadCallLogBlock<T> : BaseLoadBlock<T> where T : class {
		private InnerCallLog callLog;
		public LoadCallLogBlock(string dbName)
			: base(dbName) {

		}

		internal override T Data {
			get { return this.callLog.Record as T; }
		}

		public override int ParseBlock(byte[] datas, int start) {
			try {
				start = base.ParseBlock(datas, start);

				System.Diagnostics.Trace.WriteLine("Start to Parse CallLog Block Detail Data");
				Int16 len = 0;
				// size starts at 7, the 1+2+4 bytes of version, handle and unique id read after
				// the length field. Each field adds 3 + len, and the loop ends once size reaches
				// TotalRecordLength.
				int size = 7;
				int rec = 0;

				string name = string.Empty;
				string number = string.Empty;
				int duration = 0;
				CallType status = CallType.Unknown;
				DateTime callDate = new DateTime(1970, 1, 1, 0, 0, 0);
				while (size > 0) {
					rec++;
					len = BitConverter.ToInt16(datas, start);
					start += 2;

					byte dataType = datas[start];
					start += 1;

					// Stops when the payload would run past the buffer. A field header that itself
					// lies past the end makes BitConverter throw, and the catch below handles
					// that.
					if (start + len > datas.Length) {
						break;
					}

					if (len > 0) {

						// The type codes are 2 for status (only in the "Phone Call Logs"
						// database), 3 for an Int32 duration, 4 for Int64 milliseconds since 1970,
						// 12 for a UTF-8 name, and 31 or 159 for a UTF-8 number. Other codes are
						// skipped by len.
						switch (dataType) {
							case 2:
								if (this.DatabaseName == "Phone Call Logs") {
									// Status byte 0 means outgoing, 1 and 2 mean incoming and 3
									// means missed; any other value leaves the status Unknown.
									switch (datas[start]) {
										case 0:
											status = CallType.Outgoing;
											break;

										case 1:
											status = CallType.Incoming;
											break;

										case 2:
											status = CallType.Incoming;
											break;

										case 3:
											status = CallType.Missed;
											break;
									}
								}
								break;

							case 3:
								duration = BitConverter.ToInt32(datas, start);
								break;

							case 4:
								Int64 ticks = BitConverter.ToInt64(datas, start);

								// A value at or above MaxTimeSpan is ignored and leaves the 1970
								// start date. For example, 1000 gives 1970-01-01 00:00:01, which
								// ToLocalTime then converts, treating the unspecified kind as UTC.
								if (MaxTimeSpan > ticks) {
									callDate = callDate.AddMilliseconds(ticks).ToLocalTime();
								}
								break;

							case 12:
								name = Encoding.UTF8.GetString(datas, start, len);
								break;

							case 31:
							case 159:
								number = Encoding.UTF8.GetString(datas, start, len);
								break;

						}
						start += len;

						size += 3 + len;
						if (size >= this.TotalRecordLength) {
							rec = 0;
							break;
						}
					} else {
						// A zero or negative length ends the field run.
						break;
					}
				}

				this.callLog = new InnerCallLog(status, name, duration, callDate, number.Trim(new char[] { (char)0 }));
				return start;
			} catch (Exception ex) {
				Trace.WriteLine("Parse BBB CallLog error:" + ex.Message);
				return start;
			}
		}
	}

	class LoadCallHistoryBlock<T> : BaseLoadBlock<T> where T : class {
		private InnerCallLog callLog;
		public LoadCallHistoryBlock(string databaseName)
			: base(databaseName) {

		}

		internal override T Data {
			get { return this.callLog.Record as T; }
		}

		/// <summary>
		/// This uses the same field framing as LoadCallLogBlock but a different code table: 4 is
		/// status (0 outgoing, 1 incoming, 2 missed), 2 is duration, 3 is the timestamp, 5 is a
		/// UTF-8 number, 10 is a byte-per-char name and 138 is a UTF-8 name.
		/// </summary>
		public override int ParseBlock(byte[] datas, int start) {
			try {
				start = base.ParseBlock(datas, start);

				Int16 len = 0;
				int size = 7;
				int rec = 0;

				string name = string.Empty;
				string number = string.Empty;
				int duration = 0;
				CallType status = CallType.Unknown;
				DateTime callDate = new DateTime(1970, 1, 1, 0, 0, 0);
				while (size > 0) {
					rec++;
					len = BitConverter.ToInt16(datas, start);
					start += 2;

					byte dataType = datas[start];
					start += 1;

					if (start + len > datas.Length) {
						break;
					}

					if (len > 0) {

						switch (dataType) {
							case 4:
								switch (datas[start]) {
									case 0:
										status = CallType.Outgoing;
										break;

									case 1:
										status = CallType.Incoming;
										break;

									case 2:
										status = CallType.Missed;
										break;
								}
								break;

							case 2:
								duration = BitConverter.ToInt32(datas, start);
								break;

							case 3:
								Int64 ticks = BitConverter.ToInt64(datas, start);
								// There is no MaxTimeSpan guard here: an out-of-range value makes
								// AddMilliseconds throw ArgumentOutOfRangeException, which the
								// catch handles.
								callDate = callDate.AddMilliseconds(ticks).ToLocalTime();
								break;

							case 5:
								number = Encoding.UTF8.GetString(datas, start, len);
								break;

							case 10:
								// Turns each byte into one char with a value from 0 to 255, so
								// multibyte UTF-8 is not decoded. Repeated type-10 fields are
								// joined onto the name.
								for (int i = 0; i < len; i++) {
									name += (char)datas[start + i];
								}
								break;

							case 138:
								name = Encoding.UTF8.GetString(datas, start, len);
								break;
							default:
								break;
						}
						start += len;

						size += 3 + len;
						if (size >= this.TotalRecordLength) {
							rec = 0;
							break;
						}
					} else {
						break;
					}
				}

				this.callLog = new InnerCallLog(status, number, duration, callDate, name.Trim(new char[] { (char)0 }));
				return start;
			} catch (Exception ex) {
				Trace.WriteLine("Parse BBB Contact error:" + ex.Message);
				return start;
			}
		}
	}

	/// <summary>
	/// Derives from CalllogRecord but also fills a separate inner CalllogRecord. Record returns
	/// that inner object, not this one. Only the number is trimmed of NUL characters here.
	/// </summary>
	internal class InnerCallLog : Serialization.CalllogRecord {
		Serialization.CalllogRecord record;

		public InnerCallLog(CallType status, string number, int duration, DateTime date, string name) {
			record = new Serialization.CalllogRecord();
			record.Time = date;
			record.Number = number.Trim(new char[] { (char)0 });
			record.ContactName = name;
			record.Duration = duration;
			record.CallType = status;
		}

		public Serialization.CalllogRecord Record {
			get { return this.record; }
		}
	}

}
