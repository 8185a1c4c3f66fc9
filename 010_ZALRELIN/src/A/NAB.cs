/*
 * Represents a device connection whose OAB kind fixes its XVD kind and how preparation runs. MB
 * drives the preparation state in base.FD: it answers at once when the state is already done or in
 * progress, and otherwise marks it in progress and prepares for the kind. It raises QC before work
 * starts and RC after it ends. EB marks it closed and shuts the connection.
 */
using ZALRELIN;
using ZALRELIN.Device;
using WUL.Zip;

namespace A
{
	internal class NAB : ZNB
	{
		private OAB kind;
		private XZ device;

		public NAB( XZ device, string name, string location, OAB kind)
			: base( new A.WZ( name, location, kind), KindFor( kind))
		{
			this.device = device;
			this.kind = kind;
		}

		public NAB( MZ connection, OAB kind)
			: base( new A.WZ( connection, kind), KindFor( kind))
		{
			this.kind = kind;
		}

		protected override void LB( bool value)
		{
			base.LB( value);
		}

		/// <summary>
		/// Static because the constructors call it in their base initializer, before the instance
		/// exists; OAB.Z maps to XVD.MB, OAB.AB to XVD.Z, and any other kind to XVD.AB.
		/// </summary>
		static private XVD KindFor( OAB kind)
		{
			switch ( kind)
			{
			case OAB.Z:
				return XVD.MB;
			case OAB.AB:
				return XVD.Z;
			default:
				return XVD.AB;
			}
		}

		public override CWD BB()
		{
			if ( IsConnected)
				return CWD.EB;
			return CWD.AB;
		}

		protected override bool MB( KGK task, A.BWD args, nint handle, MWD mode)
		{
			// YVD.DB means preparation already finished and returns true; YVD.Z means it is
			// running and returns false.
			switch ( base.FD)
			{
			case YVD.DB:
				return true;
			case YVD.Z:
				return false;
			}
			base.FD = YVD.Z;
			JWD eventArgs =
				new JWD( task, base.FD, task.RB);
			QC( eventArgs);
			try
			{
				switch ( this.kind)
				{
				// Step markers from XE surround the device.SC sync; its outcome sets FD to DB or
				// MB and is the return value.
				case OAB.AB:
				{
					bool started = task.XE( KHB.I( 710), NHK.Z);
					bool synced = task.UE((IDeviceTask)device.SC.NHB((SyncCompletedHandler)null, LHB.I));
					if ( synced)
					{
						bool finished = task.XE( KHB.I( 727), NHK.AB);
						base.FD = YVD.DB;
					}
					else
					{
						base.FD = YVD.MB;
					}
						return synced;
				}
				case OAB.Z:
					// Creates the GB folder first when GB.Z is false.
					if ( !Connection.GB.Z)
						Connection.GB.FB();
					// With its folder made, a missing archive is a new backup: preparation is
					// done and returns true. An existing archive fails it, as Connection does.
					if ( !Connection.Z)
					{
						base.FD = YVD.DB;
						return true;
					}
					base.FD = YVD.MB;
					break;
				}
			}
			catch ( System.Exception Ex)
			{
				// Any exception sets the failed state and is traced instead of thrown.
				base.FD = YVD.MB;
				System.Diagnostics.Trace.WriteLine( JIB.I( KHB.I( 744), Ex.ToString()));
			}
			finally
			{
				// The finally block also runs after the early returns, so listeners see the final
				// FD; OC runs only when CD is set, and RC runs in every case.
				eventArgs = new JWD( task, base.FD, task.RB);
				if ( base.CD)
					OC( eventArgs);
				RC( eventArgs);
			}
			// Reached when an OAB.Z archive already exists, when the kind is neither OAB.Z nor
			// OAB.AB, or after an exception.
			return false;
		}

		protected override bool DB( KGK task, A.AWD args, MWD mode)
		{
			return IsConnected;
		}

		/// <summary>
		/// Works without a connection: the state still becomes YVD.MB and PC is raised.
		/// </summary>
		protected override bool EB( KGK task, object state)
		{
			base.FD = YVD.MB;
			MZ connection = Connection;
			if (connection != null)
				connection.MB();
			PC( System.EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Uses the same mapping as KindFor.
		/// </summary>
		public XVD Kind
		{
			get {
				switch ( kind)
				{
				case OAB.Z:
					return XVD.MB;
				case OAB.AB:
					return XVD.Z;
				default:
					return XVD.AB;
				}
			}
		}

		 internal string Location
		{
			get {
				return DE.LB;
			}
		}

		 public WZ DE
		{
			get {
				return IJB.I(base.DE);
			}
		}

		 public MZ Connection
		{
			get {
				return DE.NHB;
			}
		}

		 /// <summary>
		 /// True only when a connection exists and its Z flag is set.
		 /// </summary>
		 internal bool IsConnected
		{
			get {
				return null != Connection
					&& Connection.Z;
			}
		}
	}
}
