/*
 * Installs a device driver for a connection as a child of another task. It walks the XNB steps
 * from XNB.I to XNB.AB: steps before XNB.AB download a package with HNB and install it with JNB,
 * and the last step tries a WMB install. After each step it re-reads the connection state and
 * stops once CWD.Z, CWD.AC and CWD.CE are all set. It then reports through connection.CB and may
 * call ZE(false) on the parent task.
 */
using System;
using ZALRELIN.Device.Connection;

namespace A {
	
	internal class LNB : ITK
	{
		private CWD state;
		private SNB connection;
		private nint handle;
		private ITK parentTask;
		
		public LNB(ITK I, SNB Z, CWD AB, nint BB, ZALRELIN.Device.SyncCompletedHandler CB, object DB): 
				base(
				CB, 
				DB)
		{
			this.parentTask = I;
			this.connection = Z;
			this.state = AB;
			this.handle = BB;
		}
		
		private static readonly HGK installHelper = new VUK();
		
		protected override bool I(object I)
		{
			if (base.RB)
			{
				return false;
			}
			bool ready = false;
			bool installed = false;
			this.VF(string.Format(NOB.I(10705), ((MMK)GMK.Z).Z));
			// The loop also ends as soon as installed becomes true or base.AE turns false, so a
			// run performs at most one successful install.
			for (XNB step = XNB.I; 
				step <= XNB.AB && !installed && base.AE; 
				step++)
			{
				if (step < XNB.AB)
				{
					if (GMK.Z.Z.CB)
					{
						ANB.I(this.connection, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_General_DownDriver, 0, NOB.I(10754));
						HNB download = new HNB(this.connection, this.state, step, null, OOB.I);
						bool downloaded = base.UE(download, string.Empty, NHK.I, 0.4);
						// If the first step's package has source WNB.Z, step jumps to XNB.Z and
						// the loop's step++ continues from the value after it, skipping the steps
						// in between.
						if (step == XNB.I)
						{
							if (download.Package != null)
							{
								if (download.Package.Source == WNB.Z)
								{
									step = XNB.Z;
								}
							}
						}
						if (!downloaded)
						{
							download.VF(this);
							ANB.I(this.connection, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_General_DownDriver, 1, this.CB);
						}
						else
						{
							// base.RB is checked again here so that no install begins after a
							// download if it turned true meanwhile.
							if (base.RB)
							{
								return false;
							}
							ANB.I(this.connection, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_General_DownDriver, 0, NOB.I(2027));
							ANB.I(this.connection, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_General_InstallDriver, 0, NOB.I(10754));
							JNB install = new JNB(
								this.connection, 
								download.Package, 
								this.handle, 
								null, 
								OOB.I);
							bool queued = installHelper.I(install);
							installed = base.UE(install, NOB.I(828), NHK.DB, download.Package.Name, 0.4);
							if (!installed)
							{
								int errorCode = QUK.I(install, 0);
								ANB.I(this.connection, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_General_InstallDriver, 1, BRB.I(NOB.I(10765), errorCode));
							}
							else
							{
								ANB.I(this.connection, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_General_InstallDriver, 0, NOB.I(2027));
							}
							download.VF(this);
						}
					}
				}
				else
				{
					// The WMB install runs only when cloud use is enabled, the connection type is
					// TUD.Z, the three flags are not all set, FD is neither YVD.AB nor YVD.BB, and
					// CWD.AB is set.
					bool cloudConnection = this.connection.DE.KU == TUD.Z;
					bool cloudEnabled = GMK.Z.Z.FB && cloudConnection;
					this.state = this.connection.BB();
					ready = (this.state & (CWD.Z | CWD.AC | CWD.CE)) == (CWD.Z | CWD.AC | CWD.CE);
					if (!ready)
					{
						if (cloudEnabled)
						{
							if (this.connection.FD != YVD.AB)
							{
								if (this.connection.FD != YVD.BB)
								{
									if ((this.connection.BB() & CWD.AB) == CWD.AB)
									{
										ANB.I(this.connection, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_Cloud_InstallDriver, 1, NOB.I(10814));
										WMB cloudInstall = new WMB(
											this.connection, 
											this.state, 
											this.handle, 
											null, 
											OOB.I);
										installed = base.UE(cloudInstall, string.Empty, NHK.AB, 0.4);
										ANB.I(this.connection, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_Cloud_InstallDriver, !installed ? 0 : 1, this.CB);
									}
								}
							}
						}
					}
				}
				// State is re-read after every step, so a device that became ready through either
				// path ends the loop early.
				this.state = this.connection.BB();
				if ((this.state & (CWD.Z | CWD.AC | CWD.CE)) == (CWD.Z | CWD.AC |
					CWD.CE))
				{
					break;
				}
			}
			if (base.AE)
			{
				if ((this.state & (CWD.Z | CWD.AC | CWD.CE)) != (CWD.Z | CWD.AC |
					CWD.CE))
				{
					// Reached only when the loop ended without the three flags; the device gets up
					// to 60000 ms more before the final state is read.
					this.WaitForDevice(60000);
					this.state = this.connection.BB();
				}
				if (base.AE)
				{
					bool reported = this.connection.CB(this, installed);
				}
			}
			if ((this.state & (CWD.Z | CWD.AC | CWD.CE)) == (CWD.Z | CWD.AC |
				CWD.CE))
			{
				installed = true;
				// Ready but without CWD.AB: the result stays true, yet ZE(false) is called on the
				// parent task.
				if ((this.state & CWD.AB) != CWD.AB)
				{
					ANB.I(this.connection, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_General_InstallDriver, 2, NOB.I(10835));
					this.parentTask.ZE(false);
					VPK.I(NOB.I(10856), UPK.BB);
				}
			}
			else if ((this.state & CWD.AB) == CWD.AB)
			{
				// Not ready, with CWD.AB set and FD outside YVD.AB and YVD.BB: the method logs
				// base.RC and CB, then returns false directly and skips the final log.
				if (this.connection.FD != YVD.AB)
				{
					if (this.connection.FD != YVD.BB)
					{
						ANB.AB(this.connection, string.Format(NOB.I(10951), base.RC, this.CB));
						this.parentTask.ZE(false);
						VPK.I(NOB.I(11012), UPK.BB);
						return false;
					}
				}
			}
			VPK.I(NOB.I(11101), UPK.BB);
			return installed;
		}
		
		/// <summary>
		/// Polls RXD.I, passing 200, until it returns false, base.RB becomes true or timeout ms
		/// pass. The TickCount difference stays correct across the counter's wraparound because int
		/// subtraction wraps in unchecked code.
		/// </summary>
		private void WaitForDevice(int timeout)
		{
			int start = Environment.TickCount;
			while (Environment.TickCount - start < timeout && !base.RB)
			{
				if (!RXD.I(this.connection.DE.TB, 200))
				{
					break;
				}
			}
		}
		
		protected void VF(string I)
		{
			ANB.Z(this.connection, I);
		}
	}
}
