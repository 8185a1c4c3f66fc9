/*
 * Reads one call log record in the same field layout as the call history block, but with its own
 * type codes. The call type is read only when the block's name POL.I matches EOL.I(1576), and
 * timestamps at or above MaxTimestamp are ignored, keeping the epoch default. The result is kept
 * as a call log record for EB.
 */
namespace A
{

	using System;
	using ZALRELIN.Device.WinPhone.Serialization;

	internal class WinPhoneLoadCallLogBlock<T0> : WinPhoneBaseLoadBlock<T0> where T0 : class
	{
		private WinPhoneInnerCallLog record;

		public WinPhoneLoadCallLogBlock(string name) : base(name)
		{
		}

		public override int DB(byte[] data, int offset)
		{
			try
			{
				offset = base.DB(data, offset);
				short length = 0;
				// Counts header bytes plus 3 and the length of each field; the loop ends once it
				// reaches the record size Z.
				int consumed = 7;
				string number = string.Empty;
				string contactName = string.Empty;
				int duration = 0;
				CallKind callType = (CallKind)1;
				DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
				while (consumed > 0)
				{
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
							case 2:
								// Call types apply only for the block name that matches here;
								// other blocks keep the default kind 1.
								if (POL.I(((WinPhoneBaseLoadBlock<T0>)this).FB, EOL.I(1576)))
								{
									switch (data[offset])
									{
									// Byte 0 gives kind 3, bytes 1 and 2 both give 2, and 3 gives
									// 4.
									case 0:
										callType = (CallKind)3;
										break;
									case 1:
										callType = (CallKind)2;
										break;
									case 2:
										callType = (CallKind)2;
										break;
									case 3:
										callType = (CallKind)4;
										break;
									}
								}
								break;
							case 3:
								duration = BitConverter.ToInt32(data, offset);
								break;
							case 4:
								long timestamp = BitConverter.ToInt64(data, offset);
								// Larger values would push the date past the supported range, so
								// they leave time at the epoch.
								if (((WinPhoneBaseLoadBlock<T0>)this).MaxTimestamp > timestamp)
								{
									time = time.AddMilliseconds((double)timestamp).ToLocalTime();
								}
								break;
							case 12:
								number = System.Text.Encoding.UTF8.GetString(data, offset, (int)length);
								break;
							// Types 31 and 159 both carry the contact name as UTF-8.
							case 31:
							case 159:
								contactName = System.Text.Encoding.UTF8.GetString(data, offset, (int)length);
								break;
							}
							offset += length;
							consumed += 3 + length;
							if (consumed >= this.Z)
							{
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
				// Traces the message and returns the offset reached; record keeps whatever value
				// it held before this call.
				System.Diagnostics.Trace.WriteLine(NOL.I(EOL.I(1607), ex.Message));
				return offset;
			}
		}

		internal override T0 EB
		{
			get
			{
				return record == null ? null : (object)record.EB as T0;
			}
		}
	}

}
