/*
 * Reads one call history record: the base header first, then a run of fields that each have a
 * 2-byte length, a 1-byte type and that many value bytes. Recognised types fill the call type,
 * duration, time, number and contact name, and unknown types are skipped by length. The result is
 * kept as a call log record for EB.
 */
namespace A
{

	using System;
	using ZALRELIN.Device.WinPhone.Serialization;

	internal class WinPhoneLoadCallHistoryBlock<T0> : WinPhoneBaseLoadBlock<T0> where T0 : class
	{
		private WinPhoneInnerCallLog record;

		public WinPhoneLoadCallHistoryBlock(string name) : base(name)
		{
		}

		public override int DB(byte[] data, int offset)
		{
			try
			{
				offset = base.DB(data, offset);
				short length = 0;
				// Starts at 7 and grows by 3 plus each field's length. Example: with a record size
				// of 20, a 4-byte field brings it to 14 and an 8-byte field to 25, which ends the
				// loop.
				int consumed = 7;
				int fieldIndex = 0;
				string number = string.Empty;
				string contactName = string.Empty;
				int duration = 0;
				CallKind callType = (CallKind)1;
				DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
				// consumed only grows from 7, so the loop ends only through one of the breaks:
				// size reached, a length of zero or less, or a value past the end of data.
				while (consumed > 0)
				{
					fieldIndex++;
					length = BitConverter.ToInt16(data, offset);
					offset += 2;
					byte fieldType = data[offset];
					offset++;
					if (offset + length <= (int)IPL.I(data))
					{
						if (length > 0)
						{
							switch (fieldType)
							{
							case 4:
								// Byte 0 gives call kind 3, 1 gives 2 and 2 gives 4; any other
								// byte leaves the default kind 1.
								switch (data[offset])
								{
								case 0:
									callType = (CallKind)3;
									break;
								case 1:
									callType = (CallKind)2;
									break;
								case 2:
									callType = (CallKind)4;
									break;
								}
								break;
							case 2:
								duration = BitConverter.ToInt32(data, offset);
								break;
							case 3:
								long timestamp = BitConverter.ToInt64(data, offset);
								// Milliseconds are added to the Unix epoch; that value has
								// unspecified kind, so ToLocalTime treats it as UTC.
								time = time.AddMilliseconds((double)timestamp).ToLocalTime();
								break;
							case 5:
								number = System.Text.Encoding.UTF8.GetString(data, offset, (int)length);
								break;
							case 10:
								// Type 10 maps each byte to one char, while type 138 decodes the
								// same kind of name as UTF-8.
								for (int index = 0; index < length; index++)
								{
									contactName = BPL.I(contactName, (object)((char)data[offset + index]));
								}
								break;
							case 138:
								contactName = System.Text.Encoding.UTF8.GetString(data, offset, (int)length);
								break;
							}
							offset += length;
							consumed += 3 + length;
							if (consumed >= this.Z)
							{
								fieldIndex = 0;
								break;
							}
						}
						else
						{
							break;
						}
					}
					else
					{
						break;
					}
				}
				record = new WinPhoneInnerCallLog(callType, number, duration, time, contactName.Trim(JPL.I(1)));
				return offset;
			}
			catch (Exception ex)
			{
				// On an exception the message is traced and the offset reached so far is returned,
				// without building a new record.
				System.Diagnostics.Trace.WriteLine(NOL.I(EOL.I(1662), ex.Message));
				return offset;
			}
		}

		internal override T0 EB
		{
			get
			{
				// Null until DB has built a record, and null when the record is not a T0.
				return record == null ? null : (object)record.EB as T0;
			}
		}
	}

}
