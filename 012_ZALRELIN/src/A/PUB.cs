using System.Collections;
using System.Collections.Generic;

namespace A {
	/// <summary>
	/// Base for syncable collections whose entries are cast to I. Adds per-item completion
	/// reporting on top of the OUB sync.
	/// </summary>
	internal abstract class PUB<I, Z>: OUB<I, Z>, ICommittable, ILoadable, IEditable, ISyncVersioned where I: class, IDeviceItem, Z {
		protected PUB() {
		}

		/// <summary>
		/// The list is cleared and the state reset to Unknown before the base reset runs.
		/// </summary>
		public void NHB() {
			ListClear();
			base.I = ZGK.Unknown;
			base.NHB();
		}

		protected abstract bool IR(ITK task, object state);

		/// <summary>
		/// Builds the sync task and starts it right away. The returned task is the caller's handle.
		/// </summary>
		public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler handler, ZALRELIN.Device.SyncItemCompletedHandler itemHandler, object state) {
			ITK task = AF(handler, itemHandler, state);
			bool started = task.IB();
			return task;
		}

		public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler handler, object state) {
			return AB(handler, null, state);
		}

		/// <summary>
		/// Builds the task without starting it, so a caller can run it or queue it under a parent.
		/// </summary>
		internal ITK AF(ZALRELIN.Device.SyncCompletedHandler handler, ZALRELIN.Device.SyncItemCompletedHandler itemHandler, object state) {
			ITK task = new ITK(RunSync, itemHandler, handler, state);
			return task;
		}

		/// <summary>
		/// Maps the IR outcome to one result for every item. A failure counts as Abort only when
		/// the task reports RB; otherwise it is Unknown.
		/// </summary>
		private bool RunSync(ITK task, object state) {
			bool succeeded = IR(task, state);
			IHK result;
			if (succeeded) {
				result = IHK.Ok;
			} else if (task.RB) {
				result = IHK.Abort;
			} else {
				result = IHK.Unknown;
			}

			// Per-item events are raised only when an item handler came with the state. Every
			// entry gets the same overall result.
			ZALRELIN.Device.SyncItemCompletedHandler itemHandler = RYB.I(state);
			if (itemHandler != null) {
				foreach (Z entry in (IEnumerable<Z>)this) {
					I item = (I)((object)entry);
					JHK kind;
					// Any change state other than Added, Modified or Deleted is reported as
					// Unknown.
					switch (item.FAB) {
					case IWH.Added:
						kind = JHK.Added;
						break;
					case IWH.Modified:
						kind = JHK.Modified;
						break;
					case IWH.Deleted:
						kind = JHK.Deleted;
						break;
					default:
						kind = JHK.Unknown;
						break;
					}

					ZALRELIN.Device.SyncItemCompletedEventArgs args = new ZALRELIN.Device.SyncItemCompletedEventArgs(state, item, result, task.RC, task.CB, kind);
					itemHandler(task, args);
				}
			}

			return succeeded;
		}

		/// <summary>
		/// Adds Delete to the base capabilities.
		/// </summary>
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
	}
}
