/*
 * Wraps one ZDB call record so callers work with .NET types: each property reads or writes a
 * single field of BT. Time goes through Util.I and Util.Z, and duration is stored as total
 * seconds. ND first runs the base copy, then copies every call field from any source that HJB.I
 * can turn into an AZH.
 */
using ZALRELIN;
using ZALRELIN.Device;
using WUL.Zip;

namespace A
{
	internal class CallEntry : DeviceObject<ZDB>, AZH, HHK, ISyncItem
	{
		private CallLogStore device;

		public CallEntry( CallLogStore device, ZDB record)
		{
			this.device = device;
			BT = record;
		}

		/// <summary>
		/// Fills BT from plain values; a duration of 1 minute 30 seconds is stored as 90.
		/// </summary>
		public CallEntry( CallLogStore device, string number, System.DateTime time, System.TimeSpan duration, CallKind callType)
		{
			this.device = device;
			BT.Number = number;
			BT.Time = Util.I( time);
			BT.Duration = duration.TotalSeconds;
			BT.CallType = callType;
		}

		public override void ND( object source)
		{
			base.ND( source);
			// When HJB.I yields null, only the base copy in base.ND takes effect.
			AZH other = HJB.I( source);
			if ( null != other)
			{
				RP = other.RP;
				JP = other.JP;
				OP = other.OP;
				WT = other.WT;
				PM = other.PM;
				JE = other.JE;
				XT = other.XT;
				UP = other.UP;
			}
		}

		public string JP
		{
			get {
				return BT.Number;
			}
			set {
				BT.Number = value;
			}
		}

		public System.DateTime OP
		{
			get {
				return Util.Z( BT.Time);
			}
			set {
				BT.Time = Util.I( value);
			}
		}

		public System.TimeSpan PM
		{
			get {
				// Reverses the setter, so 90 stored seconds read back as a TimeSpan of 1 minute 30
				// seconds.
				return System.TimeSpan.FromSeconds( BT.Duration);
			}
			set {
				BT.Duration = value.TotalSeconds;
			}
		}

		public CallKind WT
		{
			get {
				return BT.CallType;
			}
			set {
				BT.CallType = value;
			}
		}

		public int RP
		{
			get {
				return  BT.ContactId;
			}
			set {
				BT.ContactId = value;
			}
		}
		public string JE
		{
			get {
				return  BT.ContactName;
			}
			set {
				BT.ContactName = value;
			}
		}

		public string XT
		{
			get {
				return  BT.Location;
			}
			set {
				BT.Location = value;
			}
		}
		public int TB
		{
			get {
				return  BT.Id;
			}
			set {
				BT.Id = value;
			}
		}

		public bool UP
		{
			get {
				return BT.Read;
			}
			set {
				BT.Read = value;
			}
		}

		/// <summary>
		/// The explicit ISyncItem member only forwards to the inherited AB with the same handler
		/// and state.
		/// </summary>
		IDeviceTask ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler handler, object state)
		{
			return AB( handler, state);
		}
	}
}
