/*
 * Defines a call-log entry as a plain record of fields, plus a generic wrapper over that record.
 * Each wrapper property reads and writes the matching field of Record directly, so setting a
 * property changes the record in place. Subclasses supply Save, which returns an IAsyncTask and
 * takes a completion callback together with a userState object.
 */
namespace ZALRELIN.Device.Base {
	using System;

	public class BaseCalllogRecord : DataRecord {
		public int id;
		public string number;
		public System.DateTime time;
		public System.TimeSpan duration;
		public CallType calltype;
		public int contactid;
		public string contactName;
		public string location;
		public bool read;
	}


	/// <summary>
	/// T must derive from BaseCalllogRecord and have a parameterless constructor. Only ContactName
	/// and Read are virtual, so a subclass can override just those two accessors.
	/// </summary>
	public abstract class BaseCalllog<T> : DataItem<T>,ICallItem where T : BaseCalllogRecord,new() {

		public BaseCalllog() : base() { }
		public BaseCalllog(T record) : base(record) { }

		public int Id {
			get { return this.Record.id; }
			set { this.Record.id = value; }
		}

		public string Number {
			get {
				return this.Record.number;
			}
			set {
				this.Record.number = value;
			}
		}

		public DateTime Time {
			get {
				return this.Record.time;
			}
			set {
				this.Record.time = value;
			}
		}

		public TimeSpan Duration {
			get {
				return this.Record.duration;
			}
			set {
				this.Record.duration = value;
			}
		}

		public CallType CallType {
			get {
				return this.Record.calltype;
			}
			set {
				this.Record.calltype = value;
			}
		}

		public int ContactId {
			get {
				return this.Record.contactid;
			}
			set {
				this.Record.contactid = value;
			}
		}

		public virtual string ContactName {
			get {
				return this.Record.contactName;
			}
			set {
				this.Record.contactName = value;
			}
		}

		public string Location {
			get {
				return this.Record.location;
			}
			set {
				this.Record.location = value;
			}
		}

		public virtual bool Read {
			get {
				return this.Record.read;
			}
			set {
				this.Record.read = value;
			}
		}
		
		public abstract IAsyncTask Save(SyncItemCompletedHandler callback, object userState);
	}


}
