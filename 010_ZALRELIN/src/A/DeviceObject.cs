namespace A {
    internal abstract class DeviceObject<I> : GTB<I>, HHK where I : class, System.ICloneable, new() {
        public DeviceObject() {
        }

        public DeviceObject(I record) : base(record) {
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler itemCallback, object state) {
            ZTB task = new ZTB(new USK(this.TU), null, new ZALRELIN.Device.SyncCompletedHandler(this.OnSyncCompleted), state, itemCallback, this);
            bool started = task.IB();
            return task;
        }

        /// <summary>
        /// Unlike the folder version, this calls AU at once when FAB is IWH.Delete. It returns true
        /// in both cases.
        /// </summary>
        protected virtual bool TU(ITK task, object state) {
            IWH action = this.FAB;
            if (action == IWH.Delete) {
                this.AU();
            }

            return true;
        }

        void OnSyncCompleted(object sender, ZALRELIN.Device.SyncCompletedEventArgs e) {
            if (e.Result == IHK.Success) {
                this.AU();
            }
        }

        public virtual void ND(object source) {
        }
    }
}
