namespace A {
	internal abstract class QUB: ISyncVersioned {
		protected ZGK I;
		protected int ev;
		protected QUB() {
		}

		internal ITK NHB(ZALRELIN.Device.SyncCompletedHandler handler, object state) {
			ITK task = new ITK(RunSync, null, handler, state);
			return task;
		}

		/// <summary>
		/// State becomes Complete or Failed from the XQ result. ev goes up on success and failure
		/// alike, so SyncVersion counts attempts.
		/// </summary>
		private bool RunSync(ITK task, object state) {
			bool succeeded = XQ(task, state);
			if (succeeded) {
				this.I = ZGK.Complete;
			} else {
				this.I = ZGK.Failed;
			}

			ev++;
			return succeeded;
		}

		/// <summary>
		/// With a parent, the task is handed to parent.UE. Without one, it runs through SE.
		/// </summary>
		public bool NHB(ITK parent) {
			ITK task = NHB(null, YWB.I);
			if (parent != null) {
				return parent.UE(task);
			}

			return task.SE();
		}

		/// <summary>
		/// The state is set to Syncing before the task starts, so readers never see a stale
		/// Complete while it runs.
		/// </summary>
		public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler handler, object state) {
			this.I = ZGK.Syncing;
			ITK task = NHB(handler, state);
			bool started = task.IB();
			return task;
		}

		public ZGK SyncState {
			get {
				return I;
			}
		}

		public int SyncVersion {
			get {
				return ev;
			}
		}

		public virtual AHK CB {
			get {
				return AHK.Read;
			}
		}

		protected abstract bool XQ(ITK task, object state);
	}
}
