/*
 * Builds a call log record from parsed values and exposes it through EB; the constructor fills a
 * separate record, not this instance's inherited fields.
 */
namespace A
{
	internal class WinPhoneInnerCallLog : ZALRELIN.Device.WinPhone.Serialization.CalllogRecord
	{
		private ZALRELIN.Device.WinPhone.Serialization.CalllogRecord record;

		public WinPhoneInnerCallLog(CallKind callType, string number, int duration, System.DateTime time, string contactName)
		{
			this.record = new ZALRELIN.Device.WinPhone.Serialization.CalllogRecord();
			this.record.Time = time;
			// number must not be null, since Trim is called on it; both block parsers pass at
			// least an empty string.
			this.record.Number = number.Trim(JPL.I(1));
			this.record.ContactName = contactName;
			this.record.Duration = duration;
			this.record.CallType = callType;
		}

		public ZALRELIN.Device.WinPhone.Serialization.CalllogRecord EB
		{
			get
			{
				return record;
			}
		}
	}

}
