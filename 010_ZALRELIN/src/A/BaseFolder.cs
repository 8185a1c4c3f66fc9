/*
 * Base for folder-like device objects whose title, category and kind are stored in a WEB record
 * held in BT. The parameterless constructor marks a new record with QXH.XmlData and EYH.Unknown.
 * The title constructor chains to it and then replaces the category. AB wraps TU and
 * OnSyncCompleted in a ZTB task, calls IB on it and returns it. OnSyncCompleted calls AU only when
 * the result is IHK.Success.
 */
namespace A {
    internal abstract class BaseFolder<I> : GTB<I>, HHK where I : WEB, new() {
        protected abstract FileManager ZQ {
            get;
        }

        public BaseFolder() {
            ((WEB)this.BT).I = QXH.XmlData;
            ((WEB)this.BT).Category = EYH.Unknown;
        }

        public BaseFolder(I record) : base(record) {
        }

        public BaseFolder(string title, EYH category) : this() {
            ((WEB)this.BT).Title = title;
            ((WEB)this.BT).Category = category;
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler itemCallback, object state) {
            ZTB task = new ZTB(new USK(this.TU), null, new ZALRELIN.Device.SyncCompletedHandler(this.OnSyncCompleted), state, itemCallback, this);
            bool started = task.IB();
            return task;
        }

        /// <summary>
        /// This hook reaches the ZTB task through USK in AB. Here it does nothing and returns true;
        /// subclasses can override it.
        /// </summary>
        protected virtual bool TU(ITK task, object state) {
            return true;
        }

        void OnSyncCompleted(object sender, ZALRELIN.Device.SyncCompletedEventArgs e) {
            if (e.Result == IHK.Success) {
                this.AU();
            }
        }

        /// <summary>
        /// Copies title, category and kind from what WKB.I extracts from source. If WKB.I returns
        /// null, the record is left unchanged.
        /// </summary>
        public virtual void ND(object source) {
            AYH info = WKB.I(source);
            if (info != null) {
                this.MI = info.Title;
                this.RM = info.Category;
                this.VI = info.Kind;
            }
        }

        public string MI {
            get {
                return ((WEB)this.BT).Title;
            }

            set {
                ((WEB)this.BT).Title = value;
            }
        }

        public EYH RM {
            get {
                return ((WEB)this.BT).Category;
            }

            set {
                ((WEB)this.BT).Category = value;
            }
        }

        public BYH VI {
            get {
                return ((WEB)this.BT).Kind;
            }

            set {
                ((WEB)this.BT).Kind = value;
            }
        }

        public QXH OB {
            get {
                return ((WEB)this.BT).I;
            }
        }
    }
}
