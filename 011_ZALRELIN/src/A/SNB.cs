/*
 * Abstract device connection that runs the connect sequence as RNB tasks created by NB. It keeps
 * one background task in activeTask so HE can wait for it. RNB retries the connection in a loop,
 * may start an LNB driver install in the background and fold that install's progress into its own,
 * and reports the outcome on every exit. GE(bool) wraps KB in a reconnect task that waits for the
 * device node and then polls the device.
 */
using System;
using ZALRELIN.Device.Connection;

namespace A {
	
	public abstract class SNB : CNB, VVD
	{
		private IDeviceTask activeTask;
		
		public SNB(GNB I): 
				base(
				I, 
				XVD.I)
		{
		}
		
		/// <summary>
		/// Builds the reconnect task with GE(bool) and starts it with IB before returning it.
		/// </summary>
		public IDeviceTask AE(bool I)
		{
			ITK task = this.GE(I);
			bool started = task.IB();
			return task;
		}
		
		public ITK GE(bool I)
		{
			return ITK.VF<bool>(string.Empty, new HUK<bool>(this.KB), I, null, OOB.I);
		}
		
		/// <summary>
		/// When Z is true, IC is called with 63 before the wait and JC(true) in the finally block,
		/// so the second call runs even if the wait throws. After the node wait of 30000 succeeds,
		/// the task pauses 1000 and polls for up to 3000 ms before KBB.I(true) and DF run. The
		/// result is the node wait's outcome alone.
		/// </summary>
		protected virtual bool KB(KGK I, bool Z)
		{
			VPK.I(string.Format(NOB.I(12332), this.DE.TB), UPK.I);
			if (Z)
			{
				this.IC((SVD)63);
			}
			try
			{
				bool ready = I.VE(this.DE.KBB.Z(GVD.I), 30000);
				if (ready)
				{
					I.YE(1000);
					bool settled = this.GE(I, 3000);
				}
				if (ready)
				{
					this.DE.KBB.I(true);
					this.DE.DF();
				}
				return ready;
			}
			finally
			{
				if (Z)
				{
					bool restored = this.JC(true);
				}
			}
		}
		
		public bool GE(KGK I, int Z)
		{
			bool connected = false;
			int start = Environment.TickCount;
			while (Environment.TickCount - start < Z && (I == null || !((IDeviceTask)I).RB))
			{
				RXD.OXD result = RXD.I(this.DE.TB, 20);
				connected = result == RXD.OXD.I;
				if (result != RXD.OXD.AB)
				{
					break;
				}
			}
			return connected;
		}
		
		/// <summary>
		/// RNB.StartDriverInstall sets the task that HE waits for, and RNB.OnInnerCompleted
		/// replaces it through CE.
		/// </summary>
		protected virtual void BE(IDeviceTask I)
		{
			this.activeTask = I;
		}
		
		protected virtual void CE(IDeviceTask I)
		{
			this.activeTask = WPB.I;
		}
		
		public bool HE(KGK I, int Z)
		{
			bool finished = true;
			IDeviceTask task = this.activeTask;
			if (task != null)
			{
				if (I != null)
				{
					finished = I.VE(task, Z);
				}
				else
				{
					finished = task.BE(Z);
				}
			}
			return finished;
		}
		
		public virtual bool CB(KGK I, bool Z)
		{
			if (I != null)
			{
				if (!this.BD)
				{
					if (this.FD != YVD.EB)
					{
						if (this.FD != YVD.MB)
						{
							bool reported = I.XE(NOB.I(3507), NHK.SB);
						}
					}
				}
			}
			return true;
		}
		
		public override ITK NB(BWD I, nint Z, MWD AB, ZALRELIN.Device.SyncCompletedHandler BB, object CB)
		{
			return new SNB.RNB(this, I, Z, AB, BB, CB);
		}
		
		/// <summary>
		/// Each of the three checks runs only if the previous one passed.
		/// </summary>
		protected override bool HB(KGK I, KVD Z)
		{
			bool ok = this.EB(I, OOB.I);
			if (ok)
			{
				LVD device = this.DE;
				ok = device.KBB.AB(Z);
			}
			if (ok)
			{
				ok = base.HB(I, Z);
			}
			return ok;
		}
		
		public LVD DE
		{
			get
			{
				return WQB.I(base.DE);
			}
		}
		
		public class RNB : ITK
		{
			private SNB owner;
			private BWD mode;
			private nint handle;
			private MWD options;
			private int progressStart;
			private double progressShare;
			private ITK innerTask;
			
			public RNB(SNB I, BWD Z, nint AB, MWD BB, ZALRELIN.Device.SyncCompletedHandler CB, object DB): 
					base(
					CB, 
					DB)
			{
				this.owner = I;
				this.mode = Z;
				this.handle = AB;
				this.options = BB;
				// Device messages are forwarded to the data collector until this task completes
				// or is cancelled.
				I.OD += this.OnDeviceMessage;
			}
			
			/// <summary>
			/// Both cancelling and completing unsubscribe from OD and cancel any inner task, so the
			/// handler is removed on either exit.
			/// </summary>
			public override void AB()
			{
				base.AB();
				this.owner.OD -= this.OnDeviceMessage;
				this.CancelInner();
			}

			private void CancelInner()
			{
				ITK inner = this.innerTask;
				if (inner != null)
				{
					inner.AB();
				}
			}
			
			protected override void HB(ZALRELIN.Device.SyncCompletedEventArgs I)
			{
				base.HB(I);
				this.owner.OD -= this.OnDeviceMessage;
				this.CancelInner();
			}
			
			private void OnDeviceMessage(object sender, LWD e)
			{
				ANB.I(this.owner, e.I);
			}
			
			private void StartDriverInstall(CWD state, double share)
			{
				this.progressStart = base.VF;
				this.progressShare = share;
				// The LNB runs in the background with this task as its parent; the connect loop
				// goes on without waiting for it.
				this.innerTask = new LNB(this, this.owner, state, this.handle, new ZALRELIN.Device.SyncCompletedHandler(this.OnInnerCompleted), OOB.I);
				this.innerTask.EE += new System.ComponentModel.ProgressChangedEventHandler(this.OnInnerProgress);
				this.innerTask.StepChanged += new ZALRELIN.Device.IAsyncTaskStepEventHandler(this.OnInnerStep);
				this.innerTask.IB();
				this.owner.BE(this.innerTask);
			}
			
			/// <summary>
			/// Clears the owner's active task and replaces innerTask with FQB.I.
			/// </summary>
			private void OnInnerCompleted(object sender, ZALRELIN.Device.SyncCompletedEventArgs e)
			{
				base.VF();
				this.owner.CE(this.innerTask);
				this.innerTask = FQB.I;
			}
			
			private void OnInnerStep(object sender, MHK e)
			{
				base.IC(e);
			}
			
			private void OnInnerProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
			{
				// For example, with progressStart 30, share 0.5 and the inner task at 45%, the
				// value is 30 + Math.Round(22.5) = 30 + 22 = 52, since halves round to even. Only
				// higher values are applied, so progress never moves backwards.
				int value = this.progressStart + (int)System.Math.Round(this.progressShare * e.ProgressPercentage);
				if (value > base.VF)
				{
					base.JC(value);
				}
			}
			
			private bool InnerSucceeded()
			{
				ITK inner = this.innerTask;
				if (inner != null)
				{
					return inner.BE();
				}
				return false;
			}
			
			protected override bool I(object I)
			{
				// Returns true at once when FD already satisfies the mode: YVD.AB or YVD.BB for
				// BWD.Z and BWD.BB, and only YVD.BB for BWD.CB.
				BWD requested = this.mode;
				if (requested == BWD.Z || requested == BWD.BB)
				{
					if (this.owner.FD == YVD.AB || this.owner.FD == YVD.BB)
					{
						return true;
					}
				}
				else if (requested == BWD.CB)
				{
					if (this.owner.FD == YVD.BB)
					{
						return true;
					}
				}
				this.owner.QC(this);
				ANB.hh(this.owner);
				LVD device;
				bool connected;
				bool result;
				try
				{
					device = this.owner.DE;
					switch (device.JY)
					{
						case UUD.Z: 
						case UUD.AB: 
						case UUD.BB: 
						case UUD.CB: 
							this.owner.FD = YVD.FB;
							break;
					}
					int attempt = 0;
					connected = false;
					// The first pass always runs while base.AE holds; later passes also need no
					// connection yet and FD other than YVD.I.
					while (base.AE && !connected && (attempt == 0 || this.owner.FD != YVD.I))
					{
						attempt++;
						base.JC(5);
						this.owner.FD = YVD.CB;
						this.VF(device);
						bool stateReported = base.XE(NOB.I(12367), NHK.Z);
						this.VF(NOB.I(12384));
						this.WaitForDevice(20000);
						base.IC(0.05);
						if (base.RB)
						{
							return false;
						}
						EVD node = this.owner.DE.KBB;
						EVD otherNode = this.owner.DE.PY();
						// From the second attempt on, a node in status B or J, or the other node
						// in B, triggers the reconnect task. If that fails, the AOB recovery runs
						// and its failure ends the run with false; otherwise another attempt
						// starts.
						if (node != null && attempt > 1)
						{
							if (node.GC == ZALRELIN.Device.DeviceNodeStatus.B || node.GC == ZALRELIN.Device.DeviceNodeStatus.J || (otherNode != null && otherNode.GC == ZALRELIN.Device.DeviceNodeStatus.B))
							{
								connected = base.UE(this.owner.GE(true), 0.0);
								if (!connected)
								{
									this.VF(NOB.I(12457));
									this.owner.FD = YVD.JB;
									bool recoveryReported = base.XE(NOB.I(12488), NHK.HB);
									AOB recovery = new AOB(this.owner);
									if (!base.UE(recovery, 0.0))
									{
										this.VF(NOB.I(12509));
										return false;
									}
								}
								continue;
							}
						}
						if (device.KBB.GC == ZALRELIN.Device.DeviceNodeStatus.J)
						{
							this.owner.FD = YVD.JB;
							bool failureReported = base.XE(NOB.I(12544), NHK.HB);
							this.VF(NOB.I(12593));
							return false;
						}
						CWD state = this.owner.BB();
						base.IC(0.1);
						// strict comes from the MWD.Z option. With it, a failed OB step ends the
						// run with false and no background driver install is started.
						bool strict = (this.options & MWD.Z) == MWD.Z;
						this.VF(LPB.I(NOB.I(12656), strict.ToString()));
						if (!base.RB && (state & CWD.AB) != CWD.AB)
						{
							ANB.I(this.owner, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_USBDebug, 0, NOB.I(12685));
							this.owner.FD = YVD.HB;
							bool debugEnabled = base.UE(this.owner.OB(AWD.CE, this.options, null, OOB.I), 0.0);
							if (!debugEnabled)
							{
								if (base.RB)
								{
									ANB.I(this.owner, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_USBDebug, 1, NOB.I(2387));
									break;
								}
								ANB.I(this.owner, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_USBDebug, 1, NOB.I(2378));
								base.YE(3000);
								if (strict)
								{
									return false;
								}
							}
							else
							{
								ANB.I(this.owner, ZALRELIN.Device.Connection.ConnectionDataCollectorKeys.Step_USBDebug, 0, NOB.I(2027));
							}
							if (base.RB)
							{
								break;
							}
							// FD goes back to YVD.CB unless it already reached YVD.I. The device
							// then gets up to 120000 ms to return before the state is re-read.
							if (this.owner.FD != YVD.I)
							{
								this.owner.FD = YVD.CB;
							}
							bool reconnectReported = base.XE(NOB.I(12367), NHK.Z);
							this.WaitForDevice(120000);
							if (base.RB)
							{
								break;
							}
							state = this.owner.BB();
						}
						if (!base.RB && !strict)
						{
							// Outside strict mode, when the three flags are not all set and the
							// node's HC is true, FD becomes YVD.EB and the driver install starts
							// with a progress share of 0.5.
							if (this.owner.FD != YVD.I && (state & (CWD.Z | CWD.AC | CWD.CE)) != (CWD.Z | CWD.AC | CWD.CE) && node != null)
							{
								if (node.HC)
								{
									this.owner.FD = YVD.EB;
									this.StartDriverInstall(state, 0.5);
								}
							}
						}
						if (base.RB)
						{
							break;
						}
						ITK sequence = this.owner.QB(this.mode, this.handle, this.options, null, OOB.I);
						connected = base.UE(sequence, string.Empty, 0, base.XF);
						// A failed sequence is retried when the background install has succeeded.
						if (!connected)
						{
							if (this.InnerSucceeded())
							{
								continue;
							}
						}
						if (this.owner.FD != YVD.MB)
						{
							// Unless FD is YVD.MB, the loop stops when the state did not change
							// across the sequence and CWD.AB is set.
							if (this.owner.BB() == state && (state & CWD.AB) == CWD.AB)
							{
								break;
							}
						}
					}
					this.VF(LPB.I(NOB.I(12700), device.JY.ToString()));
					this.VF(BRB.I(NOB.I(12745), this.owner.FD));
					result = connected;
				}
				finally
				{
					// Early returns and exceptions inside the try also pass through here, so the
					// outcome is reported on every exit. A leftover YVD.CB becomes YVD.Z first.
					if (this.owner.FD == YVD.CB)
					{
						this.owner.FD = YVD.Z;
					}
					JWD outcome = new JWD(this, this.owner.FD, base.RB);
					if (this.owner.CD)
					{
						this.owner.OC(outcome);
					}
					this.owner.RC(outcome);
					ANB.hg(this.owner).DB(this.owner.DE);
					ANB.I(this.owner, this.owner.FD, this.mode, base.RB);
					// A TMB is started when FD is YVD.BB and the connection type is neither TUD.AB
					// nor the value 128; an XSD is started when FD is YVD.Z.
					if (this.owner.FD == YVD.BB)
					{
						if (this.owner.DE.KU != TUD.AB)
						{
							if ((int)this.owner.DE.KU != 128)
							{
								TMB follower = new TMB(this.owner.DE.TB, this.owner.DE.BY, this.owner.DE.DY);
								follower.IB();
							}
						}
					}
					if (this.owner.FD == YVD.Z)
					{
						XSD finisher = new XSD();
						bool finisherStarted = finisher.IB();
					}
				}
				return result;
			}
			
			private void WaitForDevice(int timeout)
			{
				// Passing this task lets the poll in SNB.GE stop once this task's RB becomes true.
				this.owner.GE(this, timeout);
			}
			
			protected void VF(string I)
			{
				ANB.Z(this.owner, I);
			}
			
			/// <summary>
			/// Logs three lines of node properties taken from KBB.
			/// </summary>
			protected void VF(LVD I)
			{
				this.VF(string.Format(NOB.I(12786), I.KBB.LB));
				this.VF(string.Format(NOB.I(12807), I.KBB.EB));
				this.VF(string.Format(NOB.I(12836), I.KBB.ZB, I.KBB.AC, I.KBB.CC));
			}
		}
	}
}
