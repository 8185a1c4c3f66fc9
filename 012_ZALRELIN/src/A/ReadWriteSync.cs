using System;

namespace A {
	/// <summary>
	/// Sync unit with item-level handlers, a refresh path and mode-driven sync through YB.
	/// </summary>
	internal abstract class ReadWriteSync: QUB, ICommittable, ILoadable, IEditable, ISyncVersioned {
		protected ReadWriteSync() {
		}

		/// <summary>
		/// Same parent or standalone dispatch as QUB, but runs the IR sync.
		/// </summary>
		public bool NHB(ITK parent) {
			ITK task = AF(null, null, YWB.I);
			if (parent != null) {
				return parent.UE(task);
			}

			return task.SE();
		}

		public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler handler, ZALRELIN.Device.SyncItemCompletedHandler itemHandler, object state) {
			ITK task = AF(handler, itemHandler, state);
			task.IB();
			return task;
		}

		public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler handler, object state) {
			return AB(handler, null, state);
		}

		internal ITK AF(ZALRELIN.Device.SyncCompletedHandler handler, ZALRELIN.Device.SyncItemCompletedHandler itemHandler, object state) {
			ITK task = new ITK(RunSync, itemHandler, handler, state);
			return task;
		}

		/// <summary>
		/// Returns the IR result unchanged. Unlike QUB, this path neither changes SyncState nor
		/// bumps SyncVersion.
		/// </summary>
		private bool RunSync(ITK task, object state) {
			return IR(task, state);
		}

		public IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler handler, object state) {
			ITK task = new ITK(RunRefresh, null, handler, state);
			task.IB();
			return task;
		}

		/// <summary>
		/// Only success marks the state Complete. On failure the previous state stays as it was.
		/// </summary>
		private bool RunRefresh(ITK task, object state) {
			bool succeeded = EX(task, state);
			if (succeeded) {
				this.I = ZGK.Complete;
			}

			return succeeded;
		}

		/// <summary>
		/// By default a refresh does nothing and reports success.
		/// </summary>
		protected virtual bool EX(ITK task, object state) {
			return true;
		}

		/// <summary>
		/// Skip and an already Complete IfNeeded return a finished TTK without doing any work.
		/// Refresh builds and starts the refresh task. Any other mode throws.
		/// </summary>
		public IDeviceTask YB(OBI mode, ZALRELIN.Device.SyncCompletedHandler handler, object state) {
			switch (mode) {
			case OBI.Skip:
				return new TTK(true, handler, state);
			case OBI.IfNeeded:
				if (SyncState == ZGK.Complete) {
					return new TTK(true, handler, state);
				}

				return this.Z(handler, state);
			case OBI.Refresh:
				return XB(handler, state);
			default:
				throw new ArgumentOutOfRangeException(TWB.I(22393));
			}
		}

		public IDeviceTask ZB(OBI mode, ZALRELIN.Device.SyncCompletedHandler handler, object state) {
			return null;
		}

		public override AHK CB {
			get {
				return base.CB | AHK.Delete;
			}
		}

		public virtual DHK BB {
			get {
				return DHK.Flat;
			}
		}

		protected abstract bool IR(ITK task, object state);
	}
}
