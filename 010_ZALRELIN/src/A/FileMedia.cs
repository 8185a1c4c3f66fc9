/*
 * Base for media stored as files. Title, file name, extension, path, MIME type, media type, size
 * and times are kept in the record BT, read through SEB or TEB. The path constructor derives most
 * fields from the path, and ND overlays data taken from a source object. Streaming, export and
 * import go through the FileManager ZQ using NHB, the path without leading slashes. GB sets size
 * and times before queuing the import. It also chains NS, so the size is read back from storage
 * when the copy completes.
 */
namespace A {
    internal abstract class FileMedia<I> : ThumbnailObject<I> where I : TEB, new() {
        public FileMedia() {
            ((SEB)this.BT).I = QXH.XmlData;
            ((SEB)this.BT).StoreMedium = PXH.Database;
        }

        public FileMedia(I record) : base(record) {
        }

        public FileMedia(string path) : this() {
            // RPK.Z(path, ' ') is applied first. If that gives null or empty, title, names and
            // types stay unset, but both times below are still stamped.
            path = RPK.Z(path, ' ');
            if (!string.IsNullOrEmpty(path)) {
                ((SEB)this.BT).Title = RPK.Z(path);
                ((TEB)this.BT).FileName = RPK.I(path);
                // The extension is read once and used to look up both MediaType (through GQK.BB)
                // and MimeType (through HQK.Z).
                string extension = ((TEB)this.BT).Extension = RPK.CB(path);
                ((TEB)this.BT).Path = path;
                ((SEB)this.BT).MediaType = GQK.BB(extension);
                ((TEB)this.BT).MimeType = HQK.Z(extension);
            }

            ((SEB)this.BT).ModifiedTime = ((SEB)this.BT).AddedTime = Util.I(System.DateTime.Now);
        }

        /// <summary>
        /// After the base ND, cache data from TKB.I always overwrites size and media type. Title,
        /// file name and extension are filled only where they are currently null or empty. Each
        /// time is copied only when NKB.I accepts it against DateTime.MinValue.
        /// </summary>
        public override void ND(object source) {
            base.ND(source);
            IMediaCache info;
            info = TKB.I(source);
            if (info != null) {
                ((SEB)this.BT).Size = info.QB;
                ((SEB)this.BT).MediaType = info.PB;
                if (string.IsNullOrEmpty(this.MI)) {
                    ((SEB)this.BT).Title = info.Title;
                }

                if (string.IsNullOrEmpty(this.KB)) {
                    ((TEB)this.BT).FileName = info.KB;
                }

                if (string.IsNullOrEmpty(this.MB)) {
                    ((TEB)this.BT).Extension = info.MB;
                }

                if (NKB.I(info.RB, System.DateTime.MinValue)) {
                    ((SEB)this.BT).AddedTime = Util.I(info.RB);
                }

                if (NKB.I(info.SB, System.DateTime.MinValue)) {
                    ((SEB)this.BT).ModifiedTime = Util.I(info.SB);
                }
            }
        }

        public System.IO.Stream EB(ZIL mode, System.IO.FileOptions options) {
            return this.ZQ.EB(this.NHB, mode, options);
        }

        public IDeviceTask FB(IDataTarget target, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            return this.ZQ.IF(this.NHB, target, callback, state);
        }

        /// <summary>
        /// Size is taken from source.GAB up front. The created and modified times are copied only
        /// when NKB.I accepts them against a default DateTime prepared by MKB.I.
        /// </summary>
        public IDeviceTask GB(IDataSource source, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            ((SEB)this.BT).Size = source.GAB;
            HJL info = QKB.I(source);
            System.DateTime time;
            System.DateTime empty = default(System.DateTime);
            if (info != null) {
                time = info.HZ;
                System.DateTime createdValue = time;
                MKB.I(ref empty);
                if (NKB.I(createdValue, empty)) {
                    this.RB = time;
                }

                time = info.IZ;
                System.DateTime modifiedValue = time;
                MKB.I(ref empty);
                if (NKB.I(modifiedValue, empty)) {
                    this.SB = time;
                }
            }

            // NS is combined before callback, so the stored size is refreshed before the caller's
            // handler runs.
            return this.ZQ.WJ(this.NHB, source, XHB.I(System.Delegate.Combine(new ZALRELIN.Device.SyncCompletedHandler(this.NS), callback)), state);
        }

        /// <summary>
        /// Runs on completion whatever e.Result is, and reads the size back from ZQ.FK for the
        /// stored path.
        /// </summary>
        protected virtual void NS(object sender, ZALRELIN.Device.SyncCompletedEventArgs e) {
            ((SEB)this.BT).Size = this.ZQ.FK(this.NHB);
        }

        public ZALRELIN.Device.MediaType PB {
            get {
                return ((SEB)this.BT).MediaType;
            }

            set {
                ((SEB)this.BT).MediaType = value;
            }
        }

        public string MI {
            get {
                return ((SEB)this.BT).Title;
            }

            set {
                ((SEB)this.BT).Title = value;
            }
        }

        public string KB {
            get {
                return ((TEB)this.BT).FileName;
            }

            set {
                ((TEB)this.BT).FileName = value;
            }
        }

        /// <summary>
        /// Storage key for every ZQ call here: Path with all leading '/' characters removed, so
        /// "/music/a.mp3" becomes "music/a.mp3". LB returns Path untrimmed.
        /// </summary>
        public string NHB {
            get {
                string path = ((TEB)this.BT).Path;
                if (!string.IsNullOrEmpty(path)) {
                    string value = path;
                    char[] trimChars = LIB.I(1);
                    trimChars[0] = '/';
                    path = value.TrimStart(trimChars);
                }

                return path;
            }
        }

        public string LB {
            get {
                return ((TEB)this.BT).Path;
            }
        }

        public string MB {
            get {
                return ((TEB)this.BT).Extension;
            }

            set {
                ((TEB)this.BT).Extension = value;
            }
        }

        public string NB {
            get {
                return ((TEB)this.BT).MimeType;
            }

            set {
                ((TEB)this.BT).MimeType = value;
            }
        }

        public PXH JB {
            get {
                return ((SEB)this.BT).StoreMedium;
            }

            set {
                ((SEB)this.BT).StoreMedium = value;
            }
        }

        public QXH OB {
            get {
                return ((SEB)this.BT).I;
            }
        }

        /// <summary>
        /// The value is written through Util.I and read back through Util.Z, so the record holds
        /// the converted form rather than the DateTime as given.
        /// </summary>
        public System.DateTime RB {
            get {
                return Util.Z(((SEB)this.BT).AddedTime);
            }

            set {
                ((SEB)this.BT).AddedTime = Util.I(value);
            }
        }

        public System.DateTime SB {
            get {
                return Util.Z(((SEB)this.BT).ModifiedTime);
            }

            set {
                ((SEB)this.BT).ModifiedTime = Util.I(value);
            }
        }

        public long QB {
            get {
                return ((SEB)this.BT).Size;
            }
        }
    }
}
