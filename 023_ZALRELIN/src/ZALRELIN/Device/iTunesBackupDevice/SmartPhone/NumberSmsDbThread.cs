/*
 * Pairs a phone number with an SmsDBThread record; both are set once by the constructor and
 * exposed only through read-only properties.
 */
using ZALRELIN.Device.iTunesBackupDevice.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
	public class NumberSmsDbThread
	{
		private string number = string.Empty;
		private SmsDBThread smsDBThread;

		public NumberSmsDbThread(string number, SmsDBThread smsDBThread)
		{
			this.number = number;
			this.smsDBThread = smsDBThread;
		}
		
		public string Number
		{
			get { return number; }
		}

		public SmsDBThread SmsDBThread
		{
			get { return smsDBThread; }	
		}
	}
}
