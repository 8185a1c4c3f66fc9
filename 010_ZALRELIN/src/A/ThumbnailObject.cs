/*
 * Adds thumbnail export and import to device objects with an REB record. HB runs a task that
 * writes the inline Thumbnail bytes to the target. When there are none, it passes a ZQ.IF copy of
 * ThumbnailPath to task.UE. IB stores an incoming thumbnail through ZQ.WJ, first assigning a new
 * path if there is none.
 */
namespace A {
    internal abstract class ThumbnailObject<T0> : DeviceObject<T0> where T0 : REB, new() {
        private const string ThumbnailsFolder = "Thumbnails";
        public abstract FileManager ZQ {
            get;
        }

        public ThumbnailObject() {
        }

        public ThumbnailObject(T0 record) : base(record) {
        }

        public IDeviceTask HB(IDataTarget target, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            ITK task = ITK.VF<IDataTarget, System.Drawing.Size>(string.Empty, new IUK<IDataTarget, System.Drawing.Size>(this.WriteThumbnail), target, size, callback, state);
            bool started = task.IB();
            return task;
        }

        bool WriteThumbnail(ITK task, IDataTarget target, System.Drawing.Size size) {
            byte[] thumbnail = ((REB)this.BT).Thumbnail;
            // Inline bytes take precedence over ThumbnailPath. When neither is present, the result
            // is false and the target is never opened.
            bool result = thumbnail != null && (int)PKB.I(thumbnail) > 0;
            if (result) {
                using (System.IO.Stream stream = target.FF(System.IO.FileOptions.SequentialScan)) {
                    stream.Write(thumbnail, 0, (int)PKB.I(thumbnail));
                }
            } else if (!string.IsNullOrEmpty(((REB)this.BT).ThumbnailPath)) {
                result = task.UE(this.ZQ.IF(((REB)this.BT).ThumbnailPath, target, null, LHB.I));
            }

            return result;
        }

        public IDeviceTask IB(IDataSource source, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            // A path is assigned only once, so later imports reuse the same stored path.
            if (string.IsNullOrEmpty(((REB)this.BT).ThumbnailPath)) {
                string fileName;
                System.Guid id = System.Guid.NewGuid();
                // The file name comes from a new GUID formatted with KHB.I(4) and joined with
                // KHB.I(1189). Its first two characters name the subfolder under KHB.I(1198).
                fileName = JIB.I(id.ToString(KHB.I(4)), KHB.I(1189));
                string subFolder = fileName.Substring(0, 2);
                ((REB)this.BT).ThumbnailPath = RPK.EB(KHB.I(1198), subFolder, fileName);
            }

            return this.ZQ.WJ(((REB)this.BT).ThumbnailPath, source, callback, state);
        }
    }
}
