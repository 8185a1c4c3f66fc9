using ZALRELIN;
using ZALRELIN.Device;
using WUL.Zip;

namespace A
{
	internal class CallEntryList : PUB<CallEntry,AZH>, ZYH
	{
		private const string FileName = @"Calllogs.list";
		private CallLogStore device;
		private int lastId;

		public CallEntryList( CallLogStore device)
		{
			this.device = device;
		}

		protected override bool IR( ITK task, object state)
		{
			YDB backup = new YDB();
			backup.Calllog = GetRecords< ZDB>();
			// AcceptChanges runs only after a successful save, so a failed save leaves the changes
			// pending.
			bool saved = device.PS.RC.NHB( KHB.I(672), backup);
			if (saved)
				AcceptChanges();
			return saved;
		}

		protected override bool XQ( ITK task, object state)
		{
			// Clearing first keeps a reload from duplicating entries; with no archive the list
			// stays empty and the load still reports true.
			ListClear();
			YDB backup = device.PS.RC.NHB<YDB>( KHB.I( 672));
			if ( null != backup)
			{
				if ( null != backup.Calllog)
				{
					// Remapping happens only when JU equals TUD.I and the manufacturer differs
					// from KHB.I(699), compared without regard to case.
					bool convertTypes = ( TUD.I == device.PS.SC.JU)
						&& !string.Equals( device.PS.SC.Manufacturer, KHB.I( 699), System.StringComparison.OrdinalIgnoreCase);
					foreach ( ZDB record in backup.Calllog)
					{
						if ( convertTypes)
						{
							switch ( record.CallType)
							{
							// Each record passes through this switch once, so a Z that becomes MB
							// is not then turned into DB; types not listed keep their value.
							case CallKind.Z:
								record.CallType = CallKind.MB;
								break;
							case CallKind.AB:
								// A nonzero duration turns this type into CallKind.Z; a zero duration
								// keeps it.
								if ( record.Duration > 0)
									record.CallType = CallKind.Z;
								else
									record.CallType = CallKind.AB;
								break;
							case CallKind.MB:
								if ( record.Duration > 0)
									record.CallType = CallKind.DB;
								else
									record.CallType = CallKind.MB;
								break;
							case CallKind.DB:
								record.CallType = CallKind.DB;
								break;
							case CallKind.EB:
								record.CallType = CallKind.EB;
								break;
							}
						}
						// Records restored from the archive keep the Id they were saved with;
						// lastId is raised to it, so later ids do not repeat it.
						CallEntry item
= new CallEntry( device, record);
						ListAdd( item);
						if ( item.TB > lastId)
							lastId = item.TB;
						// AU runs on each entry after it is added.
						item.AU();
					}
				}
				return true;
			}
			return true;
		}

		public AZH I(string number, System.DateTime time, System.TimeSpan duration, CallKind callType)
		{
			CallEntry item =
				  new CallEntry( device, number, time, duration, callType);
			// lastId is only ever raised, never reset by a reload, so after loading Ids 3 and 7
			// the next entry gets 8.
			item.TB = ++lastId;
			this.Add( item);
			return item;
		}

		/// <summary>
		/// Linear search; returns the first entry with a matching TB, or null.
		/// </summary>
		public AZH OD( int id)
		{
			AZH found = null;
			foreach ( AZH entry in this)
			{
				if ( entry.TB == id)
				{
					found = entry;
					break;
				}
			}
			return found;
		}

		/// <summary>
		/// The explicit ZYH members forward to the inherited list operations.
		/// </summary>
		bool ZYH.QN(AZH item)
		{
			return Contains( item);
		}
		void ZYH.Clear()
		{
			Clear();
		}
		bool ZYH.RN(AZH item)
		{
			return Remove( item);
		}
		void ZYH.RemoveAt( int index)
		{
			RemoveAt( index);
		}
		AZH ZYH.this[ int index]
		{
			get { return this[ index]; }
		}
	}
}
